/*
 * Converts a parsed IFC model into the application's node tree. Import(Model, SolutionNode) starts
 * at the model's project, and the public Import(ArchNodeBase, BaseObject) walks each IFC object's
 * children depth-first, creating a node under its owner, copying IFC identity and property sets
 * onto it, then descending. The private Create dispatches on the owner node's type and the IFC
 * object's type, and falls back to a generic IfcEntityNode for storey objects it cannot map. Walls
 * are recorded in a GUID map so later doors, windows and openings can point at their host wall,
 * and type objects are cached as styles by GUID so elements of one type share one style. Each
 * recursive step runs in its own read-write transaction; a failure undoes it, drops the styles
 * created in it, and appends a message to an error log that ModelImportCompleted reports once the
 * whole import ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;
using LorreVan.Architecture;
using LorreVan.Internal;
using LorreVan.Tools;
using Xbim.Ifc2x3.MaterialResource;
using Xbim.Ifc2x3.SharedBldgElements;
using Column = LorreVan.Architecture.Column;
using OpeningParameters = LorreVan.Tools.NormalizedOpeningParameters;
using Project = LorreVan.Project;
using Roof = LorreVan.Architecture.Roof;
using Site = LorreVan.Site;
using Space = LorreVan.Space;
using Window = LorreVan.Architecture.Window;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// The fields below hold state shared by all recursive calls of one import and are cleared when
    /// the top-level Import finishes.
    /// </summary>
    class IfcImportAdapter : IIfcImportAdapter
    {
        /// <summary>
        /// Carries the slab parameters computed by GetMcSlabData so that CreateRoof and
        /// Create(slab) can copy one identical set onto a RoofNode or a SlabNode; SlabType is not
        /// copied by Fill and is assigned separately, only for plain slabs.
        /// </summary>
        class SlabDto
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

            /// <summary>
            /// Copies every value except SlabType onto the node, with StartPoint and EndPoint
            /// becoming the node's pivot axis points.
            /// </summary>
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
        /// Collects one message per failed object during an import; its text is passed to the
        /// completion event and the builder is emptied in Import's finally block.
        /// </summary>
        private readonly StringBuilder _errorLog = new StringBuilder();
        /// <summary>
        /// Used by wall creation to fill wall node properties from the wall's IFC material layers.
        /// </summary>
        private readonly WallMaterialsToAxisJustifyConverter _materialsConverter =
            new WallMaterialsToAxisJustifyConverter();
        /// <summary>
        /// Maps an IFC wall GUID to the PosId of the WallNode created for it; GetParentWallId reads
        /// it so door, window and opening nodes can reference their host wall. A wall must be
        /// imported before its fillings, otherwise the parent id falls back to Guid.Empty.
        /// Dictionary.Add throws on a duplicate wall GUID, which ends that wall's import through a
        /// catch.
        /// </summary>
        private readonly Dictionary<Guid, Guid> _wallMap = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Caches styles by IFC type GUID so every element of one type gets the same StyleNode;
        /// CreateStyle and CreateMaterialStyle fill it, and the catch blocks remove entries added
        /// inside a transaction that was undone.
        /// </summary>
        private readonly Dictionary<Guid, StyleNode> _styleMap = new Dictionary<Guid, StyleNode>();
        /// <summary>
        /// Set only while the top-level Import runs and reset to null in its finally block.
        /// </summary>
        private Model _model;

        #region Public members

        /// <summary>
        /// Optional; when null, levels created for new storey elevations get an empty name.
        /// </summary>
        public LevelFormatter LevelFormatter { get; set; }

        /// <summary>
        /// Returns null when model or solutionNode is null, yet still raises ModelImportCompleted.
        /// The finally block resets all per-import state even if the recursive import throws, and
        /// the log text is captured before the reset so the event still receives it.
        /// </summary>
        public ProjectNode Import(Model model, SolutionNode solutionNode)
        {
            ProjectNode projectNode = null;
            // Captured up front so a call with a null model or solution still reports the log's
            // current text.
            string errorMessage = _errorLog.ToString();
            if (model != null && solutionNode != null)
            {
                _model = model;
                try
                {
                    // The cast yields null when the root object did not become a ProjectNode, for
                    // example when its import failed and was undone.
                    projectNode = Import(solutionNode, _model.Project) as ProjectNode;
                }
                finally
                {
                    errorMessage = _errorLog.ToString();
                    _model = null;
                    // The wall map is per import: opening parents are resolved by wall GUID only
                    // within one model. The style map is cleared too, so styles are reused only
                    // within the project they were created in.
                    _wallMap.Clear();
                    _styleMap.Clear();
                    _errorLog.Clear();
                }
            }
            OnModelImportCompleted(errorMessage);
            return projectNode;
        }

        /// <summary>
        /// Recursive step: creates the node for ifcChild under ownerNode, stamps its IFC identity
        /// and properties, imports each child into the new node, then runs OnArchNodeFilled. Each
        /// child opens its own transaction and catches its own failures, so a failing child is
        /// dropped alone while its siblings and parent continue. An exception in this node's own
        /// steps undoes the transaction begun on ownerNode. Returns null for a null ifcChild, when
        /// no node type matches, or after a failure.
        /// </summary>
        public ArchNodeBase Import(ArchNodeBase ownerNode, BaseObject ifcChild)
        {
            ArchNodeBase archNode = null;
            if (ifcChild != null)
            {
                int? archNodeIfcId = null;
                // Snapshot of the style keys before this step, so that only styles added inside it
                // are removed if it is undone.
                var styleGuids = _styleMap.Keys.ToList();
                using (var transaction = RepositoryTransaction.BeginWith(ownerNode, TransactionTypes.ReadWrite))
                {
                    try
                    {
                        // Recorded before Create so the error message can include the IFC id even
                        // when Create throws.
                        archNodeIfcId = ifcChild.IfcId;
                        archNode = Create(ownerNode, ifcChild);
                        if (archNode != null)
                        {
                            ImportProperties(archNode, ifcChild);
                            // Each child is imported with the new node as its owner, so the
                            // created tree mirrors the IFC containment depth-first.
                            var ifcSubChildren = ifcChild.Children<BaseObject>(false, true);
                            foreach (var ifcSubChild in ifcSubChildren)
                            {
                                Import(archNode, ifcSubChild);
                            }
                            // Runs only after all children exist, because it checks for axis nodes
                            // that child AxisGrid imports may already have created.
                            OnArchNodeFilled(archNode);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure discards this node, and the undo rolls back what this step
                        // created in its transaction.
                        archNode = null;
                        transaction.Undo();
                        // Styles made in the undone transaction are forgotten with it.
                        foreach (var styleGuid in _styleMap.Keys.Except(styleGuids).ToList())
                            _styleMap.Remove(styleGuid);
                        // Example entry: a newline, "Failed to import IFC-object of type X. ",
                        // then "IFC_ID = 42. " when the id was read, then the exception message.
                        _errorLog.Append(String.Format("\nFailed to import IFC-object of type {0}. ",
                            ifcChild.GetType()));
                        if (archNodeIfcId != null)
                        {
                            _errorLog.Append(String.Format("IFC_ID = {0}. ", archNodeIfcId.Value));
                        }
                        _errorLog.Append(ex.Message);
                    }
                }
            }
            return archNode;
        }

        #endregion

        #region Private members

        #region Create-members

        #region Group objects

        /// <summary>
        /// The IFC site number identifies the new site and the IFC name becomes LongName; a null
        /// result from the collection makes Import skip the site's whole subtree.
        /// </summary>
        public SiteNode Create(ISiteOwner siteOwnerNode, Site site)
        {
            SiteNode result = siteOwnerNode.Sites.Create(site.Number);
            if (result != null)
            {
                result.LongName = site.Name;
            }
            return result;
        }

        /// <summary>
        /// Same pattern as sites; the owner may be a project or a site, depending on where the
        /// building sits in the IFC tree.
        /// </summary>
        public BuildingNode Create(IBuildingOwner buildingOwnerNode, Building building)
        {
            BuildingNode result = buildingOwnerNode.Buildings.Create(building.Number);
            if (result != null)
            {
                result.LongName = building.Name;
            }
            return result;
        }

        /// <summary>
        /// Storeys share levels by elevation: a level whose elevation is equal within Util.FEQ's
        /// tolerance is reused, otherwise a new LevelNode is added to the owner's levels. Example:
        /// two IFC storeys at elevation 3.0 bind to one level, and a third at 6.0 creates a second
        /// one. Each new storey also gets one storey plan named after it, which the dispatcher
        /// later uses as the target for all storey objects.
        /// </summary>
        public StandardStoreyNode Create(IStoreyOwner storeyOwnerNode, Storey storey)
        {
            double storeyElevation = storey.Elevation;
            LevelNode levelNode = storeyOwnerNode.Levels.FirstOrDefault(level =>
                Util.FEQ(level.Elevation, storeyElevation));
            if (levelNode == null)
            {
                levelNode = new LevelNode(storeyOwnerNode.Levels)
                            {
                                Elevation = storeyElevation,
                                Name = LevelFormatter != null
                                           ? LevelFormatter.Format(storeyElevation)
                                           : string.Empty
                            };
            }
            var result = storeyOwnerNode.Storeys.Create(storey.Number, levelNode);
            if (result != null)
            {
                result.LongName = storey.Name;
                result.StoreyPlans.Create(storey.Name);
            }
            return result;
        }

        #endregion

        #region Storey objects

        /// <summary>
        /// Builds a straight or arc wall in plan: both end points are flattened to 2D and the start
        /// point's Z becomes the level inside the storey. Material layers come from the wall type's
        /// style when that style carries material_layers_id, otherwise from the wall's own
        /// materials.
        /// </summary>
        public WallNode Create(StoreyPlanNode owner, AxisWall wall)
        {
            WallNode wallNode = new WallNode(owner);
            wallNode.StartPoint = wall.StartPoint.Get2DCoord();
            wallNode.EndPoint = wall.EndPoint.Get2DCoord();
            wallNode.InStoreyLevel = wall.StartPoint.Z;
            wallNode.BearingType = WallType.Load;
            wallNode.Height = wall.Height;
            var style = CreateMaterialStyle(wallNode, wall.DefiningType);
            wallNode.Style = style;
            if (style == null || !style.StyleProperties.Has("material_layers_id"))
            {
                wallNode.Materials = wall.Materials.Convert();
            }
            _materialsConverter.FillWallNodePropertiesFromMaterials(wallNode, wall.Materials);
            wallNode.IsArc = false;
            wallNode.Bulge = 0;
            // Only an ArcWall with a non-null circular axis becomes curved, with its bulge taken
            // from that axis; every other wall keeps bulge 0.
            ArcWall arcWall = wall as ArcWall;
            if (arcWall != null)
            {
                CircArc3d axis = arcWall.CircArcAxis;
                if (axis != null)
                {
                    wallNode.IsArc = true;
                    wallNode.Bulge = axis.GetBulge();
                }
            }
            // The LoadBearing property decides the final bearing type, with true given to GetValue
            // as the fallback; false makes the wall a curtain wall.
            wallNode.BearingType = wall.Properties["LoadBearing"].GetValue<bool>(true)
                                       ? WallType.Load
                                       : WallType.Curtain;
            // Only the footprint's outer loop is kept as the wall contour; without a footprint the
            // contours are left unset.
            var footprint = wall.Footprint;
            if (footprint != null && footprint.Outer != null)
            {
                wallNode.Contours = new List<LocationLoops>
                                        {
                                            new LocationLoops(footprint.Outer)
                                        };
            }
            // Registered before the modifiers are handled so openings can find this wall by GUID.
            _wallMap.Add(wall.Guid, wallNode.PosId);
            // Modifiers other than filled openings are created here directly as separate storey
            // objects, through the general dispatcher with the storey as owner; an opening with
            // fillings is skipped because the door or window that fills it creates the node
            // instead. These nodes get properties but their children are not imported.
            foreach (ElementModifier modifier in wall.Modifiers)
            {
                Opening opening = modifier as Opening;
                if (opening == null || !opening.Fillings.Any())
                {
                    var node = Create(owner.Storey, modifier);
                    ImportProperties(node, modifier);
                }
            }
            return wallNode;
        }

        /// <summary>
        /// Turns an unfilled opening into a door node. Width and height are the opening's raw
        /// values. The origin is moved from the normalized opening origin by half the normalized
        /// width along its X axis, and the angle is that of the negated X axis; example: origin
        /// (0,0), width 0.9 and X axis (1,0) give origin (0.45,0) and the angle of (-1,0). Returns
        /// null when the opening cannot be normalized.
        /// </summary>
        public DoorNode Create(StoreyPlanNode owner, Opening opening)
        {
            OpeningParameters normalizedOpening = new OpeningOriginTransformer().GetNormalizedOpening(opening);
            if (normalizedOpening == null)
            {
                return null;
            }
            var doorNode = CreateWallObject<DoorNode>(owner, opening);
            if (doorNode != null)
            {
                doorNode.TemplateId = 5582956915504475217L;
                doorNode.Width = opening.Width;
                doorNode.Height = opening.Height;
                doorNode.Origin = normalizedOpening.Location.Origin + normalizedOpening.Width * 0.5 *
                                  normalizedOpening.Location.Axes.X;
                doorNode.RadianAngle = (-normalizedOpening.Location.Axes.X).GetRadianAngle();
            }
            return doorNode;
        }

        /// <summary>
        /// Returns null when the door has no storey position or its filled opening cannot be
        /// normalized. sideCoefficient is 1 when the door's X axis matches the normalized opening's
        /// X within the project precision and -1 otherwise; it flips both the half-width shift of
        /// the origin and the facing direction. Example: width 1.0, normalized origin (2,0), X axis
        /// (1,0): a matching door gets origin (1.5,0) facing (1,0), a reversed one gets (2.5,0)
        /// facing (-1,0).
        /// </summary>
        public DoorNode Create(StoreyPlanNode owner, Door door)
        {
            Location location;
            if (!door.Coordinates.TryGetStoreyPosition(out location))
            {
                return null;
            }
            OpeningParameters normalizedOpening =
                new OpeningOriginTransformer().GetNormalizedOpening(door.FilledOpening);
            if (normalizedOpening == null)
            {
                return null;
            }
            var opening = door.FilledOpening;
            var doorNode = CreateWallObject<DoorNode>(owner, opening);
            if (doorNode != null)
            {
                doorNode.TemplateId = DoorNode.DefaultTemplateId;
                doorNode.Width = normalizedOpening.Width;
                doorNode.Height = door.Height;
                doorNode.PanelDisposition = door.PanelOffset;
                double sideCoefficient = location.Axes.X.IsEqualTo(normalizedOpening.Location.Axes.X,
                                                                   new Tolerance(
                                                                       door.Project.Precision))
                                             ? 1
                                             : -1;
                doorNode.Origin = normalizedOpening.Location.Origin - sideCoefficient * 0.5 * normalizedOpening.Width *
                                  normalizedOpening.Location.Axes.X;
                doorNode.RadianAngle = (sideCoefficient * normalizedOpening.Location.Axes.X).GetRadianAngle();
                // Panel widths are multiplied by the normalized width, so they are treated as
                // fractions of it; example: 0.5 of a 1.0 opening gives 0.5. Panels at other
                // positions are ignored, and with two panels on one side the last one wins.
                foreach (DoorPanelProperties panelProperties in door.Panels)
                {
                    if (panelProperties.Position == IfcDoorPanelPositionEnum.LEFT)
                    {
                        doorNode.LeftPanelWidth = panelProperties.Width * normalizedOpening.Width;
                    }
                    else if (panelProperties.Position == IfcDoorPanelPositionEnum.RIGHT)
                    {
                        doorNode.RightPanelWidth = panelProperties.Width * normalizedOpening.Width;
                    }
                }
                // TemplateId is set above, before this call, because CreateStyle copies it into a
                // newly created style; a door without a defining type gets a null style.
                var style = CreateStyle(doorNode, door.DefiningType);
                doorNode.Style = style;
            }
            return doorNode;
        }

        /// <summary>
        /// Same placement rules as the door overload, including the sideCoefficient flip, but
        /// without panel widths.
        /// </summary>
        public WindowNode Create(StoreyPlanNode owner, Window window)
        {
            Location location;
            if (!window.Coordinates.TryGetStoreyPosition(out location))
            {
                return null;
            }
            OpeningParameters normalizedOpening =
                new OpeningOriginTransformer().GetNormalizedOpening(window.FilledOpening);
            if (normalizedOpening == null)
            {
                return null;
            }
            var windowNode =
                CreateWallObject<WindowNode>(owner, window.FilledOpening);
            if (windowNode != null)
            {
                windowNode.TemplateId = WindowNode.DefaultTemplateId;
                windowNode.Width = normalizedOpening.Width;
                windowNode.Height = window.Height;
                windowNode.PanelDisposition = window.PanelOffset;
                double sideCoefficient = location.Axes.X.IsEqualTo(normalizedOpening.Location.Axes.X,
                                                                   new Tolerance(
                                                                       window.Project.Precision))
                                             ? 1
                                             : -1;
                windowNode.Origin = normalizedOpening.Location.Origin - sideCoefficient * 0.5 *
                                    normalizedOpening.Width * normalizedOpening.Location.Axes.X;
                windowNode.RadianAngle = (sideCoefficient * normalizedOpening.Location.Axes.X).GetRadianAngle();
                var style = CreateStyle(windowNode, window.DefiningType);
                windowNode.Style = style;
            }
            return windowNode;
        }

        /// <summary>
        /// Used only for slabs whose parent node is a RoofGroupNode. Returns null when
        /// GetMcSlabData rejects the slab, which makes the dispatcher fall back to a generic
        /// IfcEntityNode. The style is assigned before InitSlabMaterials, which copies the slab's
        /// own materials only when the style lacks material_layers_id.
        /// </summary>
        public RoofNode CreateRoof(StoreyPlanNode owner, Slab slab)
        {
            var slabDto = GetMcSlabData(slab);
            if (slabDto == null)
            {
                return null;
            }
            var node = new RoofNode(owner);
            var style = CreateMaterialStyle(node, slab.DefiningType);
            node.Style = style;
            slabDto.Fill<RoofNode, McRoof>(node);
            InitSlabMaterials(node, slab, style);
            return node;
        }

        /// <summary>
        /// Same steps as CreateRoof for ordinary slabs, and additionally copies the slab type,
        /// which Fill leaves out.
        /// </summary>
        public SlabNode Create(StoreyPlanNode owner, Slab slab)
        {
            var slabDto = GetMcSlabData(slab);
            if (slabDto == null)
            {
                return null;
            }
            var node = new SlabNode(owner);
            var style = CreateMaterialStyle(node, slab.DefiningType);
            node.Style = style;
            slabDto.Fill<SlabNode, McSlab>(node);
            InitSlabMaterials(node, slab, style);
            node.SlabType = slabDto.SlabType;
            return node;
        }

        /// <summary>
        /// XOR keeps the reversal set by Fill from the geometry and flips it again when the
        /// material layer set runs in the negative sense; example: geometry reversed true and a
        /// negative sense give false. When the style supplies material layers the whole step is
        /// skipped, so the flag then reflects only the geometry.
        /// </summary>
        private void InitSlabMaterials(MaterialObjectNode node, Slab slab, StyleNode style)
        {
            if (style == null || !style.StyleProperties.Has("material_layers_id"))
            {
                var modelMaterial = slab.Materials;
                bool reversed = false;
                if (modelMaterial != null)
                {
                    reversed = modelMaterial.DirectionSense == IfcDirectionSenseEnum.NEGATIVE;
                }
                node.ComponentsAreReversed = node.ComponentsAreReversed ^ reversed;
                node.Materials = modelMaterial.Convert();
            }
        }

        /// <summary>
        /// A roof with its own body returns null, which sends it to the generic IfcEntityNode
        /// fallback; a roof without a body becomes a RoofGroupNode, and its child slabs are then
        /// created as roofs through the RoofGroupNode check in the dispatcher.
        /// </summary>
        internal RoofGroupNode Create(StoreyPlanNode owner, Roof ifcRoof)
        {
            if (ifcRoof.HasBody)
            {
                return null;
            }
            return new RoofGroupNode(owner);
        }

        /// <summary>
        /// Returns null without a storey position or without a footprint outer loop. The contour is
        /// the footprint in 2D, the level is the placement origin's Z, and border and markers are
        /// switched on.
        /// </summary>
        public RoomNode Create(StoreyPlanNode owner, Space space)
        {
            RoomNode result = null;
            Location location;
            if (space.Coordinates.TryGetStoreyPosition(out location))
            {
                var contours = space.Footprint;
                if (contours == null || contours.Outer == null)
                {
                    return null;
                }
                result = new RoomNode(owner)
                         {
                             Contours = new List<LocationLoops>
                                        {
                                            contours.Get2DCoord()
                                        },
                             LongName = space.Name,
                             Number = space.Number,
                             ShowBorder = true,
                             Height = space.Height,
                             InStoreyLevel = location.Origin.Z,
                             ShowMarkers = true
                         };
            }
            return result;
        }

        /// <summary>
        /// Only columns whose local Z axis equals Vector3d.ZAxis are mapped; any other column
        /// returns null and falls back to a generic entity.
        /// </summary>
        public ColumnNode Create(StoreyPlanNode owner, Column column)
        {
            ColumnNode result = null;
            Location location;
            if (column.Coordinates.TryGetStoreyPosition(out location))
            {
                if (location.Axes.Z != Vector3d.ZAxis)
                {
                    return null;
                }
                var contours = column.Footprint;
                if (contours == null || contours.Outer == null)
                {
                    return null;
                }
                result = new ColumnNode(owner);
                Point3d size = column.Size;
                Polyline3d footprint = contours.Outer;
                CircArc3d circle;
                // A circular footprint sets only Diameter; otherwise Width comes from Size.Y and
                // Length from Size.X. Height always comes from Size.Z.
                bool isCircle = footprint.IsCircle(out circle);
                result.IsCircular = isCircle;
                if (isCircle)
                {
                    result.Diameter = circle.Radius * 2.0;
                }
                else
                {
                    result.Width = size.Y;
                    result.Length = size.X;
                }
                result.Height = size.Z;
                result.RadianAngle = location.Axes.X.GetRadianAngle();

                // The plan origin is the centre of the footprint's bounding box, not the placement
                // origin.
                Point3d boundingBoxCenter = footprint.boundBlock().Center;
                result.Origin = boundingBoxCenter.Get2DCoord();
                result.InStoreyLevel = location.Origin.Z;
                // The contour is rebuilt from the parameters rather than copied: a centred circle
                // or rectangle, rotated by the column angle about the world origin and only then
                // moved to the plan origin. Example: size 0.4 by 0.2, angle 0 and origin (5,5)
                // give corners (4.8,4.9) and (5.2,5.1).
                Polyline3d columnContour;
                if (isCircle)
                {
                    columnContour = new Polyline3d(new CircArc3d(Point3d.Origin, Vector3d.ZAxis, circle.Radius));
                }
                else
                {
                    columnContour = Polyline3d.CreateRectangle(
                        new Point3d(-size.X/2.0, -size.Y/2.0, 0),
                        new Point3d(size.X/2.0, size.Y/2.0, 0));
                }
                columnContour =
                    (Polyline3d)
                    columnContour.TransformBy(Matrix3d.Rotation(result.RadianAngle, Vector3d.ZAxis, Point3d.Origin));
                columnContour =
                    (Polyline3d)columnContour.TransformBy(Matrix3d.Displacement(result.Origin.GetAsVector()));
                result.Contours = new List<LocationLoops>
                                  {
                                      new LocationLoops(columnContour)
                                  };
                var style = CreateStyle(result, column.DefiningType);
                result.Style = style;
            }
            return result;
        }

        /// <summary>
        /// Grid axes are placed on the building's ubiquitous plan, not on a storey. U, V and W axes
        /// are created in that order and all are re-parented to one new CustomAxisGridNode. Without
        /// a building position, or when no axis curve converts, no grid node is made and null is
        /// returned.
        /// </summary>
        private CustomAxisGridNode Create(BuildingNode owner, AxisGrid ifcGrid)
        {
            CustomAxisGridNode gridNode = null;
            Location location;
            if (ifcGrid.Coordinates.TryGetBuildingPosition(out location))
            {
                FloorPlanNodeBase ubiquitous = owner.UbiquitousPlan;
                var axisNodes = new List<AxisNode>();
                axisNodes.AddRange(Create(ubiquitous, ifcGrid.GetUAxes()));
                axisNodes.AddRange(Create(ubiquitous, ifcGrid.GetVAxes()));
                axisNodes.AddRange(Create(ubiquitous, ifcGrid.GetWAxes()));

                if (axisNodes.Any())
                {
                    gridNode = new CustomAxisGridNode(owner.UbiquitousPlan);
                    foreach (AxisNode axisNode in axisNodes)
                    {
                        axisNode.ParentPosId = gridNode.PosId;
                    }
                }
            }
            return gridNode;
        }

        /// <summary>
        /// Each curve is tried as a full circle, then as an arc, then as a line segment; curves of
        /// any other shape are skipped without error, and an empty input gives an empty list. A
        /// null axis name becomes an empty string.
        /// </summary>
        private IEnumerable<AxisNode> Create(FloorPlanNodeBase owner, IEnumerable<GridAxis> ifcAxes)
        {
            var axisNodes = new List<AxisNode>();
            foreach (var ifcAxis in ifcAxes)
            {
                AxisNode axisNode = null;
                string name = ifcAxis.Name ?? string.Empty;
                CircArc3d circArc;
                if (ifcAxis.Curve.IsCircle(out circArc))
                {
                    var center = circArc.Center.Get2DCoord();
                    axisNode = new AxisNode(owner);
                    axisNode.SetupCircAxis(name, center, circArc.Radius);
                }
                else if (ifcAxis.Curve.IsCircArc(out circArc))
                {
                    // Arc angles are measured from the arc's reference vector, so that vector's
                    // own angle is added to express start and end in plan terms; example:
                    // RefVector at pi/2 with StartAng 0 and EndAng pi/2 gives pi/2 to pi.
                    double rotationAngle = circArc.RefVector.GetRadianAngle();
                    var startAngle = circArc.StartAng + rotationAngle;
                    var endAngle = circArc.EndAng + rotationAngle;
                    var center = circArc.Center.Get2DCoord();
                    axisNode = new AxisNode(owner);
                    axisNode.SetupArcAxis(name, center, startAngle, endAngle, circArc.Radius);
                }else
                {
                    LineSeg3d lineSeg;
                    if (ifcAxis.Curve.IsLineSeg(out lineSeg))
                    {
                        var startPoint = lineSeg.StartPoint.Get2DCoord();
                        var endPoint = lineSeg.EndPoint.Get2DCoord();
                        axisNode = new AxisNode(owner);
                        axisNode.SetupLineAxis(name, startPoint, endPoint);
                    }
                }
                if (axisNode != null)
                {
                    axisNodes.Add(axisNode);
                }
            }
            return axisNodes;
        }

        #endregion StoreyObjects

        /// <summary>
        /// Reached only when the owner is the solution node; copies the project's short and long
        /// names.
        /// </summary>
        private ProjectNode Create(SolutionNode owner, Project ifcProject)
        {
            return new ProjectNode(owner)
                   {
                       Name = ifcProject.Name,
                       LongName = ifcProject.LongName
                   };
        }

        /// <summary>
        /// Chooses the node to create from the owner's type and the IFC object's type. When the
        /// owner is itself a storey object, such as a RoofGroupNode, creation is redirected to that
        /// object's storey and the new node is later linked back through ParentPosId. The checks
        /// are independent, so unmatched combinations return null, and Import then skips that
        /// object's children.
        /// </summary>
        private ArchNodeBase Create(ArchNodeBase owner, BaseObject ifcObject)
        {
            StoreyObjectNode parentPlanObject = null;
            ArchNodeBase result = null;
            StoreyObjectNode planObjectNode = owner as StoreyObjectNode;
            if (planObjectNode != null)
            {
                parentPlanObject = planObjectNode;
                owner = planObjectNode.Storey;
            }

            SolutionNode solutionNode = owner as SolutionNode;
            Project ifcProject = ifcObject as Project;
            if (solutionNode != null && ifcProject != null)
            {
                result = Create(solutionNode, ifcProject);
            }
            ProjectNode project = owner as ProjectNode;
            if (project != null)
            {
                Site ifcSite = ifcObject as Site;
                if (ifcSite != null)
                {
                    result = Create(project, ifcSite);
                }
                Building ifcBuilding = ifcObject as Building;
                if (ifcBuilding != null)
                {
                    result = Create(project, ifcBuilding);
                }
            }
            SiteNode site = owner as SiteNode;
            if (site != null)
            {
                Building ifcBuilding = ifcObject as Building;
                if (ifcBuilding != null)
                {
                    result = Create(site, ifcBuilding);
                }
            }

            BuildingNode building = owner as BuildingNode;
            if (building != null)
            {
                Storey ifcStorey = ifcObject as Storey;
                if (ifcStorey != null)
                {
                    result = Create(building, ifcStorey);
                }
                AxisGrid ifcGrid = ifcObject as AxisGrid;
                if (ifcGrid != null)
                {
                    result = Create(building, ifcGrid);
                }
            }

            StandardStoreyNode storeyNode = owner as StandardStoreyNode;
            if (storeyNode != null)
            {
                // Storey objects get their own transaction so a failed specialised conversion can
                // be undone and retried below as a generic IfcEntityNode without failing the whole
                // object.
                using (var tr = RepositoryTransaction.BeginWith(storeyNode))
                {
                    if (tr != null)
                    {
                        MeasurableObject measurableObject = ifcObject as MeasurableObject;
                        var styleGuids = _styleMap.Keys.ToList();
                        try
                        {
                            StoreyPlanNode plan = storeyNode.StoreyPlans.FirstOrDefault();
                            if (plan != null && measurableObject != null)
                            {
                                Location location;
                                // Objects without a storey position are dropped here with null,
                                // before any fallback runs.
                                if (!measurableObject.Coordinates.TryGetStoreyPosition(out location))
                                {
                                    return null;
                                }
                                // Objects not flagged IsLorreVanValid go straight to the generic
                                // entity node.
                                if (!measurableObject.IsLorreVanValid)
                                {
                                    result = Create(plan, measurableObject);
                                }
                                else if (measurableObject is AxisGrid)
                                {
                                    result = Create(storeyNode.Building, measurableObject as AxisGrid);
                                }
                                else if (measurableObject is AxisWall)
                                {
                                    result = Create(plan, measurableObject as AxisWall);
                                }
                                else if (measurableObject is Door)
                                {
                                    result = Create(plan, measurableObject as Door);
                                }
                                else if (measurableObject is Window)
                                {
                                    result = Create(plan, measurableObject as Window);
                                }
                                else if (measurableObject is Opening)
                                {
                                    result = Create(plan, measurableObject as Opening);
                                }
                                else if (measurableObject is Slab && parentPlanObject is RoofGroupNode)
                                {
                                    result = CreateRoof(plan, ifcObject as Slab);
                                }
                                else if (measurableObject is Slab)
                                {
                                    result = Create(plan, measurableObject as Slab);
                                }
                                else if (measurableObject is Roof)
                                {
                                    result = Create(plan, measurableObject as Roof);
                                }
                                else if (measurableObject is Column)
                                {
                                    result = Create(plan, measurableObject as Column);
                                }
                                else if (measurableObject is Space)
                                {
                                    result = Create(plan, measurableObject as Space);
                                }
                                else
                                {
                                    result = Create(plan, measurableObject);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A specialised conversion that throws is undone and its new styles
                            // forgotten; the exception is swallowed so the fallback below can run.
                            tr.Undo();
                            foreach (var styleGuid in _styleMap.Keys.Except(styleGuids).ToList())
                                _styleMap.Remove(styleGuid);
                        }
                        // A storey object that reached this point without a node, whether by a
                        // null return or an exception, is kept as a generic IfcEntityNode.
                        if (result == null && measurableObject != null)
                        {
                            StoreyPlanNode plan = storeyNode.StoreyPlans.FirstOrDefault();
                            if (plan != null)
                            {
                                result = Create(plan, measurableObject);
                            }
                        }
                    }
                }
            }
            // Every created storey object is marked IsInitializedByObjectProperties; objects made
            // under another storey object, such as roof slabs under a RoofGroupNode, get that
            // object as their parent.
            var node = result as StoreyObjectNode;
            if (node != null)
            {
                node.IsInitializedByObjectProperties = true;
                if (parentPlanObject != null)
                {
                    node.ParentPosId = parentPlanObject.PosId;
                }
            }
            return result;
        }

        /// <summary>
        /// Fallback node for storey objects without a specific mapping, named by the IFC entity
        /// class name followed by the element's Guid, with an identity transformation.
        /// </summary>
        private IfcEntityNode Create(StoreyPlanNode owner, MeasurableObject ifcObject)
        {
            return new IfcEntityNode(owner)
                   {
                       Name =
                           string.Format("{0} IfcId={1}", ifcObject.IfcObject.GetType().Name, ifcObject.Guid),
                       TransformationMatrix = Matrix3d.Identity
                   };
        }

        #region HelperMethods

        /// <summary>
        /// Common setup for door and window nodes: the node is created on the plan, linked to its
        /// host wall through GetParentWallId, and set to the opening's storey elevation. For an
        /// AxisWall host, Gabarit is half the difference between opening depth and wall thickness;
        /// example: depth 0.5 in a 0.3 wall gives 0.1. Returns null for a null opening or when the
        /// plan creates no object.
        /// </summary>
        private T CreateWallObject<T>(StoreyPlanNode owner, Opening parentOpening) where T : WallObjectNode
        {
            if (parentOpening == null)
            {
                return null;
            }
            T wallObject = owner.CreateStoreyObject<T>();
            if (wallObject == null)
            {
                return null;
            }
            wallObject.ParentPosId = GetParentWallId(parentOpening);
            var wall = parentOpening.ModifiedBuildingElement as AxisWall;
            if (wall != null)
            {
                wallObject.Gabarit = (parentOpening.RawDepth - wall.Thickness)/2.0;
            }
            wallObject.InStoreyLevel = parentOpening.StoreyElevation;
            return wallObject;
        }

        /// <summary>
        /// Returns the cached style for the type GUID or creates one in the project's style group
        /// for the node's category; a null template gives null. For templated nodes the template id
        /// and name are written into a new style, so the node's TemplateId must be set before this
        /// call. A cached style is returned unchanged, so later elements of the type never alter
        /// it.
        /// </summary>
        private StyleNode CreateStyle(StoreyObjectNode planObjectNode, ProductType template)
        {
            StyleNode styleNode = null;
            if (template != null && !_styleMap.TryGetValue(template.Guid, out styleNode))
            {
                StyleManagerStoreNode styleStore = planObjectNode.Project.StyleManager.Groups[
                    planObjectNode.StyleCategory];
                styleNode = new StyleNode(styleStore);
                styleNode.Name = template.Name;
                TemplatedPlanObjectNodeBase templateMember = planObjectNode as TemplatedPlanObjectNodeBase;
                if (templateMember != null)
                {
                    styleNode.StyleProperties.GetProperty("template_id").SetValue(templateMember.TemplateId);
                    styleNode.StyleProperties.Add("Template", templateMember.TemplateName);
                }
                styleNode.SetIfcGuid(template.Guid);
                _styleMap.Add(template.Guid, styleNode);
            }
            return styleNode;
        }

        /// <summary>
        /// Like CreateStyle but for layered-material types: a new style also gets a material layer
        /// collection built from the type's layer set, and its id is stored under
        /// material_layers_id, which wall and slab creation check to decide whether to copy the
        /// element's own materials. The layer set is read only for the first element of each type.
        /// The style enters the map before conversion, so a conversion failure relies on the
        /// callers' catch to remove it.
        /// </summary>
        private StyleNode CreateMaterialStyle(MaterialObjectNode node,
                                              LayeredMaterialProductType ifcTemplate)
        {
            if (ifcTemplate == null)
            {
                return null;
            }
            StyleNode styleNode;
            if (!_styleMap.TryGetValue(ifcTemplate.Guid, out styleNode))
            {
                StyleManagerStoreNode styleStore = node.Project.StyleManager.Groups[node.StyleCategory];
                styleNode = new StyleNode(styleStore);
                styleNode.Name = ifcTemplate.Name;
                styleNode.SetIfcGuid(ifcTemplate.Guid);
                _styleMap.Add(ifcTemplate.Guid, styleNode);
                MaterialLayerSet materialLayerSet = ifcTemplate.Materials;
                if (materialLayerSet != null)
                {
                    MaterialManagerStoreNode materialStore = node.Project.MaterialManager.Groups[node.StyleCategory];
                    MaterialLayerCollectionNode materialNode = new MaterialLayerCollectionNode(materialStore);
                    materialNode.Materials = materialLayerSet.Convert();
                    materialNode.Name = materialLayerSet.Name;
                    styleNode.StyleProperties.Add("material_layers_id", materialNode.Id);
                }
            }
            return styleNode;
        }

        /// <summary>
        /// Returns the mapped PosId only when the modified element is a VerticalExtrusionWall
        /// already imported as a wall; otherwise Guid.Empty stands for no parent wall.
        /// </summary>
        private Guid GetParentWallId(LorreVan.Element element)
        {
            VerticalExtrusionWall wall = element.ModifiedBuildingElement as VerticalExtrusionWall;
            Guid value;
            if (wall != null && _wallMap.TryGetValue(wall.Guid, out value))
            {
                return value;
            }
            return Guid.Empty;
        }
        #endregion

        #region Property members

        /// <summary>
        /// Stamps IFC identity on the node: GUID, numeric id and entity class name, with the
        /// numeric id mirrored into IfcEntityLabel for generic entity nodes. Each property is then
        /// stored under a project name built from its property set category, category index and
        /// property name. Null properties and null values are skipped, and a null node or object
        /// makes the call do nothing.
        /// </summary>
        private void ImportProperties(ArchNodeBase archNode, BaseObject ifcObject)
        {
            if (archNode != null && ifcObject != null)
            {
                archNode.SetIfcGuid(ifcObject.Guid);
                archNode.SetIfcId(ifcObject.IfcId);
                archNode.SetIfcType(ifcObject.IfcObject.GetType().Name);
                IfcEntityNode fileLoader = archNode as IfcEntityNode;
                if (fileLoader != null)
                {
                    fileLoader.IfcEntityLabel = ifcObject.IfcId;
                }
                var propertyProvider = new IfcPropertyProvider { IncludeProperties = true };
                foreach (var ifcProperty in propertyProvider.ProvideFrom(ifcObject).Where(p => p != null))
                {
                    var propertySetName = ArchNodeIfcPropertyDescriptor.CreateIfcPropertySetName(
                        ifcProperty.Category,
                        ifcProperty.CategoryIndex);
                    var propertyName = ArchNodeIfcPropertyDescriptor.CreateProjectNameForAnIfcProperty(
                        propertySetName,
                        ifcProperty.Name);
                    object propertyValue = ifcProperty.Value;
                    if (propertyValue != null)
                    {
                        archNode.SetPrjProperty(propertyName, propertyValue);
                    }
                }
            }
        }

        /// <summary>
        /// A null argument becomes the enum's default value before the switch, and any value not
        /// listed maps to Floor.
        /// </summary>
        private SlabType Convert(IfcSlabTypeEnum? slabType)
        {
            switch (slabType.GetValueOrDefault())
            {
                case IfcSlabTypeEnum.BASESLAB:
                    return SlabType.BaseSlab;
                case IfcSlabTypeEnum.FLOOR:
                    return SlabType.Floor;
                case IfcSlabTypeEnum.ROOF:
                    return SlabType.Roof;
                default:
                    return SlabType.Floor;
            }
        }

        /// <summary>
        /// Classifies where the slab axis lies from its offset: 0 is one face, minus half the
        /// thickness is the centre, minus the full thickness is the other face, and anything else
        /// is Custom; sense decides which face counts as Top. Example: thickness 0.2 and offset
        /// -0.1 give Center; offset -0.2 with sense true gives Top, with sense false Bottom.
        /// </summary>
        private SlabAxisAlignment GetSlabAxisAlignment(double offsetFromAxis, double thickness, bool sense)
        {
            SlabAxisAlignment result;
            if (Util.FEQ(offsetFromAxis, 0))
            {
                result = sense ? SlabAxisAlignment.Bottom : SlabAxisAlignment.Top;
            }
            else if (Util.FEQ(offsetFromAxis, -thickness/2))
            {
                result = SlabAxisAlignment.Center;
            }
            else if (Util.FEQ(offsetFromAxis, -thickness))
            {
                result = sense ? SlabAxisAlignment.Top : SlabAxisAlignment.Bottom;
            }
            else
            {
                result = SlabAxisAlignment.Custom;
            }
            return result;
        }
        #endregion
        #endregion
        #endregion

        #region Events region

        /// <summary>
        /// Raised once per top-level Import with the accumulated error text, which is empty when
        /// nothing failed.
        /// </summary>
        public event EventHandler<IfcOperationCompletedEventArgs> ModelImportCompleted;

        protected virtual void OnModelImportCompleted(string errorMessage)
        {
            // Copied to a local before the null check so a handler removed between the check and
            // the call cannot cause a null invocation.
            EventHandler<IfcOperationCompletedEventArgs> modelImportCompleted = ModelImportCompleted;
            if (modelImportCompleted != null)
            {
                modelImportCompleted(this,
                                     new IfcOperationCompletedEventArgs(errorMessage));
            }
        }

        /// <summary>
        /// Runs after a building and all its children are imported and ensures its ubiquitous plan
        /// has axes: when no axis node exists, default X and Y axes of unit length from the origin
        /// are created and grouped under a new grid node.
        /// EnsurePlanObjectsExistanceOnDependantPlans then runs for every building, whether or not
        /// defaults were added; other node types are left untouched.
        /// </summary>
        private void OnArchNodeFilled(ArchNodeBase archNode)
        {
            BuildingNode building = archNode as BuildingNode;
            if (building != null)
            {
                FloorPlanNodeBase ubiquitous = building.UbiquitousPlan;
                var axisNodes = ubiquitous.GetPlanObjects<AxisNode>();
                if (axisNodes.IsEmpty())
                {
                    LineSeg3d xAxis = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.XAxis);
                    LineSeg3d yAxis = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.YAxis);
                    axisNodes = Create(ubiquitous, new[]
                                                   {
                                                       new GridAxis(xAxis, AxisNode.DefaultXAxisName, true),
                                                       new GridAxis(yAxis, AxisNode.DefaultYAxisName, true),
                                                   });

                    CustomAxisGridNode parentGridNode = new CustomAxisGridNode(ubiquitous)
                                                        {
                                                            IsInitializedByObjectProperties = true
                                                        };
                    foreach (AxisNode axisNode in axisNodes)
                    {
                        axisNode.ParentPosId = parentGridNode.PosId;
                    }
                }

                ubiquitous.EnsurePlanObjectsExistanceOnDependantPlans();
            }
        }
        #endregion

        /// <summary>
        /// Derives slab parameters from the slab's extruded solid. Returns null when the slab has
        /// no storey position, no extruded body, no footprint outer loop, or an extrusion not at a
        /// right angle to the pivot axis. The body's location is modified in place: first
        /// flattened, then converted to storey coordinates, and the extrusion direction is carried
        /// into that system too.
        /// </summary>
        private SlabDto GetMcSlabData(Slab slab)
        {
            Location location;
            if (!slab.Coordinates.TryGetStoreyPosition(out location))
            {
                return null;
            }
            var extrudedAreaSolidBody = slab.GetExtrudedAreaSolidBody();
            if (extrudedAreaSolidBody == null)
            {
                return null;
            }
            var result = new SlabDto();
            // For an extrusion along +Z the body origin's Z is the offset from the axis, along -Z
            // it is negated, and any other direction gets offset 0 and keeps its origin. Example:
            // origin Z -0.2 with an axis along -Z gives offset 0.2.
            Vector3d zAxis = extrudedAreaSolidBody.Location.Axes.Z;
            if (zAxis.IsCodirectionalTo(Vector3d.ZAxis))
            {
                result.OffsetFromAxis = extrudedAreaSolidBody.Location.Origin.Z;
                extrudedAreaSolidBody.Location.Origin = extrudedAreaSolidBody.Location.Origin.Get2DCoord();
            }
            else
            {
                if (zAxis.IsCodirectionalTo(Vector3d.ZAxis.Negate()))
                {
                    result.OffsetFromAxis = -extrudedAreaSolidBody.Location.Origin.Z;
                    extrudedAreaSolidBody.Location.Origin = extrudedAreaSolidBody.Location.Origin.Get2DCoord();
                }
                else
                {
                    result.OffsetFromAxis = 0;
                }
            }
            result.EdgeDegreeAngle = Util.R2A(slab.EdgeRadianAngle);
            result.Thickness = slab.Thickness;
            // Converted after the offset is taken, so InStoreyLevel below is the storey-space
            // height of the flattened origin.
            extrudedAreaSolidBody.Location = CoordinateConverter.FromLcsToFirstParentOfTypeCs<Storey>(slab,
                                                                                                      extrudedAreaSolidBody
                                                                                                          .Location);
            extrudedAreaSolidBody.ExtrusionDirection = extrudedAreaSolidBody.ExtrusionDirection.TransformBy(
                extrudedAreaSolidBody.Location.Lcs);
            var contours = slab.Footprint;
            if (contours == null || contours.Outer == null)
            {
                return null;
            }
            // Inner loops are kept next to the outer one, so holes in the slab survive.
            result.Contours = new LocationLoops(contours.Outer, contours.Inner.ToList());
            result.InStoreyLevel = extrudedAreaSolidBody.Location.Origin.Z;
            // The plane spanned by the body's X and Y axes is turned into a pivot axis, a slope
            // and two reversal flags.
            var plane = new Plane3d(extrudedAreaSolidBody.Location.Origin, extrudedAreaSolidBody.Location.Axes.X,
                                    extrudedAreaSolidBody.Location.Axes.Y);
            Point3d startPoint;
            Point3d endPoint;
            double slope;
            bool isSenseReversed;
            bool componentsAreReversed;
            new Plane3dToSlabConverter().Fill(plane,
                                              out startPoint,
                                              out endPoint,
                                              out slope,
                                              out isSenseReversed,
                                              out componentsAreReversed);
            // The extrusion must be at a right angle to the pivot axis within Util's tolerance;
            // for example a slab whose axis runs along X and extrudes along Z passes, while a
            // skewed extrusion returns null and falls back to a generic entity.
            if (Util.FNE((Math.PI*0.5), extrudedAreaSolidBody.ExtrusionDirection.GetAngleTo(startPoint.GetVectorTo(endPoint))))
            {
                return null;
            }
            // A reversed sense flips the edge angle and is stored as ComponentsAreReversed, while
            // the alignment is classified with the negated componentsAreReversed flag as its
            // sense.
            if (isSenseReversed)
            {
                result.EdgeDegreeAngle = -result.EdgeDegreeAngle;
            }
            result.AxisAlignment = GetSlabAxisAlignment(result.OffsetFromAxis, result.Thickness,
                                                        !componentsAreReversed);
            result.ComponentsAreReversed = isSenseReversed;
            result.StartPoint = startPoint;
            result.EndPoint = endPoint;
            result.SlopeDegreeAngle = slope;
            result.SlabType = Convert(slab.Type);
            return result;
        }
    }
}
