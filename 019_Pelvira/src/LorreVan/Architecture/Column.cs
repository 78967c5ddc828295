using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    /// <inheritdoc cref="ArchitectureElement" />
    /// <summary>
    /// Колонна.
    /// </summary>
    public class Column : ArchitectureElement
    {
        /// <inheritdoc />
        // ReSharper disable once SuggestBaseTypeForParameter
        internal Column(Model model, IIfcColumn ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создает новую колонну и добавляет ее к zone.
        /// </summary>
        /// <param name="model">Модель, в которой создается объект.</param>
        /// <param name="parentZone">Пространство, которому принадлежит колонна.</param>
        /// <param name="materials">Материал колонны.</param>
        /// <param name="parentCsFootprint">Контур основания колонны в СК родительского пространства.</param>
        /// <param name="height">Высота колонны.</param>
        /// <param name="location">Расположение колонны. Точка локальной системы координат колонны.</param>
        /// <param name="xAxisDirection">Горизонтальная проекция оси X из геометрического представления колонны.</param>
        /// <param name="template">Тип колонны.</param>
        /// <exception cref="ArgumentNullException">Если <paramref name="parentCsFootprint"/> является <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">Если <paramref name="parentCsFootprint"/> не является замкнутым .</exception>
        public Column(Model model, SpatialZoneObject parentZone, MaterialList materials, Contour parentCsFootprint, double height,
            Point3d location, Vector3d xAxisDirection, ColumnType template = null)
            : base(model, new Location(location, xAxisDirection), parentZone, template)
        {
            // Validation runs inside the change, so a bad footprint cancels the element creation
            // already begun by the base constructor.
            try
            {
                if (parentCsFootprint == null)
                    throw new ArgumentNullException("footprint");
                // Only the outer loop is checked for closure; inner loops are not.
                if (!parentCsFootprint.Outer.IsClosed())
                    throw new ArgumentException("Footprint should be a closed curve.", "footprint");
                
                // Materials are associated before geometry is set.
                model.RelationHelper.AssociateMaterial(this, materials);

                SetRepresentation(height, parentCsFootprint);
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

        /// <summary>
        /// Создает новую колонну и добавляет ее к zone.
        /// </summary>
        /// <param name="model">Модель, в которой создается объект.</param>
        /// <param name="parentZone">Пространство, которому принадлежит колонна.</param>
        /// <param name="location">Расположение колонны.</param>
        /// <param name="xAxisDirection">Горизонтальная проекция оси X колонны.</param>
        /// <param name="representations">Представления колонны.</param>
        public Column(Model model, SpatialZoneObject parentZone, Point3d location, Vector3d xAxisDirection,
            IEnumerable<IIfcRepresentation> representations)
            : base(model, new Location(location, xAxisDirection), parentZone)
        {
            // The given representations are wrapped as they are, with no footprint conversion.
            // This is unlike the footprint constructor.
            try
            {
                Native.Representation = IfcCreator.ProductDefinitionShape(model, representations);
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

        /// <summary>
        /// Собственно объект IFC.
        /// </summary>
        internal IIfcColumn Native => _NativeIfcObject as IIfcColumn;

        /// <summary>
        /// Объект и его шаблон (тип).
        /// </summary>
        protected IIfcColumnType Template => base.Template as IIfcColumnType;

        /// <summary>
        /// Тип колонны.
        /// </summary>
        public ColumnType DefiningType
        {
            get
            {
                var tmpl = Template;
                if (tmpl == null)
                    return null;

                // Each read wraps the native type in a new ColumnType instance.
                return new ColumnType(Model, tmpl);
            }
            set { SetTemplate(value); }
        }

        /// <summary>
        /// Геометрические размеры колонны.
        /// </summary>
        public Point3d Size => LocalSize;

        /// <inheritdoc />
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Column(_ => { });
        }

        /// <summary>
        /// Установка параметров для тела колонны.
        /// </summary>
        /// <param name="height">Высота колонны.</param>
        /// <param name="parentCsFootprint">Контур основания колонны в СК родительского пространства.</param>
        public void SetRepresentation(double height, Contour parentCsFootprint)
        {
            // The footprint is converted to local coordinates once and shared by the body and the
            // footprint representation, so the two stay consistent.
            try
            {
                StartObjectChange("SetBody");
                var lcsFootprint = CoordinateConverter.FromSpatialParentCsToLcs(this, parentCsFootprint);
                // The body is extruded by the height from the local footprint; the remaining
                // arguments are left null.
                SetExtrudedBodyRepresentation(height, lcsFootprint, null, null);
                SetFootprintRepresentation(lcsFootprint);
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

        /// <summary>
        /// Возвращает тело колонны, заданное выдавливанием, или <see langword="null" />, если его нет.
        /// </summary>
        public ExtrudedArea GetExtrudedAreaSolidBody()
        {
            // Returns null when the column has no extruded solid body, for example when it was
            // built from arbitrary representations.
            var body = Representation.GetExtrudedSolidBody(this);
            if (body != null)
            {
                return GeometryConverter.ConvertToMc(body);
            }

            return null;
        }
    }
}
