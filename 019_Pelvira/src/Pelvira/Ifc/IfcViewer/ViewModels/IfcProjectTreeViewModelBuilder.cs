/*
 * Builds the view-model tree shown for an IFC model, loading children lazily. GetChildren and
 * BuildProjectTreeViewModel both go through GetChildrenCore. It collects the model objects under
 * the parent view model and then shapes them by Mode. Hierarchy mode keeps the spatial structure
 * and groups the remaining products by IFC type. Every other mode takes the grouping key for the
 * parent's depth from the grouping configuration, then groups by spatial ancestor or descendant,
 * groups by property value, or lists children plainly. Images come from a static cache shared by
 * all builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.Ifc.IfcViewer.ViewModels.Commands;
using Pelvira.Wpf.Media;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    /// <summary>
    /// Построитель дерева проекта Ifc-модели.
    /// </summary>
    internal class IfcProjectTreeViewModelBuilder : TreeBuilderBase
    {
        /// <summary>
        /// Spatial levels ordered from outermost to innermost. GetNodeGroups compares indexes in
        /// this list to tell whether a grouping level lies above or below the nodes being grouped.
        /// </summary>
        private static readonly List<Type> _HierarchicalTypeOrder = new List<Type>
                                                                        {
                                                                            typeof(IfcProjectNode),
                                                                            typeof(IfcSiteNode),
                                                                            typeof(IfcBuildingNode),
                                                                            typeof(IfcStoreyNode),
                                                                            typeof(IfcSpaceNode),
                                                                            typeof(IfcContainedObjectNode),
                                                                        };

        /// <summary>
        /// Built on first use in GetImageCore and shared by every builder instance.
        /// </summary>
        private static Dictionary<Type, ImageSource> g_images;

        private static ImageSource g_defaultImage;
        private IPlatformCommandExecutorBase _platformCommandExecutor;
        private List<GroupingConfigurationKey> _customGroupingConfiguration;
        private List<GroupingConfigurationKey> _currentGroupingConfiguration;
        private IfcTreeModeComboBoxCommandItem.Mode _mode;

        private static ImageSource DefaultNodeImage
        {
            get
            {
                if (g_defaultImage == null)
                {
                    g_defaultImage = McImageService.GetCommonImage(331);
                }

                return g_defaultImage;
            }
        }

        /// <summary>
        /// Created lazily when first read if nothing was set. Only view models created after a
        /// change receive the new executor.
        /// </summary>
        public IPlatformCommandExecutorBase CommandExecutor
        {
            get
            {
                return _platformCommandExecutor ?? (_platformCommandExecutor = new McCommandExecutorBase());
            }
            set
            {
                _platformCommandExecutor = value;
            }
        }

        /// <summary>
        /// GetChildrenCore and GetGroupingConfiguration read the mode on every call, so a change
        /// affects only children built afterwards.
        /// </summary>
        public IfcTreeModeComboBoxCommandItem.Mode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    _currentGroupingConfiguration = GetDefaultGroupingConfiguration(_mode);
                }
            }
        }

        /// <summary>
        /// Preset modes return a new list on each call, so a caller that edits it changes nothing
        /// stored. Custom mode returns the stored list itself.
        /// </summary>
        public IEnumerable<GroupingConfigurationKey> GetGroupingConfiguration()
        {
            var mode = Mode;
            switch (mode)
            {
                case IfcTreeModeComboBoxCommandItem.Mode.Hierarchy:
                case IfcTreeModeComboBoxCommandItem.Mode.Storey:
                case IfcTreeModeComboBoxCommandItem.Mode.ProductType:
                case IfcTreeModeComboBoxCommandItem.Mode.Layer:
                    return GetDefaultGroupingConfiguration(mode);
                    
                case IfcTreeModeComboBoxCommandItem.Mode.Custom:
                    {
                        // Custom mode starts with the empty default for Custom.
                        if (_customGroupingConfiguration == null)
                        {
                            SetCustomGroupingConfiguration(GetDefaultGroupingConfiguration(IfcTreeModeComboBoxCommandItem.Mode.Custom));
                        }
                        return _customGroupingConfiguration;
                    }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Passing null throws from ToList before the stored list is touched.
        /// </summary>
        public void SetCustomGroupingConfiguration(IEnumerable<GroupingConfigurationKey> groupingConfiguration)
        {
            // The input is copied before the stored list is cleared, so the caller can pass the
            // list GetGroupingConfiguration returned without emptying it first.
            var newKeys = groupingConfiguration.ToList();
            if (_customGroupingConfiguration == null)
            {
                _customGroupingConfiguration = new List<GroupingConfigurationKey>();
            }
            else
            {
                _customGroupingConfiguration.Clear();
            }
            _customGroupingConfiguration.AddRange(newKeys);
        }
        
        /// <summary>
        /// Each preset lists one grouping key per tree depth, outermost first, and ends with name
        /// grouping. For example, Storey groups first by storey, then by type, then by name.
        /// </summary>
        private List<GroupingConfigurationKey> GetDefaultGroupingConfiguration(IfcTreeModeComboBoxCommandItem.Mode mode)
        {
            var result = new List<GroupingConfigurationKey>();

            switch (mode)
            {
                case IfcTreeModeComboBoxCommandItem.Mode.Hierarchy:
                {
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcProject);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcSite);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuilding);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuildingStorey);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcType);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcName);
                }
                    break;

                case IfcTreeModeComboBoxCommandItem.Mode.Storey:
                {
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuildingStorey);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcType);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcName);
                }
                    break;

                case IfcTreeModeComboBoxCommandItem.Mode.ProductType:
                {
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcType);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcMaterialsName);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcName);
                }
                    break;

                case IfcTreeModeComboBoxCommandItem.Mode.Layer:
                {
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcLayerName);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcType);
                    result.Add(TreeGroupingConfigurationDialogViewModel.Grouping_IfcName);
                }
                    break;

                // Custom has no preset and yields an empty list.
                case IfcTreeModeComboBoxCommandItem.Mode.Custom:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// The solution argument is not used. The tree view acts as both the owner and the items
        /// source, so GetChildModelObjects takes the solution's projects as the top-level children.
        /// </summary>
        public override IEnumerable<TreeNodeViewModel> BuildProjectTreeViewModel(IObservableSolutionNode solution, SolutionTreeViewModel creatingTreeView)
        {
            return GetChildrenCore(creatingTreeView, creatingTreeView);
        }

        /// <summary>
        /// Maps only the four spatial keys to node types. Every other key gives null.
        /// </summary>
        private Type GetGroupingType(GroupingConfigurationKey groupingKey)
        {
            Type result;
            if (groupingKey == TreeGroupingConfigurationDialogViewModel.Grouping_IfcProject)
            {
                result = typeof(IfcProjectNode);
            }
            else if (groupingKey == TreeGroupingConfigurationDialogViewModel.Grouping_IfcSite)
            {
                result = typeof(IfcSiteNode);
            }
            else if (groupingKey == TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuilding)
            {
                result = typeof(IfcBuildingNode);
            }
            else if (groupingKey == TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuildingStorey)
            {
                result = typeof(IfcStoreyNode);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns (name, nodes) pairs. When the grouping level is at or below the children's
        /// level, the matching descendants are grouped by their Name attribute. Otherwise each
        /// child is grouped by the Name of its nearest ancestor of that level.
        /// </summary>
        private IEnumerable<Tuple<string, ICollection<IfcNode>>> GetNodeGroups(Type groupingType, List<IfcNodeBase> childObjects)
        {
            // Only the first child is checked, so the children are treated as one level. An empty
            // list counts as contained objects.
            var hierType = GetNodehierarchicalType(childObjects.FirstOrDefault());
            // Example: the children are buildings (index 2) and the grouping is storeys (index 3).
            // Since 3 >= 2, the storeys under those buildings are collected and grouped by name.
            var isInverted = (_HierarchicalTypeOrder.IndexOf(groupingType) >= _HierarchicalTypeOrder.IndexOf(hierType));
            IEnumerable<Tuple<string, ICollection<IfcNode>>> result;
            if (isInverted)
            {
                // The group key can be null when a node has no string Name.
                result = GetDescendantNodes(childObjects, groupingType)
                    .GroupBy((ifcNode) => ifcNode.IfcObject.GetPropertyValueOrNull("Name", IfcPropertyProvider.AttributeCategoryName) as string)
                    .Select((group) => new Tuple<string, ICollection<IfcNode>>(group.Key, group.ToArray()));
            }
            else
            {
                // Each dictionary entry becomes one pair. Its list is exposed as the group's
                // collection.
                result = GetGroupsByAncestor(childObjects, groupingType).Select((kvp) => new Tuple<string, ICollection<IfcNode>>(kvp.Key, kvp.Value));
            }
            return result;
        }

        /// <summary>
        /// Every contained-object subtype reports IfcContainedObjectNode, so it matches the last
        /// entry of the hierarchy order. Other nodes report their exact runtime type.
        /// </summary>
        private Type GetNodehierarchicalType(IfcNodeBase ifcNode)
        {
            var containedType = typeof(IfcContainedObjectNode);

            if (ifcNode == null)
            {
                return containedType;
            }

            if (containedType.IsInstanceOfType(ifcNode))
            {
                return containedType;
            }

            return ifcNode.GetType();
        }

        /// <summary>
        /// Walks each node's whole branch, including the node itself, and collects every node of
        /// the requested type in walk order.
        /// </summary>
        private List<IfcNode> GetDescendantNodes(IEnumerable<IfcNodeBase> ifcNodes, Type ifcDescendantNodeType)
        {
            var result = new List<IfcNode>();

            foreach (var ifcNode in ifcNodes)
            {
                var treeNode = ifcNode.AsTreeNode();
                treeNode.ForEachNodeInBranchAndSelf((ifcNodeBase) =>
                                                    {
                                                        if (ifcDescendantNodeType.IsInstanceOfType(ifcNodeBase))
                                                        {
                                                            result.Add((IfcNode) ifcNodeBase);
                                                        }
                                                    });
            }

            return result;
        }

        /// <summary>
        /// Nodes that are not IfcNode are skipped. A node whose nearest matching ancestor-or-self
        /// is missing, or has no string Name, is filed under the empty-string key.
        /// </summary>
        private Dictionary<string, List<IfcNode>> GetGroupsByAncestor(IEnumerable<IfcNodeBase> ifcNodes, Type ifcAncestorNodeType)
        {
            var result = new Dictionary<string, List<IfcNode>>();
            foreach (var ifcNode in ifcNodes.OfType<IfcNode>())
            {
                // The node itself counts, so a storey grouped by storey files under its own name.
                var hierarchicalNode = ifcNode.AsTreeNode().FindNearestAncestorOrSelf((n) => ifcAncestorNodeType.IsInstanceOfType(n));
                var ancestorNode = hierarchicalNode.Object as IfcNode;
                var key = ancestorNode != null ? ancestorNode.IfcObject.GetPropertyValueOrNull("Name", IfcPropertyProvider.AttributeCategoryName) as string : null;
                key = key ?? string.Empty;
                List<IfcNode> value;
                if (!result.TryGetValue(key, out value))
                {
                    value = new List<IfcNode>();
                    result[key] = value;
                }
                value.Add(ifcNode);
            }
            return result;
        }

        /// <summary>
        /// Walks each branch and files only contained objects and spaces by the string form of the
        /// named property. A missing property or a null value goes under the empty-string key. Null
        /// entries in the input are skipped.
        /// </summary>
        private Dictionary<string, List<IfcNode>> GroupProductsByPropertyValue(IEnumerable<IfcNodeBase> ifcNodes, string propertyName)
        {
            var result = new Dictionary<string, List<IfcNode>>();
            foreach (var ifcNode in ifcNodes)
            {
                if (ifcNode != null)
                {
                    var treeNode = ifcNode.AsTreeNode();
                    treeNode.ForEachNodeInBranchAndSelf(
                        (ifcNodeBase) =>
                        {
                            IfcNode product = null;
                            if (ifcNodeBase is IfcContainedObjectNode || ifcNodeBase is IfcSpaceNode)
                            {
                                product = (IfcNode)ifcNodeBase;
                            }

                            if (product == null)
                            {
                                return;
                            }

                            // The node's IfcObject is cast to McIfcEntity to read the property by
                            // name.
                            var value = ((McIfcEntity)product.IfcObject).GetProperty(propertyName)?.GetValue();
                            var key = value != null ? value.ToString() : string.Empty;
                            List<IfcNode> group;
                            if (!result.TryGetValue(key, out group))
                            {
                                group = new List<IfcNode>();
                                result[key] = group;
                            }
                            group.Add(product);
                            
                        });
                }
            }
            return result;
        }

        /// <summary>
        /// IFC nodes get an IfcNodeViewModel whose check state starts from the node's visibility.
        /// Any other model object gets a plain TreeNodeViewModel. A null object gives null.
        /// </summary>
        private TreeNodeViewModel CreateViewModel(IModelObject modelObject, SolutionTreeViewModel treeView, TreeNodeViewModel parent)
        {
            var ifcNode = modelObject as IfcNodeBase;
            if (ifcNode != null)
            {
                var result = new IfcNodeViewModel(ifcNode, treeView, parent);
                result.InitIsChecked(ifcNode.IsVisible);
                result.Name = ifcNode.Name;
                result.IsUsingFallbackName = ifcNode.IsUsingFallbackName;

                // The project node is the only IFC node shown without a checkbox.
                if (modelObject is IfcProjectNode == false)
                {
                    result.HasCheckBox = true;
                }

                result.PlatformCommandExecutor = CommandExecutor;

                return result;
            }

            return modelObject != null ? new TreeNodeViewModel(modelObject, treeView, parent)
                                             {
                                                 Name = modelObject.Name,
                                                 PlatformCommandExecutor = CommandExecutor
                                             }
                                             : null;
        }

        /// <summary>
        /// Makes a checkable group node over the given nodes, with its image chosen by ifcType.
        /// </summary>
        private IfcGroupNodeViewModel CreateGroupViewModel(IEnumerable<IfcNode> groupNodes, SolutionTreeViewModel treeView, TreeNodeViewModel parent, string nameCore, Type ifcType)
        {
            string name;
            // Spatial levels other than spaces keep the bare name. Everything else, including a
            // null ifcType, shows a count; for example, key "IfcWall" with 3 nodes is named
            // "IfcWall(3)".
            if (typeof (IfcSpatialHierarhyNodeBase).IsAssignableFrom(ifcType) && !typeof(IfcSpaceNode).IsAssignableFrom(ifcType))
            {
                name = nameCore;
            }
            else
            {
                var count = groupNodes.Count();
                name = string.Format("{0}({1})", nameCore, count);
            }
            var result = new IfcGroupNodeViewModel(groupNodes, treeView, parent)
                             {
                                 HasCheckBox = true,
                                 Name = name,
                                 Image = GetImage(ifcType),
                             };
            return result;
        }

        /// <summary>
        /// The tree view is taken from the argument itself, or else from the node view model's
        /// TreeViewModel.
        /// </summary>
        public override IEnumerable<TreeNodeViewModel> GetChildren(IItemsSourceViewModel objectVm)
        {
            var treeView = objectVm as SolutionTreeViewModel;
            var nodeVm = objectVm as TreeNodeViewModel;
            if (treeView == null && nodeVm != null)
            {
                treeView = nodeVm.TreeViewModel;
            }

            return GetChildrenCore(treeView, objectVm);
        }

        /// <summary>
        /// Returns new child view models for the given items source. Only the plain-listing branch
        /// reuses existing children whose model object matches.
        /// </summary>
        private List<TreeNodeViewModel> GetChildrenCore(SolutionTreeViewModel creatingTreeView, IItemsSourceViewModel itemsSourceViewModel)
        {
            // Existing children are captured before rebuilding so the plain-listing branch can
            // reuse them.
            var oldChildren = itemsSourceViewModel != null
                              ? itemsSourceViewModel.Items.OfType<TreeNodeViewModel>().ToArray()
                              : new TreeNodeViewModel[0];

            var result = new List<TreeNodeViewModel>();
            var childObjects = GetChildModelObjects(itemsSourceViewModel);
            var parent = itemsSourceViewModel as TreeNodeViewModel;

            // Hierarchy mode ignores the grouping configuration and the node depth.
            if (_mode == IfcTreeModeComboBoxCommandItem.Mode.Hierarchy)
            {
                // A node view model with no model object is treated as the solution root, and its
                // children are listed one by one.
                var isSolutionRootNodeVm = parent != null && parent.ModelObject == null;

                if (isSolutionRootNodeVm)
                {
                    foreach (var child in childObjects)
                    {
                        var childVM = CreateViewModel(child, creatingTreeView, parent);
                        result.Add(childVM);
                    }
                }
                else
                {
                    // Project, site, building and storey nodes are shown directly. Other IfcNode
                    // children are grouped by type, and children that are not IfcNode are dropped.
                    var ifcSpatialStructures = new List<IfcNode>();
                    var productsWithoutDefiningType = new List<IfcNode>();

                    foreach (var child in childObjects)
                    {
                        if (child is IfcNode)
                        {
                            if (child is IfcProjectNode || child is IfcSiteNode || child is IfcBuildingNode || child is IfcStoreyNode)
                            {
                                ifcSpatialStructures.Add((IfcNode)child);
                            }
                            else
                            {
                                productsWithoutDefiningType.Add((IfcNode)child);
                            }
                        }
                    }

                    foreach (var ifcSpatialStructure in ifcSpatialStructures)
                    {
                        var childVM = CreateViewModel(ifcSpatialStructure, creatingTreeView, parent);
                        result.Add(childVM);
                    }

                    // A null IFC type is grouped under the empty string.
                    var groupedByTypeProducts = productsWithoutDefiningType
                        .GroupBy((child) => (child.IfcObject.IfcType ?? string.Empty));
                    foreach (var productTypeGroup in groupedByTypeProducts)
                    {
                        // The group's image and naming rule come from the runtime type of the
                        // group's first node.
                        var type = productTypeGroup.First().GetType();
                        var childVM = CreateGroupViewModel(productTypeGroup, creatingTreeView, parent, productTypeGroup.Key, type);
                        result.Add(childVM);
                    }
                }
            }
            else
            {
                // The level is -1 for no parent and 0 for a top-level node, so depth d reads key
                // d+1. With the Storey preset, the root reads the storey key and a top-level node
                // reads the type key.
                var parentLevel = GetNodeLevel(parent);
                // Past the end of the configuration the key is null, which falls through to plain
                // listing.
                var key = GetGroupingConfiguration().Skip(parentLevel + 1).FirstOrDefault();

                // Spatial keys group by spatial structure rather than by product properties.
                if (key == TreeGroupingConfigurationDialogViewModel.Grouping_IfcProject
                    || key == TreeGroupingConfigurationDialogViewModel.Grouping_IfcSite
                    || key == TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuilding
                    || key == TreeGroupingConfigurationDialogViewModel.Grouping_IfcBuildingStorey)
                {
                    var groupingType = GetGroupingType(key);
                    var groups = GetNodeGroups(groupingType, childObjects);
                    foreach (var group in groups)
                    {
                        // A single-member group is shown as the node itself rather than as a
                        // group.
                        if (group.Item2.Count == 1)
                        {
                            var childVM = CreateViewModel(group.Item2.Single(), creatingTreeView, parent);
                            result.Add(childVM);
                        }
                        else
                        {
                            var childVM = CreateGroupViewModel(group.Item2, creatingTreeView, parent, group.Item1, groupingType);
                            result.Add(childVM);
                        }
                    }
                }
                else if (key != null && key != TreeGroupingConfigurationDialogViewModel.Grouping_None)
                {
                    // Property groups are always wrapped in a group node, even with one member.
                    var groupedProducts = GroupProductsByPropertyValue(childObjects, key.Key);
                    foreach (var groupedProduct in groupedProducts)
                    {
                        // Only type grouping passes a node type. Other keys pass null, which gives
                        // the default image and a counted name.
                        Type type = null;
                        if (key == TreeGroupingConfigurationDialogViewModel.Grouping_IfcType)
                        {
                            type = groupedProduct.Value.First().GetType();
                        }
                        var childVM = CreateGroupViewModel(groupedProduct.Value, creatingTreeView, parent, groupedProduct.Key, type);
                        result.Add(childVM);
                    }
                }
                else
                {
                    // With no grouping left, or with the "none" key, children are listed one per
                    // model object.
                    foreach (var child in childObjects)
                    {
                        // Reusing the existing view model keeps its state. A new one is created
                        // only when no old child wraps the same model object.
                        var childVM = oldChildren.FirstOrDefault(vm => object.Equals(vm.ModelObject, child))
                                  ?? CreateViewModel(child, creatingTreeView, itemsSourceViewModel as TreeNodeViewModel);
                        if (childVM != null)
                        {
                            result.Add(childVM);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Never returns null. An unrecognized or null source gives an empty list.
        /// </summary>
        private static List<IfcNodeBase> GetChildModelObjects(IItemsSourceViewModel itemsSourceViewModel)
        {
            List<IfcNodeBase> childObjects = null;
            var gvm = itemsSourceViewModel as IfcGroupNodeViewModel;
            if (gvm != null)
            {
                childObjects = new List<IfcNodeBase>();
                foreach (var node in gvm.GroupNodes)
                {
                    // A group of spatial levels other than spaces expands to its members'
                    // children, so opening a group of storeys shows their contents. Spaces and
                    // products are kept as members.
                    if (node is IfcSpatialHierarhyNodeBase && !(node is IfcSpaceNode))
                    {
                        childObjects.AddRange(node.Children);
                    }
                    else
                    {
                        childObjects.Add(node);
                    }
                }
            }
            else
            {
                var ivm = itemsSourceViewModel as TreeNodeViewModel;
                if (ivm != null)
                {
                    var parent = ivm.ModelObject as IfcNodeBase;
                    if (parent != null)
                    {
                        childObjects = parent.Children.ToList();
                    }
                }
                else
                {
                    var avm = itemsSourceViewModel as SolutionTreeViewModel;
                    if (avm != null)
                    {
                        childObjects = avm.Solution.Projects.OfType<IfcNodeBase>().ToList();
                    }
                }
            }

            if (childObjects == null)
            {
                childObjects = new List<IfcNodeBase>();
            }
            return childObjects;
        }

        public override ImageSource GetImage(Type nodeType)
        {
            return GetImageCore(nodeType);
        }

        /// <summary>
        /// Returns the image of the first entry found whose key type is assignable from nodeType,
        /// so subclasses and IProjectNode implementations match too. A null or unmatched type gives
        /// the default image.
        /// </summary>
        private static ImageSource GetImageCore(Type nodeType)
        {
            if (g_images == null)
            {
                g_images = new Dictionary<Type, ImageSource>
                           {
                               { typeof(IfcStoreyNode), McImageService.GetCommonImage(396) },
                               { typeof(IfcWallNode),   McImageService.GetCommonImage(644) },
                               { typeof(IfcWindowNode), McImageService.GetCommonImage(645) },
                               { typeof(IfcDoorNode),   McImageService.GetCommonImage(646) },
                               { typeof(IfcColumnNode), McImageService.GetCommonImage(647) },
                               { typeof(IfcStairNode),  McImageService.GetCommonImage(648) },
                               { typeof(IfcSpaceNode),  McImageService.GetCommonImage(366) },
                               { typeof(IfcSlabNode),   McImageService.GetCommonImage(650) },
                               { typeof(IfcRoofNode),   McImageService.GetCommonImage(672) },
                               { typeof(IfcBuildingNode),   McImageService.GetCommonImage(521) },
                               { typeof(IfcSiteNode),   McImageService.GetCommonImage(291) },
                               { typeof(IProjectNode), McImageService.GetCommonImage(575) }
                           };
            }

            foreach (var item in g_images)
            {
                if (item.Key.IsAssignableFrom(nodeType))
                {
                    return item.Value;
                }
            }

            return DefaultNodeImage;
        }

        /// <summary>
        /// Counts CreatingParent links up to the top. For example, a node whose parent has no
        /// CreatingParent is at level 1.
        /// </summary>
        private int GetNodeLevel(TreeNodeViewModel nodeVm)
        {
            var level = -1;
            var currentVm = nodeVm;
            while (currentVm != null)
            {
                currentVm = currentVm.CreatingParent;
                level++;
            }

            return level;
        }
    }
}
