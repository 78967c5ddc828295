/*
 * Orders tree-node view models for display through both the non-generic and the generic comparer
 * interface. The object overload casts and forwards to the typed overload. That overload applies a
 * fixed chain of rules and returns at the first rule that separates the two nodes: site nodes
 * first, the styles root last, then storeys and levels by elevation, then building nodes, level
 * collections and standard-storey groups, then plain nodes before groups, and finally names in
 * natural order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class ArchNodeViewModelComparer.
    /// Implements the <see cref="System.Collections.IComparer" />
    /// Implements the <see cref="System.Collections.Generic.IComparer{TreeNodeViewModel}" />
    /// </summary>
    /// <seealso cref="System.Collections.IComparer" />
    /// <seealso cref="System.Collections.Generic.IComparer{TreeNodeViewModel}" />
    internal class ArchNodeViewModelComparer : IComparer, IComparer<TreeNodeViewModel>
    {
        /// <summary>
        /// Natural string comparer.
        /// </summary>
        private readonly NaturalComparer _naturalStringComparer = new NaturalComparer();

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>System.Int32.</returns>
        public int Compare(object x, object y)
        {
            // Anything that is not a TreeNodeViewModel becomes null here, and the typed overload
            // then treats it as equal to everything.
            TreeNodeViewModel nodeVmX = x as TreeNodeViewModel;
            TreeNodeViewModel nodeVmY = y as TreeNodeViewModel;

            return Compare(nodeVmX, nodeVmY);
        }

        /// <summary>
        /// Compares the specified node vm x.
        /// </summary>
        /// <param name="nodeVmX">The node vm x.</param>
        /// <param name="nodeVmY">The node vm y.</param>
        /// <returns>System.Int32.</returns>
        public int Compare(TreeNodeViewModel nodeVmX, TreeNodeViewModel nodeVmY)
        {
            // Returning 0 for a null leaves the null node's position to the sort algorithm.
            if (nodeVmX == null || nodeVmY == null) return 0;

            var isXGroup = nodeVmX is ProductGroupNodeViewModel;
            var isYGroup = nodeVmY is ProductGroupNodeViewModel;
            var xType = isXGroup ? ((ProductGroupNodeViewModel)nodeVmX).GroupedProductType : null;
            var yType = isYGroup ? ((ProductGroupNodeViewModel)nodeVmY).GroupedProductType : null;

            // Exact runtime types are used, so the building test and the final name test ignore
            // subclasses; a node with no model object gets null.
            var modelObjectXType = nodeVmX.ModelObject == null ? null : nodeVmX.ModelObject.GetType();
            var modelObjectYType = nodeVmY.ModelObject == null ? null : nodeVmY.ModelObject.GetType();

            // True when x is a group whose grouped product type is StandardStoreyNode; the second
            // flag applies the same test to y.
            bool bothAreStandardStoreyNode = isXGroup && xType == typeof(StandardStoreyNode);
            bool bothAreStandardStoreyNode2 = isYGroup && yType == typeof(StandardStoreyNode);

            bool isXLevelColObj = nodeVmX.ModelObject is LevelCollectionNode;
            bool isYLevelColObj = nodeVmY.ModelObject is LevelCollectionNode;

            bool isXBuildingNode = !isXGroup && modelObjectXType == typeof(BuildingNode);
            bool isYBuildingNode = !isYGroup && modelObjectYType == typeof(BuildingNode);

            // Site nodes are always higher any other node in the tree
            var xModelObj = nodeVmX.ModelObject as ArchNodeBase;
            // Model objects that are not ArchNodeBase become null and so match neither the site
            // test nor the styles-root test.
            var yModelObj = nodeVmY.ModelObject as ArchNodeBase;
            // Checked before every other rule, so a site node sorts ahead even of a building or a
            // lower storey.
            if (xModelObj is SiteNode && !(yModelObj is SiteNode))
                return -1;
            if (!(xModelObj is SiteNode) && yModelObj is SiteNode)
                return 1;

            // StylesRootNode is always placed at the end of the list
            if (xModelObj is StylesRootNode && !(yModelObj is StylesRootNode))
                return 1;
            if (!(xModelObj is StylesRootNode) && yModelObj is StylesRootNode)
                return -1;

            var xstorey = nodeVmX as StoreyNodeViewModel;
            var ystorey = nodeVmY as StoreyNodeViewModel;
            int res = 0;
            if (xstorey != null && ystorey != null)
            {
                // Ascending by lowest elevation; for example, 0.0 against 3.0 gives -1, so the
                // ground storey comes first.
                res = Compare(xstorey.LowestStoreyElevation, ystorey.LowestStoreyElevation);
            }

            var xlevel = nodeVmX as LevelNodeViewModel;
            var ylevel = nodeVmY as LevelNodeViewModel;
            if (xlevel != null && ylevel != null)
            {
                res = Compare(xlevel.Elevation, ylevel.Elevation);
            }

            // Equal elevations, or pairs that are not both storeys or both levels, fall through to
            // the kind-based rules.
            if (res != 0) return res;

            // Each pair of checks below puts the node that has the property first, returning 1
            // when only y has it.
            if (!isXBuildingNode)
            {
                if (isYBuildingNode) return 1;
            }

            if (isXBuildingNode && !isYBuildingNode) return -1;

            if (!isXLevelColObj)
            {
                if (isYLevelColObj) return 1;
            }

            if (isXLevelColObj && !isYLevelColObj) return -1;

            if (!bothAreStandardStoreyNode)
            {
                if (bothAreStandardStoreyNode2) return 1;
            }

            if (bothAreStandardStoreyNode && !bothAreStandardStoreyNode2) return -1;

            // Unlike the earlier rules, this one puts a group after a plain node.
            if (isXGroup && !isYGroup) return 1;
            if (!isXGroup)
            {
                if (isYGroup) return -1;
            }

            // Names decide only when both the view-model type and the model-object type match; two
            // standard-storey groups stay equal.
            if (modelObjectXType == modelObjectYType && nodeVmX.GetType() == nodeVmY.GetType() &&
                !bothAreStandardStoreyNode && !bothAreStandardStoreyNode2)
            {
                return _naturalStringComparer.Compare(nodeVmX.Name, nodeVmY.Name);
            }

            return 0;
        }

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>System.Int32.</returns>
        private int Compare(double x, double y)
        {
            // A NaN on either side makes both tests false and gives 0.
            if (x < y)
                return -1;
            return x > y ? 1 : 0;
        }
    }
}
