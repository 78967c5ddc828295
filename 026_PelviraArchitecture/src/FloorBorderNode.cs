/*
 * Represents a drawing frame (McFormat) and drives placement of a floor plan's products inside it.
 * PlaceOnDrawingCore first places the frame through the base class. If the node was not set up
 * through Setup, it also places the format entity and moves FloorPlan.Origin by half the frame
 * size. It then places each product whose exact type is listed in SupportedArchTypes, in that
 * list's order. Frame settings are storey-synced, and DrawingName starts as the floor plan's name.
 */
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Узел рамки чертежа (форматки), содержит в себе свойства рамки чертежа
    /// </summary>
    internal class FloorBorderNode : ProductNodeBase
    {
        /// <summary>
        ///     Типы компонентов проекта, размещаемых внутри форматки
        /// </summary>
        private static readonly List<Type> SupportedArchTypes = new List<Type>
        {
            typeof (RoomNode),
            typeof (WallNode),
            typeof (DoorNode),
            typeof (WindowNode),
            typeof (ColumnNode),
            typeof (ContourNode),
            typeof (RoofNode),
            typeof (SlabNode),
            typeof (StairNode),
            typeof (AxisNode),
            typeof (IfcEntityNode)
        };

        public FloorBorderNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
            // The drawing name is copied from the floor plan at creation. Its key is then excluded
            // in SkippedInitMainNodePropertyNames.
            DrawingName = floorPlan.Name;
        }

        public FloorBorderNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }

        /// <summary>
        /// The Format value is read as object, so any non-null stored value counts as present.
        /// </summary>
        public bool HasFormatData
        {
            get
            {
                var format = GetProperty<object>("Format", null);
                return (format != null);
            }
        }

        public override McEntity CreateMcEntity()
        {
            return new McFormat();
        }

        public override Type GetMcEntityType()
        {
            return typeof (McFormat);
        }

        /// <summary>
        /// This adds DrawingName's storage key, "DrawingName1", to the list the base class returns.
        /// </summary>
        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var result = base.SkippedInitMainNodePropertyNames();
            result.Add("DrawingName1");
            return result;
        }

        public override BoundBlock GetBoundBlock()
        {
            return null;
        } //api у формата эту инфу не отдает

        /// <summary>
        ///     Вставка узла рамки чертежа на рабочую область чертежа (или блока)
        /// </summary>
        /// <returns>Возвращает истина, если вставка узла прошла успешно, иначе ложь</returns>
        protected override bool PlaceOnDrawingCore()
        {
            // The flag is read before base placement runs. When Setup has raised it, the format
            // placement and the origin update below are skipped.
            var syncFormatOwner = IsInitializedByObjectProperties;
            var entityPlaced = base.PlaceOnDrawingCore();
            if (!entityPlaced)
                return false;

            // The products are gathered once, before any of them is placed.
            var productsInsideFormat = GetProductsToPlaceInsideFormat();
            if (!syncFormatOwner)
            {
                var dbEntity = DbEntity;
                if (dbEntity == null)
                    return false;

                var format = (dbEntity.Entity) as McFormat;
                if (format == null)
                    return false;

                var formatInfo = format.GetClient();
                var scale = format.DbEntity.Scale;
                // The offset is half the frame size, scaled. For example, SizeByX 420, SizeByY 297
                // and scale 2 give (420, 297, 0), which is added to format.Origin to form
                // FloorPlan.Origin.
                var displacement = new Vector3d(formatInfo.SizeByX*0.5*scale, formatInfo.SizeByY*0.5*scale, 0);
                if (format.PlaceObject(McEntity.PlaceFlags.Normal) == hresult.s_Ok)
                {
                    FloorPlan.Origin = format.Origin + displacement;
                    format.DbEntity.UpdateProjectData();
                }
                else
                {
                    // If placing the format fails, its entity is erased and the method returns
                    // false before any product is placed.
                    format.DbEntity.Erase();
                    return false;
                }
            }
            // Looping over the types on the outside groups placement by type in list order. The
            // inner IsInstanceOfType filter only narrows the already exact-type-matched set.
            foreach (var supportedArchType in SupportedArchTypes)
            {
                foreach (var product in productsInsideFormat.Where(o => supportedArchType.IsInstanceOfType(o)))
                {
                    product.PlaceOnDrawing();
                }
            }
            return true;
        }

        /// <summary>
        /// This compares product.GetType() against the list, so it matches exact types only.
        /// </summary>
        private ProductNodeBase[] GetProductsToPlaceInsideFormat()
        {
            var supportedObjToPlace = FloorPlan.GetProducts()
                .Where(product => SupportedArchTypes.Contains(product.GetType())).ToArray();
            return supportedObjToPlace;
        }

        #region Properties

        public Point3d Origin
        {
            get { return GetStoreySyncedProperty("Origin", new Point3d()); }
            set { SetStoreySyncedProperty("Origin", value); }
        }

        /// <summary>
        /// This is Origin negated; for example, Origin (10, 20, 0) gives the vector (-10, -20, 0).
        /// </summary>
        public Vector3d Displacement
        {
            get { return Origin.GetAsVector().Negate(); }
        }

        public McFormat.FormatSize Format
        {
            get { return GetStoreySyncedProperty<McFormat.FormatSize>("Format"); }
            set { SetStoreySyncedProperty("Format", value); }
        }

        public bool IsHorizontal
        {
            get { return GetStoreySyncedProperty<bool>("Orientation"); }
            set { SetStoreySyncedProperty("Orientation", value); }
        }

        public int Multiplicity
        {
            get { return GetStoreySyncedProperty<int>("Multiplicity"); }
            set { SetStoreySyncedProperty("Multiplicity", value); }
        }

        public double Scale
        {
            get { return GetStoreySyncedProperty<double>("Scale"); }
            set { SetStoreySyncedProperty("Scale", value); }
        }

        /// <summary>
        /// The value is stored under the key "DrawingName1" and defaults to an empty string.
        /// </summary>
        public string DrawingName
        {
            get { return GetStoreySyncedProperty("DrawingName1", String.Empty); }
            set { SetStoreySyncedProperty("DrawingName1", value); }
        }

        #endregion

        #region Setup

        /// <summary>
        /// All five frame settings are written first, then the flag is raised. That flag makes
        /// PlaceOnDrawingCore skip its own format placement and origin change.
        /// </summary>
        public void Setup(Point3d formatOrigin, McFormat.FormatSize formatSize, bool isHorizontalFormat,
            int formatMultiplicity, double scale)
        {
            Origin = formatOrigin;
            Format = formatSize;
            IsHorizontal = isHorizontalFormat;
            Multiplicity = formatMultiplicity;
            Scale = scale;
            IsInitializedByObjectProperties = true;
        }

        #endregion
    }
}
