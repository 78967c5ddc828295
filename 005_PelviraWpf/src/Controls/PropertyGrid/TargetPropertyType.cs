/*
 * Holds a Type that can be set freely until Seal is called and is frozen afterwards. Seal refuses
 * to freeze while Type is null, so a sealed instance always has a type. After sealing, assigning
 * Type throws InvalidOperationException.
 */
using System;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public sealed class TargetPropertyType
    {
        private Type _type;
        private bool _sealed;

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_sealed)
                {
                    throw new InvalidOperationException(
                        string.Format(
                            @"{0}.Type property cannot be modified once the instance is used",
                            typeof(TargetPropertyType)));
                }

                _type = value;
            }
        }

        /// <summary>
        /// Calling Seal again is allowed and only re-checks that Type is set.
        /// </summary>
        internal void Seal()
        {
            if (_type == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        @"{0}.Type property must be initialized",
                        typeof(TargetPropertyType)));
            }
            _sealed = true;
        }
    }
}
