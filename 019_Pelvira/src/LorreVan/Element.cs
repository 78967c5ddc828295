using Pelvira.Geometry;
using LorreVan.Internal;
using LorreVan.Tools;
using LorreVan.Units;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc2x3;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Common.Metadata;

namespace LorreVan
{
    /// <summary>
    /// Класс, обобщающий сущности, находящиеся в пространственной иерахии модели, представляющие собой архитектурные элементы и оборудование: 
    /// <see cref="ArbitraryWall"/>, <see cref="Column"/>, <see cref="CurtainWall"/>, <see cref="Door"/>, <see cref="RectangularDuct"/>, <see cref="ElectricalCircuit"/>, 
    /// <see cref="IfcProxyObject"/> и другие объекты этой иерархии.
    /// <para>Сдержит ссылку на соотвествующие <see cref="IMassBuildingElement">конструктивный элемент</see> с архитектурной точки зрения: 
    /// <see cref="MaterialElement"/>, <see cref="RoutingElement"/> или какой-либо другой унаследованный от <see cref="IMassBuildingElement"/>.</para>
    /// </summary>
    public abstract class Element : MeasurableObject
    {
        internal Element(Model model, IIfcElement ifc) : base(model, ifc) { }

        internal Element(Model model) : base(model) { }

        internal Element(Model model, Location location, MeasurableObject parent) : base(model, location, parent) { }

        #region Implementation

        internal IIfcElement Native => _NativeIfcObject as IIfcElement;
        internal Xbim.Ifc2x3.ProductExtension.IfcElement Native2x3 => _NativeIfcObject as Xbim.Ifc2x3.ProductExtension.IfcElement;

        public override CoordinateAccessor Coordinates => new ElementCoordinateAccessor(this);

        #region IIfcElement

        /// <summary>
        /// Конструктивный или отделочный слой, из которого состоит элемент.
        /// </summary>
        public abstract MaterialElement ModifiedBuildingElement { get; }

        #endregion

        /// <summary>
        /// Родительский корпус.
        /// </summary>
        public Building ParentBuilding => SpatialHierahyAccessor.GetBuildingOf(this);
        /// <summary>
        /// Родительская строительная площадка.
        /// </summary>
        public Site ParentSite => SpatialHierahyAccessor.GetSiteOf(this);
        /// <summary>
        /// Родительский этаж.
        /// </summary>
        public Storey ParentStorey => SpatialHierahyAccessor.GetStoreyOf(this);
        /// <summary>
        /// Родительское помещение.
        /// </summary>
        /// <remarks>Соответствует пространственному элементу <see cref="Space"/>, 
        /// в который непосредственно включен данный элемент. Пространственный элемент <paramref name="Space"/> может быть непосредственно 
        /// включен только в один и только в один пространственный элемент <paramref name="Space"/>.</remarks>
        public Space ParentSpace => SpatialHierahyAccessor.GetSpaceOf(this);

        public double StoreyElevation
        {
            get
            {
                // A stored "ElevationFromFloor" value takes priority. Otherwise the
                // storey-relative Z is converted into that property's unit, and 0 is returned when
                // there is no storey position.
                var elevation = Properties["ElevationFromFloor"];

                if(elevation.TryGetValue(out double value))
                    return value;
                else
                {
                    if (Coordinates.TryGetStoreyPosition(out Location storyCoords))
                        value = UnitConverter.ConvertValue(storyCoords.Origin.Z, Model.Project.DefaultUnits.DefaultLengthUnit, elevation.Unit);
                    else value = 0;
                    return value;
                }
            }
        }

        protected override void DeleteCore()
        {
            // Spatial containment and reference links are detached through adapters, while the
            // other relations below are deleted outright; this all runs before base.DeleteCore so
            // the links can still be reached from Native.
            var relations = new List<IRelated<IIfcElement>>();
            foreach (var structure in Native.ReferencedInStructures)
                relations.Add(new RelReferencedInSpatialStructureAdapter(structure));
            foreach (var structure in Native.ContainedInStructure)
                relations.Add(new RelContainedInSpatialStructureAdapter(structure));
            foreach (var relation in relations)
                Model.RelationHelper.RemoveFromRel(relation, Native);

            var rels = new List<IIfcRelationship>();
            // HasStructuralMember exists only in the Ifc2x3 schema, so it is gathered only when
            // the entity is an Ifc2x3 element.
            var e2x3 = this.Native2x3;
            if(e2x3 != null)
                rels.AddRange(e2x3.HasStructuralMember);
            rels.AddRange(Native.FillsVoids);
            rels.AddRange(Native.ConnectedTo);
            rels.AddRange(Native.IsInterferedByElements);
            rels.AddRange(Native.InterferesElements);
            rels.AddRange(Native.HasCoverings);
            rels.AddRange(Native.IsConnectionRealization);
            // Removes this element's space boundary relations, so SpaceBoundary objects that point
            // to it lose their element.
            rels.AddRange(Native.ProvidesBoundaries);
            rels.AddRange(Native.ConnectedFrom);
            foreach (var rel in rels)
                Model.RelationHelper.Delete(rel);
            
            base.DeleteCore();
        }

        #endregion //


    }
}
