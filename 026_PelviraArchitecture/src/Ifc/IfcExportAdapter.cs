/*
 * Builds or updates an IFC model from an architectural project tree. PopulateModel walks project,
 * sites, buildings, standard storeys and their levels, and for each level creates storey products
 * in a fixed order: walls, windows, doors, columns, slabs, roof groups, then rooms. Objects of an
 * earlier export are found by IFC GlobalId in PossibleExistingObjects and reused at most once
 * each; objects the modification store marks deleted are removed first. Walls, slabs and columns
 * are recorded in _map under their node's PosId, so windows and doors can find their host wall and
 * rooms can compute space boundaries against recorded elements. Styles map to shared IFC types
 * through _styleMap. _map, _styleMap and the boundary worker are reset after each run, and the
 * gathered error text is reported through ModelConstructionCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;
using LorreVan.Architecture;
using LorreVan.Internal;
using LorreVan.Tools;
using Point3d = Pelvira.Geometry.Point3d;

namespace Pelvira.Architecture.Ifc
{
    using System.Diagnostics;
    using System.Text;

    using Pelvira.Architecture.Properties;

    using Location = LorreVan.Internal.Location;

    /// <exclude />
    internal class IfcExportAdapter
    {
        /// <summary>
        /// Collects error texts for one PopulateModel run. It is cleared when the run starts and is
        /// appended to by per-node failures and by FormatExceptions raised when a transaction ends.
        /// The text is exposed through ErrorMessage and the completion event.
        /// </summary>
        private readonly StringBuilder _errorLog = new StringBuilder();
        /// <summary>
        /// Turns a wall's justification, centre offset and reversal flag into the layer-set offset
        /// and direction sense that are passed to SetMaterials.
        /// </summary>
        private readonly WallMaterialsToAxisJustifyConverter _materialsConverter = new WallMaterialsToAxisJustifyConverter();

        /// <summary>
        /// Maps a style Id to the IFC type made or reused for it in this run, so all products of
        /// one style share a single type. Cleared when PopulateModel ends.
        /// </summary>
        private readonly Dictionary<Guid, ProductType> _styleMap = new Dictionary<Guid, ProductType>();

        /// <summary>
        /// Computes space boundaries from a room contour and the recorded material elements. Reset
        /// at the end of every run.
        /// </summary>
        private readonly SpaceBoundaryWorker _spaceBoundaryWorker = new SpaceBoundaryWorker();

        /// <summary>
        /// Maps a node PosId to every IFC object built from that node in this run; a wall with
        /// several contours gives several entries. Filled by AddMap and read by GetParentWall and
        /// GenerateSpaceBoundaries, so a host must be created before the products it hosts.
        /// </summary>
        private readonly Dictionary<Guid, List<BaseObjectDefinition>> _map =
            new Dictionary<Guid, List<BaseObjectDefinition>>();

        /// <summary>
        /// Получает сообщение об ошибке, возникшей в ходе работы.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Keeps the text of the last run until the next PopulateModel call clears it.
                return _errorLog.ToString();
            }
        }

        /// <summary>
        /// Maps a GlobalId to an object that was in the model before this run, minus deleted
        /// objects and objects already reused. Set by PopulateModel and not cleared afterwards.
        /// </summary>
        private Dictionary<Guid, BaseObjectDefinition> PossibleExistingObjects { get; set; }

        /// <summary>
        /// Заполняет модель данными архитектурного объекта.
        /// </summary>
        public virtual void PopulateModel(Model model, ProjectNode projectNode)
        {
            // The log is per run; without this, a second call would report the errors of the
            // previous one.
            _errorLog.Clear();

            // With a null model or project node nothing is built, but the completion event still
            // fires with an empty log.
            if (model != null && projectNode != null)
            {
                try
                {
                    // The snapshot is taken before anything is added, so only objects of the
                    // earlier export can be reused.
                    PossibleExistingObjects = CreateGuidToIfcObjectsMap(model);

                    // If the project keeps a modification store, the objects it marks as deleted
                    // are removed from the model and from the reuse map before building starts.
                    var store = projectNode.GetIfcModificationStore(false);
                    if (store != null)
                    {
                        DeleteObjects(PossibleExistingObjects, store);
                        model.RelationHelper = null;
                    }
                    Create(model, projectNode);
                }
                catch (Exception exception)
                {
                    // The message is logged and the exception rethrown, so the completion event is
                    // not raised when a failure gets this far.
                    _errorLog.Append(exception.Message);
                    throw;
                }
                finally
                {
                    // Run state is cleared whether or not building succeeded;
                    // PossibleExistingObjects is left as it is.
                    _map.Clear();
                    _styleMap.Clear();
                    _spaceBoundaryWorker.Reset();
                }
            }

            OnModelConstructionCompleted(_errorLog.ToString());
        }

        /// <summary>
        /// Deletes each existing object whose GlobalId the store marks Deleted and drops it from
        /// the map, so GetExistingIfcObject cannot hand it back. State entries with no matching
        /// object in the model are ignored.
        /// </summary>
        private void DeleteObjects(IDictionary<Guid, BaseObjectDefinition> existingObjects, IfcModificationStoreNode ifcModificationStore)
        {
            var stateMap = ifcModificationStore.GetStateMap();
            BaseObjectDefinition ifcEntityForDelete;
            foreach (var keyValuePair in stateMap)
            {
                if (keyValuePair.Value == IfcNodeState.Deleted && existingObjects.TryGetValue(keyValuePair.Key, out ifcEntityForDelete))
                {
                    ifcEntityForDelete.Delete();
                    existingObjects.Remove(keyValuePair.Key);
                }
            }
        }

        /// <summary>
        /// Reuses the model's project if there is one. Otherwise it creates a project with
        /// precision 0.0001 and exchanges GlobalIds with the node. Descriptive fields are
        /// overwritten on every run. Sites, with their buildings, are built before the buildings
        /// that sit directly under the project.
        /// </summary>
        private Project Create(Model model, ProjectNode projectNode)
        {
            var ifcProject = model.Project;
            if (ifcProject == null)
            {
                ifcProject = new Project(model, projectNode.Name ?? string.Empty, 0.0001);
                // Model factors are computed once the project exists and before any product is
                // added.
                model.CalculateModelFactors();

                ProcessIfcGlobalIdExchange(ifcProject, projectNode);
            }

            ifcProject.LongName = projectNode.LongName;
            ifcProject.Description = projectNode.Description;
            ifcProject.Phase = projectNode.Phase;
            ifcProject.ModelTrueNorth = projectNode.TrueNorth;

            foreach (SiteNode siteNode in projectNode.Sites)
            {
                Create(ifcProject, siteNode);
            }

            foreach (BuildingNode buildingNode in projectNode.Buildings)
            {
                Create(ifcProject, buildingNode);
            }

            return ifcProject;
        }

        /// <summary>
        /// Finds an existing site by the node's IFC GlobalId, or creates one and exchanges ids. A
        /// null from CreateSite skips the site together with its buildings. The node's Name goes to
        /// Number and its LongName goes to Name.
        /// </summary>
        private Site Create(LorreVan.ISiteOwner ifcOwner, SiteNode siteNode)
        {
            var ifcSite = ifcOwner.Sites.FirstOrDefault(_site => _site.Guid == siteNode.GetIfcGuid());
            if (ifcSite == null)
            {
                ifcSite = ifcOwner.CreateSite();

                if (ifcSite == null)
                {
                    return null;
                }

                ProcessIfcGlobalIdExchange(ifcSite, siteNode);
            }

            ifcSite.Number = siteNode.Name;
            ifcSite.Name = siteNode.LongName;
            ifcSite.Description = siteNode.Description;

            foreach (BuildingNode buildingNode in siteNode.Buildings)
            {
                Create(ifcSite, buildingNode);
            }

            return ifcSite;
        }

        /// <summary>
        /// Matches or creates a building in the same way as a site, and a null from CreateBuilding
        /// skips it. Axis grids and free axes are created before the storeys.
        /// </summary>
        private Building Create(LorreVan.IBuildingOwner ifcOwner, BuildingNode buildingNode)
        {
            var ifcBuilding = ifcOwner.Buildings.FirstOrDefault(_building => _building.Guid == buildingNode.GetIfcGuid());
            if (ifcBuilding == null)
            {
                ifcBuilding = ifcOwner.CreateBuilding();
                if (ifcBuilding == null)
                {
                    return null;
                }
                ProcessIfcGlobalIdExchange(ifcBuilding, buildingNode);
            }

            ifcBuilding.Number = buildingNode.Name;
            ifcBuilding.Name = buildingNode.LongName;
            ifcBuilding.Description = buildingNode.Description;

            PopulateAxisGrids(buildingNode, ifcBuilding);
            PopulateGridAxes(buildingNode, ifcBuilding);

            foreach (StandardStoreyNode storeyNode in buildingNode.Storeys)
            {
                Create(storeyNode, ifcBuilding);
            }

            return ifcBuilding;
        }

        /// <summary>
        /// A standard storey yields one IFC storey per level. Only the first level's storey is
        /// matched to, or tied to, the node's GlobalId; every later level gets a new storey with
        /// the same number, name and description but its own elevation. For example, levels at 0
        /// and 3000 give two storeys, and every product is exported into both.
        /// </summary>
        private void Create(StandardStoreyNode storeyNode, LorreVan.IStoreyOwner ifcStoreyOwner)
        {
            bool isFirstStorey = true;
            foreach (LevelNode levelNode in storeyNode.GetLevels())
            {
                Storey ifcStorey = null;
                if (isFirstStorey)
                {
                    ifcStorey =
                        ifcStoreyOwner.Storeys.FirstOrDefault(_storey => _storey.Guid == storeyNode.GetIfcGuid());
                    if (ifcStorey == null)
                    {
                        ifcStorey = ifcStoreyOwner.CreateStorey();
                        ProcessIfcGlobalIdExchange(ifcStorey, storeyNode);
                    }
                }
                else
                {
                    ifcStorey = ifcStoreyOwner.CreateStorey();
                }

                ifcStorey.Number = storeyNode.Name;
                ifcStorey.Name = storeyNode.LongName;
                ifcStorey.Description = storeyNode.Description;
                ifcStorey.Elevation = levelNode.Elevation;

                // Walls come first so windows and doors find their host walls in _map. Rooms come
                // last so space boundaries can use the elements created before them. isFirstStorey
                // lets only the first copy of each product exchange GlobalIds with its node.
                PopulateStandardStorey<WallNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<WindowNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<DoorNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<ColumnNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<SlabNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<RoofGroupNode>(ifcStorey, storeyNode, isFirstStorey);
                PopulateStandardStorey<RoomNode>(ifcStorey, storeyNode, isFirstStorey);

                isFirstStorey = false;
            }
        }

        /// <summary>
        /// Ties an IFC object and a node to one GlobalId. A node that already has an id imposes it
        /// on the object; a node with Guid.Empty takes the object's id, so the next export can find
        /// the object again. A null on either side does nothing.
        /// </summary>
        private void ProcessIfcGlobalIdExchange(BaseObjectDefinition ifcEntity, ArchNodeBase archNode)
        {
            if (ifcEntity == null || archNode == null)
            {
                return;
            }

            Guid guid = archNode.GetIfcGuid();
            if (guid != Guid.Empty)
            {
                ifcEntity.Guid = guid;
            }
            else
            {
                archNode.SetIfcGuid(ifcEntity.Guid);
            }
        }

        /// <summary>
        /// For a duplicated GlobalId the first object wins; later ones are only traced and can
        /// never be reused.
        /// </summary>
        private Dictionary<Guid, BaseObjectDefinition> CreateGuidToIfcObjectsMap(Model model)
        {
            Dictionary<Guid, BaseObjectDefinition> entities =
                new Dictionary<Guid, BaseObjectDefinition>();

            foreach (var item in model.Objects<BaseObjectDefinition>())
            {
                if (!entities.ContainsKey(item.Guid))
                {
                    entities.Add(item.Guid, item);
                }
                else
                {
                    Trace.WriteLine($"Встречен объект EntityLabel {item.IfcId} с повторяющимся Guid {item.Guid}.");
                }
            }

            return entities;
        }

        /// <summary>
        /// The products are copied into a list before any object is created. The flag is passed on
        /// to decide whether the first object created for each node exchanges GlobalIds with it.
        /// </summary>
        private void PopulateStandardStorey<TProductNode>(Storey storey, StandardStoreyNode standardStoreyNode, bool isFirstObjectInStandardStorey)
            where TProductNode : ProductNodeBase
        {
            IEnumerable<TProductNode> products = standardStoreyNode.GetMainProducts<TProductNode>().ToList();

            foreach (TProductNode elementNode in products)
            {
                Create(elementNode, storey, isFirstObjectInStandardStorey);
            }
        }

        /// <summary>
        /// Each custom axis grid of the building's floor plan becomes its own IFC grid, with
        /// GlobalId exchange.
        /// </summary>
        private void PopulateAxisGrids(BuildingNode buildingNode, Building ifcBuilding)
        {
            IEnumerable<CustomAxisGridNode> axisGrids =
                buildingNode.UbiquitousFloorPlan.GetProducts<CustomAxisGridNode>();

            foreach (CustomAxisGridNode axisGridNode in axisGrids)
            {
                Create(axisGridNode, ifcBuilding, true);
            }
        }

        private void PopulateGridAxes(BuildingNode buildingNode, Building ifcBuilding)
        {
            // Axes whose ParentPosId is empty are gathered into one grid without GlobalId
            // exchange; axes that have a parent are not included here.
            IEnumerable<AxisNode> axes = buildingNode.UbiquitousFloorPlan.GetProducts<AxisNode>().Where(axis => axis.ParentPosId == Guid.Empty);
            if (axes.Any())
            {
                Create(axes, ifcBuilding, false);
            }
        }

        /// <summary>
        /// Empty keys are ignored, so objects of nodes without a PosId are never recorded. A key
        /// collects every value added under it.
        /// </summary>
        private void AddMap(Guid key, BaseObjectDefinition value)
        {
            if (key == Guid.Empty)
            {
                return;
            }

            List<BaseObjectDefinition> ifcObjects;
            if (!_map.TryGetValue(key, out ifcObjects))
            {
                ifcObjects = new List<BaseObjectDefinition>();
                _map[key] = ifcObjects;
            }

            ifcObjects.Add(value);
        }

        /// <summary>
        /// Reuses the grid of an earlier export when the node's GlobalId finds one, replacing its
        /// axes; otherwise builds a new grid.
        /// </summary>
        private AxisGrid CreateAxisGrid(CustomAxisGridNode axisGridNode, SpatialZoneObject ifcOwner)
        {
            var axisNodes = axisGridNode.GetAxes().ToArray();

            List<GridAxis> uAxes;
            List<GridAxis> vAxes;
            CreateGridAxes(axisNodes, out uAxes, out vAxes);

            var ifcObject = GetExistingIfcObject<AxisGrid>(axisGridNode);
            if (ifcObject == null)
            {
                ifcObject = new AxisGrid(ifcOwner, null, uAxes, vAxes);
            }
            else
            {
                ifcObject.SetAxes(uAxes, vAxes);
            }

            return ifcObject;
        }

        /// <summary>
        /// Always builds a new grid, because there is no node whose GlobalId could find an earlier
        /// one.
        /// </summary>
        private AxisGrid CreateAxisGrid(IEnumerable<AxisNode> axisNodes, SpatialZoneObject ifcOwner)
        {
            List<GridAxis> uAxes;
            List<GridAxis> vAxes;
            CreateGridAxes(axisNodes, out uAxes, out vAxes);

            var ifcObject = new AxisGrid(ifcOwner, null, uAxes, vAxes);

            return ifcObject;
        }

        /// <summary>
        /// Lines and circular arcs become axes; any other curve kind is dropped. Missing axes are
        /// padded so both lists get at least one axis: no axes gives unit X and unit Y lines at the
        /// origin, and a single axis gets a unit X line. The last axis goes to V and the rest to U.
        /// For example, A, B, C give U = {A, B} and V = {C}, while a lone A gives U = {A} and V =
        /// {unit X line}.
        /// </summary>
        private void CreateGridAxes(IEnumerable<AxisNode> axisNodes, out List<GridAxis> uAxes, out List<GridAxis> vAxes)
        {
            var axes = new List<GridAxis>();

            foreach (AxisNode axisNode in axisNodes)
            {
                var axis = axisNode.GetCurve();

                if (axis is LineSeg3d)
                {
                    axes.Add(new GridAxis((LineSeg3d)axis, axisNode.AxisName, true));
                }
                else if (axis is CircArc3d)
                {
                    axes.Add(new GridAxis((CircArc3d)axis, axisNode.AxisName, true));
                }
            }

            if (axes.Count == 0)
            {
                axes.Add(new GridAxis(new LineSeg3d(Point3d.Origin, new Point3d(1.0, 0.0, 0.0)), null, true));
                axes.Add(new GridAxis(new LineSeg3d(Point3d.Origin, new Point3d(0.0, 1.0, 0.0)), null, true));
            }
            else if (axes.Count == 1)
            {
                axes.Add(new GridAxis(new LineSeg3d(Point3d.Origin, new Point3d(1.0, 0.0, 0.0)), null, true));
            }

            vAxes = new List<GridAxis>();
            int axisFakeIndex = axes.Count - 1;
            vAxes.Add(axes[axisFakeIndex]);
            axes.RemoveAt(axisFakeIndex);
            uAxes = axes;
        }

        /// <summary>
        /// Builds one IFC wall per contour whose outer length is nonzero. Only the first such wall
        /// can be a reused one; the rest are always new. Every wall of the node shares the type
        /// from its style and that type's layer set. When there is no type, or the type has no
        /// materials, materials converted from the node are used instead.
        /// </summary>
        public IEnumerable<ArbitraryWall> CreateWall(WallNode archNode, SpatialZoneObject parentZone)
        {
            var model = parentZone.Model;

            var ifcWalls = new List<ArbitraryWall>();

            LorreVan.Architecture.WallType partsType = null;
            bool isFirstWall = true;
            foreach (var locationLoops in archNode.Contours)
            {
                // Zero-length contours are skipped and do not use up the reuse slot of the first
                // wall.
                if (Util.FEQ(locationLoops.External.Length, 0.0))
                {
                    continue;
                }
                
                MaterialLayerSet materials = null;
                if (partsType == null)
                {
                    partsType = GetOrCreateLayeredMaterialProductTemplate(model, archNode, _ => new LorreVan.Architecture.WallType(model, _, null));
                }

                if (partsType != null)
                {
                    materials = partsType.Materials;
                }

                if (materials == null)
                {
                    materials = new MaterialsObjectIfcConverter().ConvertMaterialsFrom(archNode);
                }

                var wall = isFirstWall ? GetExistingIfcObject<AxisWall>(archNode) : null;

                // Start and end points are raised by InStoreyLevel to give the placement and the
                // axis curve.
                var baseLower = new Vector3d(0.0, 0.0, archNode.InStoreyLevel);

                var startPoint = archNode.StartPoint + baseLower;
                var endPoint = archNode.EndPoint + baseLower;

                Location location;
                Polyline3d axisRepresentation;
                // For an arc wall, local X is the negated tangent at the start point and the axis
                // is the arc built from the bulge. For a straight wall, X points from the start to
                // the end.
                if (archNode.IsArc)
                {
                    var circArcAxis = CircArc3d.MakeArcWithBulge(startPoint, endPoint, Vector3d.ZAxis, archNode.Bulge, Tolerance.Global);
                    Line3d tangentLine;
                    circArcAxis.Tangent(startPoint, out tangentLine);
                    location = new Location(startPoint, tangentLine.Direction.Negate());
                    axisRepresentation = new Polyline3d(circArcAxis);
                }
                else
                {
                    location = new Location(startPoint, startPoint.GetVectorTo(endPoint));
                    axisRepresentation = new Polyline3d(new LineSeg3d(startPoint, endPoint));
                }

                if (wall == null)
                {
                    if (archNode.IsArc)
                    {
                        wall = new ArcWall(parentZone, location);
                    }
                    else
                    {
                        wall = new LineWall(parentZone, location);
                    }
                }
                else
                {
                    // A reused wall is moved into this zone with the new placement instead of
                    // being rebuilt.
                    wall.PlaceInParent(location, parentZone);
                }

                // The layer offset depends on justification, centre offset, reversal and the total
                // thickness of the chosen layer set.
                var offset = _materialsConverter.GetOffsetFromBaseline(
                    archNode.ComponentsAreReversed,
                        archNode.AxisJustify,
                        archNode.OffsetFromCenter,
                        materials.Thickness);
                var directionSense = _materialsConverter.GetDirectionSense(archNode.ComponentsAreReversed);

                wall.SetMaterials(materials, offset, directionSense);

                wall.SetRepresentation(archNode.Height, archNode.StartPoint, archNode.EndPoint, new Contour(locationLoops.External), axisRepresentation);
                wall.DefiningType = partsType;
                // LoadBearing is true only for walls whose bearing type is Main.
                wall.Properties["LoadBearing"].SetValue(archNode.BearingType == WallType.Main);

                ifcWalls.Add(wall);

                isFirstWall = false;
            }

            return ifcWalls;
        }

        /// <summary>
        /// Builds one column per contour that has an outer loop. The type comes only from a style,
        /// so unstyled columns get none. The contour is raised by InStoreyLevel, the placement
        /// origin is the node origin at that height, and the direction is the node's angle turned
        /// into a vector. A reused column gets a new placement, representation and type.
        /// </summary>
        public IEnumerable<Column> CreateColumn(ColumnNode archNode, SpatialZoneObject parentZone)
        {
            var ifcColumns = new List<Column>();

            var model = parentZone.Model;

            ColumnType partsType = null;
            var isFirstColumn = true;
            foreach (var locationLoops in archNode.Contours)
            {
                if (locationLoops == null || locationLoops.External == null)
                {
                    continue;
                }
                
                if (partsType == null)
                {
                    partsType = GetOrCreateTemplate(archNode, false, _ => new ColumnType(model, _));
                }
                
                var baseLower = archNode.InStoreyLevel;
                var translatedLocationLoops = locationLoops.TransformBy(Matrix3d.Displacement(new Vector3d(0.0, 0.0, baseLower)));

                Point3d origin = archNode.Origin;
                var baseCsOrigin = new Point3d(origin.X, origin.Y, baseLower);
                var normal = Helpers.RadianToVector(archNode.RadianAngle);
                Contour contour = new Contour(translatedLocationLoops.External, translatedLocationLoops.Internal);

                var column = isFirstColumn ? GetExistingIfcObject<Column>(archNode) : null;
                if (column == null)
                {
                    column = new Column(model, parentZone, null, contour, archNode.Height, baseCsOrigin, normal, partsType);
                }
                else
                {
                    column.PlaceInParent(new Location(baseCsOrigin, normal), parentZone);

                    column.SetRepresentation(archNode.Height, contour);
                    column.DefiningType = partsType;
                }

                ifcColumns.Add(column);

                isFirstColumn = false;
            }

            return ifcColumns;
        }

        public IEnumerable<Space> CreateSpace(RoomNode archNode, SpatialZoneObject parentZone)
        {
            var ifcSpaces = new List<Space>();

            var isFirstSpace = true;
            foreach (var locationLoops in archNode.Contours)
            {
                // Contours with no positive length or with fewer than three points cannot bound a
                // space and are skipped.
                if (locationLoops.External.Length <= 0.0 || locationLoops.External.Points.Count < 3)
                {
                    continue;
                }

                Space ifcSpace = null;
                if (isFirstSpace)
                {
                    ifcSpace = GetExistingIfcObject<Space>(archNode);
                }

                // The contour stays in storey XY; only the height comes from the placement.
                var location = new Location(new Point3d(0.0, 0.0, archNode.InStoreyLevel));
                var contour = new Contour(locationLoops.External, locationLoops.Internal);

                if (ifcSpace == null)
                {
                    ifcSpace = new Space(parentZone, archNode.Height, contour, location);
                }
                else
                {
                    ifcSpace.PlaceInParent(location, parentZone);
                    ifcSpace.SetRepresentation(archNode.Height, contour);
                    // The boundaries of the earlier export give way to the ones generated below.
                    foreach (var boundary in ifcSpace.Model.RelationHelper.BoundedBy(ifcSpace).ToList())
                    {
                        ifcSpace.Model.RelationHelper.Delete(boundary);
                    }
                }

                // The node's LongName becomes the space Name and its Number becomes the space
                // Number.
                ifcSpace.Name = archNode.LongName;
                ifcSpace.Number = archNode.Number;

                // Boundaries are appended to BoundedBy.
                ifcSpace.BoundedBy.AddRange(GenerateSpaceBoundaries(locationLoops.External, parentZone));
                
                ifcSpaces.Add(ifcSpace);

                isFirstSpace = false;
            }

            return ifcSpaces;
        }
        
        /// <summary>
        /// Matches the room outline against every material element recorded in _map so far, from
        /// all storeys, using the project precision as tolerance. A stretch with no element gets a
        /// virtual element, which is added to _map under a fresh id, so later rooms can use it as a
        /// boundary too. Every boundary is passed with its other side set to Unknown.
        /// </summary>
        private IEnumerable<SpaceBoundaryParams> GenerateSpaceBoundaries(Polyline3d spaceContour, SpatialZoneObject parentZone)
        {
            var bordersElements = _map.Values.SelectMany(ifcObjDef => ifcObjDef).OfType<MaterialElement>().ToList();
            var bordersWithElements = _spaceBoundaryWorker.GetBorders(spaceContour, bordersElements, new Tolerance(parentZone.Project.Precision));

            for (var i = 0; i < bordersWithElements.Count; i++)
            {
                var tuple = bordersWithElements[i];
                if (tuple.Item1 == null)
                {
                    var virtualElement = CreateVirtualElement(parentZone, tuple.Item2);
                    bordersWithElements[i] = new Tuple<MaterialElement, Polyline3d>(virtualElement, tuple.Item2);
                }
            }

            return bordersWithElements.Select(boundary => new SpaceBoundaryParams(SpaceBoundaryOtherSideIs.Unknown, boundary.Item1, boundary.Item2));
        }

        private VirtualElement CreateVirtualElement(SpatialZoneObject parentZone, Polyline3d contour)
        {
            var virtEl = new VirtualElement(parentZone, contour);
            AddMap(Guid.NewGuid(), virtEl);
            return virtEl;
        }

        /// <summary>
        /// Returns null when there is no host wall. The opening is taken from the existing filling
        /// or, for a door without panels, from the earlier export by the door's GlobalId; otherwise
        /// a new one is made. Depth is the wall thickness plus twice Gabarit, so a 300 wall with
        /// Gabarit 10 gives a depth of 320.
        /// </summary>
        private Opening CreateOpening(WallObjectNode archNode, AxisWall parentWall, ArchitectureElement existingFilling)
        {
            if (parentWall == null)
            {
                return null;
            }

            var opening = existingFilling?.FilledOpening;

            if (opening == null)
            {
                var doorNode = archNode as DoorNode;
                if (doorNode != null && !doorNode.HasPanels)
                {
                    opening = GetExistingIfcObject<Opening>(archNode);
                }
            }
            
            Vector3d normal = Helpers.RadianToVector(archNode.RadianAngle);
            var origin = archNode.Origin;
            // The location is the node origin at InStoreyLevel, moved 0.5 × Width along the
            // direction vector; a width of 900 moves it 450.
            Point3d location = new Point3d(origin.X, archNode.Origin.Y, archNode.InStoreyLevel) + 0.5 * archNode.Width * normal;
            var depth = parentWall.Thickness + archNode.Gabarit * 2;
            var width = archNode.Width;
            var height = archNode.Height;

            if (opening == null)
            {
                opening = new Opening(parentWall, width, height, depth, location, normal);

            }
            else
            {
                // The new placement is converted from the storey frame into the wall's local
                // frame, because the opening is placed in the wall.
                var toPlace = new Location(location, normal);
                var csPlacement = CoordinateConverter.FromSpatialParentCsToLcs(parentWall, toPlace);
                opening.PlaceInParent(csPlacement, parentWall);
            
                opening.SetModifiedElement(parentWall);
                opening.SetRepresentation(depth, width, height);
            }
            
            return opening;
        }
        
        /// <summary>
        /// Reuses the earlier window by GlobalId together with its opening. A new window gets a
        /// single fixed-casement type from its style or, if it has no style, a type of its own
        /// named after the node. A reused window keeps its type and only gets a new placement
        /// inside the opening, from PanelDisposition and the opening width.
        /// </summary>
        public Window CreateWindow(WindowNode archNode, AxisWall parentWall)
        {
            var model = parentWall.Model;
            var ifcWindow = GetExistingIfcObject<Window>(archNode);

            var opening = CreateOpening(archNode, parentWall, ifcWindow);
            if (opening == null)
            {
                return null;
            }


            if (ifcWindow == null)
            {
                var panels = new List<WindowPanelProperties>
                                 {
                                     new WindowPanelProperties(
                                         model,
                                         Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum.NOTDEFINED,
                                         2,
                                         null,
                                         Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum.FIXEDCASEMENT)
                                 };

                var type = GetOrCreateTemplate(archNode, true, _ => new WindowType(model, _, archNode.Width, archNode.Height, panels, Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum.SINGLE_PANEL));
                ifcWindow = new Window(opening, type, archNode.PanelDisposition);
            }
            else
            {
                ifcWindow.PlaceInParent(Window.CreateLocation(archNode.PanelDisposition, opening.Width), opening);
            }

            return ifcWindow;
        }

        /// <summary>
        /// Panels are built only for a new door. Each side with a width above zero adds a swinging
        /// panel whose width is that side's share of the full width. Both sides give a double door,
        /// and neither gives one full-width left panel. For example, a full width of 1200 with
        /// sides of 800 and 400 gives ratios 0.667 and 0.333 and DOUBLE_DOOR_SINGLE_SWING. Without
        /// panels the list stays empty and the operation stays NOTDEFINED.
        /// </summary>
        public Door CreateDoor(DoorNode archNode, AxisWall parentWall)
        {
            var model = parentWall.Model;
            var ifcDoor = GetExistingIfcObject<Door>(archNode);

            var opening = CreateOpening(archNode, parentWall, ifcDoor);
            if (opening == null)
            {
                return null;
            }

            var doorFullWidth = archNode.Width;
            var doorPanelPosition = 50.0;
            
            var panels = new List<DoorPanelProperties>();
            var doorOperationType = Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum.NOTDEFINED;

            if (ifcDoor == null)
            {
                if (archNode.HasPanels)
                {
                    var panelCount = 0;
                    var leftPanelWidth = archNode.LeftPanelWidth;
                    if (Util.FGT(leftPanelWidth, 0.0))
                    {
                        panels.Add(new DoorPanelProperties(
                            model,
                            Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum.LEFT,
                            doorPanelPosition,
                            leftPanelWidth / doorFullWidth,
                            Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum.SWINGING));
                        doorOperationType = Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum.SINGLE_SWING_LEFT;
                        panelCount++;
                    }

                    var rightPanelWidth = archNode.RightPanelWidth;
                    if (Util.FGT(rightPanelWidth, 0.0))
                    {
                        panels.Add(new DoorPanelProperties(
                            model,
                            Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum.RIGHT,
                            doorPanelPosition,
                            rightPanelWidth / doorFullWidth,
                            Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum.SWINGING));
                        doorOperationType = Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum.SINGLE_SWING_RIGHT;
                        panelCount++;
                    }

                    if (panelCount == 0)
                    {
                        panels.Add(
                            new DoorPanelProperties(
                                model,
                                Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum.LEFT,
                                doorPanelPosition,
                                1.0,
                                Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum.SWINGING));
                        doorOperationType = Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum.SINGLE_SWING_LEFT;
                        panelCount++;
                    }

                    if (panelCount == 2)
                    {
                        doorOperationType = Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum.DOUBLE_DOOR_SINGLE_SWING;
                    }
                }
                
                var type = GetOrCreateTemplate(archNode, true, _ => new DoorType(model, _, doorFullWidth, archNode.Height, panels, doorOperationType));
                ifcDoor = new Door(opening, type, archNode.PanelDisposition);
            }
            else
            {
                // A reused door keeps its type and is only placed again in its opening, using the
                // same placement helper as windows.
                ifcDoor.PlaceInParent(Window.CreateLocation(archNode.PanelDisposition, opening.Width), opening);
            }
            
            return ifcDoor;
        }

        /// <summary>
        /// The slab's IFC kind comes from the node's own SlabType.
        /// </summary>
        private Slab CreateSlab(SlabNode archNode, SpatialZoneObject parentZone)
        {
            return CreateSlabBase(archNode, parentZone, archNode.SlabType);
        }

        /// <summary>
        /// One roof, reused by GlobalId or new, holds a slab for each roof in the group. Each slab
        /// is of kind ROOF and is tied to its roof node's GlobalId. A skipped slab comes back as
        /// null, which the exchange ignores.
        /// </summary>
        private Roof CreateRoofGroup(RoofGroupNode archNode, SpatialZoneObject parentZone)
        {
            Roof ifcRoof = GetExistingIfcObject<Roof>(archNode);
            if (ifcRoof == null)
            {
                ifcRoof = new Roof(parentZone);
            }

            foreach (RoofNode roof in archNode.GetRoofs())
            {
                Slab ifcSlab = CreateSlabBase(roof, ifcRoof, SlabType.Roof);
                ProcessIfcGlobalIdExchange(ifcSlab, roof);
            }

            return ifcRoof;
        }

        /// <summary>
        /// A lone roof always gets a new Roof container; only its slab can be reused.
        /// </summary>
        private Roof CreateRoof(RoofNode archNode, SpatialZoneObject parentZone)
        {
            var ifcRoof = new Roof(parentZone);

            CreateSlabBase(archNode, ifcRoof, SlabType.Roof);

            return ifcRoof;
        }

        /// <summary>
        /// Returns null for a vertical slab (slope 90°) or when the outer contour cannot be
        /// projected onto the slab plane. The contour is expressed in the plane's own coordinates,
        /// and the placement is the plane frame raised by InStoreyLevel. The reference up is Z
        /// rotated about X by EdgeDegreeAngle, and the layer direction is NEGATIVE when the
        /// components are reversed.
        /// </summary>
        private Slab CreateSlabBase(SlabBaseNode archNode, MeasurableObject parentObject, SlabType slabType)
        {
            var parentZone = parentObject.Model;

            if (Util.FEQ(archNode.SlopeDegreeAngle, 90.0))
            {
                // вертикальную плиту невозможно отобразить
                return null;
            }

            var plane = new Plane3dToSlabConverter().Convert(archNode);
            
            LorreVan.Architecture.SlabType partsType = null;

            var externalContour = archNode.Contours.External.ProjectToPlaneAndTransformToItsCs(plane);
            if (externalContour == null)
            {
                return null;
            }

            MaterialLayerSet materials = null;
            if (partsType == null)
            {
                // The type and the material fallback follow the same rules as for walls: no style
                // means no type, and materials are then converted from the node.
                partsType = GetOrCreateLayeredMaterialProductTemplate(parentZone, archNode, _ => new LorreVan.Architecture.SlabType(parentZone, _, null));
            }

            if (partsType != null)
            {
                materials = partsType.Materials;
            }

            if (materials == null)
            {
                materials = new MaterialsObjectIfcConverter().ConvertMaterialsFrom(archNode);
            }

            var referenceUp = Vector3d.ZAxis.RotateBy(Util.AtoR(archNode.EdgeDegreeAngle), Vector3d.XAxis);
            var upperPlaneOrigin = plane.Origin + Vector3d.ZAxis * archNode.InStoreyLevel;

            Location location = new Location(upperPlaneOrigin, plane.DirU, plane.DirV, plane.Normal);
            var sense = archNode.ComponentsAreReversed
                            ? Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.NEGATIVE
                            : Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.POSITIVE;

            // используем, чтобы выяснить, надо ли с нуля создавать объект либо получить из существующих в модели
            Slab ifcSlab = GetExistingIfcObject<Slab>(archNode);

            if (ifcSlab == null)
            {
                ifcSlab = new Slab(parentZone, parentObject, materials, externalContour, referenceUp, location, null, archNode.OffsetFromAxis, sense, partsType);
            }
            else
            {
                Location csPlacement;
                // Under a storey the placement is used as it is; under any other parent, such as a
                // roof, it is converted into that parent's local frame.
                if (parentObject is Storey)
                {
                    csPlacement = location;
                }
                else
                {
                    csPlacement = CoordinateConverter.FromSpatialParentCsToLcs(parentObject, location); 
                }

                ifcSlab.PlaceInParent(csPlacement, parentObject);

                ifcSlab.SetMaterials(materials, archNode.OffsetFromAxis, sense);
                ifcSlab.SetRepresentation(externalContour, referenceUp);

                ifcSlab.DefiningType = partsType;
            }
            
            // The slab kind is set on new and reused slabs alike.
            ifcSlab.Type = Convert(slabType);

            return ifcSlab;
        }

        /// <summary>
        /// Dispatches on the kind of node. Axis nodes arrive as a collection, not as one product
        /// node. Walls, slabs and columns are recorded in _map. Doors and windows need a host wall
        /// in _map whose footprint contains their origin. A door with panels becomes a door; one
        /// without panels becomes only an opening. When the flag is set, the first created object
        /// exchanges GlobalIds with the node.
        /// </summary>
        public IEnumerable<MeasurableObject> Create(object nodes, SpatialZoneObject parentZone, bool bSetGuidToFirstCreatedObject)
        {
            var ifcObjects = new List<MeasurableObject>();

            // Each node is built in its own transaction. If creating one element fails, the
            // failure is sent to debug output and the error log and the transaction is cancelled,
            // so the export goes on with the other nodes. A FormatException when ending the
            // transaction goes to the error log.
            parentZone.Model.BeginTransaction();
            try
            {
                try
                {
                    var productNode = (nodes as ProductNodeBase);
                    if (productNode is CustomAxisGridNode)
                    {
                        var ifcAxisGrid = CreateAxisGrid((CustomAxisGridNode)productNode, parentZone);
                        ifcObjects.Add(ifcAxisGrid);
                    }
                    else if (nodes is IEnumerable<AxisNode>)
                    {
                        var ifcAxisGrid = CreateAxisGrid((IEnumerable<AxisNode>)nodes, parentZone);
                        ifcObjects.Add(ifcAxisGrid);
                    }
                    else if (productNode is WallNode)
                    {
                        var walls = CreateWall((WallNode)(object)productNode, parentZone).ToArray();
                        foreach (var wall in walls)
                        {
                            AddMap(productNode.PosId, wall);
                        }

                        ifcObjects.AddRange(walls);
                    }
                    else if (productNode is SlabNode)
                    {
                        var slab = CreateSlab((SlabNode)(object)productNode, parentZone);
                        AddMap(productNode.PosId, slab);

                        ifcObjects.Add(slab);
                    }
                    else if (productNode is ColumnNode)
                    {
                        var columns = this.CreateColumn((ColumnNode)(object)productNode, parentZone).ToArray();
                        foreach (var column in columns)
                        {
                            this.AddMap(productNode.PosId, column);
                        }

                        ifcObjects.AddRange(columns);
                    }

                    if (productNode is DoorNode)
                    {
                        var door = (DoorNode)productNode;
                        // The host is looked up by ParentPosId among the walls already recorded in
                        // this zone; without a host the door is not exported.
                        var parentWall = GetParentWall(door.Origin, productNode.ParentPosId, parentZone);
                        if (parentWall != null)
                        {
                            LorreVan.Element element;
                            if (door.HasPanels)
                            {
                                element = CreateDoor(door, parentWall);
                            }
                            else
                            {
                                element = CreateOpening(door, parentWall, null);
                            }

                            if (element != null)
                            {
                                ifcObjects.Add(element);
                            }
                        }
                    }
                    else if (productNode is WindowNode)
                    {
                        var window = (WindowNode)productNode;
                        var parentWall = GetParentWall(window.Origin, productNode.ParentPosId, parentZone);
                        if (parentWall != null)
                        {
                            var ifcWindow = CreateWindow(window, parentWall);
                            if (ifcWindow != null)
                            {
                                ifcObjects.Add(ifcWindow);
                            }
                        }
                    }
                    else if (productNode is RoomNode)
                    {
                        var spaces = this.CreateSpace((RoomNode)(object)productNode, parentZone);
                        ifcObjects.AddRange(spaces);
                    }
                    else if (productNode is RoofGroupNode)
                    {
                        var roofGroup = CreateRoofGroup((RoofGroupNode)productNode, parentZone);
                        ifcObjects.Add(roofGroup);
                    }
                    else if (productNode is RoofNode)
                    {
                        var roof = CreateRoof((RoofNode)productNode, parentZone);
                        ifcObjects.Add(roof);
                    }

                    // With the flag unset, as for later levels of a standard storey, the node
                    // keeps its GlobalId and the copies get ids of their own.
                    if (bSetGuidToFirstCreatedObject)
                    {
                        ProcessIfcGlobalIdExchange(ifcObjects.FirstOrDefault(), productNode);
                    }
                }
                catch (Exception exception)
                {
                    var errorMessage = Resources.IfcExport_ProductExport_ErrorNotification + ": " + exception.Message;
                    McContext.DebugOutputMessage(errorMessage);
                    _errorLog.Append(errorMessage + "\n");
                    parentZone.Model.CancelTransaction();
                }
            }
            finally
            {
                try
                {
                    // EndTransaction runs after success and after cancel alike. Only a
                    // FormatException from it is caught; any other exception goes on to
                    // PopulateModel.
                    parentZone.Model.EndTransaction();
                }
                catch (FormatException exception)
                {
                    this._errorLog.Append(exception.Message + "\n");
                }
            }

            return ifcObjects;
        }

        /// <summary>
        /// The object of an earlier export that the node stands for (by its IFC GlobalId), if it
        /// is of the type; it is taken out of the possible existing objects, so it is reused once.
        /// </summary>
        private T GetExistingIfcObject<T>(ArchNodeBase archNode) where T : BaseObjectDefinition
        {
            if (archNode == null || PossibleExistingObjects == null)
            {
                return null;
            }

            BaseObjectDefinition existing;
            var guid = archNode.GetIfcGuid();
            if (guid == Guid.Empty || !PossibleExistingObjects.TryGetValue(guid, out existing))
            {
                return null;
            }

            // An object of another type under the same GlobalId is left available and null is
            // returned.
            var result = existing as T;
            if (result != null)
            {
                PossibleExistingObjects.Remove(guid);
            }
            return result;
        }

        /// <summary>
        /// The IFC type of a product: one for each style, named after it, kept for the run and
        /// taken from an earlier export when the style has one there (the style and the type then
        /// share their GlobalId). A product without a style gets a type of its own, named after
        /// it, when createForUnstyled; otherwise none.
        /// </summary>
        private TTemplate GetOrCreateTemplate<TTemplate>(ProductNodeBase product, bool createForUnstyled, Func<string, TTemplate> templateFactory)
            where TTemplate : ProductType
        {
            var style = product.Style;
            if (style == null)
            {
                // Unstyled types are not cached, so, for example, two unstyled windows get two
                // separate window types.
                return createForUnstyled ? templateFactory(product.Name) : null;
            }

            ProductType known;
            if (_styleMap.TryGetValue(style.Id, out known))
            {
                // A cached type of another kind under the same style gives null.
                return known as TTemplate;
            }

            var template = GetExistingIfcObject<TTemplate>(style) ?? templateFactory(style.Name);
            if (template != null)
            {
                ProcessIfcGlobalIdExchange(template, style);
                _styleMap[style.Id] = template;
            }
            return template;
        }

        /// <summary>
        /// Получает/создает (файловый шаблон/продукт IFC) из модели. 
        /// Имя содержится в стиле, устанавливаемом у материального продукта.
        /// </summary>
        private TTemplate GetOrCreateLayeredMaterialProductTemplate<TTemplate>(Model model, MaterialProductNode materialProduct, Func<string, TTemplate> templateFactory)
            where TTemplate : LayeredMaterialProductType
        {
            // Walls and slabs never get a type without a style. When the style has a
            // material_layers_id property, the type's layer set is rebuilt from the product, so
            // with a cached type the last product of that style sets its materials.
            var template = GetOrCreateTemplate(materialProduct, false, templateFactory);

            var style = materialProduct.Style;
            if (template != null && style != null && style.StyleProperties.Has("material_layers_id"))
            {
                var materials = new MaterialsObjectIfcConverter().ConvertMaterialsFrom(materialProduct);
                template.Materials = materials;
            }

            return template;
        }

        /// <summary>
        /// Among the objects recorded under the parent PosId, returns the first wall whose parent
        /// zone has the same IfcId as this zone and whose outer footprint contains the origin
        /// projected to height zero; otherwise null. The zone check matters because a wall node is
        /// exported into every level's storey of a standard storey, and _map keeps all of them.
        /// </summary>
        private AxisWall GetParentWall(Point3d storeyCsPosition, Guid parentPosId, SpatialZoneObject parentZone)
        {
            List<BaseObjectDefinition> parentEntities;
            if (_map.TryGetValue(parentPosId, out parentEntities))
            {
                var walls = parentEntities.OfType<AxisWall>();

                foreach (var wall in walls)
                {
                    var wallParentZone = wall.Parents<SpatialZoneObject>(false).FirstOrDefault();
                    if (wallParentZone != null && wallParentZone.IfcId == parentZone.IfcId)
                    {
                        var opeatingPoint = new Point3d(storeyCsPosition.X, storeyCsPosition.Y, 0.0);
                        var footprint = wall.Footprint;
                        if (footprint != null)
                        {
                            if (footprint.Outer != null && footprint.Outer.IsIn(opeatingPoint))
                            {
                                return wall;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Floor, Roof and BaseSlab map to the IFC kinds of the same name; any other value becomes
        /// USERDEFINED.
        /// </summary>
        Xbim.Ifc4.Interfaces.IfcSlabTypeEnum Convert(SlabType slabType)
        {
            switch (slabType)
            {
                case SlabType.Floor:
                    {
                        return Xbim.Ifc4.Interfaces.IfcSlabTypeEnum.FLOOR;
                    }
                case SlabType.Roof:
                    {
                        return Xbim.Ifc4.Interfaces.IfcSlabTypeEnum.ROOF;
                    }
                case SlabType.BaseSlab:
                    {
                        return Xbim.Ifc4.Interfaces.IfcSlabTypeEnum.BASESLAB;
                    }
                default:
                    {
                        return Xbim.Ifc4.Interfaces.IfcSlabTypeEnum.USERDEFINED;
                    }
            }
        }
        
        #region Events

        /// <summary>
        /// Raised at the end of PopulateModel with the error log text, even when nothing was built;
        /// not raised when PopulateModel rethrows.
        /// </summary>
        public event EventHandler<IfcOperationCompletedEventArgs> ModelConstructionCompleted;

        protected virtual void OnModelConstructionCompleted(string errorMessage)
        {
            // Copied to a local so that a handler removed between the check and the call cannot
            // cause a call through null.
            var handler = this.ModelConstructionCompleted;
            if (handler != null)
            {
                handler(this, new IfcOperationCompletedEventArgs(errorMessage));
            }
        }
        #endregion
    }
}
