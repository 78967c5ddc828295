using LorreVan.Units;
using System;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Свойство элемента модели.
    /// </summary>
    /// <remarks>
    /// Данный класс применяется, когда свойство имеет только значение передставленное без
    /// дополнительных свойств или множеств.
    /// </remarks>
    public sealed class RawValueProperty : SimpleProperty
    {
        /// <summary>
        /// The raw IIfcValue carries no name of its own, so the name is passed in here. The common
        /// code that builds property wrappers needs one to address this property.
        /// </summary>
        internal RawValueProperty(AbstractPropertySet owner, IIfcValue ifc, string name)
            : base(owner, ifc)
        { Name = name; }

        /// <summary>
        /// Нативный объект этого свойства.
        /// </summary>
        internal IIfcValue Native
        {
            // This is null when the wrapped object is not an IIfcValue.
            get { return _NativeIfcObject as IIfcValue; }
        }

        /// <summary>
        /// Название свойства.
        /// </summary>
        /// <remarks>
        /// Хоть свойство и не имеет явного назания, для работы общего алгоритма создания оболочек
        /// свойств, такое название необходимо именно для этого свойства.
        /// </remarks>
        public override string Name { get; internal set; }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public override IIfcValue Value
        {
            get { return Native; }
            internal set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Единица измерения свойства.
        /// </summary>
        public override UnitOfMeasure Unit
        {
            get
            {
                // No unit is stored with a raw value. Each read looks it up among the project's
                // default units by the value's measure type.
                return Model.Project.DefaultUnits.GetDefaultProjectUnitFor(this.Value);
            }
            internal set { throw new InvalidOperationException("Нельзя установить единицу измерения для данного свойства, т.к. она автоматически выбирается среди стандартных единиц измерения проекта."); }
        }

        #region AbstractProperty override

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }

        #endregion
    }
}
