/*
 * Describes a column placed on a floor plan as a templated product, with typed properties over the
 * node's stored values. Position and rotation go through the building-synced accessors, and size,
 * outline and height go through the storey-synced ones. Whether the column is round or rectangular
 * depends only on the template id. The drawing entity it creates is an McPTColumn, and its bounds
 * come from the stored outline loops.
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
	/// <summary>Колонна</summary>
	internal class ColumnNode : TemplatedProductNodeBase
    {
        public ColumnNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public ColumnNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

		#region IMcObject
		/// <inheritdoc />
		public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Column; }
        }
		#endregion

		/// <summary>
		/// The origin.
		/// </summary>
		public Point3d Origin
        {
            // The point and angle are read with the building-synced accessors, unlike the size
            // values below. Unset values read as Point3d.Origin and as 0.0 radians.
            get { return GetBuildingSyncedProperty("pPosition", Point3d.Origin); }
            set { SetBuildingSyncedProperty("pPosition", value); }
        }
		/// <summary>
		/// The radian angle around Z axis.
		/// </summary>
		public double RadianAngle
        {
            get { return GetBuildingSyncedProperty("radianAngle", 0.0); }
            set { SetBuildingSyncedProperty("radianAngle", value); }
        }

		/// <summary>
		/// The diameter.
		/// </summary>
		public double Diameter
        {
            // The value is stored under the key "rColumnRadius" while the property is named
            // Diameter, so both names must be kept when the key is looked up elsewhere.
            get { return GetStoreySyncedProperty("rColumnRadius", 0.0); }
            set { SetStoreySyncedProperty("rColumnRadius", value); }
        }
		/// <summary>
		/// The width.
		/// </summary>
		public double Width //H
        {
            get { return GetStoreySyncedProperty("rH", 0.0); }
            set { SetStoreySyncedProperty("rH", value); }
        }
		/// <summary>
		/// The length.
		/// </summary>
		public double Length //L
        {
            get { return GetStoreySyncedProperty("rL", 0.0); }
            set { SetStoreySyncedProperty("rL", value); }
        }
		/// <summary>
		/// The contours.
		/// </summary>
		public IEnumerable<LocationLoops> Contours
        {
            // The loops are kept as one string, built by ArchitectureProjectAdapter.StoreLoops and
            // read back by RestoreLoops. Every read parses that string again, and every write
            // replaces it as a whole.
            get { return ArchitectureProjectAdapter.RestoreLoops(GetStoreySyncedProperty<string>("loops")); }
            set { SetStoreySyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value)); }
        }
		/// <summary>
		/// The height.
		/// </summary>
		public double Height
        {
            // No default is passed here, unlike the other sizes, so an unset height reads as
            // whatever the accessor returns for a missing double.
            get { return GetStoreySyncedProperty<double>("rHeight"); }
            set { SetStoreySyncedProperty("rHeight", value); }
        }

		/// <summary>
		/// Is the column round or rectangular.
		/// </summary>
		public bool IsCircular
        {
            // Only one exact template id reads as round, and any other id, including 0, reads as
            // rectangular.
            get { return 5796766914897301370L == TemplateId; }
            // Setting false writes a second fixed id, not 0. This goes through the TemplateId
            // setter, which also refreshes the stored template name.
            set { TemplateId = value ? 5796766914897301370L : 5567946514380269968L; }
        }
		#region TransientMcObject

		/// <inheritdoc  cref="McObject()"/>
		public override McEntity CreateMcEntity()
        {
            return new McPTColumn();
        }

        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override Type GetMcEntityType()
        {
            return typeof (McPTColumn);
        }
		#endregion

		#region ProductNodeBase

		/// <inheritdoc />
		protected override List<string> SkippedInitMainNodePropertyNames()
        {
            // rHeight is added to the base list of names skipped when the main node properties are
            // initialised.
            var propertyNames = base.SkippedInitMainNodePropertyNames();
            propertyNames.Add("rHeight");
            return propertyNames;
        }

        /// <inheritdoc />
        public override BoundBlock GetBoundBlock()
        {
            // The box is computed from the current Contours on each call, so it follows the latest
            // stored loops.
            return Contours.GetBoundBlock();
        }
		#endregion
	}
}
