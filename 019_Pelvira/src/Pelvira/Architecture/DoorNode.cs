/*
 * Door placed in a wall, built on WallObjectNode. A door whose TemplateId equals OpeningTemplateId
 * is treated as a bare opening without panels.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class DoorNode : WallObjectNode
    {
        public DoorNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public DoorNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }
        
        public static long DefaultTemplateId { get { return 5343519621473453397L; } }
        
        public static long OpeningTemplateId { get { return 5582956915504475217L; } }

        /// <summary>
        /// For the opening template, both panel widths read as 0 even when rLength1 or rLength2
        /// hold values, while the setters still write them. For example, after setting
        /// LeftPanelWidth to 400 on an opening, it still reads 0.
        /// </summary>
        public bool HasPanels { get { return TemplateId != OpeningTemplateId; } }

        
        public double LeftPanelWidth
        {
            get { return HasPanels ? GetStoreySyncedProperty<double>("rLength1", 0) : 0; }
            set { SetStoreySyncedProperty("rLength1", value); }
        }


        public double RightPanelWidth
        {
            get { return HasPanels ? GetStoreySyncedProperty<double>("rLength2", 0) : 0; }
            set { SetStoreySyncedProperty("rLength2", value); }
        }

        public sealed override StyleCategory StyleCategory
        {
            get { return StyleCategory.Door; }
        }
    }
}
