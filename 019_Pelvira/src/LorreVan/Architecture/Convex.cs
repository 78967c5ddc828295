using LorreVan.Architecture;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    using System.Linq;
    using Pelvira.Geometry;
    using LorreVan.Internal;

    /// <inheritdoc cref="ElementModifier" />
    /// <summary>
    /// Выступ.
    /// </summary>
    public class Convex : ElementModifier
    {
        /// <inheritdoc />
        // ReSharper disable once SuggestBaseTypeForParameter
        internal Convex(Model model, IIfcProjectionElement ifc) : base(model, ifc)
        {
        }


        /// <summary>
        /// The box is centred in the depth and size1 directions: depth 10 puts it from -5 to 5. In
        /// the other direction it is offset by half of size2.
        /// </summary>
        internal Convex(Model model, MaterialElement parent, double size1, double size2, double depth, Location location)
            : base(model, parent, location)
        {
            try
            {
                Native.Representation = IfcCreator.ProductDefinitionShape(model);
                Native.Representation.Representations.Add(IfcCreator.CreateBodyRepresentation(model,
                IfcCreator.ExtrudedAreaSolidRect(model, depth, size1, size2, 0, -depth / 2.0, size2 / 2.0,
                    new Vector3d(1, 0, 0), new Vector3d(0, 1, 0))));

                // The link to the parent element is made after the geometry exists. Errors are not
                // cancelled here; only the change is finished.
                model.RelationHelper.ProjectElement(parent, this);
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// The actual IFC object.
        /// </summary>
        internal IIfcProjectionElement Native => base.Native as IIfcProjectionElement;

        /// <inheritdoc />
        protected override IPersistEntity CreateIfcEntity(Create factory) =>
            factory.ProjectionElement(_ => { });


        /// <summary>
        /// Базовый конструктивный объект, к которому относится выступ.
        /// </summary>
        public override MaterialElement ModifiedBuildingElement
        {
            get
            {
                var relProjectsElement = Model.RelationHelper.ProjectsElement(this).FirstOrDefault();
                return relProjectsElement != null ? Model.Objects(relProjectsElement.RelatingElement) as MaterialElement : null;
            }
        }
        
        /// <summary>
        /// Уничтожает объект и его подобъекты. Вызывается в результате вызова <see cref="BaseObject.Delete" />.
        /// </summary>
        protected override void DeleteCore()
        {
            // Удаление связей выступа с конструктивным элементом.
            Model.RelationHelper.Delete(Native.ProjectsElements);
            // The relation to the modified element is removed before the base deletion, so that no
            // dangling relation is left.
            base.DeleteCore();
        }
    }
}
