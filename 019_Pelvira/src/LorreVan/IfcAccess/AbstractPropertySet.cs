/*
 * Base for wrappers of IFC property set definitions: property sets, element quantity sets and
 * predefined door or window panel property sets, each enumerating its entries as AbstractProperty.
 * Derived classes supply lookup, setting and removal of single properties, and the enumerator. The
 * static Create method maps an IFC definition select onto the matching wrapper and flattens
 * definition sets recursively. The owning object definition is kept in Owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using LorreVan.Units;
using LorreVan.Architecture;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Common interface for IfcPropertySet and IfcElementQuantity
    /// </summary>
    public abstract class AbstractPropertySet : Root, IEnumerable<AbstractProperty>
    {
        /// <summary>
        /// Try find property with specified name in collection.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <param name="property">Founded property. Null if no property found.</param>
        /// <typeparam name="T">IfcSingleValue or IfcPhysicalSimpleQuantity</typeparam>
        /// <returns>true if some property founded, false otherwize</returns>
        internal abstract bool TryGetProperty<T>(string propertyName, out T property) where T : AbstractProperty;

        #region constructors
        /// <summary>
        /// Constructor for template
        /// </summary>
        protected AbstractPropertySet(Model model) : base(model, false)
        {
        }

        /// <summary>
        /// Constructor for new PropertySet for instance
        /// </summary>
        protected AbstractPropertySet(BaseObjectDefinition parentObject, string propertySetName) 
            : base(parentObject.Model, true)
        {
            // Owner and the IFC Name are set after the base constructor has run; if either step
            // throws, CancelObjectChange is called and the exception is rethrown.
            try
            {
                Owner = parentObject;

                Native.Name = propertySetName;
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
        }

        /// <summary>
        /// Wraps an IFC definition that already exists in the model, so unlike the constructor
        /// above it neither names the entity nor cancels anything on failure.
        /// </summary>
        internal AbstractPropertySet(BaseObjectDefinition parentObject, IPersistEntity ifc) 
            : base(parentObject.Model, ifc)
        {
            Owner = parentObject;
        }
        #endregion
 
        #region fields
        /// <summary>
        /// Null when the wrapped entity does not implement IIfcPropertySetDefinition.
        /// </summary>
        internal IIfcPropertySetDefinition Native => _NativeIfcObject as IIfcPropertySetDefinition;

        /// <summary>
        /// Set property's value and owner unit
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <param name="value">Value of property</param>
        /// <param name="unit">Property value unit</param>
        /// <returns>Set property</returns>
        internal abstract AbstractProperty SetSingleValueProperty(string propertyName, IIfcValue value, UnitOfMeasure unit = null);

        /// <summary>
        /// Remove property
        /// </summary>
        /// <param name="property">Property to remove</param>
        internal abstract void RemoveProperty(AbstractProperty property);

        #endregion

        #region IEnumerable<AbstractProperty> Implementation
        public abstract IEnumerator<AbstractProperty> GetEnumerator();

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Owner of PropertySet
        /// </summary>
        public BaseObjectDefinition Owner { get; private set; }
        
        /// <summary>
        /// Returns a new sequence or null. Null means the definition type is not handled, or it is
        /// panel properties whose parent is not the matching door or window, or its type. Callers
        /// must therefore check for null.
        /// </summary>
        internal static IEnumerable<AbstractPropertySet> Create(BaseObjectDefinition parentObject, IIfcPropertySetDefinitionSelect propertySet)
        {
            switch(propertySet)
            {
                case IIfcPropertySet propSet:
                    return new PropertySet[] { new PropertySet(parentObject, propSet) };

                case IIfcElementQuantity quantitySet:
                    return new QuantitySet[] { new QuantitySet(parentObject, quantitySet) };

                case IIfcDoorPanelProperties doorPanelProps:
                    // Door panel properties are wrapped only for a Door or DoorType parent,
                    // because the wrapper constructors accept only those two types.
                    if (parentObject is Door door)
                        return new DoorPanelProperties[] { new DoorPanelProperties(door, doorPanelProps) };
                    else if (parentObject is DoorType doorType)
                        return new DoorPanelProperties[] { new DoorPanelProperties(doorType, doorPanelProps) };
                    else
                        return null;

                case IIfcWindowPanelProperties windowPanelProps:
                    if (parentObject is Window window)
                        return new WindowPanelProperties[] { new WindowPanelProperties(window, windowPanelProps) };
                    else if (parentObject is WindowType windowType)
                        return new WindowPanelProperties[] { new WindowPanelProperties(windowType, windowPanelProps) };
                    else
                        return null;

                // A definition set is flattened by calling Create on each member, and members that
                // give null are skipped. For example, a set holding one property set and one door
                // panel record under a wall parent yields a list with a single PropertySet.
                case IfcPropertySetDefinitionSet propertySetSet:
                    List<AbstractPropertySet> propertySets = new List<AbstractPropertySet>();
                    foreach (var item in propertySetSet.PropertySetDefinitions)
                    {
                        IEnumerable<AbstractPropertySet> sets = Create(parentObject, item);
                        if (sets != null)
                            propertySets.AddRange(sets);
                    }
                    return propertySets;
            }
            // Reached for any select value not matched by the cases above.
            return null;
        }
    }
}
