/*
 * Shared base for doors and windows placed in walls. The host wall is found through the parent
 * position on the same floor plan. Origin and rotation are synced across the building, while sizes
 * and panel disposition are synced per storey, and GetBoundBlock builds a rough box around the
 * origin from these sizes.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal abstract class WallObjectNode : TemplatedProductNodeBase
    {
        protected WallObjectNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        protected WallObjectNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public WallNode ParentWall
        {
            get
            {
                PositionNode parentPosition = ParentPosition;
                if (parentPosition != null)
                {
                    // Null when there is no parent position, or when its product on this floor
                    // plan is not a WallNode.
                    return parentPosition.GetProductInstanceOn(FloorPlan) as WallNode;
                }
                return null;
            }
        }

        public double Gabarit
        {
            get { return GetStoreySyncedProperty<double>("rGabarit", 0); }
            set { SetStoreySyncedProperty("rGabarit", value); }
        }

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
        
        public double Width
        {
            get { return GetStoreySyncedProperty<double>("rLength"); }
            set { SetStoreySyncedProperty("rLength", value); }
        }

        
        public double Height
        {
            get { return GetStoreySyncedProperty<double>("H1"); }
            set { SetStoreySyncedProperty("H1", value); }
        }

        public double PanelDisposition
        {
            get { return GetStoreySyncedProperty<double>("rDisp", 0); }
            set { SetStoreySyncedProperty("rDisp", value); }
        }

        public override BoundBlock GetBoundBlock()
        {
            BoundBlock boundBlock = new BoundBlock() { BasePoint = Origin };
            // The larger of Width and Gabarit is used, so Width 900 and Gabarit 1200 swell the
            // block by 1200. Height and rotation play no part.
            boundBlock.Swell(Math.Max(Width, Gabarit));
            return boundBlock;
        }
    }
}
