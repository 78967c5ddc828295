/*
 * Builds the view models for the architecture project tree, starting at the project root and then
 * loading each node's children when they are asked for. CreateViewModel picks a view model class
 * for each model node, or for a group of nodes inside a product container. It then sets the name,
 * the expanded and selected state from the shared state manager, the sort comparer and the command
 * executor. GetChildren walks the model inside a read transaction and builds group folders keyed
 * by display name. The name, caption and image lookups use static dictionaries that are filled on
 * first use and matched by type assignability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Symbols;
using Pelvira.Wpf.Media;
using Pelvira.Wpf.ViewModels;
using System.Globalization;
using Pelvira.Architecture.Ifc.Tools;

namespace Pelvira.Architecture.ViewModels
{
    internal class McArchProjectTreeViewModelBuilder : IProjectTreeViewModelBuilder
    {
        /// <summary>
        /// Static, so every builder instance shares these nodes. BuildProjectTreeViewModel appends
        /// them after each project root, and AdditionalRootNodes exposes the list for adding
        /// entries.
        /// </summary>
        private static readonly List<ArchTreeNodeViewModel> g_additionalRootNodes = new List<ArchTreeNodeViewModel>();

        private static Dictionary<Type, string> g_loalizedStrings;
        private static Dictionary<Type, ImageSource> g_images;
        private static Dictionary<Axis_type, ImageSource> g_axisImages;
        private readonly IEntityTypeNameProvider _entityTypeNameProvider;
        private ArchNodeViewModelComparer _treeNodeComparer;
        private IPlatformCommandExecutor _platformCommandExecutor;

        public McArchProjectTreeViewModelBuilder(IEntityTypeNameProvider entityTypeNameProvider)
        {
            _entityTypeNameProvider = entityTypeNameProvider;
        }

        public ArchNodeViewModelComparer TreeNodeComparer
        {
            // Created on first use. The same comparer is given to every view model's ChildrenView
            // as its CustomSort.
            get { return _treeNodeComparer ?? (_treeNodeComparer = new ArchNodeViewModelComparer()); }
        }

        public IPlatformCommandExecutor CommandExecutor
        {
            get
            {
                // Falls back to a McCommandExecutor when none has been set. The executor is copied
                // onto each view model when it is created, so a replacement must be set before
                // building to reach every node.
                return _platformCommandExecutor ?? (_platformCommandExecutor = new McCommandExecutor());
            }
            set
            {
                _platformCommandExecutor = value;
            }
        }

        #region IProjectTreeViewModelBuilder implementation

        /// <summary>
        /// Only a ProjectNode gives a result; any other IProjectNode gives an empty array. The
        /// project view model comes first and the static additional root nodes follow it. Null
        /// entries are dropped.
        /// </summary>
        public IEnumerable<ArchTreeNodeViewModel> BuildProjectTreeViewModel(IProjectNode project, SolutionTreeViewModel creatingTreeView)
        {
            var viewModels = new List<ArchTreeNodeViewModel>();
            var projectnNode = project as ProjectNode;
            if (projectnNode != null)
            {
                viewModels.Add(CreateViewModel(projectnNode, creatingTreeView));
                foreach (var additionalRootNode in g_additionalRootNodes)
                {
                    viewModels.Add(additionalRootNode);
                }
            }
            return viewModels.Where(vm => vm != null).ToArray();
        }

        #endregion

        private ArchTreeNodeViewModel CreateViewModel(IArchNode archNode, SolutionTreeViewModel treeView)
        {
            return CreateViewModel(archNode, treeView, null);
        }

        private ArchTreeNodeViewModel CreateViewModel(object archNode, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent)
        {
            return CreateViewModel(archNode, treeView, parent, null, null);
        }

        /// <summary>
        /// With no groupType, the model node's runtime type picks the view model through a chain of
        /// checks in order, and the first match wins. With a groupType, archNode must be a
        /// ProductContainerNode and the result is a group folder. If nothing matches, null is
        /// returned and no setup is done.
        /// </summary>
        private ArchTreeNodeViewModel CreateViewModel(object archNode, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent, Type groupType, string ifcType)
        {
            ArchTreeNodeViewModel newViewModel = null;

            if (groupType == null)
            {
                var styleNode = archNode as StyleNode;
                if (styleNode != null)
                {
                    newViewModel = new StyleViewModel(styleNode, treeView, parent)
                                   {
                                       Localizer = styleNode.Solution.PropertyNamesLocalizer
                                   };
                }

                if (newViewModel == null)
                {
                    var styleStore = archNode as StyleManagerStoreNode;
                    if (styleStore != null)
                    {
                        newViewModel = new StylesCategoryViewModel(styleStore, treeView, parent);
                    }
                }

                if (newViewModel == null)
                {
                    var styleCollection = archNode as StyleManagerNode;
                    if (styleCollection != null)
                    {
                        newViewModel = new ArchTreeNodeViewModel(styleCollection, treeView, parent);
                    }
                }

                if (newViewModel == null)
                {
                    var materialCollection = archNode as MaterialManagerNode;
                    if (materialCollection != null)
                    {
                        newViewModel = new ArchTreeNodeViewModel(materialCollection, treeView, parent);
                    }
                }

                if (newViewModel == null)
                {
                    var materialStore = archNode as MaterialManagerStoreNode;
                    if (materialStore != null)
                    {
                        newViewModel = new MaterialLayerCollectionsNodeViewModel(materialStore, treeView, parent);
                    }
                }

                if (newViewModel == null)
                {
                    var material = archNode as MaterialLayerCollectionNode;
                    if (material != null)
                    {
                        newViewModel = new MaterialLayerCollectionNodeViewModel(material, treeView, parent);
                    }
                }

                if (newViewModel == null)
                {
                    var axis = archNode as AxisNode;
                    if (axis != null)
                    {
                        newViewModel = new CommonNodeViewModel(axis, treeView, parent);
                        // Axis nodes use the generic view model, but their image comes from the
                        // axis-type table rather than the type table.
                        newViewModel.Image = GetAxisImage(axis.Type);
                    }
                }


                if (newViewModel == null)
                {
                    // This is the general case, tried only after every specific node type above
                    // has failed to match.
                    var archNodeWithProperties = archNode as IArchNodeWithProperties;
                    if (archNodeWithProperties != null)
                    {
                        newViewModel = new CommonNodeViewModel(archNodeWithProperties, treeView, parent);
                    }
                }
            }
            //build ProductCotainer groups
            else
            {
                var productContainer = archNode as ProductContainerNode;
                if (productContainer != null)
                {
                    var ifcEntityType = typeof(IfcEntityNode);

                    // The folder becomes a per-IFC-type group only when groupType is IfcEntityNode
                    // or a type it derives from. For example, typeof(IfcEntityNode) together with
                    // ifcType "IfcBeam" gives an IfcGroupNodeViewModel, and
                    // typeof(StandardStoreyNode) gives a GroupNodeViewModel. An IFC grouping with
                    // a null ifcType returns null.
                    if (!groupType.IsAssignableFrom(ifcEntityType))
                    {
                        newViewModel = new GroupNodeViewModel(productContainer, groupType, treeView, parent);
                    }
                    else
                    {
                        if (ifcType != null)
                        {
                            newViewModel = new IfcGroupNodeViewModel(productContainer, ifcType, treeView, parent);
                        }
                    }
                }
            }

            if (newViewModel != null)
            {
                // A null name here means no regular name was found, so the IFC-style fallback name
                // is used instead.
                var name = GetViewModelNameFor(newViewModel.ArchObject);
                if (name == null)
                {
                    name = GetFallbackViewModelNameFor(newViewModel.ArchObject as ArchNodeBase);
                    // The fallback flag stays false for GroupNodeViewModel results. For any other
                    // result it marks the name as generated rather than taken from the model.
                    newViewModel.IsUsingFallbackName = !(newViewModel is GroupNodeViewModel);
                }
                newViewModel.Name = name;

                bool isExpanded;
                // A stored expanded state, keyed by model id and secondary id, wins over the
                // default. This keeps nodes expanded or collapsed as the user left them when the
                // tree is rebuilt.
                if (TreeItemViewModelNodeStateManager.Instance.TryGetIsExpanded(newViewModel.ModelObjectId, newViewModel.GetSecondaryId(), out isExpanded))
                {
                    newViewModel.IsExpanded = isExpanded;
                }
                else
                {
                    var gr = newViewModel as GroupNodeViewModel;
                    // By default non-group nodes open expanded. Group folders open expanded only
                    // when they group StandardStoreyNode, which is the storey folder.
                    newViewModel.IsExpanded = gr == null || gr.GroupedObjectType == typeof(StandardStoreyNode);
                }

                newViewModel.ChildrenView.CustomSort = TreeNodeComparer;
                newViewModel.PlatformCommandExecutor = CommandExecutor;
                if (treeView != null)
                {
                    // Selection is restored only when a tree view is supplied, because the lookup
                    // is scoped by that tree's model id.
                    newViewModel.IsSelected = TreeItemViewModelNodeStateManager.Instance.IsSelectedNode(treeView.ModelObjectId, newViewModel.ModelObjectId, newViewModel.GetSecondaryId());
                }
            }

            var propertySetViewModel = newViewModel as PropertySetViewModel;
            if (propertySetViewModel != null)
            {
                // Properties are read-only only for storey objects on a UbiquitousBuildingPlanNode
                // plan; see GetPropertiesAreReadOnlyFor.
                propertySetViewModel.PropertiesAreReadOnly = GetPropertiesAreReadOnlyFor(propertySetViewModel.ArchObject);
            }

            return newViewModel;
        }

        private string GetFallbackViewModelNameFor(ArchNodeBase archObject)
        {
            if (archObject == null)
            {
                return null;
            }

            // Other node types keep the empty prefix. For example, a node with IFC id 12 gives
            // "(#12)", while a ProjectNode with id 5 gives "IfcProject(#5)".
            var typeName = string.Empty;

            if (archObject is ProjectNode)
            {
                typeName = "IfcProject";
            }
            else if (archObject is SiteNode)
            {
                typeName = "IfcSite";
            }
            else if (archObject is BuildingNode)
            {
                typeName = "IfcBuilding";
            }
            else if(archObject is StandardStoreyNode)
            {
                typeName = "IfcBuildingStorey";
            }
            else if (archObject is RoomNode)
            {
                typeName = "IfcSpace";
            }

            return FormatFallbackName(typeName, archObject.GetIfcId());
        }

        /// <summary>
        /// Gives the children of one tree node. Nodes that are not ArchNodeBase, and nodes whose
        /// read transaction cannot be opened, get an empty result. The type checks below are
        /// independent and not else-if, so a node that matches several of them gets the children
        /// from each, in this order.
        /// </summary>
        public IEnumerable<ArchTreeNodeViewModel> GetChildren(ArchTreeNodeViewModel archObjectVm)
        {
            var children = new List<ArchTreeNodeViewModel>();

            var archNode = archObjectVm.ArchObject as ArchNodeBase;

            if (archNode == null) return children;

            var treeView = archObjectVm.TreeViewModel;

            // Every model access below happens inside this read transaction, which is disposed
            // when the method returns. The returned sequence is a deferred filter over a list that
            // has already been filled, so it does not read the model again.
            using (var t = RepositoryTransaction.BeginWith(archNode, TransactionTypes.Read))
            {
                if (t == null) return children;

                var groupingNode = archNode as StoreyPlanNode;
                if (groupingNode != null)
                {
                    // Only the first plan zone of a storey plan is shown, and only when one
                    // exists.
                    var level = groupingNode.GetPlanObjects<StoreyPlanZoneNode>().FirstOrDefault();
                    if (level != null)
                        children.Add(CreateViewModel(level, treeView, archObjectVm));
                }

                var productContainer = archNode as ProductContainerNode;
                if (productContainer != null)
                {
                    var groupViewModel = archObjectVm as IfcGroupNodeViewModel;
                    if (groupViewModel != null)
                    {
                        // An IFC group lists the container's main plan objects whose IfcType
                        // equals the group's key, such as all "IfcBeam" entities.
                        var objects = productContainer.GetMainPlanObjects<IfcEntityNode>().Where(so => so.IfcType == groupViewModel.IfcType);
                        children.AddRange(objects.Select(so => CreateViewModel(so, treeView, archObjectVm)));
                    }
                    else
                    {
                        var viewModel = archObjectVm as GroupNodeViewModel;
                        if (viewModel != null)
                        {
                            //StoreyObjectNode - hacky :(
                            if (typeof(StoreyObjectNode).IsAssignableFrom(viewModel.GroupedObjectType))
                            {
                                // When the grouped type derives from StoreyObjectNode, the objects
                                // come from the container's main plan objects. Other grouped types
                                // are read from the node repository's children.
                                var objects = productContainer.GetMainPlanObjects().Where(so => viewModel.GroupedObjectType.IsInstanceOfType(so));
                                children.AddRange(objects.OfType<ArchNodeBase>().Select(so => CreateViewModel(so, treeView, archObjectVm)));
                            }
                            else
                            {
                                var objects = productContainer.NodeRepository.GetChildren<ArchNodeBase>(false).Where(c => viewModel.GroupedObjectType.IsAssignableFrom(c.GetType()));
                                children.AddRange(objects.Select(so => CreateViewModel(so, treeView, archObjectVm)));
                            }
                        }
                        else
                        {
                            var storey = productContainer as StandardStoreyNode;
                            if (storey != null)
                            {
                                // A storey that is not itself a group view model shows its storey
                                // plans directly.
                                children.AddRange(storey.StoreyPlans.Select(a => CreateViewModel(a, treeView, archObjectVm)));
                            }

                            var buildingNode = archNode as BuildingNode;
                            if (buildingNode != null)
                            {
                                // A building always shows its level collection as one child.
                                children.Add(CreateViewModel(buildingNode.Levels, treeView, archObjectVm));
                            }

                            // Maps each group's display name to the type used to collect its
                            // members. Objects whose names match end up in one folder, and the
                            // type of the last object seen with that name is kept.
                            var groupTypeIfcTypeMap = new Dictionary<string, Type>();

                            foreach (var so in productContainer.GetMainPlanObjects())
                            {
                                // Plan zones are skipped because they are already shown under
                                // storey plans.
                                if (so is StoreyPlanZoneNode) continue;

                                var objType = so.GetMcEntityType();
                                // Objects with no platform entity type are skipped and get no
                                // folder.
                                if (objType != null)
                                {
                                    Type groupedType = null;
                                    string typeName;
                                    var ifcEntity = so as IfcEntityNode;
                                    if (ifcEntity == null)
                                    {
                                        groupedType = so.GetType();
                                        // Native objects are grouped by localized type name, so
                                        // two classes that share a localized name end up in one
                                        // folder. IFC entities are grouped by their IfcType
                                        // string.
                                        typeName = _entityTypeNameProvider.GetLocalizedTypeName(objType);
                                    }
                                    else
                                    {
                                        groupedType = typeof(IfcEntityNode);
                                        typeName = ifcEntity.IfcType;
                                    }
                                    groupTypeIfcTypeMap[typeName] = groupedType;
                                }
                            }

                            foreach (var kvp in groupTypeIfcTypeMap)
                            {
                                // The key is passed as ifcType, but it only matters for IFC
                                // groups; native groups are told apart by the grouped type. The
                                // folder's name is then set to the key, replacing the name given
                                // inside CreateViewModel.
                                var groupViewModel = CreateViewModel(productContainer, treeView, archObjectVm, kvp.Value, kvp.Key);
                                groupViewModel.Name = kvp.Key;
                                children.Add(groupViewModel);
                            }
                        }
                    }
                }

                var levelCollection = archNode as LevelCollectionNode;
                if (levelCollection != null)
                {
                    children.AddRange(levelCollection.Select(a => CreateViewModel(a, treeView, archObjectVm)));
                }

                var owner = archNode as ISiteOwner;
                if (owner != null)
                {
                    children.AddRange(owner.Sites.Select(a => CreateViewModel(a, treeView, archObjectVm)));
                }

                // A group view model can wrap the same container object as its parent. Skipping
                // buildings and the storey folder for groups keeps a group listing only its
                // grouped members.
                var isGroup = archObjectVm is GroupNodeViewModel;
                var bldgOwner = archNode as IBuildingOwner;
                if (bldgOwner != null && !isGroup)
                {
                    children.AddRange(bldgOwner.Buildings.Select(a => CreateViewModel(a, treeView, archObjectVm)));
                }

                var ownerStorey = archNode as IStoreyOwner;
                if (ownerStorey != null && !isGroup)
                {
                    // A building always gets a storey folder, even if it has no storeys. Any other
                    // storey owner gets one only when it has at least one storey.
                    var hasStorey = ownerStorey is BuildingNode || ownerStorey.Storeys.Any();
                    if (hasStorey)
                    {
                        var gt = typeof(StandardStoreyNode);
                        var storyFolder = CreateViewModel(ownerStorey, treeView, archObjectVm, gt, null);
                        // The folder caption comes from the constant-name table, where
                        // StandardStoreyNode maps to the storeys caption.
                        storyFolder.Name = GetDisplayTextForAConstNameType(gt);
                        children.Add(storyFolder);
                    }
                }

                var projectNode = archNode as ProjectNode;
                if (projectNode != null)
                {
                    // The material manager and then the style manager are added after the
                    // project's sites and buildings.
                    children.Add(CreateViewModel(projectNode.MaterialManager, treeView, archObjectVm));
                    children.Add(CreateViewModel(projectNode.StyleManager, treeView, archObjectVm));
                }

                var matStore = archNode as MaterialManagerStoreNode;
                if (matStore != null)
                {
                    foreach (var m in matStore.Materials)
                    {
                        // The cast expects each material to produce a
                        // MaterialLayerCollectionNodeViewModel. Another result type throws
                        // InvalidCastException, and a null result fails on the next line.
                        var matVm = (MaterialLayerCollectionNodeViewModel)CreateViewModel(m, treeView, archObjectVm);
                        // Each material view model keeps a reference to the store that owns it.
                        matVm.MaterialsStore = matStore;
                        children.Add(matVm);
                    }
                }

                var matNode = archNode as MaterialManagerNode;
                if (matNode != null)
                {
                    foreach (var st in matNode.Groups)
                    {
                        children.Add(CreateViewModel(st, treeView, archObjectVm));
                    }
                }

                var styleNode = archNode as StyleManagerNode;
                if (styleNode != null)
                {
                    foreach (var st in styleNode.Groups)
                    {
                        children.Add(CreateViewModel(st, treeView, archObjectVm));
                    }
                }

                // This is an interface check, so a node matched above as a manager can also list
                // its styles here if it implements IStyleCollection.
                var styleCollection = archNode as IStyleCollection;
                if (styleCollection != null)
                {
                    foreach (var s in styleCollection.Styles)
                    {
                        children.Add(CreateViewModel(s, treeView, archObjectVm));
                    }
                }
            }

            return children.Where(a => a != null);
        }

        /// <summary>
        /// Returns null when no regular name is found, and CreateViewModel then falls back to an
        /// IFC-style name. The checks run in order: manager, store and level-collection nodes get a
        /// fixed localized caption; long-name owners get "short - long"; axes and storey objects
        /// get localized type text; all other nodes use their own Name.
        /// </summary>
        internal string GetViewModelNameFor(IArchNode archNode)
        {
            if (archNode == null)
            {
                return null;
            }

            if (archNode is MaterialManagerNode || 
                archNode is MaterialManagerStoreNode ||
                archNode is StyleManagerNode ||
                archNode is StyleManagerStoreNode ||
                archNode is LevelCollectionNode)
            {
                return GetPresetViewModelName(archNode);
            }

            var longNameOwner = archNode as ILongNameOwner;
            if (longNameOwner != null)
            {
                var longName = longNameOwner.LongName;
                // Rooms use their number as the short part, so a room numbered "101" with the long
                // name "Kitchen" becomes "101 - Kitchen".
                var shortName = archNode is RoomNode ? ((RoomNode) archNode).Number : archNode.Name;
                return FormatDoubleName(shortName, longName);
            }

            var axis = archNode as AxisNode;
            if (axis != null && _entityTypeNameProvider!= null)
            {
                // The localized type name is joined to the axis name with a space. This branch is
                // skipped when no name provider was supplied to the constructor.
                return _entityTypeNameProvider.GetLocalizedTypeName(axis.GetMcEntityType()) + " " + axis.AxisName;
            }

            var storeyObject = archNode as StoreyObjectNode;
            if (storeyObject != null && _entityTypeNameProvider != null)
            {
                return _entityTypeNameProvider.GetLocalizedTypeName(storeyObject.GetMcEntityType());
            }
            
            var name = archNode.Name;
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is turned into null so that CreateViewModel uses the fallback
                // name.
                return null;
            }

            return name;
        }

        internal static string FormatDoubleName(string shortName, string longName)
        {
            // The result is null only when both parts are empty. If just one part is set, the
            // separator stays: a short name "101" with no long name gives "101 - ".
            if (string.IsNullOrEmpty(shortName) && string.IsNullOrEmpty(longName))
            {
                return null;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", shortName, longName);
        }

        internal static string FormatFallbackName(string typeName, int? id)
        {
            // A missing id leaves the part after the hash empty. For example, "IfcSite" with a
            // null id gives "IfcSite(#)", and with id 7 it gives "IfcSite(#7)".
            var tail = id.HasValue ? id.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            return string.Format(CultureInfo.CurrentCulture, "{0}(#{1})", typeName, tail);
        }

        internal string GetPresetViewModelName(object archNode)
        {
            if (archNode == null)
            {
                return null;
            }

            // Store nodes are captioned by their category's type rather than their own class. A
            // style store whose Category.Type implements IWall therefore gets the walls caption.
            Type type;
            var styleStore = archNode as StyleManagerStoreNode;
            if (styleStore != null)
            {
                type = styleStore.Category.Type;
            }
            else
            {
                var materialStore = archNode as MaterialManagerStoreNode;
                if (materialStore != null)
                {
                    type = materialStore.Category.Type;
                }
                else
                {
                    type = archNode.GetType();
                }
            }
            return GetDisplayTextForAConstNameType(type);
        }

        internal static string GetDisplayTextForAConstNameType(Type archNodeType)
        {
            // The table is built once on the first call and shared by every caller after that.
            if (g_loalizedStrings == null)
            {
                g_loalizedStrings = new Dictionary<Type, string>
                                    {
                                        {typeof(IWall), Properties.Resources.ARWalls},
                                        {typeof(ISlab), Properties.Resources.Slabs},
                                        {typeof(IRoof), Properties.Resources.Roofs},

                                        {typeof(IWindow), Properties.Resources.ARWindows},
                                        {typeof(IDoor), Properties.Resources.ARDoors},
                                        {typeof(IColumn), Properties.Resources.ARColumns},

                                        {typeof(LevelCollectionNode), Properties.Resources.BuildingLevels},
                                        {typeof(StandardStoreyNode), Properties.Resources.Storeys},

                                        {typeof(ReportsNode), Properties.Resources.Reports},

                                        {typeof(StyleManagerNode), Properties.Resources.ARStyles},
                                        {typeof(MaterialManagerNode), Properties.Resources.MaterialManagerNodeCaption},
                                    };
            }

            foreach (var kvp in g_loalizedStrings)
            {
                // A key matches when it is the given type, a base class of it, or an interface it
                // implements. The first matching entry found while enumerating wins. Types with no
                // match give null.
                if (kvp.Key.IsAssignableFrom(archNodeType))
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        private bool GetPropertiesAreReadOnlyFor(IArchNode archNode)
        {
            var so = archNode as StoreyObjectNode;
            // True only for storey objects whose storey plan is a UbiquitousBuildingPlanNode.
            // Every other node, including null, gets editable properties.
            return (so != null && so.StoreyPlan is UbiquitousBuildingPlanNode);
        }

        internal static List<ArchTreeNodeViewModel> AdditionalRootNodes
        {
            get { return g_additionalRootNodes; }
        }

        public static ImageSource GetAxisImage(Axis_type axisType)
        {
            if (g_axisImages == null)
            {
                // Built once on the first call. The horizontal and polar axis types share the same
                // image.
                g_axisImages = new Dictionary<Axis_type, ImageSource>
                                    {
                                        { Axis_type.Axis_type_h, McImageService.GetCommonImage(292) },
                                        { Axis_type.Axis_type_v, McImageService.GetCommonImage(670) },
                                        { Axis_type.Axis_type_vh, McImageService.GetCommonImage(671) },
                                        { Axis_type.Axis_type_polar, McImageService.GetCommonImage(292) },
                                    };
            }
            ImageSource image;
            if (!g_axisImages.TryGetValue(axisType, out image))
            {
                // An axis type that is not in the table gets the same default image that GetImage
                // uses for unmatched types.
                image = McImageService.GetCommonImage(331);
            }
            return image;
        }

        public static ImageSource GetImage(Type archNodeType)
        {
            if (g_images == null)
            {
                // Built once on the first call. Lookups below match by assignability, so a key can
                // be an interface or a base class. Entries that come earlier in the enumeration
                // win when a type matches several keys.
                g_images = new Dictionary<Type, ImageSource>
                                          {
                                              { typeof(LevelCollectionNode), McImageService.GetCommonImage(299) },
                                              { typeof(LevelNode), McImageService.GetCommonImage(299) },
                                              { typeof(IStorey), McImageService.GetCommonImage(396) },
                                              { typeof(FloorPlanNodeBase), McImageService.GetCommonImage(368) },
                                              { typeof(StyleManagerNode), McImageService.GetCommonImage(316) },

                                              { typeof(IWall), McImageService.GetCommonImage(644) },
                                              { typeof(IWindow), McImageService.GetCommonImage(645) },
                                              { typeof(IDoor), McImageService.GetCommonImage(646) },
                                              { typeof(IColumn), McImageService.GetCommonImage(647) },
                                              { typeof(IStair), McImageService.GetCommonImage(648) },
                                              { typeof(ISpace), McImageService.GetCommonImage(366) },
                                              { typeof(ISlab), McImageService.GetCommonImage(650) },
                                              { typeof(IRoof), McImageService.GetCommonImage(672) },

                                              { typeof(MaterialManagerNode), McImageService.GetCommonImage(652) },
                                              { typeof(IMaterialLayerCollectionNode), McImageService.GetCommonImage(652) },

                                              { typeof(ReportsNode), McImageService.GetCommonImage(233) },

                                              { typeof(ReportNode), McImageService.GetCommonImage(226) },

                                              { typeof(StoreyPlanZoneNode), McImageService.GetCommonImage(102) },
                                              
                                              { typeof(IBuilding), McImageService.GetCommonImage(521) },
                                              { typeof(ISite), McImageService.GetCommonImage(291) },
                                              { typeof(IProjectNode), McImageService.GetCommonImage(575) },
                                              { typeof(IAxis), McImageService.GetCommonImage(292) },
                                          };
            }

            foreach (var kvp in g_images)
            {
                if (kvp.Key.IsAssignableFrom(archNodeType))
                {
                    return kvp.Value;
                }
            }
            // A type that matches none of the keys gets the default image.
            return McImageService.GetCommonImage(331);
        }
    }
}
