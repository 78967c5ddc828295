/*
 * Represents a wall on a storey plan. Its axis geometry (start, end, arc flag and bulge), bearing
 * type, justification and axis offset are stored on the linked position node. Height, width
 * (exposed as Thickness) and contour loops are object properties of the wall node itself. The wall
 * appears on the drawing as an McPTWall, and its openings are found by scanning the storey plan
 * for wall objects whose ParentWall is this wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Multicad.CustomNamespace;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Architecture.Utilities.PersistentProperties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture {
    internal class WallNode : MaterialObjectNode, IWall {
        public WallNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository) {
        }

        public WallNode(FloorPlanNodeBase owner)
            : base(owner) {
        }

        public override StoreyObjectCategory StyleCategory {
            // Unlike axes, walls accept styles of the Wall category through the base Style setter.
            get { return StoreyObjectCategory.Wall; }
        }

        public bool IsArc {
            get { return GetPosObjProperty<bool>("is_arc"); }
            set { SetPosObjProperty("is_arc", value); }
        }

        public Point3d StartPoint {
            get { return GetPosObjProperty<Point3d>("Start point"); }
            set { SetPosObjProperty("Start point", value); }
        }

        public Point3d EndPoint {
            get { return GetPosObjProperty<Point3d>("End point"); }
            set { SetPosObjProperty("End point", value); }
        }

        public double Height {
            get { return GetObjProperty<double>("Height"); }
            set { SetObjProperty("Height", value); }
        }

        public double Bulge {
            // Bulge is stored alongside IsArc on the position node; both are plain values, and
            // neither property checks the other.
            get { return GetPosObjProperty<double>("bulge"); }
            set { SetPosObjProperty("bulge", value); }
        }

        public IEnumerable<LocationLoops> Contours {
            // Contours are serialized into a single string property through ArchitectAdapter, and
            // GetBoundBlock derives the extent from them.
            get { return ArchitectAdapter.RestoreLoops(GetObjProperty<string>("loops")); }
            set { SetObjProperty("loops", ArchitectAdapter.StoreLoops(value)); }
        }

        public WallType BearingType {
            get { return GetPosObjProperty<WallType>("Type"); }
            set { SetPosObjProperty("Type", value); }
        }

        public double OffsetFromCenter {
            get { return GetPosObjProperty<double>("axis_offset"); }
            set { SetPosObjProperty("axis_offset", value); }
        }

        public McPTWall.WallJusttify AxisJustify {
            get { return GetPosObjProperty<McPTWall.WallJusttify>("Justify"); }
            set { SetPosObjProperty("Justify", value); }
        }

        #region Владение объектом

        protected sealed override string GetEntityThicknessPropertyName() {
            // The Thickness property of MaterialObjectNode reads and writes this Width object
            // property.
            return "Width";
        }
        public McPTWall Entity {
            get {
                // Returns null when the node has no drawing object or when that object is not an
                // McPTWall.
                var dbEntity = DbEntity;
                if (dbEntity == null)
                    return null;
                return dbEntity.Entity as McPTWall;
            }
        }

        #endregion

        public IEnumerable<WallObjectNode> GetWallObjects() {
            // Scans every wall object on the storey plan and returns the matches as a list.
            // StoreyPlan must resolve, because the call goes through it directly.
            return StoreyPlan.GetPlanObjects<WallObjectNode>()
                .Where(wallObj => Equals(wallObj.ParentWall, this))
                .ToList();
        }


        public override McEntity CreateMcEntity() {
            return new McPTWall();
        }

        public override Type GetMcEntityType() {
            return typeof(McPTWall);
        }

        protected override List<string> SkippedInitMainNodePropertyNames() {
            var result = base.SkippedInitMainNodePropertyNames();
            // Height is skipped in the first entity-to-node synchronization after SetObject, so
            // the node's stored height is not replaced by the new entity's value.
            result.Add("Height");
            return result;
        }

        #region Ограничивающий объем

        public override BoundBlock GetBoundBlock() {
            return Contours.GetBoundBlock();
        }

        #endregion
    }
}
