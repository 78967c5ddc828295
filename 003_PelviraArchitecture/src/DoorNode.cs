/*
 * Describes a door placed in a wall. Panel widths are object properties, and a door whose template
 * is the opening template counts as an opening without panels. The drawing entity is built through
 * the wall-object base, and this class supplies only an McPTDoor.
 */
using Pelvira.DataNodes;
using System;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.CustomEntities;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Dependencies;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Designers;

namespace Pelvira.Architecture
{
	internal class DoorNode : WallObjectNode, IDoor, IArchNode
	{
        #region Construction

        public DoorNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        public DoorNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        #endregion

        public static long DefaultTemplateId { get { return 5343519621473453397L; } }
        public static long OpeningTemplateId { get { return 5582956915504475217L; } }

        #region IDoor Members

        public bool HasPanels
        {
            // Panels exist for every template except OpeningTemplateId, and that includes an unset
            // template id of 0.
            get { return TemplateId != DoorNode.OpeningTemplateId; }
        }

        public double LeftPanelWidth
        {
            // Openings report 0 for both panel widths whatever value is stored, but the setters
            // still write that value.
            get { return HasPanels ? GetObjProperty("rLength1", 0.0) : 0.0; }
            set { SetObjProperty("rLength1", value); }
        }

        public double RightPanelWidth
        {
            get { return HasPanels ? GetObjProperty("rLength2", 0.0) : 0.0; }
            set { SetObjProperty("rLength2", value); }
        }
        #endregion

        #region 3d

        protected override McPTWallObjectBase CreateMcObjectCore()
        {
            return new McPTDoor();
        }

        public override Type GetMcEntityType()
		{
			return typeof(McPTDoor);
		}
		#endregion

        public sealed override StoreyObjectCategory StyleCategory { get { return StoreyObjectCategory.Door; } }
	}
}
