/*
 * Column product node whose values live in named node properties. Position and rotation are synced
 * across the building, while diameter, width, length, contours and height are synced per storey.
 * Contours pass through ArchitectureProjectAdapter as a marker-prefixed string, and whether the
 * column is circular is encoded in TemplateId.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class ColumnNode : TemplatedProductNodeBase
    {
        public ColumnNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public ColumnNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }
        
        #region IArchObject
        public override StyleCategory StyleCategory
        {
            get { return StyleCategory.Column; }
        }
        #endregion

        public Point3d Origin
        {
            get { return GetBuildingSyncedProperty<Point3d>("pPosition", Point3d.Origin); }
            set { SetBuildingSyncedProperty("pPosition", value); }
        }
        
        public double RadianAngle
        {
            get { return GetBuildingSyncedProperty<double>("radianAngle", 0); }
            set { SetBuildingSyncedProperty("radianAngle", value); }
        }
        
        public double Diameter
        {
            get { return GetStoreySyncedProperty<double>("rColumnRadius", 0); }
            set { SetStoreySyncedProperty("rColumnRadius", value); }
        }


        public double Width
        {
            get { return GetStoreySyncedProperty<double>("rH", 0); }
            set { SetStoreySyncedProperty("rH", value); }
        }


        public double Length
        {
            get { return GetStoreySyncedProperty<double>("rL", 0); }
            set { SetStoreySyncedProperty("rL", value); }
        }

        public IEnumerable<LocationLoops> Contours
        {
            // Each read decodes a fresh list, and a missing or unreadable value gives an empty
            // list. Setting null stores an empty string.
            get => ArchitectureProjectAdapter.RestoreLoops(GetStoreySyncedProperty<string>("loops"));
            set => SetStoreySyncedProperty("loops", ArchitectureProjectAdapter.StoreLoops(value));
        }
        
        public double Height
        {
            get { return GetStoreySyncedProperty<double>("rHeight"); }
            set { SetStoreySyncedProperty("rHeight", value); }
        }

        public bool IsCircular
        {
            // Only one fixed template id counts as circular. Setting false writes a second fixed
            // id, so any other template also reads as not circular.
            get { return 5796766914897301370L == TemplateId; }
            set { TemplateId = value ? 5796766914897301370L : 5567946514380269968L; }
        }
        
        /// <summary>
        /// Adds rHeight to the names the base class returns, keeping the base entries.
        /// </summary>
        protected override List<string> SkippedInitMainNodePropertyNames()
        {
            var res = base.SkippedInitMainNodePropertyNames();
            res.Add("rHeight");
            return res;
        }

        /// <summary>
        /// The bounds come only from the stored contours, not from Origin or the dimension
        /// properties.
        /// </summary>
        public override BoundBlock GetBoundBlock()
        {
            return Contours.GetBoundBlock();
        }
    }
}
