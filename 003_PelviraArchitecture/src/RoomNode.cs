/*
 * Stores a room's data as node properties. The contour loops are a serialized position property;
 * perimeter, description, number, border flag and height are object properties; the marker flag is
 * read through the project-property accessors. The node draws as an McRoom and has no style
 * category, and its bound box comes from the contours.
 */
using Pelvira.DataNodes;
using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.CustomEntities;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Nodes;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
	internal class RoomNode : StoreyObjectNode, ISpace, IProductContainer, IArchNodeWithProperties, IArchNode, ILongNameOwner
    {
        public RoomNode(IHierarchycalRepository nodeRepository) 
            : base(nodeRepository)
        {
        }

        public RoomNode(FloorPlanNodeBase floorPlan)
            : base(floorPlan)
        {
        }

        #region ISpace Members

        public IEnumerable<LocationLoops> Contours
        {
            // Unlike ColumnNode, the loops are stored as a position property here, and they are
            // parsed again from the string on every read.
            get { return ArchitectAdapter.RestoreLoops(GetPosObjProperty<string>("loops")); }
			set { SetPosObjProperty("loops", ArchitectAdapter.StoreLoops(value)); }
        }

        public double Perimeter
        {
            get { return GetObjProperty<double>("mc_perimeter"); }
            set { SetObjProperty("mc_perimeter", value); }
        }

		public string LongName
		{
			// A missing description or number is read as null rather than as an empty string.
			get { return GetObjProperty<string>("description", null); }
			set { SetObjProperty("description", value); }
		}

		public string Number
		{
			get { return GetObjProperty<string>("number", null); }
			set { SetObjProperty("number", value); }
		}

        #endregion

		#region IRoomCandidate Members

		public bool ShowBorder
		{
			get { return GetObjProperty<bool>("draw_boundary"); }
			set { SetObjProperty("draw_boundary", value); }
		}

		#endregion

		#region IRoomRunner Members

		public double Height
		{
			get { return GetObjProperty<double>("height"); }
			set { SetObjProperty("height", value); }
		}

		public bool ShowMarkers
		{
			// Read through GetPrjProperty rather than GetObjProperty, and false when unset.
			get { return GetPrjProperty<bool>("show_markers", false); }
			set { SetPrjProperty("show_markers", value); }
		}

        #endregion

        public override StoreyObjectCategory StyleCategory
        {
            get { return null; }
        }

        #region ArchNodeBase

        public override McEntity CreateMcEntity()
		{
			return new McRoom();
		}

		public override Type GetMcEntityType()
		{
			return typeof(McRoom);
		}
		#endregion

		protected override List<string> SkippedInitMainNodePropertyNames()
		{
			var result = base.SkippedInitMainNodePropertyNames();
			// Height is added to the names skipped by main-node initialization, in the same way
			// ColumnNode does for its height.
			result.Add("height");
			return result;
		}

        #region IBoundedObject Members

        public override BoundBlock GetBoundBlock()
        {
            // The bound box is derived from the contour loops.
            return Contours.GetBoundBlock();
        }

        #endregion
    }
}
