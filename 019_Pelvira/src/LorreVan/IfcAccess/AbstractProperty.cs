/*
 * Wraps one IFC property or physical quantity that belongs to a property set, and keeps a link to
 * the wrapper of that set. The name is read from and written to whichever of the two IFC
 * interfaces the wrapped object implements. Writes are bracketed by the object-change calls
 * inherited from Root.
 */
using System;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Base class for IfcProperty and IfcPhysicalQuantity
    /// </summary>
    public abstract class AbstractProperty : Root
    {
        #region Fields
        /// <summary>
        /// Set once by the constructor; nothing here moves the wrapper to another set afterwards.
        /// </summary>
        private AbstractPropertySet _propertySet;
        #endregion

        #region Constructors
        internal AbstractProperty(AbstractPropertySet parent, object ifc) : base(parent.Model, ifc)
        {
            _propertySet = parent;
        }
        #endregion

        /// <summary>
        /// Parent Property Set
        /// </summary>
        public AbstractPropertySet PropertySet
        {
            get { return _propertySet; }
        }
        
        /// <summary>
        /// Name of property of quantity
        /// </summary>
        public override string Name
        {
            get
            {
                // Returns null when the wrapped object is neither a property nor a physical
                // quantity; the IFC identifier and label types are converted to string on return.
                if (Native is IIfcProperty)
                    return (Native as IIfcProperty).Name;
                else if (Native is IIfcPhysicalQuantity)
                    return (Native as IIfcPhysicalQuantity).Name;
                return null;
            }
            internal set
            {
                // StartObjectChange comes first. On any failure, including an unsupported native
                // type, CancelObjectChange runs before the exception is rethrown.
                // FinishObjectChange runs in the finally block in every case, so it also runs
                // after a cancel.
                try
                {
                    StartObjectChange("Name");
                    if (Native is IIfcProperty)
                        (Native as IIfcProperty).Name = (IfcIdentifier)value;
                    else if (Native is IIfcPhysicalQuantity)
                        (Native as IIfcPhysicalQuantity).Name = (IfcLabel)value;
                    else
                        throw new InvalidOperationException(
                            $"Cannot set Name for object of type {Native.GetType()}.");
                }
                catch (Exception)
                {
                    CancelObjectChange();
                    throw;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }
    }
}
