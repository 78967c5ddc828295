using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.IfcAccess
{
    /// <summary>
    /// Свойство элемента модели.
    /// </summary>
    /// <remarks>
    /// Данный класс применяется, когда свойство является ссылкой на сущность модели.
    /// </remarks>
    internal sealed class ReferenceValueProperty : AbstractProperty
    {
        /// <summary>
        /// This wraps an IIfcPropertyReferenceValue owned by a property set. Only its name is
        /// exposed, with no value or unit.
        /// </summary>
        internal ReferenceValueProperty(PropertySet parentPropertySet, IIfcPropertyReferenceValue ifc)
            : base(parentPropertySet, ifc)
        { }

        /// <summary>
        /// Нативный объект этого свойства.
        /// </summary>
        internal IIfcPropertyReferenceValue Native
        {
            get { return _NativeIfcObject as IIfcPropertyReferenceValue; }
        }

        /// <summary>
        /// Название свойства.
        /// </summary>
        public override string Name
        {
            // The cast to IIfcProperty reaches the Name declared on that interface.
            get { return Native.Name; }
        }

        #region AbstractProperty override

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return null;
        }

        #endregion
    }
}
