using System;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Свойство элемента модели.
    /// </summary>
    /// <remarks>
    /// Данный класс применяется, когда свойство задаётся таблицей пар значений-характеристик.
    /// </remarks>
    internal sealed class TableValueProperty : CompositeProperty
    {
        /// <summary>
        /// This wraps a table property of paired values. Its nested property set is not exposed.
        /// </summary>
        internal TableValueProperty(PropertySet parentPropertySet, IIfcPropertyTableValue ifc)
            : base(parentPropertySet, ifc)
        { }

        /// <summary>
        /// Нативный объект этого свойства.
        /// </summary>
        internal IIfcPropertyTableValue Native
        {
            get { return _NativeIfcObject as IIfcPropertyTableValue; }
        }

        #region AbstractProperty override

        public override PropertyNestedPropertySet NestedPropertySet
        {
            get { throw new NotImplementedException(); }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            // This creates an IfcPropertyTableValue with every attribute left unset.
            return factory.PropertyTableValue(ifc => {});
        }

        #endregion
    }
}
