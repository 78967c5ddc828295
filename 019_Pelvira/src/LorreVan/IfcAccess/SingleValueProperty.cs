using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using LorreVan.Units;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Свойство элемента модели.
    /// </summary>
    /// <remarks>
    /// Данный класс применяется, когда свойство имеет только одно значение и может задаваться только
    /// с одной единицей измерения.
    /// </remarks>
    internal sealed class SingleValueProperty : SimpleProperty
    {
        internal SingleValueProperty(PropertySet parentPropertySet, IIfcPropertySingleValue ifc)
            : base(parentPropertySet, ifc)
        { }

        /// <summary>
        /// Нативный объект этого свойства.
        /// </summary>
        internal IIfcPropertySingleValue Native
        {
            get { return _NativeIfcObject as IIfcPropertySingleValue; }
        }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public override IIfcValue Value
        {
            get { return Native.NominalValue; }
            // The value is written straight into NominalValue, with no check against the current
            // unit.
            internal set { Native.NominalValue = value; }
        }

        /// <summary>
        /// Единица измерения свойства.
        /// </summary>
        public override UnitOfMeasure Unit
        {
            get
            {
                // A unit set explicitly on the IFC property wins. Otherwise the project's default
                // unit for the value's type is used, so null comes back only when neither exists.
                UnitOfMeasure result = Native.Unit != null ? new UnitOfMeasure(Model, Native.Unit) : null;
                if (result == null)
                {
                    result = Model.Project.DefaultUnits.GetDefaultProjectUnitFor(this.Value);
                }
                return result;
            }
            // The value must not be null, since its native unit is written directly onto the IFC
            // property.
            internal set { Native.Unit = value.Native; }
        }

        #region AbstractProperty override

        /// <summary>
        /// Название свойства.
        /// </summary>
        public override string Name
        {
            get { return Native.Name; }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }

        #endregion

    }
}
