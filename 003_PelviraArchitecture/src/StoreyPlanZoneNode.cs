/*
 * Represents a drawing-format zone on a storey plan. The node stores the format's origin, size,
 * orientation, multiplicity and drawing name, and appears on the drawing as an McFormat.
 * PlaceOnDrawing first places the format through the base logic. If the zone was not set up
 * through Setup, it then positions the format with PlaceObject and moves the storey plan origin to
 * the format origin plus half the scaled format size. Finally it places every plan object of a
 * supported type, one type at a time in the list's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Reflection;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Представляет узел области плана, покрывающий конкретный формат и с объемным прямоугольником соответствующим
    /// начертательному прямоугольнику формата.
    /// </summary>
    internal class StoreyPlanZoneNode : StoreyObjectNode
    {

        public StoreyPlanZoneNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
            // A new zone takes its drawing name from the storey plan's name.
            // SkippedInitMainNodePropertyNames keeps the first synchronization from the new entity
            // from overwriting that name.
            DrawingName = storeyPlan.Name;
        }

        public StoreyPlanZoneNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        #region "Свойства C#"

        public override StoreyObjectCategory StyleCategory
        {
            get { return null; }
        }

        public bool HasFormatData {
            // True when a project property named Format holds any non-null value.
            get { return GetPrjProperty<object>("Format") != null; }
        }

        #endregion

        #region "Владение объектом"

        public override McEntity CreateMcEntity()
        {
            return new McFormat();
        }

        public override Type GetMcEntityType()
        {
            return typeof(McFormat);
        }

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var result = base.SkippedInitMainNodePropertyNames();
            // DrawingName1 is skipped only in the first entity-to-node synchronization after
            // SetObject, and later synchronizations copy it as usual.
            result.Add("DrawingName1");
            return result;
        }

        #endregion

        #region "Ограничивающий объем"

        public override BoundBlock GetBoundBlock()
        {
            // A zone reports no bounding block.
            return null;
        }

        #endregion

        #region Заполнение плана перечнем объекты, находящихся в формате



        public override void SetObject(McDbEntity dbEntity)
        {
            base.SetObject(dbEntity);
        }


        public override bool PlaceOnDrawing()
        {
            // The flag is read before base placement because SetObject, when reached, resets
            // IsInitializedByObjectProperties to false. For example, right after Setup the flag is
            // true here, so the format is not repositioned.
            var needToSetupZone = !IsInitializedByObjectProperties;

            if (!base.PlaceOnDrawing())
                return false;


            // The supported objects are gathered before the format is positioned and before any of
            // them is placed.
            var storeyPlanObjects = GetPlanObjectsToPlaceInsideFormat();
            if (needToSetupZone)
            {
                var dbEntity = DbEntity;
                if (dbEntity == null)
                    return false;

                var format = dbEntity.Entity as McFormat;
                if (format == null)
                    return false;

                var client = format.GetClient();
                var formatScale = format.DbEntity.Scale;
                // The offset is half the format's client size times the entity scale. For example,
                // a 420×297 client at scale 2 gives (420, 297, 0).
                var corrector = new Vector3d(
                    client.SizeByX * 0.5 * formatScale,
                    client.SizeByY * 0.5 * formatScale,
                    0.0);
                // A PlaceObject result of zero counts as success. The plan origin then becomes the
                // format origin plus the offset, and project data is saved from the entity.
                if (format.PlaceObject(McEntity.PlaceFlags.InsertDefault) == 0)
                {
                    StoreyPlan.Origin = format.Origin + corrector;
                    format.DbEntity.UpdateProjectData(ProjectDataUpdateDirection.Save);
                }
                else
                {
                    // On any other result, the format entity is erased and the zone reports
                    // failure, leaving the plan objects unplaced.
                    format.DbEntity.Erase();
                    return false;
                }
            }

            // Looping over types on the outside makes placement follow SupportedArchTypes: all
            // rooms first, then all walls, then doors, and so on. Base PlaceOnDrawing returns at
            // once for objects that are already placed.
            var supportedTypes = new List<Type>(SupportedArchTypes);
            foreach (var supportedType in supportedTypes)
            {
                foreach (var planObject in storeyPlanObjects.Where(o => supportedType.IsInstanceOfType(o)))
                {
                    planObject.PlaceOnDrawing();
                }
            }
            return true;
        }

        private StoreyObjectNode[] GetPlanObjectsToPlaceInsideFormat()
        {
            // Only exact runtime types match here, so a subclass of a listed type is excluded even
            // though IsInstanceOfType in the placement loop would accept it.
            var result = StoreyPlan.GetPlanObjects()
                .Where(planObject => SupportedArchTypes.Contains(planObject.GetType()))
                .ToArray();
            return result;
        }

        /// <summary>
        /// Instance field, so each zone holds its own list, and its order sets the placement order.
        /// </summary>
        private List<Type> SupportedArchTypes = new List<Type>()
        {
            typeof(RoomNode),
            typeof(WallNode),
            typeof(DoorNode),
            typeof(WindowNode),
            typeof(ColumnNode),
            typeof(RoofNode),
            typeof(SlabNode),
            typeof(StairNode),
            typeof(AxisNode),
            typeof(IfcEntityNode)
        };
        #endregion

        #region Объектная модель

        #region Свойства

        /// <summary>
        /// Точка вставки формата на чертеже.
        /// </summary>
        public Point3d Origin
        {
            get { return GetObjProperty("Origin", new Point3d()); }
            set { SetObjProperty("Origin", value); }
        }

        /// <summary>
        /// Вектор смещения координат от начала формата к его левому нижнему углу
        /// </summary>
        public Vector3d Displacement
        {
            // Negates the origin; for example, origin (100, 50, 0) gives (-100, -50, 0).
            get { return Origin.GetAsVector().Negate(); }
        }

        public McFormat.FormatSize Format
        {
            get { return GetObjProperty<McFormat.FormatSize>("Format"); }
            set { SetObjProperty("Format", value); }
        }

        public bool IsHorizontal
        {
            get { return GetObjProperty<bool>("Orientation"); }
            set { SetObjProperty("Orientation", value); }
        }

        public int Multiplicity
        {
            get { return GetObjProperty<int>("Multiplicity"); }
            set { SetObjProperty("Multiplicity", value); }
        }

        /// <summary>
        /// Текст номера чертежа записываемый в графу 10 штампа чертежа.
        /// </summary>
        public string DrawingName
        {
            // Stored under DrawingName1 and empty when unset.
            get { return GetObjProperty("DrawingName1", string.Empty); }
            set { SetObjProperty("DrawingName1", value); }
        }

        #endregion

        /// <summary>
        /// Настраивает все свойства узла "разметки процесса формирования документации". 
        /// </summary>
        /// <param name="formatOrigin"></param>
        /// <param name="formatSize"></param>
        /// <param name="formatIsHorizontal"></param>
        /// <param name="formatMultiplicity"></param>
        public void Setup(Point3d formatOrigin, McFormat.FormatSize formatSize,
            bool formatIsHorizontal, int formatMultiplicity)
        {
            // Sets the format properties and marks the zone as initialized, so the next
            // PlaceOnDrawing neither repositions the format nor moves the plan origin.
            Origin = formatOrigin;
            Format = formatSize;
            IsHorizontal = formatIsHorizontal;
            Multiplicity = formatMultiplicity;
            IsInitializedByObjectProperties = true;
        }
        #endregion
    }
}
