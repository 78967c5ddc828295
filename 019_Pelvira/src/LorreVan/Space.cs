/*
 * Models an IFC space: a floor footprint extruded to a height and placed under a spatial parent,
 * with setters for classification properties and a lazily built boundary collection. The public
 * constructor validates the contour and builds the representation through CreateRepresentation and
 * SetRepresentation. It then sets the composition type from the parent and writes the IsExternal,
 * Height, Area and GrossPerimeter properties. Footprint falls back to the largest floor boundary
 * when the base class has none. Deletion removes covering and boundary relationships before the
 * base deletion runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.PropertyResource;
using Pelvira;

namespace LorreVan
{
    /// <summary>
    /// Граница пространства
    /// </summary>
    public class SpaceBoundaryParams
    {
        /// <summary>
        /// Ограничивающий элемент
        /// </summary>
        public readonly MaterialElement BoundingElement;
        /// <summary>
        /// Footprint границы пространства в плане
        /// </summary>
        public readonly Polyline3d Footprint;
        /// <summary>
        /// Окружение по другую сторону границы
        /// </summary>
        public readonly SpaceBoundaryOtherSideIs BoundaryEnvironment;
        /// <summary>
        /// Создает параметры границы пространства
        /// </summary>
        /// <param name="boundaryEnvironment">Окружение по другую сторону границы</param>
        /// <param name="boundingElement">Ограничивающий элемент</param>
        /// <param name="footprint">Footprint границы пространства в плане</param>
        public SpaceBoundaryParams(SpaceBoundaryOtherSideIs boundaryEnvironment, MaterialElement boundingElement, Polyline3d footprint)
        {
            BoundingElement = boundingElement;
            Footprint = footprint;
            BoundaryEnvironment = boundaryEnvironment;
        }
    }

    public class Space : SpatialZoneObject
    {
        /// <summary>
        /// Created on the first read of BoundedBy and kept for the life of this wrapper.
        /// </summary>
        private SpaceBoundaryCollection _boundaryCollection;

        internal Space(Model model, IIfcSpace ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Создает объект пространства в модели
        /// </summary>
        /// <param name="parent">Родительский объект</param>
        /// <param name="height">Высота потолка помещения (от уровня пола)</param>
        /// <param name="parentCsFootprint">Footprint пространства в плане в СК родительского объекта</param>
        /// <param name="location">Привязка нижней грани footprint в системе координат родительского объекта</param>
        /// <param name="number">Номер</param>
        /// <param name="name">Имя</param>
        /// <param name="isExternal">Расположение относительно внешней среды</param>
        public Space(SpatialZoneObject parent, double height, Contour parentCsFootprint, Location location, string number = null, string name = null, bool isExternal = false)
            : base(parent?.Model, location, parent)
        {
            try
            {
                // The checks run in order: a missing contour, a missing outer loop, an open outer
                // loop, then any open inner loop. Each throws before any representation is built,
                // and the catch cancels the change.
                if (parentCsFootprint is null)
                {
                    throw new ArgumentNullException("footprint", "Space contour should be provided.");
                }
                if (parentCsFootprint.Outer is null)
                {
                    throw new ArgumentException("Space outer contour should be provided.", "footprint");
                }
                if (!parentCsFootprint.Outer.IsClosed())
                {
                    throw new ArgumentException("Space outer contour should be closed.", "footprint");
                }
                if (parentCsFootprint.Inner.Any(contour => !contour.IsClosed()))
                {
                    throw new ArgumentException("All space inner contours should be closed.", "footprint");
                }

                // The parameters travel as an object through the virtual CreateRepresentation,
                // which accepts only this private type.
                var prerequisites = new DefaultSpaceRepresentationPrerequisites
                {
                    Height = height,
                    ParentCsFootprint = parentCsFootprint
                };
                // The representation is built before any property is written, so a geometry
                // failure throws before the properties are touched.
                CreateRepresentation(prerequisites);

                // This call can also modify the parent: a parent Space is switched to COMPLEX.
                SetCompositionType(parent);

                Properties["IsExternal"].SetValue(isExternal);
                Properties["Height"].SetValue(height);
                // Area and GrossPerimeter come from the outer contour only, so inner contours
                // don't reduce them. Example: a 6 by 4 outer rectangle gives an area of 24 and a
                // perimeter of 20, whatever holes it has.
                Properties["Area"].SetValue(parentCsFootprint.Outer.GetArea());
                Properties["GrossPerimeter"].SetValue(parentCsFootprint.Outer.Length);
                // Number and Name are set only when given, so null keeps whatever the native
                // entity already holds.
                if (number is not null)
                {
                    Number = number;
                }
                if (name is not null)
                {
                    Name = name;
                }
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

        internal IIfcSpace Native => _NativeIfcObject as IIfcSpace;

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Space(ifc => { });
        }

        /// <summary>
        /// Проставляет Свойства ПУЭ7 для Площадей помещений
        /// </summary>
        /// <param name="environmentType">Тип среды</param>
        /// <param name="explosionClass">Зона класса помещения по взрывоопасности</param>
        /// <param name="firesafetyClass">Зона класса помещения по пожароопасности</param>
        public void SetPUE7Properties(
            PUE7EnvironmentTypes? environmentType = null,
            PUE7ExplosiveZoneCategory? explosionClass = null,
            PUE7FlameableZoneCategory? firesafetyClass = null)
        {
            // Each argument left null keeps the existing property value. The stored text is the
            // enum's ToString result, not the Russian label from GetValueString.
            if (environmentType is not null)
                Properties["PUE7EnvironmentType"].SetValue(environmentType.Value.ToString());

            if (explosionClass is not null)
                Properties["PUE7ExplosiveZoneCategory"].SetValue(explosionClass.Value.ToString());

            if (firesafetyClass is not null)
                Properties["PUE7FlameableZoneCategory"].SetValue(firesafetyClass.Value.ToString());
        }

        /// <summary>
        /// Проставляет Свойства взывоопасной среды для Площадей помещений
        /// </summary>
        /// <param name="mixCategory">Категория взрывоопасного вещества</param>
        /// <param name="mixGroup">Группа взрывоопасного вещества</param>
        public void SetExplosiveMixProperties(
            ExplosiveMixCategory? mixCategory = null,
            ExplosiveMixGroup? mixGroup = null)
        {
            // As with the PUE7 setter, a null argument writes nothing.
            if (mixCategory is not null)
                Properties["ExplosiveMixCategory"].SetValue(mixCategory.Value.ToString());

            if (mixGroup is not null)
                Properties["ExplosiveMixGroup"].SetValue(mixGroup.Value.ToString());
        }

        /// <summary>
        /// Проставляет категорию помещения по НПБ 105-03
        /// </summary>
        /// <param name="category">Категория помещения</param>
        public void SetNPB105_03Properties(NPB105_03_SpaceCategory? category)
        {
            if (category is not null)
                Properties["NPB105-03Category"].SetValue(category.Value.ToString());
        }

        public override CoordinateAccessor Coordinates => new SpaceCoordinateAccessor(this);

        public SpaceBoundaryCollection BoundedBy
        {
            get => _boundaryCollection ??= new SpaceBoundaryCollection(this);
        }

        /// <summary>
        /// Footprint в плане пространства.
        /// </summary>
        public override Contour Footprint
        {
            get
            {
                var csFootprint = base.Footprint;
                if (csFootprint is not null) 
                    return csFootprint;

                // Only floor boundaries are candidates, and the one with the largest footprint
                // area wins. Example: floor boundaries of 12 and 30 give the one with 30. With no
                // floor boundary the result stays null.
                var planSpaceBoundaries = BoundedBy.Where(b => b.BoundaryType == SpaceBoundaryType.Floor);
                var basisBoundary = planSpaceBoundaries
                    .OrderByDescending(b => b.Footprint.Area).FirstOrDefault();
                if (basisBoundary is not null)
                    csFootprint = basisBoundary.Footprint;
                if (csFootprint is not null)
                    csFootprint = CoordinateConverter.FromLcsToSpatialParentCs(this, csFootprint);
                return csFootprint;
            }
        }

        public double Height
        {
            get
            {
                var property = this.Properties["Height"];
                // The bounding box Z size is converted from the project's default length unit into
                // the property's unit before being given to GetValue<double>, so both figures
                // share a unit.
                var postUnitValue = Units.UnitConverter.ConvertValue(BoundingBox.SizeByZ, Model.Project.DefaultUnits.DefaultLengthUnit, property.Unit);
                return property.GetValue<double>(postUnitValue);
            }
        }

        /// <summary>
        /// Each parent is looked up on every read through GetBuildingOf, GetSiteOf and GetStoreyOf;
        /// none is cached.
        /// </summary>
        public Building ParentBuilding => this.GetBuildingOf(); 

        public Site ParentSite => this.GetSiteOf();

        public Storey ParentStorey => this.GetStoreyOf();

        public void SetRepresentation(double height, Contour parentCsExternalContour)
        {
            try
            {
                // The parent-system contour is converted to local coordinates once, and the same
                // local contour feeds both the extruded body and the footprint representation.
                StartObjectChange("SetBody");
                var lcsExternal = CoordinateConverter.FromSpatialParentCsToLcs(this, parentCsExternalContour);
                SetExtrudedBodyRepresentation(height, lcsExternal);
                SetFootprintRepresentation(lcsExternal);
            }
            catch (Exception)
            {
                // A failure in the conversion or in either representation step cancels the change,
                // and the finally block still finishes it.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        protected override bool CreateRepresentation(object representationParameters)
        {
            // Any other parameter type returns false without touching the representation.
            if (!(representationParameters is DefaultSpaceRepresentationPrerequisites prerequisites))
                return false;
            SetRepresentation(prerequisites.Height, prerequisites.ParentCsFootprint);
            return true;
        }

        private void SetCompositionType(SpatialZoneObject parent)
        {
            // A space nested in a space is marked PARTIAL and its parent space becomes COMPLEX.
            // Under any other parent the space is an ELEMENT.
            switch (parent)
            {
                case Space:
                    Native.CompositionType = IfcElementCompositionEnum.PARTIAL;
                    parent.Native.CompositionType = IfcElementCompositionEnum.COMPLEX;
                    break;
                default:
                    Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
                    break;
            }
        }

        /// <summary>
        /// Удаление элемента.
        /// Перед удалением связей нужно удалить, иначе пространство лишится своей геометрии и будет неправомерно удалено.
        /// </summary>
        protected override void DeleteCore()
        {
            // The relationships are copied into a list first, so the loop doesn't enumerate
            // HasCoverings and BoundedBy while deletions change them.
            var relationships = new List<IIfcRelationship>();
            relationships.AddRange(Native.HasCoverings);
            relationships.AddRange(Native.BoundedBy);
            foreach (var relationship in relationships)
                Model.RelationHelper.Delete(relationship);

            base.DeleteCore();
        }

        private class DefaultSpaceRepresentationPrerequisites
        {
            /// <summary>
            /// Полигон пространство (в CS родительского пространства)
            /// </summary>
            public Contour ParentCsFootprint { get; set; }

            /// <summary>
            /// Высота
            /// </summary>
            public double Height { get; set; }
        }
    }
}
