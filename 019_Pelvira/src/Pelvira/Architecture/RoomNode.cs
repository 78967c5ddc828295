/*
 * Room product node with building-synced contour loops and storey-synced perimeter, description,
 * number, border flag and height. ShowMarkers alone uses plain GetProperty and SetProperty instead
 * of a synced accessor. Bounds are computed from the contours.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class RoomNode : ProductNodeBase, ILongNameOwner
    {
        public RoomNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public RoomNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        #region IArchObject
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.None; }
        }
        #endregion

        public IEnumerable<LocationLoops> Contours
        {
            // Unlike in ColumnNode, these loops are building-synced. They use the StoreLoops
            // string format, and a missing value reads as an empty list.
            get => ArchitectureProjectAdapter.RestoreLoops(GetBuildingSyncedProperty<string>("loops"));
            set => SetBuildingSyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value));
        }

        public double Perimeter
        {
            // No default is passed, so the accessor's own default applies when the property is
            // missing.
            get => GetStoreySyncedProperty<double>("mc_perimeter");
            set => SetStoreySyncedProperty("mc_perimeter", value);
        }

        public string LongName
        {
            // LongName is stored under the description key and reads null when absent.
            get => GetStoreySyncedProperty<string>("description", null);
            set => SetStoreySyncedProperty("description", value);
        }

        public string Number
        {
            get => GetStoreySyncedProperty<string>("number", null);
            set => SetStoreySyncedProperty("number", value);
        }

        public bool ShowBorder
        {
            get => GetStoreySyncedProperty<bool>("draw_boundary");
            set => SetStoreySyncedProperty("draw_boundary", value);
        }

        public double Height
        {
            get => GetStoreySyncedProperty<double>("height");
            set => SetStoreySyncedProperty("height", value);
        }
        
        /// <summary>
        /// Получить/Изменить вывод номера и площади помещения
        /// </summary>
        public bool ShowMarkers
        {
            get => GetProperty<bool>("show_markers", false);
            set => SetProperty("show_markers", value);
        }

        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var res = base.SkippedInitMainNodePropertyNames();
            // Adds height to the names the base class skips during main-node initialisation, as
            // ColumnNode does with rHeight.
            res.Add("height");
            return res;
        }

        public override BoundBlock GetBoundBlock()
        {
            return Contours.GetBoundBlock();
        }
    }
}
