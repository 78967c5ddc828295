/*
 * A window placed in a wall. Beyond the wall-object base, which registers the entity with the host
 * wall, it adds only the McPTWindow entity type, a default template id and the Window style
 * category.
 */
using Pelvira.DataNodes;
using System;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.CustomEntities;
using Pelvira.Symbols;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Designers;

namespace Pelvira.Architecture
{
	internal class WindowNode : WallObjectNode, IWindow, IArchNode
    {
        #region Construction

        public WindowNode(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        public WindowNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        #endregion

        public static long DefaultTemplateId { get { return 6126595229629365309L; } }

        #region 3d

        protected override McPTWallObjectBase CreateMcObjectCore()
	    {
            return new McPTWindow();
	    }

        public override Type GetMcEntityType()
		{
			return typeof(McPTWindow);
		}
		#endregion

        /// <summary>
        /// Sealed, so derived nodes keep the Window category that the TemplateId setter uses for
        /// template lookup.
        /// </summary>
        public sealed override StoreyObjectCategory StyleCategory { get { return StoreyObjectCategory.Window; } }
	}
}
