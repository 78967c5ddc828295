using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Properties;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using static Pelvira.Util;
using LorreVan;
using LorreVan.Architecture;
using LorreVan.Architecture.Material;
using LorreVan.Internal;
using LorreVan.Tools;
using Vector3d = Pelvira.Geometry.Vector3d;
using Xbim.Ifc2x3.MaterialResource;
using SharedBldgElements = Xbim.Ifc2x3.SharedBldgElements;
using System.Diagnostics;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Предоставляет функциональность преобразования интеллектуальных объектов LorreVan в объекты Ifc (POS файлы LorreVan).
    /// </summary>
    internal partial class IfcExportAdapter : IIfcExportAdapter
    {
        private readonly bool _silent;
        /// <summary>
        /// Collects error text for the run: it is cleared at the start of PopulateModel, appended
        /// to by an exception escaping there and by every failure caught inside Create(object,
        /// ...), and exposed through ErrorMessage and the completion event.
        /// </summary>
        private readonly StringBuilder _errorLog = new StringBuilder();
        /// <summary>
        /// Turns a wall's justification, offset from centre and reversal flag into the layer offset
        /// and direction sense that CreateWall passes to SetMaterials.
        /// </summary>
        private readonly WallMaterialsToAxisJustifyConverter _materialsConverter = new WallMaterialsToAxisJustifyConverter();
        /// <summary>
        /// Emptied in PopulateModel's finally block together with _map and the boundary worker.
        /// </summary>
        private readonly Dictionary<Guid, ProductType> _styleMap = new Dictionary<Guid, ProductType>();
        /// <summary>
        /// Finds, for a room contour, which built material elements border each stretch of it; it
        /// is reset after every PopulateModel run so no state carries over to the next model.
        /// </summary>
        private readonly SpaceBoundaryWorker _spaceBoundaryWorker = new SpaceBoundaryWorker();
        /// <summary>
        /// Maps a node PosId to every IFC object built from it in the current run, so one key can
        /// hold several objects: a wall node with two contours on a standard storey with three
        /// levels yields six walls. GetParentWall reads it to host doors and windows, and
        /// GenerateSpaceBoundaries reads all its material elements.
        /// </summary>
        private readonly Dictionary<Guid, List<BaseObjectDefinition>> _map = new Dictionary<Guid, List<BaseObjectDefinition>>();

        /// <summary>
        /// Публичный конструктор.
        /// </summary>
        public IfcExportAdapter()
        {
        }

        /// <summary>
        /// Конструктор с явным указанием необходимости вывода предупреждений
        /// </summary>
        /// <param name="silent">
        /// Признак того, что не нужно выводить сообщения о критических ошибках в MessageBox.
        /// </param>
        public IfcExportAdapter(bool silent)
            : this()
        {
            // Stored from the argument; the parameterless constructor leaves it false.
            _silent = silent;
        }

        /// <summary>
        /// Текст имевших место ошибок при преобразовании данных.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Returns everything logged since the last PopulateModel call started, including
                // failures recorded by later direct Create(object, ...) calls.
                return _errorLog.ToString();
            }
        }

        /// <summary>
        /// Существующие элементы модели, с которыми данные из импортируемого файла могут быть сопоставлены
        /// по Guid-у.
        /// </summary>
        private Dictionary<Guid, BaseObjectDefinition> PossibleExistingObjects { get; set; }

        /// <summary>
        /// Заполняет модель данными из указанного файла 3D-моделирования
        /// </summary>
        /// <param name="model">Экземпляр модели. Не может быть пустой ссылкой.</param>
        /// <param name="projectNode">
        /// Пользовательская информация, читаемая из файла при помощи файлового формата.
        /// Пускание в модель импорт проекта полный из данных, надергиных из POS файла.
        /// </param>
        public void PopulateModel(Model model, ProjectNode projectNode)
        {
            // Clearing first keeps messages from a previous run out of this run's report.
            _errorLog.Clear();

            // With a null model or tree nothing is built, but the completion event below still
            // fires with an empty message.
            if (model != null && projectNode != null)
            {
                try
                {
                    // The index is built before anything is created so that existing objects can
                    // be matched by Guid while the tree is walked; it is replaced on every run.
                    PossibleExistingObjects = CreateGuidToIfcObjectsMap(model);
                    Create(model, projectNode);
                }
                catch (Exception exception)
                {
                    // The message is logged and the exception rethrown, so the caller sees the
                    // failure; the completion event below is then skipped because the throw leaves
                    // the method.
                    _errorLog.Append(exception.Message);
                    
                    throw;
                }
                finally
                {
                    // Per-run state is discarded whether or not the run failed, so a later run
                    // starts with no stale walls, styles or boundaries; PossibleExistingObjects is
                    // left as is and rebuilt at the next run.
                    _map.Clear();
                    _styleMap.Clear();
                    _spaceBoundaryWorker.Reset();
                }
            }

            // Raised only when no exception escaped; the message lists the per-node failures
            // caught inside Create(object, ...).
            OnModelConstructionCompleted(_errorLog.ToString());
        }

        /// <summary>
        /// Создает проект.
        /// </summary>
        /// <param name="projectNode"></param>
        /// <returns></returns>
        /// <param name="model"></param>
        private Project Create(Model model, ProjectNode projectNode)
        {
            // An existing project is reused as is; its name, long name and Guid are not touched.
            var p = model.Project;
            if (p == null)
            {
                // For a project created here, the precision 0.0001 later becomes the tolerance for
                // room boundary detection in GenerateSpaceBoundaries.
                p = new Project(model, projectNode.Name ?? string.Empty, precision: 0.0001);
                p.LongName = projectNode.LongName;
                model.CalculateModelFactors();  // Нужно вызвать после создания проекта
                SetGuidToIfcEntity(p, projectNode);
            }

            // Sites go first, each building its own buildings, and only then the buildings
            // attached directly to the project.
            foreach (SiteNode s in projectNode.Sites)    // Встроить площадки в проект
                Create(p, s);
            foreach (BuildingNode b in projectNode.Buildings) // Встроить корпуса в проект
                Create(p, b);

            return p;
        }

        private Site Create(ISiteOwner ifcOwner, SiteNode siteNode)
        {
            // A site whose Guid equals the node's IFC Guid is reused; its number and name are
            // still overwritten from the node below.
            Site site = ifcOwner.Sites.FirstOrDefault(s => s.Guid == siteNode.GetIfcGuid());
            if (site == null)
            {
                site = ifcOwner.CreateSite();
                // If the owner cannot create a site, the whole subtree under this node is skipped.
                if (site == null)
                    return null;
                SetGuidToIfcEntity(site, siteNode);
            }

            site.Number = siteNode.Name;
            site.Name = siteNode.LongName;
            
            foreach (BuildingNode b in siteNode.Buildings)
                Create(site, b);

            return site;
        }

        /// <summary>
        /// Создает здание.
        /// </summary>
        /// <param name="ifcOwner"></param>
        /// <param name="buildingNode"></param>
        /// <returns>Узел здания.</returns>
        private Building Create(IBuildingOwner ifcOwner, BuildingNode buildingNode)
        {
            // Same reuse rule as for sites: matched by Guid, otherwise created and stamped with
            // the node's Guid; a null result skips the building together with its axes and
            // storeys.
            Building building = ifcOwner.Buildings.FirstOrDefault(b => b.Guid == buildingNode.GetIfcGuid());
            if (building == null)
            {
                building = ifcOwner.CreateBuilding();
                if (building == null)
                    return null;
                SetGuidToIfcEntity(building, buildingNode);
            }
            building.Number = buildingNode.Name;
            building.Name = buildingNode.LongName;

            // Axes are built on the building itself, before any storey, and not on a storey.
            PopulateAxisGrids(buildingNode, building);      // Создаем плоские оси, находящиеся на внеярусном плане
            PopulateGridAxes(buildingNode, building);       // Создаем пространственные оси, находящиеся на внеярусном плане

            foreach (StandardStoreyNode s in buildingNode.Storeys)  // Встроить типовые этажи в здание
                Create(s, building);

            return building;
        }

        private void Create(StandardStoreyNode storeyNode, IStoreyOwner ifcStoreyOwner)
        {
            // A standard storey with several levels is expanded into one IFC storey per level; all
            // share the node's number and name but each gets its own level elevation.
            bool firstLevel = true;
            foreach (LevelNode levelNode in storeyNode.GetLevels())
            {
                Storey ifcStorey = null;
                // Only the first level may reuse the storey found by the node's Guid and receive
                // that Guid; later levels always get fresh storeys, so the Guid stays on a single
                // storey.
                if (firstLevel)
                {
                    ifcStorey = ifcStoreyOwner.Storeys.FirstOrDefault(s => s.Guid == storeyNode.GetIfcGuid());
                    if (ifcStorey == null)
                    {
                        ifcStorey = ifcStoreyOwner.CreateStorey();
                        SetGuidToIfcEntity(ifcStorey, storeyNode);
                    }
                }
                else
                {
                    ifcStorey = ifcStoreyOwner.CreateStorey();  // Создаем типовой этаж
                }

                ifcStorey.Number = storeyNode.Name;
                ifcStorey.Name = storeyNode.LongName;
                ifcStorey.Elevation = levelNode.Elevation;

                // The order matters: walls are built and registered in _map before windows and
                // doors look up their host wall, and rooms come last so their boundaries can use
                // every wall, column and slab built so far. firstLevel is passed on so only
                // objects on the first level receive their node's Guid.
                PopulateStandardStorey<WallNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<WindowNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<DoorNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<ColumnNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<SlabNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<RoofGroupNode>(ifcStorey, storeyNode, firstLevel);
                PopulateStandardStorey<RoomNode>(ifcStorey, storeyNode, firstLevel);

                firstLevel = false;
            }
        }

        private void SetGuidToIfcEntity(BaseObjectDefinition ifcEntity, ArchNodeBase archNode)
        {
            // Null arguments are ignored, and an empty node Guid leaves the entity's own Guid in
            // place; CreateRoofGroup relies on the null check when CreateSlabBase returns null.
            if (ifcEntity == null || archNode == null) return;
            Guid guid = archNode.GetIfcGuid();
            if (guid != Guid.Empty)
                ifcEntity.Guid = guid;
        }

        /// <summary>
        /// Создает отображение Guid-а в объект.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private Dictionary<Guid, BaseObjectDefinition> CreateGuidToIfcObjectsMap(Model model)
        {
            // When two objects share a Guid, the first one enumerated is kept and each later one
            // is only traced, so lookups by that Guid always return the first.
            Dictionary<Guid, BaseObjectDefinition> map = new Dictionary<Guid, BaseObjectDefinition>();
            foreach (var ifcObject in model.Objects<BaseObjectDefinition>(true))
            {
                if (!map.ContainsKey(ifcObject.Guid))
                {
                    map.Add(ifcObject.Guid, ifcObject);
                }
                else
                {
                    Trace.WriteLine($"Встречен объект EntityLabel {ifcObject.IfcId} с повторяющимся Guid {ifcObject.Guid}.");
                }
            }

            return map;
        }

        /// <summary>
        /// Создает и вкладывает типовой этаж в этаж в соответсвии с моделью.
        /// </summary>
        /// <typeparam name="TNode"></typeparam>
        /// <param name="storey"></param>
        /// <param name="standardStoreyNode"></param>
        /// <param name="firstObjectInStandardStorey">
        /// Признак того, что во вложенном в <paramref name="storey"/> (очередной) типовой этаж вкладывемы объекты определенного типа - первые.
        /// </param>
        private void PopulateStandardStorey<TNode>(Storey storey, StandardStoreyNode standardStoreyNode, bool firstObjectInStandardStorey) where TNode : StoreyObjectNode
        {
            // ToList takes a snapshot of the nodes before any IFC object is created, so the loop
            // runs over a fixed list.
            IEnumerable<TNode> nodes = standardStoreyNode.GetMainPlanObjects<TNode>().ToList();
            foreach (TNode storeyObjectNode in nodes)
                Create(storeyObjectNode, storey, firstObjectInStandardStorey);
        }

        /// <summary>
        /// Создает оси.
        /// </summary>
        /// <param name="buildingNode"></param>
        /// <param name="ifcBuilding"></param>
        private void PopulateAxisGrids(BuildingNode buildingNode, Building ifcBuilding)
        {
            // Each custom axis grid node becomes its own grid, and that grid takes the node's
            // Guid.
            IEnumerable<CustomAxisGridNode> nodes = buildingNode.UbiquitousPlan.GetPlanObjects<CustomAxisGridNode>();
            foreach (CustomAxisGridNode axisGridNode in nodes)
                Create(axisGridNode, ifcBuilding, true);
        }

        /// <summary>
        /// Создает оси.
        /// </summary>
        /// <param name="buildingNode"></param>
        /// <param name="ifcBuilding"></param>
        private void PopulateGridAxes(BuildingNode buildingNode, Building ifcBuilding)
        {
            // Only axes not owned by a grid node (ParentPosId empty) are gathered here; grid nodes
            // supply their own axes through GetAxes.
            IEnumerable<AxisNode> nodes = buildingNode.UbiquitousPlan.GetPlanObjects<AxisNode>().Where(axis => axis.ParentPosId == Guid.Empty);

            // All loose axes are combined into one new grid that gets no Guid because it stands
            // for no single node; when there are none, no grid is made. The Where query is
            // deferred and is evaluated again inside Create.
            if (nodes.Any())
                Create(nodes, ifcBuilding, false);
        }

        private void AddMap(Guid key, BaseObjectDefinition value)
        {
            // Objects without a key could never be looked up, so they are left out of _map.
            if (key == Guid.Empty)
                return;

            List<BaseObjectDefinition> builtObjects;
            // Several objects may share a key, so each key holds a list that grows with every
            // call.
            if (!_map.TryGetValue(key, out builtObjects))
            {
                builtObjects = new List<BaseObjectDefinition>();
                _map[key] = builtObjects;
            }

            builtObjects.Add(value);
        }

        /// <summary>
        /// Создает осевую сетку из осей.
        /// Каждую созданную ось устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="axisGridNode">Узел соответствующего объекта дерева плана.</param>
        /// <param name="ifcOwner">Владелец создаваемой оси.</param>
        /// <returns>Созданная ось</returns>
        private LorreVan.Architecture.AxisGrid CreateAxisGrid(CustomAxisGridNode axisGridNode, SpatialZoneObject ifcOwner)
        {
            AxisNode[] axisNodes = axisGridNode.GetAxes().ToArray();
            List<LorreVan.Architecture.GridAxis> uAxes;
            List<LorreVan.Architecture.GridAxis> vAxes;
            CreateGridAxes(axisNodes, out uAxes, out vAxes);
            // An existing grid with the node's Guid keeps its identity and only has its axes
            // replaced; otherwise a new grid is created under the owner.
            var axisGrid = GetExistingIfcObject<LorreVan.Architecture.AxisGrid>(axisGridNode);
            if (axisGrid == null)
                axisGrid = new LorreVan.Architecture.AxisGrid(ifcOwner, uAxes: uAxes, vAxes: vAxes);
            else
                axisGrid.SetAxes(uAxes, vAxes);
            return axisGrid;
        }

        private LorreVan.Architecture.AxisGrid CreateAxisGrid(IEnumerable<AxisNode> axisNodes, SpatialZoneObject ifcOwner)
        {
            List<LorreVan.Architecture.GridAxis> uAxes;
            List<LorreVan.Architecture.GridAxis> vAxes;
            CreateGridAxes(axisNodes, out uAxes, out vAxes);

            // Loose axes are not matched against existing objects, so a new grid is always made.
            return new LorreVan.Architecture.AxisGrid(ifcOwner, uAxes: uAxes, vAxes: vAxes);
        }

        /// <summary>
        /// Создает коллекции осей U и осей V.
        /// </summary>
        /// <param name="axisNodes"></param>
        /// <param name="uAxes"></param>
        /// <param name="vAxes"></param>
        private void CreateGridAxes(IEnumerable<AxisNode> axisNodes, out List<LorreVan.Architecture.GridAxis> uAxes, out List<LorreVan.Architecture.GridAxis> vAxes)
        {
            List<LorreVan.Architecture.GridAxis> allAxes = new List<LorreVan.Architecture.GridAxis>();

            Pelvira.Geometry.Curve3d curve3D;

            // Создаем плоские оси, которые не создались ранее - (A, Ф...)
            foreach (AxisNode gridAxisNode in axisNodes)
            {
                // Only straight segments and circular arcs become grid axes; a node with any other
                // curve type is dropped without a message.
                curve3D = gridAxisNode.GetCurve();
                if (curve3D is Pelvira.Geometry.LineSeg3d)
                    allAxes.Add(new LorreVan.Architecture.GridAxis((Pelvira.Geometry.LineSeg3d)curve3D, gridAxisNode.AxisName, true));
                else if (curve3D is Pelvira.Geometry.CircArc3d)
                    allAxes.Add(new LorreVan.Architecture.GridAxis((Pelvira.Geometry.CircArc3d)curve3D, gridAxisNode.AxisName, true));
            }

            // The split below needs at least two axes so that both U and V lists are non-empty.
            // With none, two unit axes along X and Y from the origin are added; with one axis A, a
            // unit X axis is appended, giving U = [A] and V = [unit X].
            if (allAxes.Count == 0)
            {
                allAxes.Add(new LorreVan.Architecture.GridAxis(new Geometry.LineSeg3d(Geometry.Point3d.Origin, new Geometry.Point3d(1, 0, 0)), null, true));
                allAxes.Add(new LorreVan.Architecture.GridAxis(new Geometry.LineSeg3d(Geometry.Point3d.Origin, new Geometry.Point3d(0, 1, 0)), null, true));
            }
            else if (allAxes.Count == 1)
            {
                allAxes.Add(new LorreVan.Architecture.GridAxis(new Geometry.LineSeg3d(Geometry.Point3d.Origin, new Geometry.Point3d(1, 0, 0)), null, true));
            }

            // Делим оси на два списка
            vAxes = new List<LorreVan.Architecture.GridAxis> { allAxes[allAxes.Count - 1] };
            // The last axis alone forms the V list and the rest stay as U, so axes A, B, C give U
            // = [A, B] and V = [C]; after the removal uAxes is the same list object as allAxes.
            allAxes.RemoveAt(allAxes.Count - 1);
            uAxes = allAxes;
        }

        /// <summary>
        /// Создает стену.
        /// Каждую созданную стену устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="parentZone"></param>
        /// <returns>Созданные стены</returns>
        public IEnumerable<ArbitraryWall> CreateWall(WallNode archNode, SpatialZoneObject parentZone)
        {
            // Each non-empty contour of the wall node becomes one wall object, all sharing one
            // wall type; only the first wall built may reuse an existing wall found by the node's
            // Guid.
            var walls = new List<ArbitraryWall>();
            LorreVan.Architecture.WallType wallType = null;
            var model = parentZone.Model;
            var firstWall = true;
            foreach (LocationLoops wallContour in archNode.Contours) // цикл по контурам стены
            {
                // Contours whose outer loop has zero length within the FEQ tolerance are skipped
                // and do not use up the first-wall reuse.
                if (FEQ(wallContour.External.Length, 0d))
                    continue;

                MaterialLayerSet materials = null;
                // The type is requested until one is obtained and then shared by all later
                // contours; if none comes back, the materials are converted straight from the
                // node.
                if (wallType == null)
                    wallType = GetOrCreateLayeredMaterialProductTemplate(model, archNode,
                                                                         name => new LorreVan.Architecture.WallType(model, name, null));

                if (wallType != null)
                    materials = wallType.Materials;

                if (materials == null)
                    materials = new MaterialsObjectIfcConverter(model).ConvertMaterialsFrom(archNode);

                // Later contours always get new walls, so two contours of one node are never
                // mapped onto the same existing wall.
                var existingWall = firstWall ? GetExistingIfcObject<AxisWall>(archNode) : null;

                // Node points are in storey coordinates; lifting them by InStoreyLevel puts the
                // wall base at its level, e.g. start (0, 0, 0) with level 300 becomes (0, 0, 300).
                var storeyAbsoluteOffset = new Vector3d(0, 0, archNode.InStoreyLevel);
                var wallStart = archNode.StartPoint + storeyAbsoluteOffset;
                var wallEnd = archNode.EndPoint + storeyAbsoluteOffset;

                Location location;
                Polyline3d axis;
                if (archNode.IsArc)
                {
                    // For an arc wall the axis is the arc built from the bulge, and the placement
                    // direction is the tangent at the start point reversed.
                    var arc = CircArc3d.MakeArcWithBulge(wallStart, wallEnd, Vector3d.ZAxis, archNode.Bulge, Pelvira.Geometry.Tolerance.Global);
                    Line3d lineEnt = null;
                    arc.Tangent(wallStart, ref lineEnt);
                    location = new Location(wallStart, lineEnt.Direction.Negate());
                    axis = new Polyline3d(arc);
                }
                else
                {
                    // For a straight wall the placement X direction runs from start to end, e.g.
                    // start (0, 0) and end (5000, 0) give direction (5000, 0, 0).
                    location = new Location(wallStart, wallStart.GetVectorTo(wallEnd));
                    axis = new Polyline3d(new LineSeg3d(wallStart, wallEnd));
                }

                // A new wall is an ArcWall or a LineWall depending on the node's shape; an
                // existing wall keeps its class and is only moved under the current zone with the
                // new placement.
                if (existingWall == null)
                {
                    if (archNode.IsArc)
                        existingWall = new ArcWall(parentZone, location);
                    else
                        existingWall = new LineWall(parentZone, location);
                }
                else
                {
                    existingWall.PlaceInParent(location, parentZone);
                    
                }

                // The offset depends on the total layer thickness, justification, reversal and the
                // node's offset from centre; the same reversal flag also picks the direction
                // sense, so both come from one node.
                var offset = _materialsConverter.GetOffsetFromBaseline(archNode.ComponentsAreReversed, archNode.AxisJustify, archNode.OffsetFromCenter, materials.Thickness);
                var directionSense = _materialsConverter.GetDirectionSense(archNode.ComponentsAreReversed);
                existingWall.SetMaterials(materials, offset, directionSense);
                // The body is defined by the height, the node's start and end points, the
                // contour's outer loop and the lifted axis built above.
                existingWall.SetRepresentation(archNode.Height, archNode.StartPoint, archNode.EndPoint,
                    new LorreVan.Contour(wallContour.External), axis);

                existingWall.DefiningType = wallType;

                // The IFC LoadBearing property is true only for nodes whose BearingType is
                // BearingWall.
                existingWall.Properties["LoadBearing"].SetValue(archNode.BearingType == WallType.BearingWall);
                walls.Add(existingWall);
                firstWall = false;
            }

            return walls;
        }

        /// <summary>
        /// Создает колонну.
        /// Каждую созданную колонну устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="parentZone"></param>
        /// <returns>Созданные колонны</returns>
        public IEnumerable<LorreVan.Architecture.Column> CreateColumn(ColumnNode archNode, SpatialZoneObject parentZone)
        {
            // Like walls, each contour gives one column sharing a single type, and only the first
            // may reuse the existing column with the node's Guid.
            List<LorreVan.Architecture.Column> columns = new List<LorreVan.Architecture.Column>();
            LorreVan.Architecture.ColumnType columnType = null;
            var model = parentZone.Model;
            bool firstColumn = true;
            foreach (LocationLoops column in archNode.Contours)
            {
                // Null contours or contours without an outer loop are skipped without using up the
                // first-column reuse.
                if (column == null || column.External == null)
                    continue;

                if (columnType == null)
                    columnType = GetOrCreateTemplate<LorreVan.Architecture.ColumnType>(archNode, false, templateName => new LorreVan.Architecture.ColumnType(model, templateName));

                var level = archNode.InStoreyLevel;
                // The contour is moved up by the level so its outer and inner loops sit at the
                // column base; the insertion point is the node origin at that same height.
                LocationLoops column3D = column.TransformBy(Matrix3d.Displacement(new Vector3d(0, 0, level)));
                var location = archNode.Origin;
                var location3D = new Point3d(location.X, location.Y, level);
                var vector = Helpers.RadianToVector(archNode.RadianAngle);
                var contour = new LorreVan.Contour(column3D.External, column3D.Internal);

                LorreVan.Architecture.Column ifcColumn;
                if (firstColumn)
                    ifcColumn = GetExistingIfcObject<LorreVan.Architecture.Column>(archNode);
                else
                    ifcColumn = null;
                // A new column receives type, contour, height, base point and direction in its
                // constructor; an existing one gets placement, shape and type updated one by one.
                if (ifcColumn == null)
                    ifcColumn = new LorreVan.Architecture.Column(model, parentZone, null, contour, archNode.Height, location3D, vector, ifcType: columnType);
                else
                {
                    ifcColumn.PlaceInParent(new Location(location3D, vector), parentZone);
                    ifcColumn.SetRepresentation(archNode.Height, contour);
                    ifcColumn.DefiningType = columnType;
                }

                columns.Add(ifcColumn);
                firstColumn = false;
            }

            return columns;
        }

        /// <summary>
        /// Создает пространство.
        /// Каждое созданное пространство устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="parentZone"></param>
        /// <returns>Созданные пространства</returns>
        public IEnumerable<Space> CreateSpace(RoomNode archNode, SpatialZoneObject parentZone)
        {
            // Each usable contour becomes a space, and only the first may reuse the existing space
            // with the node's Guid.
            List<Space> spaces = new List<Space>();
            bool firstSpace = true;
            foreach (LocationLoops room in archNode.Contours)
            {
                // A contour needs positive length and at least three points to enclose an area;
                // any other contour is skipped.
                if (room.External.Length <= 0 || room.External.Points.Count < 3)
                    continue;

                Space ifcSpace = null;
                if (firstSpace)
                    ifcSpace = GetExistingIfcObject<Space>(archNode);

                // The space is placed at the zone origin lifted by InStoreyLevel; the contour
                // itself carries the plan position.
                var location = new Location(new Point3d(0, 0, archNode.InStoreyLevel));
                var contour = new LorreVan.Contour(room.External, room.Internal);
                if (ifcSpace == null)
                {
                    ifcSpace = new Space(parentZone, archNode.Height, contour, location);
                }
                else
                {
                    // A reused space is moved under the current zone, given the new shape, and
                    // stripped of all old boundary relations; ToList copies them first so the
                    // relation set is not changed while it is being enumerated.
                    ifcSpace.PlaceInParent(location, parentZone);
                    ifcSpace.SetRepresentation(archNode.Height, contour);
                    // The boundaries of the earlier export give way to the ones generated below.
                    foreach (var boundary in ifcSpace.Model.RelationHelper.BoundedBy(ifcSpace).ToList())
                    {
                        ifcSpace.Model.RelationHelper.Delete(boundary);
                    }
                }

                // Name and number are set from the node for new and reused spaces alike, and
                // boundaries are computed from the outer loop only, so inner loops produce none.
                ifcSpace.Name = archNode.LongName;
                ifcSpace.Number = archNode.Number;
                // Boundaries are appended to BoundedBy.
                ifcSpace.BoundedBy.AddRange(GenerateSpaceBoundaries(room.External, parentZone));
                spaces.Add(ifcSpace);
                firstSpace = false;
            }

            return spaces;
        }

        /// <summary>
        /// Создать границы помещения.
        /// </summary>
        /// <param name="spaceContour">Контур помещения.</param>
        /// <param name="parentZone">Родительская зона.</param>
        private IEnumerable<SpaceBoundaryParams> GenerateSpaceBoundaries(Polyline3d spaceContour, SpatialZoneObject parentZone)
        {
            // Every material element built in this run so far is a boundary candidate, across all
            // storeys and including virtual elements made for earlier rooms; elements not yet
            // built cannot bound this room.
            List<MaterialElement> allMaterialElements = _map.Values.SelectMany(a => a.OfType<MaterialElement>()).ToList();
            // GetBorders splits the contour into pieces, each paired with a bordering element or
            // with null; the tolerance is the project precision, 0.0001 for a project created by
            // this adapter.
            var borders = _spaceBoundaryWorker.GetBorders(spaceContour, allMaterialElements, new Pelvira.Geometry.Tolerance(parentZone.Project.Precision));

            // Создадим выдуманные элементы
            for (int i = 0; i < borders.Count; i++)
            {
                Tuple<MaterialElement, Polyline3d> bound = borders[i];
                // A piece with no bordering element gets a virtual element along that piece, so
                // every boundary refers to some element.
                if (bound.Item1 == null)
                {
                    VirtualElement virtualElement = CreateVirtualElement(parentZone, bound.Item2);
                    borders[i] = new Tuple<MaterialElement, Polyline3d>(virtualElement, bound.Item2);
                }
            }

            // The pairs are mapped lazily, but the virtual elements were already created by the
            // loop above; each boundary is marked with the other side as Other.
            return borders.Select(f => new SpaceBoundaryParams(SpaceBoundaryOtherSideIs.Other, f.Item1, f.Item2));
        }

        /// <summary>
        /// Создать виртуальный элемент.
        /// </summary>
        /// <param name="parentZone">Родительская зона.</param>
        /// <param name="contour">Контур виртуального элемента.</param>
        private VirtualElement CreateVirtualElement(SpatialZoneObject parentZone, Polyline3d contour)
        {
            // The virtual element is registered under a fresh random Guid, which makes it a
            // boundary candidate for rooms built later without tying it to any node key.
            VirtualElement virtualElement = new VirtualElement(parentZone, contour);
            AddMap(Guid.NewGuid(), virtualElement);
            return virtualElement;
        }

        /// <summary>
        /// Создает проем или заполнение проема.
        /// </summary>
        /// <param name="archNode">Данные импортируемого элемента.</param>
        /// <param name="parentWall">Стена, в которой будет создан проем.</param>
        /// <param name="existingFilling">Существующее заполнение проема (может отсутствовать)</param>
        private Opening CreateOpening(WallObjectNode archNode, AxisWall parentWall, ArchitectureElement existingFilling)
        {
            // Without a host wall no opening is made, and CreateWindow and CreateDoor then return
            // null as well.
            if (parentWall == null)
                return null;

            // An existing door or window keeps the opening it already fills.
            var opening = existingFilling?.FilledOpening;

            if (opening == null)
            {
                // A door without panels is exported as a bare opening, so the opening itself
                // carries the node's Guid and is looked up directly.
                var doorNode = archNode as DoorNode;
                if (doorNode != null && !doorNode.HasPanels)
                    opening = GetExistingIfcObject<Opening>(archNode);
            }

            var vector = Helpers.RadianToVector(archNode.RadianAngle);
            var location = archNode.Origin;
            // The placement point is the node origin at storey level moved half the width along
            // the direction, e.g. origin (1000, 0), width 900 and direction (1, 0, 0) give (1450,
            // 0, level).
            var location3D = new Point3d(location.X, archNode.Origin.Y, archNode.InStoreyLevel) + 0.5 * archNode.Width * vector;
            // The opening is deeper than the wall by Gabarit on each face, e.g. wall thickness 300
            // and Gabarit 10 give depth 320.
            var depth = parentWall.Thickness + archNode.Gabarit * 2;
            var width = archNode.Width;
            var height = archNode.Height;
            if (opening == null)
            {
                opening = new Opening(parentWall, width, height, depth, location3D, vector);
            }
            else
            {
                // For a reused opening the placement, given in the zone's coordinates, is
                // converted into the wall's local system before being set, and the opening is
                // re-attached to this wall with fresh dimensions.
                var localLocation = new Location(location3D, vector);
                var parentLocation = CoordinateConverter.FromSpatialParentCsToLcs(parentWall, localLocation);
                opening.PlaceInParent(parentLocation, parentWall);
                opening.SetModifiedElement(parentWall);
                opening.SetRepresentation(depth, width, height);
            }

            return opening;
        }

        /// <summary>
        /// Создает окно.
        /// Каждое созданное окно устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="parentWall">Стена, в которой будет создано окно.</param>
        /// <returns>Созданное окно</returns>
        public Window CreateWindow(WindowNode archNode, AxisWall parentWall)
        {
            // The existing window is looked up before the opening so that CreateOpening can reuse
            // the opening it already fills.
            Model model = parentWall.Model;
            var window = GetExistingIfcObject<Window>(archNode);
            Opening opening = CreateOpening(archNode, parentWall, window);
            if (opening == null)
                return null;

            if (window == null)
            {
                // A new window gets a type with one fixed-casement panel whose position is
                // NOTDEFINED; the type is obtained through GetOrCreateTemplate with true as its
                // flag.
                var panels = new List<WindowPanelProperties> { new WindowPanelProperties(model, SharedBldgElements.IfcWindowPanelPositionEnum.NOTDEFINED, 2, panelOperation: SharedBldgElements.IfcWindowPanelOperationEnum.FIXEDCASEMENT) };
                var windowType = GetOrCreateTemplate(archNode, true,
                    templateName => new LorreVan.Architecture.WindowType(model, templateName, archNode.Width, archNode.Height, windowPanels: panels));
                window = new Window(opening, windowType, archNode.PanelDisposition);
            }
            else
            {
                // An existing window keeps its type and is only re-placed inside the opening,
                // using the panel disposition and the opening width.
                var location = Window.CreateLocation(archNode.PanelDisposition, opening.Width, false);
                window.PlaceInParent(location, opening);
            }

            return window;
        }

        /// <summary>
        /// Создает дверь.
        /// Каждую созданную дверь устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="parentWall">Стена, в которой будет создана дверь.</param>
        /// <returns>Созданная дверь</returns>
        public LorreVan.Architecture.Door CreateDoor(DoorNode archNode, AxisWall parentWall)
        {
            var model = parentWall.Model;
            // As for windows, the existing door is found first so that its opening is reused.
            var door = GetExistingIfcObject<LorreVan.Architecture.Door>(archNode);
            Opening opening = CreateOpening(archNode, parentWall, door);
            if (opening == null)
                return null;

            var doorFullWidth = archNode.Width;
            // Fixed value passed as the panel height argument to every panel built below.
            var panelHeight = 50;
            var panels = new List<DoorPanelProperties>();
            SharedBldgElements.IfcDoorStyleOperationEnum doorOperationType = SharedBldgElements.IfcDoorStyleOperationEnum.NOTDEFINED;
            if (door == null)
            {
                // Panels and operation type are built only for new doors with panels; each panel
                // width is stored as a share of the full door width, e.g. a left leaf of 450 in a
                // 900 door gives 0.5.
                if (archNode.HasPanels)
                {
                    var totalArrangedDoorPanels = 0;
                    var width = archNode.LeftPanelWidth;
                    if (FGT(width, 0))
                    {
                        panels.Add(new DoorPanelProperties(model, SharedBldgElements.IfcDoorPanelPositionEnum.LEFT, panelHeight, width / doorFullWidth));
                        doorOperationType = SharedBldgElements.IfcDoorStyleOperationEnum.SINGLE_SWING_LEFT;
                        totalArrangedDoorPanels++;
                    }

                    width = archNode.RightPanelWidth;
                    if (FGT(width, 0))
                    {
                        panels.Add(new DoorPanelProperties(model, SharedBldgElements.IfcDoorPanelPositionEnum.RIGHT, panelHeight, width / doorFullWidth));
                        doorOperationType = SharedBldgElements.IfcDoorStyleOperationEnum.SINGLE_SWING_RIGHT;
                        totalArrangedDoorPanels++;
                    }

                    // With neither leaf wider than zero, a single left panel spanning the whole
                    // width is used. One leaf gives a single swing on that side, and two leaves
                    // give DOUBLE_DOOR_SINGLE_SWING, overriding the right-swing value set just
                    // before.
                    if (totalArrangedDoorPanels == 0)
                    {
                        panels.Add(new DoorPanelProperties(model, SharedBldgElements.IfcDoorPanelPositionEnum.LEFT, panelHeight, 1.0));
                        doorOperationType = SharedBldgElements.IfcDoorStyleOperationEnum.SINGLE_SWING_LEFT;
                        totalArrangedDoorPanels++;
                    }

                    if (totalArrangedDoorPanels == 2)
                    {
                        doorOperationType = SharedBldgElements.IfcDoorStyleOperationEnum.DOUBLE_DOOR_SINGLE_SWING;
                    }
                }
                // A door node without panels reaches this point with an empty panel list and
                // operation type NOTDEFINED.
                var doorType = GetOrCreateTemplate(archNode, true,
                    templateName => new LorreVan.Architecture.DoorType(model, templateName, doorFullWidth, archNode.Height, doorPanels: panels, operationType: doorOperationType));

                door = new LorreVan.Architecture.Door(opening, doorType, archNode.PanelDisposition);
            }
            else
            {
                // An existing door is re-placed with the same helper that windows use, and its
                // type is left unchanged.
                var location = LorreVan.Architecture.Window.CreateLocation(archNode.PanelDisposition, opening.Width, false);
                door.PlaceInParent(location, opening);
            }

            return door;
        }

        /// <summary>
        /// Создает плиту.
        /// Каждую созданную плиту устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode"></param>
        /// <param name="ifcOwner"></param>
        /// <returns>Созданную плиту</returns>
        private LorreVan.Architecture.Slab CreateSlab(SlabNode archNode, SpatialZoneObject ifcOwner)
        {
            // The slab type comes from the node itself; roof slabs go through CreateSlabBase with
            // SlabType.Roof instead.
            return CreateSlabBase(archNode, ifcOwner, archNode.SlabType);
        }

        /// <summary>
        /// Создает покрытие, состоящее из набора плит.
        /// </summary>
        /// <param name="archNode">Данные - группа установки зданий.</param>
        /// <param name="parentZone">Родительская зона</param>
        /// <returns>Созданное покрытие</returns>
        private LorreVan.Architecture.Roof CreateRoofGroup(RoofGroupNode archNode, SpatialZoneObject parentZone)
        {
            // The roof is reused by the group's Guid, and each member roof then becomes a roof
            // slab nested in it.
            var ifcRoof = GetExistingIfcObject<LorreVan.Architecture.Roof>(archNode);
            if (ifcRoof == null)
            {
                ifcRoof = new LorreVan.Architecture.Roof(parentZone);
            }

            foreach (RoofNode roofNode in archNode.GetRoofs())
            {
                var slab = CreateSlabBase(roofNode, ifcRoof, SlabType.Roof);
                // Each slab carries its own roof node's Guid; a slab that could not be built comes
                // back null and is ignored by SetGuidToIfcEntity.
                SetGuidToIfcEntity(slab, roofNode);
            }

            return ifcRoof;
        }

        /// <summary>
        /// Создает покрытие.
        /// </summary>
        /// <param name="archNode">Данные - группа установки зданий.</param>
        /// <param name="parentZone">Родительская зона</param>
        /// <returns>Созданное покрытие</returns>
        private LorreVan.Architecture.Roof CreateRoof(RoofNode archNode, SpatialZoneObject parentZone)
        {
            // A single roof node always gets a new roof holding one roof slab, and the roof is
            // returned even if the slab was not created.
            var ifcRoof = new LorreVan.Architecture.Roof(parentZone);
            CreateSlabBase(archNode, ifcRoof, SlabType.Roof);
            return ifcRoof;
        }

        /// <summary>
        /// Создает плиту.
        /// Каждую созданную плиту устанавливает в Ifc по ее соответствию по Guid-у.
        /// </summary>
        /// <param name="archNode">Данные импортируемой плиты.</param>
        /// <param name="parentObject">Объект- владелец создаваемого объекта.</param>
        /// <param name="slabType">Тип плиты.</param>
        /// <returns>Созданную плиту</returns>
        private LorreVan.Architecture.Slab CreateSlabBase(SlabBaseNode archNode, MeasurableObject parentObject, SlabType slabType)
        {
            var model = parentObject.Model;

            // A slope of exactly 90 degrees, within FEQ tolerance, builds no slab and the caller
            // gets null.
            if (FEQ(archNode.SlopeDegreeAngle, 90d))
                return null;

            // The slab plane comes from the node; the outer loop is projected onto it and
            // expressed in the plane's own coordinates, and a null projection aborts the slab.
            var plane = new Plane3dToSlabConverter().Convert(archNode);
            LorreVan.Architecture.SlabType ifcType = null;

            var slabContour = Pelvira.Architecture.Tools.Extensions.ProjectToPlaneAndTransformToItsCs(archNode.Contours.External, plane);

            if (slabContour == null)
                return null;

            MaterialLayerSet materials = null;
            // ifcType is always null at this point, so the type is always requested; materials
            // then come from the type or, failing that, from the node.
            if (ifcType == null)
                ifcType = GetOrCreateLayeredMaterialProductTemplate(model, archNode, name => new LorreVan.Architecture.SlabType(model, name, null));
            if (ifcType != null)
                materials = ifcType.Materials;

            if (materials == null)
                materials = new MaterialsObjectIfcConverter(model).ConvertMaterialsFrom(archNode);

            // xAxis is the Z axis rotated about the X axis by the edge angle after A2R; an edge
            // angle of 0 leaves it equal to Z.
            Vector3d xAxis = Pelvira.Geometry.Vector3d.ZAxis.RotateBy(A2R(archNode.EdgeDegreeAngle), Pelvira.Geometry.Vector3d.XAxis);
            // The placement origin is the plane origin raised by InStoreyLevel, with the plane's
            // U, V and normal as its axes.
            var location = plane.Origin + Pelvira.Geometry.Vector3d.ZAxis * archNode.InStoreyLevel;
            var location3D = new Location(location, plane.DirU, plane.DirV, plane.Normal);
            // Reversed components flip the layer direction to NEGATIVE; otherwise it is POSITIVE.
            IfcDirectionSenseEnum directionSense = archNode.ComponentsAreReversed ? IfcDirectionSenseEnum.NEGATIVE : IfcDirectionSenseEnum.POSITIVE;

            var slab = GetExistingIfcObject<LorreVan.Architecture.Slab>(archNode);
            if (slab == null)
            {
                slab = new LorreVan.Architecture.Slab(model, parentObject, materials, slabContour, xAxis, location3D, null, archNode.OffsetFromAxis, directionSense, ifcType);
            }
            else
            {
                Location newLocation;
                // A reused slab takes the placement unchanged under a storey; under any other
                // parent, such as a roof, the placement is converted into that parent's local
                // system first.
                if (parentObject is Storey)
                    newLocation = location3D;
                else
                    newLocation = CoordinateConverter.FromSpatialParentCsToLcs(parentObject, location3D);
                slab.PlaceInParent(newLocation, parentObject);
                slab.SetMaterials(materials, archNode.OffsetFromAxis, directionSense);
                slab.SetRepresentation(slabContour, xAxis,  null);
                slab.DefiningType = ifcType;
            }

            // The IFC predefined type is set for new and reused slabs alike.
            slab.Type = Convert(slabType);
            return slab;
        }

        /// <summary>
        /// Создает объект IFC-модели.
        /// Событие ModelConstructionCompleted не вызывается.
        /// </summary>
        /// <param name="nodes">Устанавливаемый узел.</param>
        /// <param name="parentZone">Владелец создаваемого объекта.</param>
        /// <param name="setGuidToFirstCreatedObject"></param>
        /// <returns>Созданный объект импортируемого файла.</returns>
        public IEnumerable<MeasurableObject> Create(object nodes, SpatialZoneObject parentZone, bool setGuidToFirstCreatedObject)
        {
            List<MeasurableObject> objects = new List<MeasurableObject>();

            // Each call runs in its own transaction on the zone's model, so a failure here is
            // cancelled without touching objects committed by earlier calls.
            parentZone.Model.BeginTransaction();
            try
            {
                // The argument is either one node or, for loose axes, a sequence of AxisNode; in
                // the sequence case storeyObjectNode is null and only the loose-axes branch
                // matches.
                StoreyObjectNode storeyObjectNode = nodes as StoreyObjectNode;
                if (storeyObjectNode is CustomAxisGridNode)
                {
                    var axisGrid = CreateAxisGrid((CustomAxisGridNode)storeyObjectNode, parentZone);
                    objects.Add(axisGrid);
                }
                else if (nodes is IEnumerable<AxisNode>)
                {
                    var axisGrid = CreateAxisGrid((IEnumerable<AxisNode>)nodes, parentZone);
                    objects.Add(axisGrid);
                }
                else if (storeyObjectNode is WallNode)
                {
                    // Walls, slabs and columns are registered in _map under the node's PosId so
                    // that later doors, windows and rooms can find them.
                    var walls = CreateWall(storeyObjectNode as WallNode, parentZone).ToArray();
                    foreach (ArbitraryWall wall in walls)
                    {
                        AddMap(storeyObjectNode.PosId, wall);
                    }
                    objects.AddRange(walls);
                }
                else if (storeyObjectNode is SlabNode)
                {
                    var slab = CreateSlab(storeyObjectNode as SlabNode, parentZone);

                    AddMap(storeyObjectNode.PosId, slab);
                    objects.Add(slab);
                }
                else if (storeyObjectNode is ColumnNode)
                {
                    var columns = CreateColumn(storeyObjectNode as ColumnNode, parentZone).ToArray();
                    foreach (var column in columns)
                    {
                        AddMap(storeyObjectNode.PosId, column);
                    }
                    objects.AddRange(columns);
                }

                // Doors and windows are tested in a second chain after the first; they need their
                // host wall already in _map under the node's ParentPosId and are skipped if no
                // wall on this zone contains their origin.
                if (storeyObjectNode is DoorNode)
                {
                    var node = (DoorNode)storeyObjectNode;
                    var wall = GetParentWall(node.Origin, storeyObjectNode.ParentPosId, parentZone);
                    if (wall != null)
                    {
                        MeasurableObject measurableObject;
                        if (node.HasPanels)
                        {
                            // Only doors with panels become door objects; a panelless door node
                            // becomes a bare opening in the wall.
                            measurableObject = CreateDoor(node, wall);
                        }
                        else
                        {
                            measurableObject = CreateOpening(node, wall, null);
                        }
                        
                        if (measurableObject != null)
                            objects.Add(measurableObject);
                    }
                }
                else if (storeyObjectNode is WindowNode)
                {
                    var node = (WindowNode)storeyObjectNode;
                    var parentWall = GetParentWall(node.Origin, storeyObjectNode.ParentPosId, parentZone);
                    if (parentWall != null)
                    {
                        var window = CreateWindow(node, parentWall);
                        if (window != null)
                            objects.Add(window);
                    }
                }

                else if (storeyObjectNode is RoomNode)
                {
                    // Spaces, roofs and roof groups are not added to _map, so they never host
                    // openings or serve as room boundary candidates.
                    var spaces = CreateSpace(storeyObjectNode as RoomNode, parentZone);
                    objects.AddRange(spaces);
                }
                else if (storeyObjectNode is RoofGroupNode)
                {
                    var roofs = CreateRoofGroup((RoofGroupNode)storeyObjectNode, parentZone);
                    objects.Add(roofs);
                }
                else if (storeyObjectNode is RoofNode)
                {
                    var roof = CreateRoof((RoofNode)storeyObjectNode, parentZone);
                    objects.Add(roof);
                }

                // Only the first object built gets the node's Guid, so other contours of the same
                // node keep their own; for loose axes there is no node and nothing is set.
                if (setGuidToFirstCreatedObject)
                    SetGuidToIfcEntity(objects.FirstOrDefault(), storeyObjectNode);
            }
            catch (Exception ex)
            {
                // The failure goes to debug output and the error log, the transaction is
                // cancelled, and whatever objects were gathered before the exception are still
                // returned.
                string message = Resources.IfcExport_StoreyObjectExport_ErrorNotification + ": " + ex.Message;
                McContext.DebugOutputMessage(message);
                _errorLog.Append(message + "\n");
                parentZone.Model.CancelTransaction();
            }
            finally
            {
                try
                {
                    // EndTransaction runs after both success and cancellation; a FormatException
                    // from it is logged rather than thrown, while any other exception propagates.
                    parentZone.Model.EndTransaction();
                }
                catch (FormatException e)
                {
                    _errorLog.Append(e.Message + "\n");
                }
            }

            return objects;
        }

        /// <summary>
        /// Получает существующий или создает новый тип элемента определенного в параметрах вызова класса со свойствами материалов, указанных в описании класса <see cref="Style"/>.
        /// </summary>
        /// <typeparam name="TTemplate">Тип создаваемого или существующего типа.</typeparam>
        /// <param name="model">Модель, в которую встраивается </param>
        /// <param name="archNode">Узел, указывающий на стиль для чтния материала.</param>
        /// <param name="templateFactory">Метод создания шаблона <typeparamref name="TTemplate"/>.</param>
        /// <returns></returns>
        private TTemplate GetOrCreateLayeredMaterialProductTemplate<TTemplate>(Model model, MaterialObjectNode archNode,
            Func<string, TTemplate> templateFactory) where TTemplate : LorreVan.Architecture.LayeredMaterialProductType
        {
            // The type is looked up or created through GetOrCreateTemplate with false as its flag;
            // when the node's style declares material_layers_id, the type's layer set is replaced
            // by a fresh conversion of the node's materials on each call.
            TTemplate ifcType = GetOrCreateTemplate(archNode, false, templateFactory);
            StyleNode style = archNode.Style;

            if (ifcType != null && style != null && style.StyleProperties.Has("material_layers_id"))
            {
                var materials = new MaterialsObjectIfcConverter(model).ConvertMaterialsFrom(archNode);
                ifcType.Materials = materials;
            }

            return ifcType;
        }

        private AxisWall GetParentWall(Point3d storeyCsPosition, Guid parentPosId, SpatialZoneObject parentZone)
        {
            List<BaseObjectDefinition> storedObjects;
            // Only objects built from the parent node in this run are considered; a parent not yet
            // built yields no wall.
            if (_map.TryGetValue(parentPosId, out storedObjects))
            {
                foreach (AxisWall wall in storedObjects.OfType<AxisWall>())
                {
                    // A wall node yields walls on every level of its standard storey, so the check
                    // on the first spatial parent, compared by IfcId, keeps only walls on the
                    // opening's own zone.
                    SpatialZoneObject firstParents = wall.Parents<SpatialZoneObject>().FirstOrDefault();
                    if (firstParents != null && firstParents.IfcId == parentZone.IfcId)
                    {
                        // The origin is tested in plan at Z = 0 against the outer loop of the wall
                        // footprint, which picks the right wall when one node produced several
                        // contours; the first match wins.
                        var point = new Pelvira.Geometry.Point3d(storeyCsPosition.X, storeyCsPosition.Y, 0);
                        var contour = wall.Footprint;

                        if (contour != null && contour.Outer != null && contour.Outer.IsIn(point))
                            return wall as AxisWall;
                    }
                }
            }

            return null;
        }

        private SharedBldgElements.IfcSlabTypeEnum Convert(SlabType slabType)
        {
            // Floor, Roof and BaseSlab map to their IFC values, and any other slab type becomes
            // USERDEFINED.
            switch (slabType)
            {
                case SlabType.Floor:
                    return SharedBldgElements.IfcSlabTypeEnum.FLOOR;
                case SlabType.Roof:
                    return SharedBldgElements.IfcSlabTypeEnum.ROOF;
                case SlabType.BaseSlab:
                    return SharedBldgElements.IfcSlabTypeEnum.BASESLAB;
                default:
                    return SharedBldgElements.IfcSlabTypeEnum.USERDEFINED;
            }
        }

        /// <summary>
        /// Событие вызывается по завершению построения модели.
        /// </summary>
        public event EventHandler<IfcOperationCompletedEventArgs> ModelConstructionCompleted;

        /// <summary>
        /// Вызывает событие ModelConstructionCompleted.
        /// </summary>
        /// <param name="errorMessage">Текст ошибки.</param>
        protected virtual void OnModelConstructionCompleted(string errorMessage)
        {
            // The handler is copied to a local first so that a subscriber removing itself between
            // the null check and the call cannot cause a null invocation.
            EventHandler<IfcOperationCompletedEventArgs> handler = ModelConstructionCompleted;
            if (handler != null)
                handler(this, new IfcOperationCompletedEventArgs(errorMessage));
        }
    }
}
