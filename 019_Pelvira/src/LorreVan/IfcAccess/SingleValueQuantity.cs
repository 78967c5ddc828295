/*
 * Exposes an IFC physical simple quantity as a simple property with a value and a unit. Reads and
 * writes dispatch on the concrete quantity subtype: area, count, length, time, volume or weight.
 * Each picks the matching value field. The unit comes from the quantity itself, or from the
 * project's default units for the current value when the quantity has none.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan.Internal;
using System;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using LorreVan.Units;

namespace LorreVan.IfcAccess
{
    internal sealed class SingleValueQuantity : SimpleProperty
    {
        internal SingleValueQuantity(AbstractPropertySet parentQuantitySet, IIfcPhysicalSimpleQuantity ifc)
            : base(parentQuantitySet, ifc)
        { }

        internal IIfcPhysicalSimpleQuantity Native
        {
            get { return _NativeIfcObject as IIfcPhysicalSimpleQuantity; }
        }
        
        #region AbstractProperty override

        public override string Name
        {
            get { return Native.Name; }
        }

        public override IIfcValue Value
        {
            get { return GetValue(Native); }
            internal set
            {
                // Each branch unboxes the value into the exact measure type of that quantity, so
                // an IfcLengthMeasure given to an area quantity throws InvalidCastException. A
                // quantity of any other subtype raises ApplicationException instead.
                if (Native is IIfcQuantityArea)
                    ((Native as IIfcQuantityArea).AreaValue) = (Xbim.Ifc4.MeasureResource.IfcAreaMeasure)value;
                else if (Native is IIfcQuantityCount)
                    ((Native as IIfcQuantityCount).CountValue) = (Xbim.Ifc4.MeasureResource.IfcCountMeasure)value;
                else if (Native is IIfcQuantityLength)
                    ((Native as IIfcQuantityLength).LengthValue) = (Xbim.Ifc4.MeasureResource.IfcLengthMeasure)value;
                else if (Native is IIfcQuantityTime)
                    ((Native as IIfcQuantityTime).TimeValue) = (Xbim.Ifc4.MeasureResource.IfcTimeMeasure)value;
                else if (Native is IIfcQuantityVolume)
                    ((Native as IIfcQuantityVolume).VolumeValue) = (Xbim.Ifc4.MeasureResource.IfcVolumeMeasure)value;
                else if (Native is IIfcQuantityWeight)
                    ((Native as IIfcQuantityWeight).WeightValue) = (Xbim.Ifc4.MeasureResource.IfcMassMeasure)value;
                else
                    throw new ApplicationException(string.Format("Неверный тип нативного объекта NativeSimpleQuantityProperty: {0}", Native.ToString()));
            }
        }
        
        public override UnitOfMeasure Unit
        {
            get
            {
                // An explicit unit on the quantity wins. Otherwise the project default for the
                // current value's type is used, so the result depends on Value.
                UnitOfMeasure result = Native.Unit != null ? new UnitOfMeasure(Model, Native.Unit) : null;
                if (result == null)
                {
                    result = Model.Project.DefaultUnits.GetDefaultProjectUnitFor(this.Value);
                }
                return result;
            }
            internal set
            {
                // A null argument re-applies the unit the getter currently reports, which writes a
                // project default onto a quantity that had no explicit unit.
                UnitOfMeasure unit = value ?? Unit;
                // Anything other than an IfcNamedUnit is rejected before the quantity is changed.
                if (unit.Native is Xbim.Ifc4.MeasureResource.IfcNamedUnit == false)
                    throw new ArgumentOutOfRangeException("value", "IIfcPhysicalSimpleQuantity принимает единицы измерения только типа IfcNamedUnit.");
                Native.Unit = unit.Native as Xbim.Ifc4.MeasureResource.IfcNamedUnit;
            }
        }

        #endregion

        #region AbstractObject override

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// Returns the value field that matches the concrete subtype, or null for any other
        /// subtype, in which case Value reads as null.
        /// </summary>
        private static IIfcMeasureValue GetValue(IIfcPhysicalSimpleQuantity quantity)
        {
            if (quantity is IIfcQuantityArea)
                return (quantity as IIfcQuantityArea).AreaValue;
            else if (quantity is IIfcQuantityCount)
                return (quantity as IIfcQuantityCount).CountValue;
            else if (quantity is IIfcQuantityLength)
                return (quantity as IIfcQuantityLength).LengthValue;
            else if (quantity is IIfcQuantityTime)
                return (quantity as IIfcQuantityTime).TimeValue;
            else if (quantity is IIfcQuantityVolume)
                return (quantity as IIfcQuantityVolume).VolumeValue;
            else if (quantity is IIfcQuantityWeight)
                return (quantity as IIfcQuantityWeight).WeightValue;
            else
                return null;
        }

        #endregion

    }
}
