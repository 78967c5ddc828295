/*
 * Builds or refreshes a tree of project nodes from a loaded LorreVan model. Import(model,
 * solutionNode) starts at the model's project and walks its object tree depth first through the
 * recursive Import(owner, ifcChild). Create(ArchNodeBase, BaseObject) picks a type-specific Create
 * overload from the owner node type and the object type, and after each object's children are done
 * OnArchNodeFilled runs. Before importing, Update fills _existingObjectsMap and _styleMap from the
 * current project so that GetNodeToImportTo and the style helpers reuse nodes matched by IFC GUID,
 * then erases any nodes nothing claimed. Per-import state (_model, _wallMap, _styleMap, _errorLog)
 * is cleared after every top-level import, and the collected error text is reported once through
 * ModelImportCompleted.
 */
using Pelvira.Ifc.IfcViewer.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan.Tools;

namespace Pelvira.Architecture.Ifc
{
	internal partial class IfcImportAdapter
    {
	    /// <summary>
	    /// Holds the model only while a top-level Import runs; the finally block there sets it back
	    /// to null.
	    /// </summary>
	    private LorreVan.Model _model;

	    /// <summary>
	    /// Collects the failure messages of every object that could not be imported during one
	    /// top-level Import, across all recursion levels; it is read and emptied just before
	    /// ModelImportCompleted is raised.
	    /// </summary>
	    private readonly System.Text.StringBuilder _errorLog = new System.Text.StringBuilder();
        /// <summary>
        /// One converter instance is reused for every wall to derive wall node properties from the
        /// wall's material data.
        /// </summary>
        private readonly WallMaterialsToAxisJustifyConverter _materialsConverter = new WallMaterialsToAxisJustifyConverter();

        /// <summary>
        /// When null, levels created for storeys get an empty name instead of a formatted
        /// elevation.
        /// </summary>
        public LevelFormatter LevelFormatter { get; set; } = null;

	    /// <summary>
		/// Occurs when the model has been loaded.
		/// </summary>
		public event EventHandler<IfcOperationCompletedEventArgs> ModelImportCompleted;

        /// <summary>
		/// Raises the <see cref="ModelImportCompleted"/> event.
		/// </summary>
		/// <param name="errorMessage">The accumulated import error messages.</param>
		protected virtual void OnModelImportCompleted(string errorMessage)
        {
            // The null-conditional call lets an import finish without error when no handler is
            // subscribed.
            ModelImportCompleted?.Invoke(this, new IfcOperationCompletedEventArgs(errorMessage));
        }

        /// <summary>
        /// Runs after a node and all of its children have been imported, so any axes from an
        /// imported grid are already on the building's ubiquitous floor plan when it is checked.
        /// Only building nodes are handled; every other node type passes through untouched.
        /// </summary>
        private void OnArchNodeFilled(ArchNodeBase archNode)
        {
            var buildingNode = archNode as BuildingNode;
            if (buildingNode != null)
            {
                var ubiquitousFloorPlan = buildingNode.UbiquitousFloorPlan;
                var axes = ubiquitousFloorPlan.GetProducts<AxisNode>();
                if (axes.IsEmpty())
                {
                    // Both default axes start at the origin and have unit length, one along X and
                    // one along Y.
                    var xLine = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.XAxis);
                    var yLine = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.YAxis);
                    // Built through the same axis helper used for imported grids, then grouped
                    // under a new grid node below.
                    axes = Create(ubiquitousFloorPlan, new[]
                    {
                        new LorreVan.Architecture.GridAxis(xLine, AxisNode.DefaultXAxisName, true),
                        new LorreVan.Architecture.GridAxis(yLine, AxisNode.DefaultYAxisName, true)
                    });
                    var grid = new CustomAxisGridNode(ubiquitousFloorPlan);
                    grid.IsInitializedByObjectProperties = true;
                    foreach (var axis in axes)
                    {
                        // Axes belong to a grid through ParentPosId, not through ownership of the
                        // node.
                        axis.ParentPosId = grid.PosId;
                    }
                }
                
                // Runs for every building, whether or not default axes were just added.
                ubiquitousFloorPlan.EnsureProductsExistanceOnDependantFloorPlans();
            }
        }

        /// <summary>
        /// Re-imports a model into an existing project. All project descendants plus the project
        /// itself are indexed by their stored IFC GUID; styles go to _styleMap with IsUpdated
        /// false, so each is renamed and refilled the first time an imported type uses it, and all
        /// other nodes go to _existingObjectsMap for GetNodeToImportTo to claim. A null project
        /// returns at once without raising ModelImportCompleted.
        /// </summary>
        public void Update(LorreVan.Model model, ProjectNode projectNode)
        {
            if (projectNode == null)
            {
                return;
            }

            var childs = projectNode.NodeStorage.GetChildren<ProjectArchNodeBase>(true);
            var allProjectItems = childs.Concat(new[] {projectNode});

            foreach (var archNode in allProjectItems)
            {
                var ifcGuid = archNode.GetIfcGuid();
                // Nodes without an IFC GUID cannot be matched, so they are neither reused nor
                // erased.
                if (ifcGuid == Guid.Empty)
                {
                    continue;
                }

                if (archNode is StyleNode)
                {
                    // Indexer assignment means a second node with the same GUID replaces the first
                    // in the map.
                    _styleMap[ifcGuid] = new StyleUpdateInfo((StyleNode)archNode, false);
                }
                else
                {
                    _existingObjectsMap[ifcGuid] = archNode;
                }
            }

            // The finally block empties the reuse map even when Import throws; _styleMap is
            // cleared inside Import itself.
            try
            {
                // Whatever is still in the map was not claimed by any imported object, so it has
                // vanished from the model and is erased. The erase happens only when the import
                // produced a project.
                if (Import(model, projectNode.Solution) != null)
                {
                    foreach (var unresolvedNode in _existingObjectsMap.Values)
                    {
                        unresolvedNode.Erase();
                    }
                }
            }
            finally
            {
                _existingObjectsMap.Clear();
            }
        }
        
	    /// <summary>
		/// Imports the model.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="solutionNode">The solution node.</param>
		public virtual ProjectNode Import(LorreVan.Model model, SolutionNode solutionNode)
        {
            // When either argument is null nothing is imported, yet the event is still raised with
            // the current log and null is returned.
            ProjectNode solution = null;
            
            if (model != null && solutionNode != null)
		    {
		        this._model = model;

		        try
		        {
		            // The root object is the model's project; with a SolutionNode owner the
		            // dispatcher routes it to Create(SolutionNode, Project).
		            solution = Import(solutionNode, _model.Project) as ProjectNode;
		        }
		        finally
		        {
		            // Resetting the per-import state here lets the next import start with empty
		            // maps even after a failure; _existingObjectsMap is left for Update to clear.
		            this._model = null;
		            _wallMap.Clear();
                    _styleMap.Clear();
                }
		    }

            // The log is emptied before the event fires so each notification carries only the
            // messages of this import.
            var errorMessage = _errorLog.ToString();
            _errorLog.Clear();
            OnModelImportCompleted(errorMessage);
            return solution;
        }

        /// <summary>
		/// Imports the object and its children.
		/// </summary>
		/// <param name="ownerNode">The parent node.</param>
		/// <param name="ifcChild">The object to import.</param>
		public ArchNodeBase Import(ArchNodeBase ownerNode, LorreVan.BaseObject ifcChild)
        {
            // Each call wraps one object and its whole subtree in a transaction on the owner.
            // Because every nested call catches its own exceptions, a failing child is undone and
            // logged on its own while its parent stays; only a failure in this object's own
            // creation, properties or OnArchNodeFilled undoes the subtree here.
            ProjectArchNodeBase importedNode = null;
            if (ifcChild != null)
            {
                // Kept nullable so the log names the IFC id only when reading it succeeded before
                // the failure.
                int? ifcId = null;

                // Snapshot of the known style GUIDs, used on failure to forget styles created
                // inside the undone transaction.
                var styleGuids = _styleMap.Keys.ToList();
                using (var transaction = NodeStorageTransaction.BeginWith(ownerNode))
                {
                    try
                    {
                        ifcId = ifcChild.IfcId;
                        // Returns null for owner and object combinations the dispatcher does not
                        // handle; the object's children are then skipped entirely.
                        importedNode = Create(ownerNode, ifcChild);

                        if (importedNode != null)
                        {
                            ImportProperties(importedNode, ifcChild);

                            // Children are imported with the new node as their owner, depth first.
                            var childs = ifcChild.Children<LorreVan.BaseObject>(false);
                            foreach (var child in childs)
                            {
                                Import(importedNode, child);
                            }

                            OnArchNodeFilled(importedNode);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed object yields null to the caller, the same as an unsupported
                        // one.
                        importedNode = null;
                        transaction.Undo();
                        // Styles made in the undone transaction are forgotten with it.
                        foreach (var styleGuid in _styleMap.Keys.Except(styleGuids).ToList())
                            _styleMap.Remove(styleGuid);
                        // Each entry starts on a new line, for example "Failed to import
                        // IFC-object of type T. IFC_ID = 42. " followed by the exception message.
                        _errorLog.Append($"\nFailed to import IFC-object of type {ifcChild.GetType()}. ");
                        if (ifcId.HasValue)
                        {
                            _errorLog.Append($"IFC_ID = {ifcId.Value}. ");
                        }
                        _errorLog.Append(e.Message);
                    }
                }
            }

            return importedNode;
        }
        
        /// <summary>
        /// Maps a wall's IFC GUID to the PosId of its wall node. Filled with Add when a wall is
        /// created, so the same wall GUID twice in one import throws; read by GetParentWallId,
        /// which relies on the wall being imported earlier in the same run.
        /// </summary>
        private readonly Dictionary<Guid, Guid> _wallMap = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Maps a defining type's GUID to its style and whether that style has been refreshed in
        /// the current import; shared by CreateStyle and CreateMaterialStyle.
        /// </summary>
        private readonly Dictionary<Guid, StyleUpdateInfo> _styleMap = new Dictionary<Guid, StyleUpdateInfo>();
        /// <summary>
        /// Filled only by Update; GetNodeToImportTo removes each entry it finds, so what remains
        /// afterwards is what Update erases.
        /// </summary>
        private readonly Dictionary<Guid, ProjectArchNodeBase> _existingObjectsMap = new Dictionary<Guid, ProjectArchNodeBase>();

        /// <summary>
        /// A reused node keeps its number; the site number is used only when a new site is created.
        /// </summary>
        public SiteNode Create(ISiteOwner siteOwnerNode, LorreVan.Site site)
        {
            var node = GetNodeToImportTo<SiteNode>(site.Guid, 
                () => siteOwnerNode.Sites.Create(site.Number));

            // IsValidForUpdate is only a null check, so every non-null node, reused or new, gets
            // its fields overwritten.
            if (IsValidForUpdate(node))
            {
                node.LongName = site.Name;
                node.Description = site.Description;
            }

            return node;
        }

        public BuildingNode Create(IBuildingOwner buildingOwnerNode, LorreVan.Building building)
        {
            var node = GetNodeToImportTo<BuildingNode>(building.Guid, 
                () => buildingOwnerNode.Buildings.Create(building.Number));
                
            if (IsValidForUpdate(node))
            {
                node.LongName = building.Name;
                node.Description = building.Description;
            }

            return node;
        }

        /// <summary>
        /// Matches the storey elevation against the owner's levels using Util.FEQ, so storeys at
        /// the same elevation share one level; for example a storey at 3.0 reuses an existing level
        /// at 3.0 and only otherwise gets a new one. A floor plan named after the storey is added
        /// only when the storey has none, so a reused storey keeps its plans.
        /// </summary>
        public StandardStoreyNode Create(IStoreyOwner storeyOwnerNode, LorreVan.Storey storey)
        {
            var node = GetNodeToImportTo<StandardStoreyNode>(storey.Guid, 
                () => storeyOwnerNode.Storeys.Create(storey.Number, new LevelNode[0]));

            if (IsValidForUpdate(node))
            {
                var storeyElevation = storey.Elevation;
                var level = storeyOwnerNode.Levels.FirstOrDefault(lvl => Util.FEQ(lvl.Elevation, storeyElevation));
                if (level == null)
                {
                    level = new LevelNode(storeyOwnerNode.Levels)
                    {
                        Elevation = storeyElevation,
                        Name = LevelFormatter != null ? LevelFormatter.Format(storeyElevation) : string.Empty
                    };
                }
                // The storey is linked to exactly one level, replacing whatever levels a reused
                // node had.
                node.SetLevels(new[] { level });
                node.LongName = storey.Name;
                node.Description = storey.Description;

                if (!node.FloorPlans.Any())
                {
                    node.FloorPlans.Create(storey.Name);
                }
            }

            return node;
        }

        /// <summary>
        /// Creates the specified owner node.
        /// </summary>
        /// <param name="owner">The owner node.</param>
        /// <param name="wall">The wall.</param>
        public WallNode Create(FloorPlanNode owner, LorreVan.AxisWall wall)
        {
            // Places the wall by the 2D projection of its start and end points and takes the
            // in-storey level from the start point's Z. Materials are written to the node only
            // when its style does not carry a material_layers_id, because such a style already
            // refers to a layer collection made by CreateMaterialStyle.
            var node = GetNodeToImportTo<WallNode>(wall.Guid, 
                () => new WallNode(owner));

            if (IsValidForUpdate(node))
            {
                node.StartPoint = wall.StartPoint.Get2DCoord();
                node.EndPoint = wall.EndPoint.Get2DCoord();

                node.InStoreyLevel = wall.StartPoint.Z;
                // Overwritten further down from the LoadBearing property.
                node.BearingType = WallType.Main;
                node.Height = wall.Height;
                var style = CreateMaterialStyle(node, wall.DefiningType);
                node.Style = style;
                if (style == null || !style.StyleProperties.Has("material_layers_id"))
                {
                    node.Materials = MaterialsObjectIfcConverter.Convert(wall.Materials);
                }
                _materialsConverter.FillWallNodePropertiesFromMaterials(node, wall.Materials);

                // Reset first so a reused node that was an arc becomes straight unless the wall is
                // an ArcWall with a circular axis.
                node.IsArc = false;
                node.Bulge = 0;

                var arcWall = wall as LorreVan.ArcWall;
                if (arcWall != null)
                {
                    var axis = arcWall.CircArcAxis;
                    if (axis != null)
                    {
                        node.IsArc = true;
                        node.Bulge = axis.GetBulge();
                    }
                }

                // True is the fallback value passed to GetValue; true gives Main, false gives
                // Partition.
                node.BearingType = wall.Properties["LoadBearing"].GetValue<bool>(true) ? 
                    WallType.Main : WallType.Partition;

                // Without an outer footprint loop the node keeps whatever contours it already had.
                var footprint = wall.Footprint;
                if (footprint != null && footprint.Outer != null)
                {
                    node.Contours = new List<LocationLoops>
                    {
                        new LocationLoops(footprint.Outer)
                    };
                }
            }

            // Recorded outside the null check because the factory always returns a node, so PosId
            // is available for GetParentWallId.
            _wallMap.Add(wall.Guid, node.PosId);
            // Openings that hold fillings are left to the door and window objects that fill them;
            // every other modifier, including an empty opening, is imported here through the
            // general dispatcher with the storey as owner. These get properties but their own
            // children are not walked and OnArchNodeFilled is not called for them.
            foreach (var modifier in wall.Modifiers)
	        {
                var opening = modifier as LorreVan.Architecture.Opening;
                if (opening == null || !opening.Fillings.Any())
	            {
                    var importedNode = Create(owner.Storey, modifier);
	                ImportProperties(importedNode, modifier);
                }
            }

            return node;
        }
        
        public DoorNode Create(FloorPlanNode owner, LorreVan.Architecture.Opening opening)
		{
            // A null result means the opening could not be normalized, and the dispatcher then
            // falls back to a generic entity node.
            var parameters = new OpeningOriginTransformer().GetNormalizedOpening(opening);
            if (parameters == null)
            {
                return null;
            }
            
            var node       = CreateWallObject<DoorNode>(owner, opening.Guid, opening);
            if (node != null)
            {
                // An opening without a filling is stored as a door node with this fixed template
                // id.
                node.TemplateId = 5582956915504475217L;
                node.Width = opening.Width;
                node.Height = opening.Height;
                // Shifts the origin by half the width along the opening's X axis; with origin
                // (0,0), width 1.0 and X axis (1,0) the node origin is (0.5,0), and the angle
                // comes from the reversed X axis.
                node.Origin = parameters.Location.Origin + 0.5 * parameters.Width * parameters.Location.Axes.X;
                node.RadianAngle = Helpers.GetRadianAngle(-parameters.Location.Axes.X);
            }

            return node;
        }

        /// <summary>
        /// Creates the specified owner node.
        /// </summary>
        /// <param name="owner">The owner node.</param>
        /// <param name="door">The door.</param>
        public DoorNode Create(FloorPlanNode owner, LorreVan.Architecture.Door door)
        {
            // Needs both the door's storey position and the normalized filled opening; either
            // missing returns null and the dispatcher falls back to a generic entity node.
            LorreVan.Internal.Location tempDoorLocation;
            if (!door.Coordinates.TryGetStoreyPosition(out tempDoorLocation))
            {
                return null;
            }
            var doorLocation = tempDoorLocation;

            var parameters = new OpeningOriginTransformer().GetNormalizedOpening(door.FilledOpening);
            if (parameters == null)
            {
                return null;
            }

            var opening = door.FilledOpening;
            var node = CreateWallObject<DoorNode>(owner, door.Guid, opening);
            if (node != null)
            {
                node.TemplateId = DoorNode.DefaultTemplateId;
                node.Width = parameters.Width;
                node.Height = door.Height;
                node.PanelDisposition = door.PanelOffset;
                // Compares the door's own X axis with the opening's within the project precision;
                // the resulting sign chooses which end of the opening becomes the origin and which
                // way the door faces.
                var doorXAxisIsCodirected = doorLocation.Axes.X.IsEqualTo(parameters.Location.Axes.X, new Tolerance(door.Project.Precision));
                var coefficient = doorXAxisIsCodirected ? 1 : -1;
                // Example: width 0.9 and X axis (1,0); codirected gives a shift of −0.45 along X
                // and an angle from (1,0), opposed gives +0.45 and an angle from (−1,0).
                node.Origin = parameters.Location.Origin - coefficient * 0.5 * parameters.Width * parameters.Location.Axes.X;
                node.RadianAngle = Helpers.GetRadianAngle(coefficient * parameters.Location.Axes.X);
                foreach (var panelProperty in door.Panels)
                {
                    if (panelProperty.Position == IfcDoorPanelPositionEnum.LEFT)
                    {
                        // Panel widths are fractions of the overall width, so 0.5 on a 0.9 wide
                        // door gives 0.45. Positions other than LEFT and RIGHT are ignored, and a
                        // later panel at the same position overwrites an earlier one.
                        node.LeftPanelWidth = panelProperty.Width * parameters.Width;
                    }
                    else if (panelProperty.Position == IfcDoorPanelPositionEnum.RIGHT)
                    {
                        node.RightPanelWidth = panelProperty.Width * parameters.Width;
                    }
                }

                var style = CreateStyle(node, door.DefiningType);
                node.Style = style;
            }

            return node;
        }
        
        /// <summary>
		/// Creates the specified owner node.
		/// </summary>
		/// <param name="owner">The owner node.</param>
		/// <param name="window">The window.</param>
		public WindowNode Create(FloorPlanNode owner, LorreVan.Architecture.Window window)
        {
            // Mirrors the door import, including the sign choice for origin and angle, but without
            // panels.
            LorreVan.Internal.Location tempWindowLocation;
            if (!window.Coordinates.TryGetStoreyPosition(out tempWindowLocation))
            {
                return null;
            }
            var windowLocation = tempWindowLocation;

            var parameters = new OpeningOriginTransformer().GetNormalizedOpening(window.FilledOpening);
            if (parameters == null)
            {
                return null;
            }

	        var node = CreateWallObject<WindowNode>(owner, window.Guid, window.FilledOpening);
            if (node != null)
            {
                node.TemplateId = WindowNode.DefaultTemplateId;
                node.Width = parameters.Width;
                node.Height = window.Height;
                node.PanelDisposition = window.PanelOffset;
                // Same tolerance test as for doors; a window facing against the opening's X axis
                // is placed from the other end.
                var windowXAxisIsCodirected = windowLocation.Axes.X.IsEqualTo(parameters.Location.Axes.X, new Tolerance(window.Project.Precision));
                var coefficient = windowXAxisIsCodirected ? 1 : -1;
                node.Origin = parameters.Location.Origin - coefficient * 0.5 * parameters.Width * parameters.Location.Axes.X;
                node.RadianAngle = Helpers.GetRadianAngle(coefficient * parameters.Location.Axes.X);
                
                var style = CreateStyle(node, window.DefiningType);
                node.Style = style;
            }

            return node;
        }

        /// <summary>
        /// Reached from the dispatcher only for slabs whose parent product is a roof group.
        /// Geometry is checked before the reuse map is touched, so a rejected slab leaves its entry
        /// in _existingObjectsMap.
        /// </summary>
        public RoofNode CreateRoof(FloorPlanNode owner, LorreVan.Architecture.Slab slab)
        {
            var slabDto = GetMcSlabData(slab);
            if (slabDto == null)
            {
                return null;
            }

            var node = GetNodeToImportTo<RoofNode>(slab.Guid, 
                () => new RoofNode(owner));

            if (IsValidForUpdate(node))
            {
                var style = CreateMaterialStyle(node, slab.DefiningType);
                node.Style = style;
                // Fill copies the geometry first, so InitSlabMaterials sees the
                // ComponentsAreReversed value computed by GetMcSlabData.
                slabDto.Fill<RoofNode, McRoof>(node);
                InitSlabMaterials(node, slab, style);
            }

            return node;
        }

        public SlabNode Create(FloorPlanNode owner, LorreVan.Architecture.Slab slab)
        {
            var slabDto = GetMcSlabData(slab);
            if (slabDto == null)
            {
                return null;
            }

            var node = GetNodeToImportTo<SlabNode>(slab.Guid, 
                () => new SlabNode(owner));

            if (IsValidForUpdate(node))
            {
                var style = CreateMaterialStyle(node, slab.DefiningType);
                node.Style = style;
                slabDto.Fill<SlabNode, McSlab>(node);
                InitSlabMaterials(node, slab, style);
                // Slab type is copied here because SlabDto.Fill does not copy it.
                node.SlabType = slabDto.SlabType;
            }

            return node;
        }

        /// <summary>
        /// Only runs when the style does not carry a layer collection id. A NEGATIVE direction
        /// sense flips the reversed flag by XOR; for example a node already reversed with a
        /// NEGATIVE layer set ends up not reversed. With no layer set the flag is left unchanged.
        /// </summary>
        private void InitSlabMaterials(MaterialProductNode materialProduct, LorreVan.Architecture.Slab slab, StyleNode style)
        {
            if (style == null || !style.StyleProperties.Has("material_layers_id"))
            {
                var materials = slab.Materials;
                var isNegativeDirection = false;
                if (materials != null)
                {
                    isNegativeDirection = materials.DirectionSense == IfcDirectionSenseEnum.NEGATIVE;
                }
                materialProduct.ComponentsAreReversed = materialProduct.ComponentsAreReversed ^ isNegativeDirection;
                materialProduct.Materials = MaterialsObjectIfcConverter.Convert(materials);
            }
        }

        /// <summary>
		/// Creates the specified owner node.
		/// </summary>
		/// <param name="owner">The owner node.</param>
		/// <param name="ifcRoof">The roof.</param>
        internal RoofGroupNode Create(FloorPlanNode owner, LorreVan.Architecture.Roof ifcRoof)
        {
            // A roof with its own body returns null here, so the dispatcher imports it as a
            // generic entity node instead of a roof group.
            if (ifcRoof.HasBody)
            {
                return null;
            }

            // No fields are set; the group gains content through its slab children, which the
            // dispatcher turns into roof nodes.
            var node = GetNodeToImportTo<RoofGroupNode>(ifcRoof.Guid, 
                () => new RoofGroupNode(owner));

            return node;
        }
        
        /// <summary>
        /// Creates the specified owner node.
        /// </summary>
        /// <param name="owner">The owner node.</param>
        /// <param name="space">The space.</param>
        public RoomNode Create(FloorPlanNode owner, LorreVan.Space space)
        {
            // Requires a storey position and an outer footprint loop; otherwise null is returned
            // and the dispatcher falls back to a generic entity node.
            LorreVan.Internal.Location location;
            if (!space.Coordinates.TryGetStoreyPosition(out location))
            {
                return null;
            }

            var footprint = space.Footprint;
            if (footprint == null || footprint.Outer == null)
            {
                return null;
            }

            var node = GetNodeToImportTo<RoomNode>(space.Guid, 
                () => new RoomNode(owner));

            if (IsValidForUpdate(node))
            {
                node.Contours = new List<LocationLoops>{ footprint.Get2DCoord() };
                node.LongName = space.Name;
                node.Number = space.Number;
                node.ShowBorder = true;
                node.Height = space.Height;
                
                // The room's level comes from the storey-relative origin, not from the footprint.
                node.InStoreyLevel = location.Origin.Z;
                node.ShowMarkers = true;
            }

            return node;
        }
        
        /// <summary>
        /// Creates the specified owner node.
        /// </summary>
        /// <param name="owner">The owner node.</param>
        /// <param name="column">The column.</param>
        public ColumnNode Create(FloorPlanNode owner, LorreVan.Architecture.Column column)
        {
	        // Accepts only columns extruded along +Z whose combined placement keeps a
	        // world-vertical Z axis; anything else returns null before any node is claimed, so the
	        // dispatcher falls back to a generic entity node.
	        LorreVan.Internal.Location location;
            if (!column.Coordinates.TryGetStoreyPosition(out location))
            {
                return null;
            }

            var solidBody = column.GetExtrudedAreaSolidBody();
            if (solidBody == null)
            {
                return null;
            }

            if (!solidBody.ExtrusionDirection.IsEqualTo(Vector3d.ZAxis))
            {
                return null;
            }

            // The storey position is combined with the solid's own placement and, for
            // parameterized profiles, the profile position, so the X axis below reflects all
            // three.
            location = location.TransformBy(solidBody.Location);

            var parameterizedProfileDef = solidBody.SweptArea as IIfcParameterizedProfileDef;
            if (parameterizedProfileDef != null)
            {
                var areaPosition = LorreVan.Internal.GeometryConverter.ConvertToMc(parameterizedProfileDef.Position);
                location = location.TransformBy(areaPosition);
            }

            if (location.Axes.Z != Vector3d.ZAxis)
            {
                return null;
            }

            var footprintContour = column.Footprint;
            if (footprintContour == null || footprintContour.Outer == null)
            {
                return null;
            }

            var node = GetNodeToImportTo<ColumnNode>(column.Guid, 
                () => new ColumnNode(owner));

            if (IsValidForUpdate(node))
            {
                var outer = footprintContour.Outer;
                // The origin is the center of the outer loop's bounding box, projected to 2D.
                var origin3dByCoG = outer.boundBlock().Center;
                var origin = origin3dByCoG.Get2DCoord();
                node.Origin = origin;
                node.Height = solidBody.ExtrusionDepth;
                node.RadianAngle = location.Axes.X.GetRadianAngle();
                node.InStoreyLevel = location.Origin.Z;

                // Combines a rotation by the column angle about the origin point and a
                // displacement by the origin vector into one transform; its inverse brings the
                // world outline into the column's local frame, and the transform itself places the
                // rebuilt outline back.
                var rotationFromLcsToWcs = Matrix3d.Identity;
                var rotation = Matrix3d.Rotation(node.RadianAngle, Vector3d.ZAxis, node.Origin);
                rotationFromLcsToWcs = rotationFromLcsToWcs.PostMultiplyBy(rotation);
                var displacement = Matrix3d.Displacement(node.Origin.GetAsVector());
                rotationFromLcsToWcs = rotationFromLcsToWcs.PostMultiplyBy(displacement);

                CircArc3d circle;
                bool isCircular = outer.IsCircle(out circle);
                node.IsCircular = isCircular;
                if (isCircular)
                {
                    node.Diameter = circle.Radius * 2.0;
                }
                else
                {
                    // Bring the polyline to a local coordinate system
                    var localOuter = (Polyline3d)outer.Clone();
                    // Measuring in the local frame makes width and length independent of the
                    // column's rotation.
                    localOuter = (Polyline3d)localOuter.TransformBy(rotationFromLcsToWcs.Inverse());
                    // for the polyline with arcs
                    var boundaryBox = localOuter.boundBlock();
                    // Width is the local Y extent and length the local X extent; a 0.4 by 0.6
                    // outline aligned with its axes gives length 0.4 and width 0.6.
                    node.Width = boundaryBox.SizeByY;
                    node.Length = boundaryBox.SizeByX;
                }

                Polyline3d originalContour;
                if (isCircular)
                {
                    var polyline = new Polyline3d(
                        new CircArc3d(Point3d.Origin, Vector3d.ZAxis, circle.Radius));
                    originalContour = polyline;
                }
                else
                {
                    // The stored contour is rebuilt as a rectangle centered on the local origin,
                    // so any non-rectangular outline is saved as its local bounding rectangle.
                    var points = new[]
                    {
                            new Point3d(-node.Length / 2, -node.Width / 2, 0),
                            new Point3d(node.Length / 2, node.Width / 2, 0)
                        };
                    var polyline = Polyline3d.CreateRectangle(points[0], points[1]);
                    originalContour = polyline;
                }

                var rotatedContour = (Polyline3d)originalContour.TransformBy(rotationFromLcsToWcs);
                node.Contours = new List<LocationLoops> { new LocationLoops(rotatedContour) };
                var style = CreateStyle(node, column.DefiningType);
                node.Style = style;
            }

            return node;
        }

        /// <summary>
        /// Grids live on the building's ubiquitous floor plan. A reused grid has all its current
        /// axes erased first, then U, V and W axes are created anew and attached through
        /// ParentPosId.
        /// </summary>
        private CustomAxisGridNode Create(BuildingNode owner, LorreVan.Architecture.AxisGrid ifcGrid)
        {
            LorreVan.Internal.Location location;
            if (!ifcGrid.Coordinates.TryGetBuildingPosition(out location))
            {
                return null;
            }
            // ignore location

            FloorPlanNodeBase plan = owner.UbiquitousFloorPlan;

            var node = GetNodeToImportTo<CustomAxisGridNode>(ifcGrid.Guid, 
                () => new CustomAxisGridNode(owner.UbiquitousFloorPlan));

            if (IsValidForUpdate(node))
            {
                foreach (var axis in node.GetAxes())
                {
                    axis.Erase();
                }

                var axes = new List<AxisNode>();
                axes.AddRange(Create(plan, ifcGrid.GetUAxes()));
                axes.AddRange(Create(plan, ifcGrid.GetVAxes()));
                axes.AddRange(Create(plan, ifcGrid.GetWAxes()));
                foreach (var axis in axes)
                {
                    axis.ParentPosId = node.PosId;
                }
            }

            return node;
        }

        /// <summary>
        /// Converts each curve to an axis: a full circle becomes a circular axis, an arc an arc
        /// axis, a line segment a line axis. A curve of any other shape is dropped without a log
        /// entry, so the result can be shorter than the input.
        /// </summary>
        private IEnumerable<AxisNode> Create(FloorPlanNodeBase owner, IEnumerable<LorreVan.Architecture.GridAxis> ifcAxes)
        {
            var axes = new List<AxisNode>();

            foreach (var ifcAxis in ifcAxes)
            {
                AxisNode axis = null;
                // A null name is stored as an empty string.
                var name = ifcAxis.Name ?? string.Empty;
                CircArc3d circle;
                if (ifcAxis.Curve.IsCircle(out circle))
                {
                    var center = circle.Center.Get2DCoord();
                    axis = new AxisNode(owner);
                    axis.SetupCircAxis(name, center, circle.Radius);
                }
                else if (ifcAxis.Curve.IsCircArc(out circle))
                {
                    // The reference vector's angle is added to both arc angles; with reference
                    // angle π/2, start 0 and end π/2 the axis spans π/2 to π.
                    var bulge = circle.RefVector.GetRadianAngle();
                    var angle1 = circle.StartAng + bulge;
                    var angle2 = circle.EndAng + bulge;
                    var center = circle.Center.Get2DCoord();
                    axis = new AxisNode(owner);
                    axis.SetupArcAxis(name, center, angle1, angle2, circle.Radius);
                }
                else 
                {
                    LineSeg3d line;
                    if (ifcAxis.Curve.IsLineSeg(out line))
                    {
                        var start = line.StartPoint.Get2DCoord();
                        var end = line.EndPoint.Get2DCoord();
                        axis = new AxisNode(owner);
                        axis.SetupLineAxis(name, start, end);
                    }
                }

                if (axis != null)
                {
                    axes.Add(axis);
                }
            }

            return axes;
        }

        /// <summary>
        /// When the solution holds exactly one project whose only site has default node storage,
        /// that project is taken over and its site erased, so the import fills that project instead
        /// of adding a second one. Otherwise the project is matched by GUID or created.
        /// </summary>
        private ProjectNode Create(SolutionNode owner, LorreVan.Project ifcProject)
        {
            ProjectNode solutionProject = null;
            var projectNodes = owner.Projects.ToArray();
            if (projectNodes.Length == 1)
            {
                var projectNode = projectNodes[0];
                var siteNodes = projectNode.Sites.ToArray();
                var replaceProject = siteNodes.Length == 1 && siteNodes[0].NodeStorage.IsDefault;
                if (replaceProject)
                {
                    solutionProject = projectNode;
                    // The array has exactly one element here, so this always finds the site.
                    var dummySite = siteNodes.FirstOrDefault();
                    dummySite?.Erase();
                }
            }

            if (solutionProject == null)
            {
                solutionProject = GetNodeToImportTo<ProjectNode>(ifcProject.Guid, 
                    () => new ProjectNode(owner));
            }

            if (IsValidForUpdate(solutionProject))
            {
                solutionProject.Name = ifcProject.Name;
                solutionProject.LongName = ifcProject.LongName;
                solutionProject.Description = ifcProject.Description;
                solutionProject.Phase = ifcProject.Phase;
                solutionProject.TrueNorth = ifcProject.ModelTrueNorth;
            }

            return solutionProject;
        }

        /// <summary>
        /// Central dispatch for one object. An owner that is a product is remembered as the parent
        /// product and replaced by its storey, so nested products are created on the storey's floor
        /// plan and linked to the parent through ParentPosId at the end. Supported pairs are
        /// solution with project, project with site or building, site with building, building with
        /// storey or grid, and storey with any measurable object; any other pair returns null.
        /// </summary>
        private ProjectArchNodeBase Create(ArchNodeBase owner, LorreVan.BaseObject ifcObject)
        {
            ProductNodeBase parentingProduct = null;
            ProjectArchNodeBase createdNode = null;
            var floorPlanNode = owner as ProductNodeBase;
            if (floorPlanNode != null)
            {
                parentingProduct = floorPlanNode;
                owner = floorPlanNode.Storey;
            }

            var solutionNode = owner as SolutionNode;
            var ifcProject = ifcObject as LorreVan.Project;
            if (solutionNode != null && ifcProject != null)
            {
                createdNode = Create(solutionNode, ifcProject);
            }
            
            var projectNode = owner as ProjectNode;
            if (projectNode != null)
            {
                var ifcSite = ifcObject as LorreVan.Site;
                // A project owner accepts both sites and buildings directly.
                if (ifcSite != null) createdNode = Create(projectNode, ifcSite);
                var ifcBuilding = ifcObject as LorreVan.Building;
                if (ifcBuilding != null) createdNode = Create(projectNode, ifcBuilding);
            }

            var siteNode = owner as SiteNode;
            if (siteNode != null)
            {
                var ifcBuilding = ifcObject as LorreVan.Building;
                if (ifcBuilding != null) createdNode = Create(siteNode, ifcBuilding);
            }

            var buildingNode = owner as BuildingNode;
            if (buildingNode != null)
            {
                var ifcStorey = ifcObject as LorreVan.Storey;
                if (ifcStorey != null) createdNode = Create(buildingNode, ifcStorey);
                var ifcGrid = ifcObject as LorreVan.Architecture.AxisGrid;
                if (ifcGrid != null) createdNode = Create(buildingNode, ifcGrid);
            }

            var storeyNode = owner as StandardStoreyNode;
            if (storeyNode != null)
            {
                // A separate transaction lets a failure in a type-specific import be undone and
                // replaced by the generic entity fallback below, so such errors do not reach the
                // caller's catch and are not logged.
                using (var transaction = NodeStorageTransaction.BeginWith(storeyNode))
                {
                    if (transaction != null)
                    {
                        var measurableObject = ifcObject as LorreVan.MeasurableObject;
                        var styleGuids = _styleMap.Keys.ToList();
                        try
                        {
                            var floorPlan = storeyNode.FloorPlans.FirstOrDefault();
                            // Only the storey's first floor plan is used; without one nothing is
                            // created.
                            if (floorPlan != null && measurableObject != null)
                            {
                                LorreVan.Internal.Location storeyLocation;
                                if (!measurableObject.Coordinates.TryGetStoreyPosition(out storeyLocation))
                                {
                                    // An object without a storey position yields no node at all,
                                    // not even a generic one, so its children are skipped.
                                    return null;
                                }

                                // Objects not valid for LorreVan are imported as generic IFC
                                // entities before any type check is done.
                                if (!measurableObject.IsLorreVanValid)
                                {
                                    // Objects LorreVan marks as not valid go straight to a generic
                                    // entity node, whatever their type.
                                    createdNode = Create(floorPlan, measurableObject);
                                }
                                else if (measurableObject is LorreVan.Architecture.AxisGrid)
                                {
                                    // A grid found under a storey is attached to the storey's
                                    // building, not to the storey.
                                    createdNode = Create(storeyNode.Building, measurableObject as LorreVan.Architecture.AxisGrid);
                                }
                                else if (measurableObject is LorreVan.AxisWall)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.AxisWall);
                                }
                                else if (measurableObject is LorreVan.Architecture.Door)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Door);
                                }
                                else if (measurableObject is LorreVan.Architecture.Window)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Window);
                                }
                                else if (measurableObject is LorreVan.Architecture.Opening)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Opening);
                                }
                                else if (measurableObject is LorreVan.Architecture.Slab && parentingProduct is RoofGroupNode)
                                {
                                    createdNode = CreateRoof(floorPlan, ifcObject as LorreVan.Architecture.Slab);
                                }
                                else if (measurableObject is LorreVan.Architecture.Slab)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Slab);
                                }
                                else if (measurableObject is LorreVan.Architecture.Roof)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Roof);
                                }
                                else if (measurableObject is LorreVan.Architecture.Column)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Architecture.Column);
                                }
                                else if (measurableObject is LorreVan.Space)
                                {
                                    createdNode = Create(floorPlan, measurableObject as LorreVan.Space);
                                }
                                else
                                {
                                    createdNode = Create(floorPlan, measurableObject);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            transaction.Undo();
                            foreach (var styleGuid in _styleMap.Keys.Except(styleGuids).ToList())
                                _styleMap.Remove(styleGuid);
                        }

                        // Catches both a type-specific Create that returned null and one that
                        // threw, so most measurable objects end up as at least a generic entity
                        // node.
                        if (createdNode == null && measurableObject != null)
                        {
                            var floorPlan = storeyNode.FloorPlans.FirstOrDefault();
                            if (floorPlan != null)
                            {
                                createdNode = Create(floorPlan, measurableObject);
                            }
                        }
                    }
                }
            }

            // Products are marked as initialized from object properties and linked to the product
            // they were nested under.
            var node = createdNode as ProductNodeBase;
            if (node != null)
            {
                node.IsInitializedByObjectProperties = true;
                if (parentingProduct != null) 
                {
                    node.ParentPosId = parentingProduct.PosId;
                }
            }

            return createdNode;
        }

        private IfcEntityNode Create(FloorPlanNode owner, LorreVan.MeasurableObject ifcObject)
        {
            // The generic fallback for measurable objects with no specific node type.
            var node = GetNodeToImportTo<IfcEntityNode>(ifcObject.Guid, 
                () => new IfcEntityNode(owner));

            if (IsValidForUpdate(node))
            {
                // The name is the runtime type name of the wrapped IFC object followed by "
                // IfcId=" and the object's GUID.
                node.Name = $"{ifcObject.IfcObject.GetType().Name} IfcId={ifcObject.Guid}";
                node.TransformationMatrix = Matrix3d.Identity;
            }

            return node;
        }

        /// <summary>
        /// Gives each defining type one style per import, keyed by the type's GUID. A new style is
        /// placed in the style group for the product's category and tagged with that GUID; for
        /// templated products the template id and name are stored on it at creation only. The name
        /// is refreshed only on the first use in an import, so products sharing a type share one
        /// style. Null type gives null.
        /// </summary>
        private StyleNode CreateStyle(ProductNodeBase product, LorreVan.Internal.ProductType ifcTemplate)
        {
            if (ifcTemplate == null)
            {
                return null;
            }

            StyleUpdateInfo styleUpdateInfo;
            if (!_styleMap.TryGetValue(ifcTemplate.Guid, out styleUpdateInfo))
            {
                var parent = product.Project.StylesRoot.GetStyleGroup(product.StyleCategory);
                var style = new StyleNode(parent);
                style.SetIfcGuid(ifcTemplate.Guid);
                styleUpdateInfo = new StyleUpdateInfo(style, isUpdated: false);
                _styleMap.Add(ifcTemplate.Guid, styleUpdateInfo);

                var templatedProduct = product as TemplatedProductNodeBase;
                if (templatedProduct != null)
                {
                    style.StyleProperties.GetProperty("template_id").SetValue(templatedProduct.TemplateId);
                    style.StyleProperties.Add("Template", templatedProduct.TemplateName);
                }
            }

            // Styles taken from Update start with IsUpdated false and so are renamed on first use
            // too.
            if (!styleUpdateInfo.IsUpdated)
            {

                var styleFromIfc = styleUpdateInfo.Style;
                styleFromIfc.Name = ifcTemplate.Name;
                styleUpdateInfo.IsUpdated = true;
            }

            return styleUpdateInfo.Style;
        }

        /// <summary>
        /// Same lookup and caching as CreateStyle, for products with layered materials. On the
        /// first use in an import, a layer set on the type produces a new layer collection in the
        /// material group for the product's category, and the style's material_layers_id is added
        /// or updated to point to it. Without a layer set the style keeps any id it already had.
        /// </summary>
        private StyleNode CreateMaterialStyle(MaterialProductNode materialProduct, LorreVan.Architecture.LayeredMaterialProductType ifcTemplate)
        {
            if (ifcTemplate == null)
            {
                return null;
            }

            StyleUpdateInfo styleUpdateInfo;
            if (!_styleMap.TryGetValue(ifcTemplate.Guid, out styleUpdateInfo))
            {
                var parent = materialProduct.Project.StylesRoot.GetStyleGroup(materialProduct.StyleCategory);
                var style = new StyleNode(parent);
                style.SetIfcGuid(ifcTemplate.Guid);
                styleUpdateInfo = new StyleUpdateInfo(style, isUpdated: false);
                _styleMap.Add(ifcTemplate.Guid, styleUpdateInfo);
            }

            if (!styleUpdateInfo.IsUpdated)
            {
                var styleFromIfc = styleUpdateInfo.Style;
                styleFromIfc.Name = ifcTemplate.Name;
                var ifcMaterialsLayerSet = ifcTemplate.Materials;
                if (ifcMaterialsLayerSet != null)
                {
                    var materialGroup = materialProduct.Project.MaterialsRoot.GetMaterialGroup(materialProduct.StyleCategory);
                    var materialLayerCollection = new MaterialLayerCollectionNode(materialGroup);
                    materialLayerCollection.Materials = MaterialsObjectIfcConverter.Convert(ifcMaterialsLayerSet);
                    materialLayerCollection.Name = ifcMaterialsLayerSet.Name;

                    var materialLayerSetPropertyPath = styleFromIfc.StyleProperties.GetProperty("material_layers_id");
                    if (materialLayerSetPropertyPath == null)
                    {
                        styleFromIfc.StyleProperties.Add("material_layers_id", materialLayerCollection.Id);
                    }
                    else
                    {
                        materialLayerSetPropertyPath.SetValue(materialLayerCollection.Id);
                    }
                }

                styleUpdateInfo.IsUpdated = true;
            }

            return styleUpdateInfo.Style;
        }

        /// <summary>
        /// Returns the PosId of the wall node for the element's modified building element when it
        /// is a VerticalExtrusionWall imported earlier in this run; otherwise Guid.Empty.
        /// </summary>
        private Guid GetParentWallId(LorreVan.Element element)
        {
            Guid parentGuid;
            var surroundModifierElement = element.ModifiedBuildingElement as LorreVan.VerticalExtrusionWall;
            if (surroundModifierElement != null && _wallMap.TryGetValue(surroundModifierElement.Guid, out parentGuid))
            {
                return parentGuid;
            }

            return Guid.Empty;
        }
        
        /// <summary>
        /// Tags the node with the object's IFC GUID, id and type name, which is what Update later
        /// uses to match it. The modification store is asked for without creating one, so a project
        /// without a store gets no state. Each property is stored under a name built from its
        /// category, category index and own name; null properties and null values are skipped, so
        /// existing values under those names are left unchanged.
        /// </summary>
        private void ImportProperties(ProjectArchNodeBase archNode, LorreVan.BaseObject ifcObject)
        {
            if (archNode != null && ifcObject != null)
            {
                archNode.SetIfcGuid(ifcObject.Guid);
                archNode.SetIfcId(ifcObject.IfcId);
                archNode.SetIfcType(ifcObject.IfcObject.GetType().Name);
                var store = archNode.Project.GetIfcModificationStore(false);
                store?.SetState(ifcObject.Guid, IfcNodeState.Imported);

                var propertyProvider = new IfcPropertyProvider
                {
                    IncludeProperties = true
                };

                var nonNullProps = propertyProvider.ProvideFrom(ifcObject).Where(prop => prop != null);
                foreach (var property in nonNullProps)
                {
                    var propSetName = ArchNodeIfcPropertyDescriptor.CreateIfcPropertySetName(property.Category, property.CategoryIndex);
                    var propertyName = ArchNodeIfcPropertyDescriptor.CreateProjectNameForAnIfcProperty(propSetName, property.Name);

                    var value = property.Value;
                    if (value != null)
                    {
                        archNode.SetProperty(propertyName, value);
                    }
                }
            }
        }
	    
        /// <summary>
        /// Looks up a reusable node only for a non-empty GUID. Once found, the entry is removed
        /// from the map whether or not it has the requested type; when it does not, the factory
        /// creates a new node.
        /// </summary>
        private TArchNode GetNodeToImportTo<TArchNode>(Guid ifcGlobalId, Func<TArchNode> createNewNode) where TArchNode : ProjectArchNodeBase
	    {
            TArchNode node = null;
            ProjectArchNodeBase archNode;
            if (ifcGlobalId != Guid.Empty && _existingObjectsMap.TryGetValue(ifcGlobalId, out archNode))
            {
                _existingObjectsMap.Remove(ifcGlobalId);
                node = archNode as TArchNode;
            }

            if (node == null && createNewNode != null)
            {
                node = createNewNode();
            }

	        return node;
	    }

        /// <summary>
        /// Only a null check; reused and new nodes are treated alike.
        /// </summary>
        private bool IsValidForUpdate(ProjectArchNodeBase node)
        {
            return node != null;
        }
        
        /// <summary>
        /// Null is treated as FLOOR, and values other than the three listed also map to Floor.
        /// </summary>
        private SlabType Convert(IfcSlabTypeEnum? slabType)
        {
            switch (slabType ?? IfcSlabTypeEnum.FLOOR)
            {
                case IfcSlabTypeEnum.BASESLAB:
                    return SlabType.BaseSlab;
                case IfcSlabTypeEnum.FLOOR:
                    return SlabType.Floor;
                case IfcSlabTypeEnum.ROOF:
                    return SlabType.Roof;
            }

            return SlabType.Floor;
        }

        /// <summary>
        /// Classifies the offset against the thickness; for thickness 0.2, offset 0 gives Top, −0.1
        /// gives Center, −0.2 gives Bottom, and anything else Custom. The reversed flag swaps Top
        /// and Bottom.
        /// </summary>
        private SlabAxisAlignment GetSlabAxisAlignment(double offsetFromAxis, double thickness, bool isReversedAlignment)
        {
            SlabAxisAlignment axisAlignment;
            if (offsetFromAxis.FEQ(0.0))
            {
                axisAlignment = isReversedAlignment ? SlabAxisAlignment.Bottom : SlabAxisAlignment.Top;
            }
            else if (offsetFromAxis.FEQ(-thickness / 2.0))
            {
                axisAlignment = SlabAxisAlignment.Center;
            }
            else if (offsetFromAxis.FEQ(-thickness))
            {
                axisAlignment = isReversedAlignment ? SlabAxisAlignment.Top : SlabAxisAlignment.Bottom;
            }
            else
            {
                axisAlignment = SlabAxisAlignment.Custom;
            }
            return axisAlignment;
        }

        /// <summary>
        /// Collects slab geometry in storey coordinates. Returns null when the slab has no storey
        /// position, no extruded solid body, no outer footprint loop, or an extrusion direction
        /// that is not perpendicular to the pivot axis from Plane3dToSlabConverter.
        /// </summary>
        private SlabDto GetMcSlabData(LorreVan.Architecture.Slab slab)
        {
            LorreVan.Internal.Location tempLocation;
            if (!slab.Coordinates.TryGetStoreyPosition(out tempLocation))
            {
                return null;
            }

            var solidBody = slab.GetExtrudedAreaSolidBody();
            if (solidBody == null)
            {
                return null;
            }

            
            var dto = new SlabDto();

            var relLocation = solidBody.Location;
            // For a vertical body, up or down, the Z of the body origin becomes the axis offset
            // with its sign following the body's Z axis, and the origin is flattened so the
            // in-storey level below excludes that offset. A tilted body gets offset 0.
            if (relLocation.Axes.Z.IsCodirectionalTo(Vector3d.ZAxis))
            {
                dto.OffsetFromAxis = relLocation.Origin.Z;
                relLocation.Origin = relLocation.Origin.Get2DCoord();
            }
            else if (relLocation.Axes.Z.IsCodirectionalTo(Vector3d.ZAxis.Negate()))
            {
                dto.OffsetFromAxis = -relLocation.Origin.Z;
                relLocation.Origin = relLocation.Origin.Get2DCoord();
            }
            else
            {
                dto.OffsetFromAxis = 0;
            }

            dto.EdgeDegreeAngle = Util.RtoA(slab.EdgeRadianAngle);
            dto.Thickness = slab.Thickness;

            // The body placement is converted to the nearest enclosing storey's coordinates and
            // written back to the solid together with the transformed extrusion direction.
            var objLocation = LorreVan.Internal.CoordinateConverter.FromLcsToFirstParentOfTypeCs<LorreVan.Storey>(slab, relLocation);
            solidBody.Location = objLocation;
            var extrusionDirection = solidBody.ExtrusionDirection.TransformBy(objLocation.Lcs);
            solidBody.ExtrusionDirection = extrusionDirection;

            var contour = slab.Footprint;
            if (contour == null || contour.Outer == null)
            {
                return null;
            }

            dto.Contours = new LocationLoops(contour.Outer, contour.Inner.ToList());

            dto.InStoreyLevel = objLocation.Origin.Z;

            // The slab's plane is spanned by the object's X and Y axes at its origin; the
            // converter derives the pivot axis endpoints, slope angle and orientation flags from
            // it.
            var plane = new Plane3d(objLocation.Origin, objLocation.Axes.X, objLocation.Axes.Y);
            Point3d startPoint;
            Point3d endPoint;
            double slopeDegreeAngle;
            bool componentsAreReversed;
            bool inverseSlabOrientation;

            var converter = new Plane3dToSlabConverter();
            converter.Fill(plane, out startPoint, out endPoint, out slopeDegreeAngle, out componentsAreReversed, out inverseSlabOrientation);

            var extrusionVector = startPoint.GetVectorTo(endPoint);
            var angle = extrusionDirection.GetAngleTo(extrusionVector);
            // Example: a pivot axis along X with extrusion along Z gives π/2 and is accepted; a
            // tilted extrusion is rejected.
            if (angle.FNE(Math.PI / 2.0))
            {
                return null;
            }

            if (componentsAreReversed)
            {
                dto.EdgeDegreeAngle = -dto.EdgeDegreeAngle;
            }

            // The orientation flag is passed negated, which decides whether a zero offset means
            // Top or Bottom.
            dto.AxisAlignment = GetSlabAxisAlignment(dto.OffsetFromAxis, dto.Thickness, !inverseSlabOrientation);
            dto.ComponentsAreReversed = componentsAreReversed;
            dto.StartPoint = startPoint;
            dto.EndPoint = endPoint;
            dto.SlopeDegreeAngle = slopeDegreeAngle;
            dto.SlabType = Convert(slab.Type);

            return dto;
        }

	    /// <summary>
	    /// Carries geometry from GetMcSlabData to the node. Fill copies everything except SlabType,
	    /// which only the plain slab import sets.
	    /// </summary>
	    private class SlabDto
	    {
	        public Point3d StartPoint { get; set; }
	        public Point3d EndPoint { get; set; }
	        public double SlopeDegreeAngle { get; set; }
	        public double EdgeDegreeAngle { get; set; }
	        public double Thickness { get; set; }
	        public double InStoreyLevel { get; set; }

	        public double OffsetFromAxis { get; set; }
            public SlabAxisAlignment AxisAlignment { get; set; }
            public SlabType SlabType { get; set; }
	        public LocationLoops Contours { get; set; }
	        public bool ComponentsAreReversed { get; set; }

	        public void Fill<TNode, TObj>(TNode node) 
                where TNode : SlabBaseNode where TObj : McSlabBase, new()
	        {
	            node.PivotAxisStartPoint = StartPoint;
	            node.PivotAxisEndPoint = EndPoint;
	            node.SlopeDegreeAngle = SlopeDegreeAngle;
	            node.EdgeDegreeAngle = EdgeDegreeAngle;
	            node.Thickness = Thickness;
	            node.InStoreyLevel = InStoreyLevel;
                node.OffsetFromAxis = OffsetFromAxis;
                node.AxisAlignment = AxisAlignment;
	            node.Contours = Contours;
	            node.ComponentsAreReversed = ComponentsAreReversed;
	        }
	    }


        /// <summary>
        /// Pairs a style with whether it has been refreshed in the current import; entries made
        /// from existing project styles begin with IsUpdated false.
        /// </summary>
        private class StyleUpdateInfo
        {
            public StyleUpdateInfo(StyleNode style, bool isUpdated)
            {
                Style = style;
                IsUpdated = isUpdated;
            }

            public StyleNode Style { get; private set; }
            public bool IsUpdated { get; set; }
        }
    }
}
