/*
 * Wraps an IIfcElementQuantity and exposes its Quantities as wrappers: simple quantities become
 * SingleValueQuantity and complex ones become ComplexQuantityProperty. SetSingleValueProperty
 * always replaces a quantity rather than editing it. It removes the named quantity, builds a new
 * simple quantity whose kind follows from the value's runtime type, and appends it.
 * QuantityEnumerator mirrors PropertyEnumerator for quantity sets and complex quantities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using LorreVan.Internal;
using LorreVan.Units;

namespace LorreVan.IfcAccess
{
    public sealed class QuantitySet : AbstractPropertySet
    {
        /// <summary>
        /// methodOfMeasurement defaults to "BaseQuantities". If writing it fails,
        /// CancelObjectChange runs and the exception is rethrown, and FinishObjectChange still runs
        /// afterwards on both paths.
        /// </summary>
        internal QuantitySet(BaseObjectDefinition parentObject, string quantitySetName, string methodOfMeasurement = "BaseQuantities")
            : base(parentObject, quantitySetName)
        {
            try
            {
                Native.MethodOfMeasurement = (IfcLabel)methodOfMeasurement;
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
        internal QuantitySet(BaseObjectDefinition parentObject, IIfcElementQuantity ifc)
            : base(parentObject, ifc) { }

        internal IIfcElementQuantity Native
        {
            get
            {
                return _NativeIfcObject as IIfcElementQuantity;
            }
        }
        /// <summary>
        /// An unset name is returned as null.
        /// </summary>
        public override string Name
        {
            get
            {
                var name = Native.Name;
                return name.HasValue ? (string)name.Value : null;
            }
        }

        /// <summary>
        /// The element quantity is created empty; the constructor sets MethodOfMeasurement
        /// afterwards.
        /// </summary>
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.ElementQuantity(q => { });
        }

        /// <summary>
        /// A missing name, or a wrapper that is not a T, returns false.
        /// </summary>
        internal override bool TryGetProperty<T>(string propertyName, out T property)
        {
            var proprty = Native.Quantities.FirstOrDefault(a => a.Name == propertyName);
            property = CreateAbstractPropertyFrom(this, proprty) as T;
            return property != null;
        }

        /// <summary>
        /// Kinds other than simple and complex physical quantities, and a null quantity, return
        /// null.
        /// </summary>
        internal static AbstractProperty CreateAbstractPropertyFrom(QuantitySet quantitySet, IIfcPhysicalQuantity quantity)
        {
            if (quantity == null) return null;
            var spQuan = quantity as IIfcPhysicalSimpleQuantity;
            if (spQuan != null)
            {
                return new SingleValueQuantity(quantitySet, spQuan);
            }
            var coQuan = quantity as IIfcPhysicalComplexQuantity;
            if (coQuan != null)
            {
                return new ComplexQuantityProperty(quantitySet, coQuan);
            }
            else
                return null;
        }

        /// <summary>
        /// The value's exact runtime type picks the quantity kind; for example, an IfcLengthMeasure
        /// produces an IfcQuantityLength with LengthValue set. A null value fails at
        /// value.GetType().
        /// </summary>
        internal override AbstractProperty SetSingleValueProperty(string quantityName, IIfcValue value, UnitOfMeasure unit = null)
        {
            // The type is resolved before anything is removed, so a rejected value type throws and
            // leaves the existing quantity in place.
            XbimQuantityTypeEnum quantType = GetPhysicalSimpleQuantityType(value.GetType());
            // Only the first quantity with this name is removed; any later duplicates stay.
            RemoveProperty(quantityName);
            IIfcPhysicalSimpleQuantity quan = null;
            switch (quantType)
            {
                case XbimQuantityTypeEnum.AREA:
                    quan = (IIfcQuantityArea)Model.New(f => f.QuantityArea(ifc => { ifc.AreaValue = (IfcAreaMeasure)value; }));
                    break;
                case XbimQuantityTypeEnum.COUNT:
                    quan = (IIfcQuantityCount)Model.New(f => f.QuantityCount(ifc => { ifc.CountValue = (IfcCountMeasure)value; }));
                    break;
                case XbimQuantityTypeEnum.LENGTH:
                    quan = (IIfcQuantityLength)Model.New(f => f.QuantityLength(ifc => { ifc.LengthValue = (IfcLengthMeasure)value; }));
                    break;
                case XbimQuantityTypeEnum.TIME:
                    quan = (IIfcQuantityTime)Model.New(f => f.QuantityTime(ifc => { ifc.TimeValue = (IfcTimeMeasure)value; }));
                    break;
                case XbimQuantityTypeEnum.VOLUME:
                    quan = (IIfcQuantityVolume)Model.New(f => f.QuantityVolume(ifc => { ifc.VolumeValue = (IfcVolumeMeasure)value; }));
                    break;
                case XbimQuantityTypeEnum.WEIGHT:
                    quan = (IIfcQuantityWeight)Model.New(f => f.QuantityWeight(ifc => { ifc.WeightValue = (IfcMassMeasure)value; }));
                    break;
                default:
                    throw new ArgumentException("value", string.Format("Тип значения {0} не является допустимым для IIfcPhysicalQuantity", value.GetType().Name));
            }
            // The unit check runs after the old quantity was removed and the new entity was
            // created, so a unit that is not an IfcNamedUnit throws at that point. The unit must
            // be an IfcNamedUnit even when it is a project default, and it is stored only when it
            // is not a default.
            if (unit != null)
            {
                if (!(unit.Native is IIfcNamedUnit))
                {
                    throw new ArgumentException("unit", string.Format(
                        @"Тип единицы измерения {0} не является допустимым для IIfcPhysicalQuantity. Он должен быть экземпялором или наследником IfcNamedUnit.",
                        unit.GetType().Name));
                }
                if (!Owner.Project.DefaultUnits.Contains(unit))
                    quan.Unit = unit.Native as IIfcNamedUnit;
            }
            // The replacement is appended at the end, so a replaced quantity moves to the last
            // position in Quantities.
            quan.Name = quantityName;
            Native.Quantities.Add(quan);
            return new SingleValueQuantity(this, quan);
        }

        internal override void RemoveProperty(AbstractProperty property)
        {
            Native.Quantities.Remove(property.Native as IIfcPhysicalQuantity);
        }
        /// <summary>
        /// Only the first quantity with a matching name is removed; a missing name does nothing.
        /// </summary>
        private void RemoveProperty(string propertyName)
        {
            var prop = Native.Quantities.FirstOrDefault(a => a.Name == propertyName);
            if (prop != null)
            {
                Native.Quantities.Remove(prop);
            }
        }

        /// <summary>
        /// Types are compared for exact equality, so a subclass of a measure type is not matched
        /// and throws ApplicationException.
        /// </summary>
        internal static XbimQuantityTypeEnum GetPhysicalSimpleQuantityType(Type propertyType)
        {
            if (propertyType == typeof(IfcAreaMeasure))
            {
                return XbimQuantityTypeEnum.AREA;
            }
            else if (propertyType == typeof(IfcCountMeasure))
            {
                return XbimQuantityTypeEnum.COUNT;
            }
            else if (propertyType == typeof(IfcLengthMeasure))
            {
                return XbimQuantityTypeEnum.LENGTH;
            }
            else if (propertyType == typeof(IfcTimeMeasure))
            {
                return XbimQuantityTypeEnum.TIME;
            }
            else if (propertyType == typeof(IfcVolumeMeasure))
            {
                return XbimQuantityTypeEnum.VOLUME;
            }
            else if (propertyType == typeof(IfcMassMeasure)) // Используем IfcMassMeasure, потому что IfcQuantityWeight - депрекейтед, используйте IfcQuantityMass
            {
                return XbimQuantityTypeEnum.WEIGHT;
            }
            else {
                throw new ApplicationException(String.Format("Неверный тип значения наследника IIfcPhysicalSimpleQuantity:{0}", 
                    propertyType.ToString()));
            }
        }
        public override IEnumerator<AbstractProperty> GetEnumerator()
        {
            return new QuantityEnumerator(this);
        }
    }
    /// <summary>
    /// Forwards MoveNext, Reset and Dispose to the native enumerator and builds a new wrapper on
    /// each read of Current. For a complex quantity it walks HasQuantities and attaches the
    /// wrappers to the containing QuantitySet.
    /// </summary>
    internal class QuantityEnumerator : IEnumerator<AbstractProperty>
    {
        private IEnumerator<IIfcPhysicalQuantity> _enumerator;
        private Root _owner;

        public QuantityEnumerator(QuantitySet owner)
        {
            _enumerator = owner.Native.Quantities.GetEnumerator();
            _owner = owner;
        }
        public QuantityEnumerator(ComplexQuantityProperty owner)
        {
            _enumerator = owner.Native.HasQuantities.GetEnumerator();
            _owner = owner;
        }

        public AbstractProperty Current
        {
            get
            {
                if (_owner is QuantitySet)
                    return QuantitySet.CreateAbstractPropertyFrom(
                        _owner as QuantitySet, _enumerator.Current);
                if (_owner is ComplexQuantityProperty)
                    return QuantitySet.CreateAbstractPropertyFrom(
                        (_owner as ComplexQuantityProperty).PropertySet as QuantitySet, _enumerator.Current);
                throw new InvalidOperationException(
                    string.Format("Родитель QuantityEnumerator'а имеет неверный тип {0}.", _owner.GetType()));
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }
        public void Dispose()
        {
            _enumerator.Dispose();
        }

        public void Reset()
        {
            _enumerator.Reset();
        }

        public bool MoveNext()
        {
            return _enumerator.MoveNext();
        }
    }
}
