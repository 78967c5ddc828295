/*
 * Describes a room as a product node with an outline, perimeter, number, long name, height and
 * display flags, stored as node properties. The outline loops use the building-synced accessors
 * and are stored as one string. Most other values use the storey-synced accessors. ShowMarkers
 * uses the plain node property. The drawing entity is McRoom, and the bounds come from the
 * outline.
 */
using System;
using System.Collections.Generic;
using Pelvira.Symbols;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>Помещение</summary>
	internal class RoomNode : ProductNodeBase, ILongNameOwner
    {
        public RoomNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public RoomNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

		#region IMcObject
		/// <inheritdoc />
		public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }
		#endregion

		/// <summary>
		/// The contours.
		/// </summary>
		public IEnumerable<LocationLoops> Contours
        {
            // Unlike the column, the room's loops use the building-synced accessors. They are
            // stored as one string, built by StoreLoops and read back by RestoreLoops.
            get { return ArchitectureProjectAdapter.RestoreLoops(GetBuildingSyncedProperty<string>("loops")); }
            set { SetBuildingSyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value)); }
        }
		/// <summary>
		/// The perimeter.
		/// </summary>
		public double Perimeter
        {
            get { return GetStoreySyncedProperty<double>("mc_perimeter"); }
            set { SetStoreySyncedProperty("mc_perimeter", value); }
        }

		#region ILongNameOwner
		/// <inheritdoc />
		public string LongName
        {
            // This also serves as the ILongNameOwner name. It reads null when unset.
            get { return GetStoreySyncedProperty<string>("description", null); }
            set { SetStoreySyncedProperty("description", value); }
        }
		#endregion
		/// <summary>
		/// Number.
		/// </summary>
		public string Number
        {
            get { return GetStoreySyncedProperty<string>("number", null); }
            set { SetStoreySyncedProperty("number", value); }
        }
		/// <summary>
		/// Show border.
		/// </summary>
		public bool ShowBorder
        {
            // This reads the default bool, false, when unset.
            get { return GetStoreySyncedProperty<bool>("draw_boundary"); }
            set { SetStoreySyncedProperty("draw_boundary", value); }
        }
		/// <summary>
		/// The height.
		/// </summary>
		public double Height //H
        {
            get { return GetStoreySyncedProperty<double>("height"); }
            set { SetStoreySyncedProperty("height", value); }
        }
		/// <summary>
		/// Show markers.
		/// </summary>
		public bool ShowMarkers
        {
            // This uses GetProperty, not the synced accessors used by the other values, and
            // defaults to false.
            get { return GetProperty("show_markers", false); }
            set { SetProperty("show_markers", value); }
        }
		#region TransientMcObject
		/// <inheritdoc  cref="McObject()"/>
		public override McEntity CreateMcEntity()
        {
            return new McRoom();
        }

        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override Type GetMcEntityType()
        {
            return typeof (McRoom);
        }
		#endregion

		#region ProductNodeBase

		/// <inheritdoc />
		protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var propertyNames = base.SkippedInitMainNodePropertyNames();
            // The height key is skipped when the main node properties are initialised, like
            // rHeight on ColumnNode.
            propertyNames.Add("height");
            return propertyNames;
        }

        /// <inheritdoc />
        public override BoundBlock GetBoundBlock()
        {
            // The box is computed from the current outline on each call.
            return Contours.GetBoundBlock();
        }
		#endregion
	}
}
