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
    /// Свойство элемента модели, имеющее не составное значение.
    /// </summary>
    public abstract class SimpleProperty : AbstractProperty
    {
        /// <summary>
        /// The native object is typed as object because subclasses hold IFC entities, bare
        /// IIfcValue instances or plain enum values.
        /// </summary>
        internal SimpleProperty(AbstractPropertySet parentPropertySet, object ifc)
            : base(parentPropertySet, ifc)
        { }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public abstract IIfcValue Value { get; internal set; }

        /// <summary>
        /// Единица измерения свойства.
        /// </summary>
        public abstract UnitOfMeasure Unit { get; internal set; }
    }
}
