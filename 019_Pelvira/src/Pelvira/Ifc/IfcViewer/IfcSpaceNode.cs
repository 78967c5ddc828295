/*
 * A space node that starts hidden. Its visibility changes are not passed to its children; the
 * parent's cascade sets those children directly.
 */
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.Controls.TreeDataGrid;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc4.ProductExtension;

namespace Pelvira.Ifc.IfcViewer
{
    internal class IfcSpaceNode : IfcSpatialHierarhyNodeBase
    {
        public IfcSpaceNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter) :
            base(value, parent, adapter)
        {
            IsVisible = false;
        }

        /// <summary>
        /// Left empty, so setting a space's IsVisible changes only the space itself.
        /// </summary>
        protected override void SetChildrenVisibilityCore(bool value)
        {
        }
    }
}
