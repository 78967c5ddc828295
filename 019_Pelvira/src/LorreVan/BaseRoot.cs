/*
 * Adds to Root a persisted-entity view of the native object, property access, a positive entity
 * label, and a Delete that runs the virtual DeleteCore chain inside one change.
 */
using System;

using Xbim.Common;
using LorreVan.Collections;

namespace LorreVan
{
    public abstract class BaseRoot : Root
    {
        internal BaseRoot(Model model, bool bCreateDbRecord) : base(model, bCreateDbRecord) { }
        internal BaseRoot(Model model, IPersistEntity ifc) : base(model, ifc) { }

        public new IPersistEntity Native { get { return (IPersistEntity)this._NativeIfcObject; } }

        public virtual bool IsLorreVanValid { get { return true; } }
        public PropertyCollection Properties
        {
            get
            {
                // A new PropertyCollection is built on every access.
                return new PropertyCollection(this);
            }
        }
        public ClassMap ClassMap { get; internal set; }
        /// <summary>
        /// The absolute value is taken, so entity labels -42 and 42 both give IfcId 42.
        /// </summary>
        public int IfcId { get { return Math.Abs(Native.EntityLabel); } }

        public new abstract string Name { get; set; }

        internal virtual Type GetNativeIfcObjectType()
        {
            return Native.GetType();
        }

        /// <summary>
        /// If DeleteCore throws, the change is cancelled and the exception does not reach the
        /// caller; FinishObjectChange still runs afterwards.
        /// </summary>
        public void Delete()
        {
            try
            {
                StartObjectChange(string.Empty);
                DeleteCore();
            }
            catch (System.Exception)
            {
                CancelObjectChange();
            }
            finally
            {
                FinishObjectChange();
            }
            
        }

        protected virtual void DeleteCore()
        {
            Model.Delete(this);
        }
    }
}
