/*
 * Builds and refreshes the WPF view-model tree for an architecture project. Project roots come
 * from BuildProjectTreeViewModel, and the children of any node are produced on demand by
 * GetChildren, which reads the model inside a read transaction and turns model nodes into view
 * models. Existing child view models are found and reused, by model Id for ordinary nodes or by
 * container, grouped type and IFC type for product groups; otherwise CreateViewModel or
 * CreateGroupViewModel builds a new one. Each view model returned by the find-or-create helpers
 * passes through SetupVm, which names it, installs the shared sort comparer and command executor,
 * refreshes children of expanded nodes and sets read-only state. Fixed labels and icons come from
 * static tables that are filled on first use and matched by type assignability.
 */
namespace Pelvira.Architecture.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Media;

    using Pelvira.Architecture.Ifc.Tools;
    using Pelvira.Architecture.Models;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Architecture.Tools;
    using Pelvira.Symbols;
    using Pelvira.Wpf.Media;
    using Pelvira.Wpf.ViewModels;

    /// <summary>
    /// Implements converters from platform objects to view models for architecture extension
    /// </summary>
    internal class McArchProjectTreeViewModelBuilder : TreeBuilderBase
    {
        /// <summary>
        /// Shared by all builder instances; BuildProjectTreeViewModel appends every node in this
        /// list to the roots after each project node it adds, without passing them through SetupVm.
        /// </summary>
        private static readonly List<TreeNodeViewModel> g_additionalRootNodes = new List<TreeNodeViewModel>();
        /// <summary>
        /// Type-to-label table filled on first use by GetDisplayTextForAConstNameType; a lookup
        /// matches a key that is the requested type or one of its bases.
        /// </summary>
        private static Dictionary<Type, string> g_loalizedStrings;
        /// <summary>
        /// Type-to-icon table filled on first use by GetImageCore and matched by assignability, in
        /// the same way as the label table.
        /// </summary>
        private static Dictionary<Type, ImageSource> g_images;
        /// <summary>
        /// Axis-kind-to-icon table filled on first use by GetAxisImage.
        /// </summary>
        private static Dictionary<Axis_type, ImageSource> g_axisImages;

        /// <summary>
        /// Cached default icon, loaded once by DefaultNodeImage and returned whenever no icon table
        /// entry matches.
        /// </summary>
        private static ImageSource g_defaultImage;

        /// <summary>
        /// Supplies localized type names for products, axes and product groups; GetViewModelNameFor
        /// skips its axis and product branches when this is null.
        /// </summary>
        private readonly McEntityTypeNameProvider _entityTypeNameProvider;

        /// <summary>
        /// Gets additional trees which has been added by models
        /// </summary>
        internal static List<TreeNodeViewModel> AdditionalRootNodes => g_additionalRootNodes;

        /// <summary>
        /// Gets default image for model tree node
        /// </summary>
        private static ImageSource DefaultNodeImage
        {
            get
            {
                // The image is fetched only on the first access; later reads return the cached
                // instance.
                if (g_defaultImage == null)
                {
                    g_defaultImage = McImageService.GetCommonImage((int)KnownImageIndices.Default);
                }

                return g_defaultImage;
            }
        }

        /// <summary>
        /// Created lazily by TreeNodeComparer; keeping a single instance lets SetupVm compare by
        /// reference and skip reassigning the same sorter.
        /// </summary>
        private ArchNodeViewModelComparer _treeNodeComparer;
        /// <summary>
        /// Backing field for CommandExecutor; null until set or first read.
        /// </summary>
        private IPlatformCommandExecutorBase _platformCommandExecutor;

        public McArchProjectTreeViewModelBuilder(McEntityTypeNameProvider entityTypeNameProvider)
        {
            this._entityTypeNameProvider = entityTypeNameProvider;
        }

        /// <summary>
        /// Gets or sets <see cref="ArchNodeViewModelComparer"/> instance for node view model sorting
        /// </summary>
        public ArchNodeViewModelComparer TreeNodeComparer => this._treeNodeComparer ?? (this._treeNodeComparer = new ArchNodeViewModelComparer());

        /// <summary>
        /// SetupVm hands this executor to each view model it prepares, so a replacement assigned
        /// here reaches only view models set up afterwards; when nothing was assigned, a
        /// McCommandExecutor is created on first read.
        /// </summary>
        public IPlatformCommandExecutorBase CommandExecutor
        {
            get { return this._platformCommandExecutor ?? (this._platformCommandExecutor = new McCommandExecutor()); }
            set { this._platformCommandExecutor = value; }
        }

        /// <summary>
        /// Rebuilds the root level: each non-null project is matched by Id against the tree view's
        /// current items and reused, or created and set up fresh. The returned array holds no null
        /// entries.
        /// </summary>
        public override IEnumerable<TreeNodeViewModel> BuildProjectTreeViewModel(IObservableSolutionNode solution, SolutionTreeViewModel creatingTreeView)
        {
            var roots = new List<TreeNodeViewModel>();
            // Snapshot of the current roots, taken before any node is created, so reuse checks see
            // the tree as it was when the call began.
            var currentRoots = creatingTreeView.Items.OfType<TreeNodeViewModel>().ToArray();
            foreach (var projectNode in solution.Projects)
            {
                // Null entries in the project list are skipped.
                if (projectNode == null)
                {
                    continue;
                }

                // A null parent makes project nodes top level; a project whose Id matches an
                // existing root keeps that root's view model.
                var projectTree = this.GetExistingChildOrCreate(null, currentRoots, creatingTreeView, projectNode);
                roots.Add(projectTree);
                // Because this loop sits inside the project loop, with two projects the additional
                // roots are appended once after each project node.
                foreach (var additionalRoot in g_additionalRootNodes)
                {
                    roots.Add(additionalRoot);
                }
            }

            // Drops the null that CreateViewModel returns when a project node matches none of its
            // types.
            return roots.Where(vm => vm != null).ToArray();
        }

        /// <summary>
        /// Maps a model node to a view model by testing concrete node types in a fixed order and
        /// taking the first match; any other IModelObject becomes a CommonNodeViewModel and any
        /// other object yields null. Each created node starts expanded, and SetupVm then names it
        /// and, since it is expanded, refreshes its children.
        /// </summary>
        private TreeNodeViewModel CreateViewModel(
            object archNode, 
            SolutionTreeViewModel treeView, 
            TreeNodeViewModel parent)
        {
            TreeNodeViewModel result = null;

            // WARNING: Always check archNode on an IModelObject in the end!
            // Errors in order - result = CommonNodeViewModel produces invlid trees (for example building with no storeys, material group without materials)
            if (archNode is StyleNode sytleVm)
            {
                // Style nodes get the solution's property-name localizer so their properties show
                // localized names.
                result = new StyleViewModel(sytleVm, treeView, parent) { Localizer = sytleVm.Solution.PropertyNamesLocalizer };
            }

            if (result == null)
            {
                if (archNode is StandardStoreyNode tryToCastToStorey)
                {
                    result = new StoreyNodeViewModel(tryToCastToStorey, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is LevelNode tryToCastLevel)
                {
                    result = new LevelNodeViewModel(tryToCastLevel, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is StyleGroupNode tryToCastToStyleGroup)
                {
                    result = new StyleGroupViewModel(tryToCastToStyleGroup, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is StylesRootNode tryToCastStylesRoot)
                {
                    // Styles and materials roots use the plain base view model; their labels come
                    // from GetPresetViewModelName during SetupVm.
                    result = new TreeNodeViewModel(tryToCastStylesRoot, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is MaterialsRootNode tryToCastNaterialsRootNode)
                {
                    result = new TreeNodeViewModel(tryToCastNaterialsRootNode, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is MaterialGroupNode materialGroupToCast)
                {
                    result = new MaterialLayerCollectionsNodeViewModel(materialGroupToCast, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is MaterialLayerCollectionNode collectionToCast)
                {
                    result = new MaterialLayerCollectionNodeViewModel(collectionToCast, treeView, parent);
                }
            }

            if (result == null)
            {
                if (archNode is AxisNode axis)
                {
                    // Axes use the common view model but replace its icon with the one for their
                    // axis kind.
                    result = new CommonNodeViewModel(axis, treeView, parent);

                    result.Image = GetAxisImage(axis.Type);
                }
            }

            if (result == null)
            {
                if (archNode is IModelObject archObject)
                {
                    result = new CommonNodeViewModel(archObject, treeView, parent);
                }
            }

            if (result != null)
            {
                // Set before SetupVm because SetupVm refreshes children only for expanded nodes.
                result.IsExpanded = true;
            }

            //// Set right name for root objects
            this.SetupVm(result, treeView);

            return result;
        }

        /// <summary>
        /// Builds view model for grouping tree node view model.
        /// </summary>
        /// <param name="archNode">Platform node model</param>
        /// <param name="treeView">Parent tree view model.</param>
        /// <param name="parent">Parent node view model.</param>
        /// <param name="groupType">Type of the archnodes in this group.</param>
        /// <param name="ifcType">IfcType of the architecture node (used when groupType is <see cref="IfcEntityNode"/>)</param>
        /// <returns>New <see cref="ProductGroupNodeViewModel"/> instance.</returns>
        private ProductGroupNodeViewModel CreateGroupViewModel(
            object archNode,
            SolutionTreeViewModel treeView, 
            TreeNodeViewModel parent, 
            Type groupType,
            string ifcType)
        {
            // Stays null when archNode is not a ProductContainerNode, or when the IFC branch
            // applies but ifcType is null; SetupVm does nothing for a null result.
            ProductGroupNodeViewModel result = null;

            // WARNING: Always check archNode on an IModelObject in the end!
            // Errors in order - result = CommonNodeViewModel produces invlid trees (for example building with no storeys, material group without materials)
            if (archNode is ProductContainerNode tryToCastProductGroup)
            {
                // IsAssignableFrom is true when groupType is IfcEntityNode itself or one of its
                // bases, so the IFC groups that GetChildren requests with typeof(IfcEntityNode)
                // take the IfcGroupNodeViewModel branch; other grouped types get a plain
                // ProductGroupNodeViewModel.
                if (!groupType.IsAssignableFrom(typeof(IfcEntityNode)))
                {
                    result = new ProductGroupNodeViewModel(tryToCastProductGroup, groupType, treeView, parent);
                }
                else if (ifcType != null)
                {
                    result = new IfcGroupNodeViewModel(tryToCastProductGroup, ifcType, treeView, parent);
                }
            }

            if (result != null)
            {
                // Only the storeys group opens by default, so only its children are fetched right
                // away in SetupVm; other product groups stay collapsed.
                result.IsExpanded = result.GroupedProductType == typeof(StandardStoreyNode);
            }

            SetupVm(result, treeView);

            return result;
        }

        /// <summary>
        /// Prepares a new or reused view model for display; it runs on every return path of the two
        /// find-or-create helpers, so naming, sorting and executor changes reach reused nodes as
        /// well as new ones. A null result skips all of it.
        /// </summary>
        private void SetupVm(TreeNodeViewModel result, SolutionTreeViewModel treeView)
        {
            if (result != null)
            {
                result.PrepareForFastSort();

                string name = this.GetViewModelNameFor(result.ModelObject);
                // When GetViewModelNameFor finds no name, an IFC-based name is built instead; for
                // example a building node with no usable name gets the IfcBuilding template
                // combined with its IFC id by FormatFallbackName.
                if (name == null)
                {
                    name = GetFallbackViewModelNameFor(result.ModelObject as ArchNodeBase);
                    // Groups are not flagged as using a fallback name, since GetChildren
                    // overwrites a group's name right after setup.
                    result.IsUsingFallbackName = !(result is ProductGroupNodeViewModel);
                }

                result.Name = name;
                
                ListCollectionView cv = result.ChildrenView;
                var currentComparer = cv.CustomSort;
                // Assigning CustomSort makes a ListCollectionView re-sort, so it is set only when
                // the view does not already hold this builder's comparer instance.
                if (currentComparer != this.TreeNodeComparer)
                {
                    cv.CustomSort = this.TreeNodeComparer;
                }

                //// Setup PlatformCommandExecutor
                result.PlatformCommandExecutor = this.CommandExecutor;

                // Expanded nodes fill their children now; collapsed nodes are left as they are.
                if (result.IsExpanded)
                {
                    result.RefreshChildren(true);
                }

                result.ResetCommands();
            }

            // This runs outside the null check; the as-cast yields null for a null result, so
            // nothing is set then.
            ArchTreeNodeViewModelBase archResult = result as ArchTreeNodeViewModelBase;
            if (archResult != null)
            {
                // Marks properties read-only for products placed on a UbiquitousFloorPlanNode.
                archResult.IsReadOnlyProperties = this.GetPropertiesAreReadOnlyFor(archResult.ModelObject);
            }
        }

        /// <summary>
        /// Builds a name from a type template and the node's IFC id via FormatFallbackName; only
        /// projects, sites, buildings, standard storeys and rooms get a template, and every other
        /// node passes the empty template. Returns null for a null node, which is what SetupVm
        /// passes when the model object is not an ArchNodeBase.
        /// </summary>
        private string GetFallbackViewModelNameFor(ArchNodeBase archObject)
        {
            if (archObject == null)
            {
                return null;
            }

            var template = string.Empty;

            if (archObject is ProjectNode)
            {
                template = "IfcProject";
            }
            else if (archObject is SiteNode)
            {
                template = "IfcSite";
            }
            else if (archObject is BuildingNode)
            {
                template = "IfcBuilding";
            }
            else if (archObject is StandardStoreyNode)
            {
                template = "IfcBuildingStorey";
            }
            else if (archObject is RoomNode)
            {
                template = "IfcSpace";
            }

            return FormatFallbackName(
                template,
                archObject.GetIfcId());
        }

        /// <summary>
        /// Gets childs of node stored in parent view model
        /// </summary>
        /// <param name="itemsSourceVm">Parents view model</param>
        /// <returns>Enumeration of result itemos</returns>
        public override IEnumerable<TreeNodeViewModel> GetChildren(IItemsSourceViewModel itemsSourceVm)
        {
            // Returned empty, not null, when the view model carries no ArchNodeBase or the read
            // transaction cannot be started.
            var result = new List<TreeNodeViewModel>();
            var vmCast = itemsSourceVm as TreeNodeViewModel;
            ArchNodeBase nodeToFetchChildren = null;
            if (vmCast != null)
            {
                nodeToFetchChildren = vmCast.ModelObject as ArchNodeBase;
            }

            if (nodeToFetchChildren == null)
            {
                return result;
            }

            // Snapshot of the existing child view models, so each child found below can reuse its
            // previous view model.
            var currentChildren = vmCast.Children.ToArray();
            var currentTreeViewModel = vmCast.TreeViewModel;

            // All model reads below happen inside this one read transaction, which is disposed at
            // the end of the using block.
            using (var transaction = NodeStorageTransaction.BeginWith(nodeToFetchChildren, TransactionTypes.Read))
            {
                if (transaction == null)
                {
                    return result;
                }

                // A floor plan lists its floor border first, when it has one.
                if (nodeToFetchChildren is FloorPlanNode floorPlan)
                {
                    var border = floorPlan.FloorBorder;
                    if (border != null)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, border));
                    }
                }

                //// Add all 'main' products for storeys that has it
                if (nodeToFetchChildren is ProductContainerNode container)
                {
                    // Inside an IFC group, the children are the container's main IFC entities
                    // whose IfcType equals the group's; each takes the group's name, which
                    // GetChildren sets to that IFC type string.
                    if (vmCast is IfcGroupNodeViewModel ifcGroupViewModel)
                    {
                        var groupedChilds = container.GetMainProducts<IfcEntityNode>()
                                                     .Where(ifcEntityNode => ifcEntityNode.IfcType == ifcGroupViewModel.IfcType);
                        foreach (IfcEntityNode product in groupedChilds)
                        {
                            TreeNodeViewModel archNodeViewModel = 
                                this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, product);
                            archNodeViewModel.Name = vmCast.Name;
                            result.Add(archNodeViewModel);
                        }
                    }
                    else if (vmCast is ProductGroupNodeViewModel)
                    {
                        ProductGroupNodeViewModel productGroupViewModel = (ProductGroupNodeViewModel)vmCast;

                        IEnumerable<ArchNodeBase> childsCollection;
                        // Product types are taken from the container's main products; any other
                        // grouped type is read from the container's storage children and filtered
                        // by type.
                        if (typeof(ProductNodeBase).IsAssignableFrom(productGroupViewModel.GroupedProductType))
                        {
                            childsCollection = container.GetMainProducts()
                                                        .Where(product => productGroupViewModel.GroupedProductType.IsInstanceOfType(product));
                        }
                        else
                        {
                            childsCollection = container.NodeStorage.GetChildren<ArchNodeBase>(false).Where(
                                node => productGroupViewModel.GroupedProductType.IsInstanceOfType(node));
                        }

                        foreach (ArchNodeBase product in childsCollection)
                        {
                            result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, product));
                        }
                    }
                    else
                    {
                        // A container view model that is not a group shows, in order: floor plans
                        // for standard storeys, the levels collection for buildings, then one
                        // group per distinct product kind.
                        if (container is StandardStoreyNode storey)
                        {
                            foreach (var plan in storey.FloorPlans)
                            {
                                result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, plan));
                            }
                        }

                        if (nodeToFetchChildren is BuildingNode buildingNode)
                        {
                            result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, buildingNode.Levels));
                        }

                        // Keyed by display name, so products sharing a name share one group; when
                        // two plain types have the same localized name, the later one overwrites
                        // the earlier as grouping type. IFC entities are keyed by their IfcType
                        // string with typeof(IfcEntityNode) as grouping type.
                        Dictionary<string, Type> childTypes = new Dictionary<string, Type>();
                        foreach (var node in container.GetMainProducts())
                        {
                            // Floor borders are listed under their floor plan, not in a product
                            // group.
                            if (node is FloorBorderNode)
                            {
                                continue;
                            }
                    
                            Type mcType = node.GetMcEntityType();
                            // Products with no entity type get no group.
                            if (mcType == null)
                            {
                                continue;
                            }

                            Type groupingType = null;
                            string typeName;
                            IfcEntityNode ifcNode = node as IfcEntityNode;
                            if (ifcNode == null)
                            {
                                // Plain products group by their runtime type and are labelled with
                                // the provider's localized name for their entity type.
                                groupingType = node.GetType();
                                typeName = this._entityTypeNameProvider.GetLocalizedTypeName(mcType);
                            }
                            else
                            {
                                groupingType = typeof(IfcEntityNode);
                                typeName = ifcNode.IfcType;
                            }
                    
                            // For example, two walls and one IFC entity of type T give two
                            // entries: the walls' localized type name mapped to the wall node's
                            // runtime type, and T mapped to IfcEntityNode.
                            childTypes[typeName] = groupingType;
                        }

                        // Each entry becomes one group view model over the container itself; the
                        // display name is passed as ifcType for every entry, but it is used only
                        // by IFC groups, both when creating them and when matching existing ones.
                        foreach (var childProduct in childTypes)
                        {
                            var productGroupType = childProduct.Value;
                            var productName = childProduct.Key;
                            var groupViewModel = this.GetExistingOrCreate(
                                vmCast,
                                currentChildren,
                                currentTreeViewModel,
                                container,
                                productGroupType,
                                productName);

                            // Set after setup because SetupVm names a group from its model object,
                            // which is the container, not from the product kind.
                            groupViewModel.Name = productName;
                            result.Add(groupViewModel);
                        }
                    }
                }

                if (nodeToFetchChildren is LevelCollectionNode levelsCollection)
                {
                    foreach (var lel in levelsCollection)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, lel));
                    }
                }

                // Any site owner lists its sites, including when the view model is a product
                // group.
                if (nodeToFetchChildren is ISiteOwner siteOwner)
                {
                    foreach (var site in siteOwner.Sites)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, site));
                    }
                }

                // A product group wraps the same container as its parent, so without this flag
                // each group would repeat the container's buildings and storeys group.
                bool isProductGroup = vmCast is ProductGroupNodeViewModel;
                if (nodeToFetchChildren is IBuildingOwner buildingOwner && !isProductGroup)
                {
                    foreach (var building in buildingOwner.Buildings)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, building));
                    }
                }
                
                if (nodeToFetchChildren is IStoreyOwner storeyOwner && !isProductGroup)
                {
                    //// Special level check!
                    var needToAddStoreysGroup = storeyOwner is BuildingNode || storeyOwner.Storeys.Any();
                    // A building always gets a storeys group, even with no storeys; other storey
                    // owners get one only when they have at least one storey.
                    if (needToAddStoreysGroup)
                    {
                        var childConstType = typeof(StandardStoreyNode);
                        // Null is passed as ifcType; the storeys group is matched by container and
                        // grouped type alone.
                        var storeysGroup = this.GetExistingOrCreate(vmCast, currentChildren, currentTreeViewModel, nodeToFetchChildren, childConstType, null);
                        storeysGroup.Name = GetDisplayTextForAConstNameType(childConstType);
                        result.Add(storeysGroup);
                    }
                }
                
                // Projects end with their materials root and styles root, after the sites and
                // other children added above.
                if (nodeToFetchChildren is ProjectNode projectNode)
                {
                    result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, projectNode.MaterialsRoot));
                    result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, projectNode.StylesRoot));
                }

                if (nodeToFetchChildren is MaterialGroupNode groupNode)
                {
                    foreach (var collectionNode in groupNode.Materials)
                    {
                        // The cast depends on CreateViewModel mapping a
                        // MaterialLayerCollectionNode to a MaterialLayerCollectionNodeViewModel;
                        // the new or reused view model is then tied to the group that owns it.
                        MaterialLayerCollectionNodeViewModel collVm = 
                            (MaterialLayerCollectionNodeViewModel)this.GetExistingChildOrCreate(
                                vmCast, 
                                currentChildren, 
                                currentTreeViewModel, 
                                collectionNode);
                        collVm.MaterialGroup = groupNode;
                        result.Add(collVm);
                    }
                }
                
                if (nodeToFetchChildren is MaterialsRootNode materialsRoot)
                {
                    foreach (var materialGroup in materialsRoot.MaterialGroups)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, materialGroup));
                    }
                }

                if (nodeToFetchChildren is StylesRootNode stylesRoot)
                {
                    foreach (var styleGroup in stylesRoot.StyleGroups)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, styleGroup));
                    }
                }

                // Any node implementing IStyleCollection adds its child styles after whatever
                // children the checks above have already added.
                if (nodeToFetchChildren is IStyleCollection styleCollection)
                {
                    foreach (var styleNode in styleCollection.ChildStyles)
                    {
                        result.Add(this.GetExistingChildOrCreate(vmCast, currentChildren, currentTreeViewModel, styleNode));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets node viewmodel for an existing (<paramref name="currentChildVmCollection"/>) or creates new
        /// (<see cref="CreateViewModel"/>) and setups it (<see cref="SetupVm"/>).
        /// </summary>
        /// <param name="parentVm">Parent view model.</param>
        /// <param name="currentChildVmCollection">Parents children.</param>
        /// <param name="treeView">Parent view model.</param>
        /// <param name="modelObject">Model object to find or create.</param>
        /// <returns>Ready to use node viewmodel.</returns>
        private TreeNodeViewModel GetExistingChildOrCreate(
            TreeNodeViewModel parentVm, 
            TreeNodeViewModel[] currentChildVmCollection,
            SolutionTreeViewModel treeView,
            IModelObject modelObject)
        {
            // Matching by model Id lets a child keep its view model across refreshes even when a
            // new model object instance is read; for example a wall read again with the same Id
            // maps back to its old view model.
            var result = currentChildVmCollection.FirstOrDefault(vm => vm.ModelObject.Id == modelObject.Id);
            if (result == null)
            {
                // A new view model is already set up inside CreateViewModel, so only the reuse
                // paths below call SetupVm.
                result = this.CreateViewModel(modelObject, treeView, parentVm);
            }
            else if(modelObject is ArchNodeBase)
            {
                // Architecture nodes swap in the newly read instance; other model objects keep the
                // instance the view model already holds.
                result.ModelObject = modelObject;
                this.SetupVm(result, treeView);
            }
            else
            {
                this.SetupVm(result, treeView);
            }

            return result;
        }

        /// <summary>
        /// Gets node viewmodel for an existing (<paramref name="currentChildVmCollection"/>) or creates new
        /// (<see cref="CreateGroupViewModel"/>) and setups it (<see cref="SetupVm"/>).
        /// </summary>
        /// <param name="parentVm">Parent view model.</param>
        /// <param name="currentChildVmCollection">Parents children.</param>
        /// <param name="treeView">Parent view model.</param>
        /// <param name="modelObject">Model object to find or create.</param>
        /// <param name="groupType">Type of the archnodes in this group.</param>
        /// <param name="ifcType">IfcType of the architecture node (used when groupType is <see cref="IfcEntityNode"/>)</param>
        /// <returns>Ready to use node viewmodel.</returns>
        private ProductGroupNodeViewModel GetExistingOrCreate(
            TreeNodeViewModel parentVm, 
            TreeNodeViewModel[] currentChildVmCollection,
            SolutionTreeViewModel treeView,
            IModelObject modelObject, 
            Type groupType, 
            string ifcType)
        {
            // A group matches when it wraps the parent's model object and groups the same type,
            // and an IFC group must also carry the same ifcType; for example, under a storey with
            // IFC groups for types A and B, a request for B skips the A group.
            ProductGroupNodeViewModel result = null;
            foreach (TreeNodeViewModel groupVM in currentChildVmCollection)
            {
                ProductGroupNodeViewModel groupForTest = groupVM as ProductGroupNodeViewModel;
                if (groupForTest != null && 
                    groupForTest.ModelObjectId == parentVm.ModelObjectId && 
                    groupForTest.GroupedProductType == groupType)
                {
                    var ifcGroup = groupForTest as IfcGroupNodeViewModel;
                    if(ifcGroup == null || ifcGroup.IfcType == ifcType)
                    { 
                        result = groupForTest;
                        break;
                    }
                }
            }

            if (result == null)
            {
                // No match: build a new group, which CreateGroupViewModel also sets up.
                result = this.CreateGroupViewModel(modelObject, treeView, parentVm, groupType, ifcType);
            }
            else
            {
                // A reused group takes the current container instance and is set up again.
                result.ModelObject = modelObject;
                this.SetupVm(result, treeView);
            }

            return result;
        }

        /// <summary>
        /// Gets the view model name.
        /// </summary>
        /// <param name="modelObject">The model Object.</param>
        /// <returns>The view model name.</returns>
        internal string GetViewModelNameFor(IModelObject modelObject)
        {
            // Returns null when no rule yields a name, which lets SetupVm fall back to an
            // IFC-based name.
            if (modelObject == null)
            {
                return null;
            }

            // Root and group nodes use fixed localized labels instead of their own names.
            if (modelObject is MaterialsRootNode ||
                modelObject is MaterialGroupNode ||
                modelObject is StylesRootNode ||
                modelObject is StyleGroupNode ||
                modelObject is LevelCollectionNode)
            {
                return this.GetPresetViewModelName(modelObject);
            }

            ILongNameOwner longNableObject = modelObject as ILongNameOwner;
            if (longNableObject != null)
            {
                string longName = longNableObject.LongName;
                // Rooms show their number in place of Name; FormatDoubleName then combines that
                // value with the long name.
                string name = modelObject is RoomNode ? ((RoomNode)modelObject).Number : modelObject.Name;
                
                return FormatDoubleName(name, longName);
            }

            AxisNode axis = modelObject as AxisNode;
            if (axis != null && 
                this._entityTypeNameProvider != null)
            {
                // For example, with a localized axis type name X and AxisName 1 the result is "X
                // 1".
                return this._entityTypeNameProvider.GetLocalizedTypeName(axis.GetMcEntityType()) + " " + axis.AxisName;
            }

            ProductNodeBase product = modelObject as ProductNodeBase;
            if (product != null &&
                this._entityTypeNameProvider != null)
            {
                // Products are named by their localized entity type only, not by their own Name.
                return this._entityTypeNameProvider.GetLocalizedTypeName(product.GetMcEntityType());
            }

            var name2 = modelObject.Name;
            if (!string.IsNullOrEmpty(name2))
            {
                return name2;
            }

            return null;
        }

        /// <summary>
        /// Gets the view model name.
        /// </summary>
        /// <param name="archNode">Architecture platform node.</param>
        /// <returns>The view model name.</returns>
        internal string GetPresetViewModelName(object archNode)
        {
            if (archNode == null)
            {
                return null;
            }

            Type t;
            // Style and material groups are labelled by the node type their category maps to, so a
            // group whose category maps to WallNode shows the walls label; other nodes use their
            // own runtime type.
            if (archNode is StyleGroupNode style)
            {
                t = StyleCategoryTools.GetNodeType(style.Category);
            }
            else if (archNode is MaterialGroupNode materialGroup)
            {
                t = StyleCategoryTools.GetNodeType(materialGroup.Category);
            }
            else
            {
                t = archNode.GetType();
            }

            return GetDisplayTextForAConstNameType(t);
        }

        /// <summary>
        /// Gets display text for own resource node object.
        /// </summary>
        /// <param name="archNodeType">Type of a node.</param>
        /// <returns>Display string.</returns>
        internal static string GetDisplayTextForAConstNameType(Type archNodeType)
        {
            // Filled on first call; later calls reuse the same table.
            if (g_loalizedStrings == null)
            {
                g_loalizedStrings = new Dictionary<Type, string>
                {
                   { typeof(WallNode), Properties.Resources.ARWalls },
                   { typeof(SlabNode), Properties.Resources.Slabs },
                   { typeof(RoofNode), Properties.Resources.Roofs },
                   { typeof(WindowNode), Properties.Resources.ARWindows },
                   { typeof(DoorNode), Properties.Resources.ARDoors },
                   { typeof(ColumnNode), Properties.Resources.ARColumns },
                   { typeof(LevelCollectionNode), Properties.Resources.BuildingLevels },
                   { typeof(StandardStoreyNode), Properties.Resources.Storeys },
                   { typeof(ReportsNode), Properties.Resources.Reports },
                   { typeof(StylesRootNode), Properties.Resources.ARStyles },
                   { typeof(MaterialsRootNode), Properties.Resources.MaterialsRootCaption }
                };
            }

            // Returns the first entry whose key is the requested type or a base of it; a type with
            // no entry gives null, which for preset names leads SetupVm to the fallback name.
            foreach (KeyValuePair<Type, string> pair in g_loalizedStrings)
            {
                if (pair.Key.IsAssignableFrom(archNodeType))
                {
                    return pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns information about readonly properties by node type
        /// </summary>
        /// <param name="modelObject">Node model</param>
        /// <returns>Readonly flag</returns>
        private bool GetPropertiesAreReadOnlyFor(IModelObject modelObject)
        {
            var productModel = modelObject as ProductNodeBase;
            // True only for products whose floor plan is a UbiquitousFloorPlanNode; non-products
            // and products on other plans stay editable.
            return productModel != null && productModel.FloorPlan is UbiquitousFloorPlanNode;
        }

        public static ImageSource GetAxisImage(Axis_type axisType)
        {
            // Built once on first request; unknown and circular axes share the XY-plane icon.
            if (g_axisImages == null)
            {
                g_axisImages = new Dictionary<Axis_type, ImageSource>
                    {
                        { Axis_type.Axis_type_unknown, McImageService.GetCommonImage((int)KnownImageIndices.AxisXYPlane) },
                        { Axis_type.Axis_type_linear, McImageService.GetCommonImage((int)KnownImageIndices.AxisXPlane) },
                        { Axis_type.Axis_type_arc, McImageService.GetCommonImage((int)KnownImageIndices.AxisYPlane) },
                        { Axis_type.Axis_type_circ, McImageService.GetCommonImage((int)KnownImageIndices.AxisXYPlane) }
                     };
            }

            ImageSource result;
            // An axis kind not in the table gets the default node icon.
            if (!g_axisImages.TryGetValue(axisType, out result))
            {
                result = DefaultNodeImage;
            }

            return result;
        }

        /// <summary>
        /// Gets default image for node
        /// </summary>
        /// <param name="archNodeType">Target node type</param>
        /// <returns>Node default image</returns>
        public override ImageSource GetImage(Type archNodeType)
        {
            // Forwards to the static lookup, so all builder instances share one icon table.
            return GetImageCore(archNodeType);
        }

        /// <summary>
        /// Create if not exists and returns common node images
        /// </summary>
        /// <param name="archNodeType">Target node type</param>
        /// <returns>Node default image</returns>
        private static ImageSource GetImageCore(Type archNodeType)
        {
            // Built once on first request; keys include base types and an interface, so one entry
            // covers every node type derived from or implementing it.
            if (g_images == null)
            {
                g_images = new Dictionary<Type, ImageSource>
                {
                    //// Levels
                    { typeof(LevelCollectionNode), McImageService.GetCommonImage((int)KnownImageIndices.Levels) },
                    { typeof(LevelNode), McImageService.GetCommonImage((int)KnownImageIndices.Levels) },
                    { typeof(StandardStoreyNode), McImageService.GetCommonImage((int)KnownImageIndices.Storey) },
                    { typeof(FloorPlanNodeBase), McImageService.GetCommonImage((int)KnownImageIndices.FloorPlan) },

                    //// Styles
                    { typeof(StylesRootNode), McImageService.GetCommonImage((int)KnownImageIndices.Styles) },

                    //// Archecture objects
                    { typeof(WallNode), McImageService.GetCommonImage((int)KnownImageIndices.ARWall) },
                    { typeof(WindowNode), McImageService.GetCommonImage((int)KnownImageIndices.ARWindow) },
                    { typeof(DoorNode), McImageService.GetCommonImage((int)KnownImageIndices.ARDoor) },
                    { typeof(ColumnNode), McImageService.GetCommonImage((int)KnownImageIndices.ARColumn) },
                    { typeof(StairNode), McImageService.GetCommonImage((int)KnownImageIndices.ARStair) },
                    { typeof(RoomNode), McImageService.GetCommonImage((int)KnownImageIndices.ARRoom) },
                    { typeof(SlabNode), McImageService.GetCommonImage((int)KnownImageIndices.ARSlab) },
                    { typeof(RoofNode), McImageService.GetCommonImage((int)KnownImageIndices.ARRoof) },
                    
                    //// Materials
                    { typeof(MaterialsRootNode), McImageService.GetCommonImage((int)KnownImageIndices.MaterialsRoot) },
                    //// MaterialGroupNode and MaterialLayerCollectionNode are IMaterialLayerCollectionNode, no need to place them here

                    { typeof(IMaterialLayerCollectionNode), McImageService.GetCommonImage((int)KnownImageIndices.MaterialsRoot) },

                    //// Reports
                    { typeof(ReportsNode), McImageService.GetCommonImage((int)KnownImageIndices.ReportsFolder) },
                    { typeof(ReportNode), McImageService.GetCommonImage((int)KnownImageIndices.Report) },

                    //// Floor border node
                    { typeof(FloorBorderNode), McImageService.GetCommonImage((int)KnownImageIndices.CurvedEntity) },

                    //// Site structure
                    { typeof(BuildingNode), McImageService.GetCommonImage((int)KnownImageIndices.BuildingIcon) },
                    { typeof(SiteNode), McImageService.GetCommonImage((int)KnownImageIndices.SiteIcon) },

                    { typeof(ProjectNode), McImageService.GetCommonImage((int)KnownImageIndices.ProjectICon) },
                    { typeof(AxisNode), McImageService.GetCommonImage((int)KnownImageIndices.AxisXYPlane) }
                };
            }

            // Returns the first assignable entry, so any FloorPlanNodeBase subclass gets the
            // floor-plan icon; if no key fits, the default node icon is returned.
            foreach (KeyValuePair<Type, ImageSource> pair in g_images)
            {
                if (pair.Key.IsAssignableFrom(archNodeType))
                {
                    return pair.Value;
                }
            }

            return DefaultNodeImage;
        }
    }
}
