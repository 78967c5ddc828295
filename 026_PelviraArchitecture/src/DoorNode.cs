/*
 * Describes a door as a wall object with a door-specific drawing entity, style category and two
 * panel widths. The base WallObjectNode.CreateMcEntity calls CreateMcObjectCore, which returns an
 * McPTDoor, and attaches it to the parent wall. Static template ids give the template for a new
 * door and the template for a plain opening. A door using the opening template is treated as
 * having no panels.
 */
using System;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>Дверь</summary>
    internal class DoorNode : WallObjectNode
    {
        public DoorNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public DoorNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

		#region CreateMenuAction
		#region Handle templates
        /// <summary> Template id to use when new door created. </summary>
        public static long DefaultTemplateId
        {
            // This is a fixed id, returned unchanged on every call.
            get { return 5343519621473453397; }
        }

        public static long OpeningTemplateId
        {
            // A door whose TemplateId equals this id reports HasPanels as false.
            get { return 5582956915504475217; }
        }
		#endregion
		#endregion
		/// <inheritdoc />
		protected override McPTWallObjectBase CreateMcObjectCore()
        {
            return new McPTDoor();
        }

        #region TransientMcObject
        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override Type GetMcEntityType()
        {
            return typeof (McPTDoor);
        }

        /// <summary>
        /// This is true for every template except the opening template, including an unset
        /// TemplateId of 0.
        /// </summary>
        public bool HasPanels { get { return TemplateId != OpeningTemplateId; } }
        /// <summary>
        /// The left panel width.
        /// </summary>
        public double LeftPanelWidth
        {
            // The width reads as 0.0 while there are no panels, whatever is stored. The setter
            // still writes rLength1, so a stored value shows again once the template changes.
            get { return HasPanels ? GetStoreySyncedProperty("rLength1", 0.0) : 0.0; }
            set { SetStoreySyncedProperty("rLength1", value); }
        }
		/// <summary>
		/// The right panel width.
		/// </summary>
		public double RightPanelWidth
        {
            // This follows the same rule as LeftPanelWidth, using the key rLength2.
            get { return HasPanels ? GetStoreySyncedProperty("rLength2", 0.0) : 0.0; }
            set { SetStoreySyncedProperty("rLength2", value); }
        }
		#endregion
		/// <inheritdoc />
		public sealed override StyleCategory StyleCategory
        {
            // The value is sealed as Door. TemplatedProductNodeBase.TemplateId also uses this
            // category when it looks up a template name.
            get { return StyleCategory.Door; }
        }
    }
}
