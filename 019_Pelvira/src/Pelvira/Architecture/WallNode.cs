/*
 * Describes a wall as a straight or arc segment between two points. Bulge, bearing type, axis
 * offset and justification are building-synced through the position. Height, width and outline
 * loops are storey-synced. Loops are stored as a string converted by ArchitectureProjectAdapter,
 * and the bounding box comes from them. Height is left out of entity-to-node sync once the node
 * holds its own value, so each storey copy can keep its own height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class WallNode : MaterialProductNode
    {
        public WallNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        public WallNode(FloorPlanNodeBase owner)
            : base(owner)
        {
        }

        #region Public members

        /// <summary>
        /// With category Wall, ProductNodeBase.Style accepts only styles of the Wall category.
        /// </summary>
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Wall; }
        }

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

        public double Bulge
        {
            get { return GetBuildingSyncedProperty<double>("bulge"); }
            set { SetBuildingSyncedProperty("bulge", value); }
        }

        public IEnumerable<LocationLoops> Contours
        {
            get
            {
                // Each read parses the stored string again. Changes to the returned loops reach
                // storage only through the setter.
                return  ArchitectureProjectAdapter.RestoreLoops(GetStoreySyncedProperty<string>("loops"));
            }
            set { SetStoreySyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value)); }
        }

        public WallType BearingType
        {
            get { return GetBuildingSyncedProperty<WallType>("Type"); }
            set { SetBuildingSyncedProperty("Type", value); }
        }

        public double OffsetFromCenter
        {
            get { return GetBuildingSyncedProperty<double>("axis_offset"); }
            set { SetBuildingSyncedProperty("axis_offset", value); }
        }

        /// <summary>
        /// Local axis justification.
        /// </summary>
        public WallJusttify AxisJustify
        {
            get { return  GetBuildingSyncedProperty<WallJusttify>("Justify"); }
            set { SetBuildingSyncedProperty("Justify", value); }
        }
        /// <summary>
        /// Толщина стены.
        /// </summary>
        protected sealed override string GetEntityThicknessPropertyName()
        {
            // The Thickness property of MaterialProductNode reads and writes this "Width"
            // property. The override is sealed, so subclasses cannot rename it.
            return "Width";
        }

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var names = base.SkippedInitMainNodePropertyNames();
            names.Add("Height");
            return names;
        }

        /// <summary>
        /// The box covers the stored outline loops, not the segment between StartPoint and
        /// EndPoint.
        /// </summary>
        public override Pelvira.Geometry.BoundBlock GetBoundBlock()
        {
            return Contours.GetBoundBlock();
        }
        #endregion
    }
}
