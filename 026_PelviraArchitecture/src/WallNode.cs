/*
 * A wall node that is created on the drawing as an McPTWall. Its start and end points, bulge, arc
 * flag, type, axis offset and justification are building-synced. Height and contour loops are
 * storey-synced, and thickness is stored under "Width". Entity gives typed access to the placed
 * wall, GetWallObjects finds WallObjectNode products whose ParentWall is this wall, and the bounds
 * come from the stored contours.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>
    ///     Класс узла стены проекта
    /// </summary>
    /// <remarks>
    ///     Узел стены вставляет в текущий чертеж(или чертеж блока) объект стены
    ///     библиотеки SellaTor (<see cref="McPTWall"/>)
    /// </remarks>
    internal class WallNode : MaterialProductNode
    {
        public WallNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public WallNode(FloorPlanNodeBase owner) : base(owner)
        {
        }

        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Wall; }
        }

        #region Properties

        public bool IsArc
        {
            get { return GetBuildingSyncedProperty<bool>("is_arc"); }
            set { SetBuildingSyncedProperty("is_arc", value); }
        }

        public Point3d StartPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("Start point"); }
            set { SetBuildingSyncedProperty("Start point", value); }
        }

        public Point3d EndPoint
        {
            get { return GetBuildingSyncedProperty<Point3d>("End point"); }
            set { SetBuildingSyncedProperty("End point", value); }
        }

        public double Height
        {
            get { return GetStoreySyncedProperty<double>("Height"); }
            set { SetStoreySyncedProperty("Height", value); }
        }

        /// <summary>
        /// The bulge is stored alongside IsArc. Nothing in this class derives either value from the
        /// other.
        /// </summary>
        public double Bulge
        {
            get { return GetBuildingSyncedProperty<double>("bulge"); }
            set { SetBuildingSyncedProperty("bulge", value); }
        }

        /// <summary>
        /// Unlike a slab's single outline, a wall keeps a list of loops, and that list is
        /// storey-synced.
        /// </summary>
        public IEnumerable<LocationLoops> Contours
        {
            get { return ArchitectureProjectAdapter.RestoreLoops(GetStoreySyncedProperty<string>("loops")); }
            set { SetStoreySyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value)); }
        }

        public WallType BearingType
        {
            get { return GetBuildingSyncedProperty<WallType>("Type"); }
            set { SetBuildingSyncedProperty("Type", value); }
        }

        public double OffsetFromCenter
        {
            get
            {
                return GetBuildingSyncedProperty<double>("axis_offset");
            }
            set
            {
                SetBuildingSyncedProperty("axis_offset", value);
            }
        }

        public McPTWall.WallJusttify AxisJustify
        {
            get { return GetBuildingSyncedProperty<McPTWall.WallJusttify>("Justify"); }
            set { SetBuildingSyncedProperty("Justify", value); }
        }

        #endregion

        #region MaterialProductNode (implementation)

        /// <summary>
        /// Returning "Width" makes the inherited Thickness property read and write the wall's width
        /// key.
        /// </summary>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            return "Width";
        }

        #endregion

        #region Methods

        public McPTWall Entity
        {
            get
            {
                var dbEntity = DbEntity;
                // The result is null when the node has no placed entity, or when that entity is
                // not an McPTWall.
                return dbEntity == null ? null : (dbEntity.Entity) as McPTWall;
            }
        }

        public IEnumerable<WallObjectNode> GetWallObjects()
        {
            // Wall objects are matched with Equals against this node, and the result is copied to
            // a list.
            return
                FloorPlan.GetProducts<WallObjectNode>().Where(wallObject => Equals(wallObject.ParentWall, this)).ToList();
        }

        #endregion

        #region abstract (implementation)

        public override McEntity CreateMcEntity()
        {
            return new McPTWall();
        }

        public override System.Type GetMcEntityType()
        {
            return typeof (McPTWall);
        }

        #endregion

        #region Overrides

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            // Height is added to the base list of skipped property names.
            var result = base.SkippedInitMainNodePropertyNames();
            result.Add("Height");
            return result;
        }

        public override BoundBlock GetBoundBlock()
        {
            // The bounds come from the stored contour loops, not from StartPoint and EndPoint.
            return Contours.GetBoundBlock();
        }

        #endregion
    }
}
