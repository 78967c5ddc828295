/*
 * ImmediateValue is a constant expression node: Process returns the boxed value whatever the
 * context, and the value cannot be changed after construction.
 */
using System;

namespace Renlelia.Scripting.Expressions
{
    #region Concrete expressions

    /// <summary>
    /// Represents number, string or other constant value actually.
    /// </summary>
    public sealed class ImmediateValue : Expression
    {
        private bool isConst;

        protected override bool IsConst
        {
            get
            {
                return this.isConst;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public ImmediateValue(SObject value, int index)
            : base(index)
        {
            // Value must be assigned before isConst becomes true, because the setter throws once
            // IsConst reports true.
            this.Value = value;
            isConst = true;
        }

        public override SObject Process(Context context)
        {
            return this.Value as SObject;
        }
        /// <summary>
        /// Code is derived from the value on each read, and assigning it throws.
        /// </summary>
        public override string Code
        {
            get
            {
                return Pelvira.Util.ObjectToString(Value);
            }

            protected set
            {
                throw new FieldAccessException();
            }
        }

        public override string ToString()
        {
            return Pelvira.Util.ObjectToString(Value);
        }
    }

    #endregion
}
