/*
 * Describes a window as a wall object whose drawing entity is McPTWindow. It has the Window style
 * category and a fixed default template id for new windows. The base WallObjectNode.CreateMcEntity
 * attaches the entity to the parent wall.
 */
using System;
using Pelvira.DatabaseServices;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>Окно</summary>
    internal class WindowNode : WallObjectNode
    {
        public WindowNode(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public WindowNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        #region CreateMenuAction
        #region Handle templates
        /// <summary> Template id to use when new window created. </summary>
        public static long DefaultTemplateId
        {
            // This is a fixed id, returned unchanged on every call.
            get { return 6126595229629365309; }
        }
        #endregion

        /// <inheritdoc />
        protected override McPTWallObjectBase CreateMcObjectCore()
        {
            // WallObjectNode.CreateMcEntity calls this and then links the result to the parent
            // wall.
            return new McPTWindow();
        }

        #endregion
        #region TransientMcObject
        /// <inheritdoc  cref="IMcObject.GetType()"/>
        public override Type GetMcEntityType()
        {
            return typeof(McPTWindow);
        }
        #endregion

        /// <inheritdoc />
        public override sealed StyleCategory StyleCategory
        {
            // The value is sealed as Window. The base TemplateId setter uses this category when it
            // looks up the template name.
            get { return StyleCategory.Window; }
        }
    }
}
