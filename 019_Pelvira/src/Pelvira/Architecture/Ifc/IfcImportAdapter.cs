/*
 * Builds and refreshes nodes of the architecture project tree from an IFC model read through
 * LorreVan. It covers the project, site, building and storey containers, then walls, openings,
 * doors, windows, slabs, roofs, columns, rooms, axis grids and generic entity placeholders. The
 * private dispatcher Create(ArchNodeBase, BaseObject) picks a typed Create overload from the pair
 * of owner node type and IFC object type, and falls back to a generic IfcEntityNode when a typed
 * path yields nothing or throws. Each typed creator gets its node through GetNodeToImportTo, which
 * takes a node registered under the same IFC GlobalId out of _existingObjectsMap or else calls a
 * factory, then overwrites the node's fields. Styles are cached per IFC type Guid in _styleMap,
 * shared by CreateStyle and CreateMaterialStyle, and _wallMap records the PosId given to each
 * imported wall; because owners are passed as nodes, a parent must be imported before its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira.Bim;
using Pelvira.Construction.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Architecture.Ifc
{
    using System.Linq;

    using BimPanelProperties = LorreVan.Architecture.DoorPanelProperties;
    using BimSpace = LorreVan.Space;
    using BimWindowPanelProperties = LorreVan.Architecture.WindowPanelProperties;

    using Ifc.Tools;

    using McSlab = Pelvira.Architecture.SlabNode;
    using Pelvira.Architecture.Persistance;
    using Pelvira.Ifc.IfcViewer;
    using Pelvira.Ifc.IfcViewer.Tools;

    using LorreVan;
    using LorreVan.Architecture;
    using LorreVan.Internal;
    using Pelvira.Architecture.ComponentModel;

    using Helpers = Ifc.Tools.Helpers;
    using Position = Pelvira.DatabaseServices.Position;
    using Project = LorreVan.Project;
    using BimSlab = LorreVan.Architecture.Slab;
    using Tools = LorreVan.Tools;
    using Architecture.Tools;
    using LorreVan.Visualisation;

    /// <summary>
    /// All maps below accumulate across calls and nothing in this class clears them, so objects
    /// imported earlier affect how later ones are handled.
    /// </summary>
    internal class IfcImportAdapter
    {
        private LorreVan.Model _model;
        private readonly StringBuilder _errorLog = new StringBuilder();
        /// <summary>
        /// Derives the wall's axis justification properties from its material layers; one converter
        /// instance serves every wall.
        /// </summary>
        private readonly WallMaterialsToAxisJustifyConverter _materialsConverter = new WallMaterialsToAxisJustifyConverter();
        /// <summary>
        /// Maps an IFC wall GlobalId to the PosId of the WallNode built for it; Dictionary.Add
        /// throws on a repeated key, so each wall Guid can pass through the wall Create once per
        /// adapter.
        /// </summary>
        private readonly Dictionary<Guid, Guid> _wallMap = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Per IFC type Guid, the StyleNode made for it and whether it has been filled yet; shared
        /// by CreateStyle and CreateMaterialStyle, so whichever of them meets a type first decides
        /// how its style is filled.
        /// </summary>
        private readonly Dictionary<Guid, StyleUpdateInfo> _styleMap = new Dictionary<Guid, StyleUpdateInfo>();
        /// <summary>
        /// Nodes that may be reused instead of created, keyed by IFC GlobalId; GetNodeToImportTo
        /// removes an entry when it hands it out, so each node is reused at most once.
        /// </summary>
        private readonly Dictionary<Guid, ProjectArchNodeBase> _existingObjectsMap = new Dictionary<Guid, ProjectArchNodeBase>();

        /// <summary>
        /// The factory creates the site from its number only when no node is registered under the
        /// site's Guid; in both cases the long name and description are overwritten.
        /// </summary>
        public SiteNode Create(ISiteOwner siteOwnerNode, LorreVan.Site site)
        {
            var result = this.GetNodeToImportTo(site.Guid, () => siteOwnerNode.Sites.Create(site.Number));
            if (this.IsValidForUpdate(result))
            {
                result.LongName = site.Name;
                result.Description = site.Description;
            }

            return result;
        }

        /// <summary>
        /// Same lookup-or-create pattern as for sites, with the owner being a project or a site
        /// through IBuildingOwner.
        /// </summary>
        public BuildingNode Create(IBuildingOwner buildingOwnerNode, LorreVan.Building building)
        {
            var result = this.GetNodeToImportTo(building.Guid, () => buildingOwnerNode.Buildings.Create(building.Number));
            if (this.IsValidForUpdate(result))
            {
                result.LongName = building.Name;
                result.Description = building.Description;
            }

            return result;
        }

        public StandardStoreyNode Create(IStoreyOwner storeyOwnerNode, LorreVan.Storey storey)
        {
            var result = this.GetNodeToImportTo(storey.Guid, () => storeyOwnerNode.Storeys.Create(storey.Number, new LevelNode[0]));
            if (this.IsValidForUpdate(result))
            {
                var storeyElevation = storey.Elevation;
                // Storeys attach to a level whose elevation matches within FEQ tolerance, so two
                // storeys at the same elevation share one LevelNode; a new unnamed level is added
                // only when none matches.
                var level = storeyOwnerNode.Levels.FirstOrDefault(item => item.Elevation.FEQ(storeyElevation));
                if (level == null)
                {
                    level = new LevelNode(storeyOwnerNode.Levels) { Elevation = storeyElevation, Name = string.Empty };
                }

                result.SetLevels(level);
                result.LongName = storey.Name;
                result.Description = storey.Description;

                // A floor plan named after the storey is created only when the storey has none, so
                // a reused storey keeps its plans and does not gain a second one.
                if (!result.FloorPlans.Any())
                {
                    result.FloorPlans.Create(storey.Name);
                }
            }

            return result;
        }

        public WallNode Create(FloorPlanNode owner, LorreVan.AxisWall wall)
        {
            var result = this.GetNodeToImportTo(wall.Guid, () => new WallNode(owner));
            if (this.IsValidForUpdate(result))
            {
                result.StartPoint = wall.StartPoint.Get2DCoord();
                result.EndPoint = wall.EndPoint.Get2DCoord();
                // The wall's level in the storey comes from the start point's Z alone; the end
                // point's Z is dropped with the 2D projection.
                result.InStoreyLevel = wall.StartPoint.Z;
                // Placeholder only; the LoadBearing property replaces the bearing type further
                // down.
                result.BearingType = WallType.Main;
                result.Height = wall.Height;

                StyleNode materialStyle = this.CreateMaterialStyle(result, wall.DefiningType);
                result.Style = materialStyle;
                // When the type style carries a material_layers_id, the wall takes its layers from
                // that style; only otherwise does it get its own converted materials.
                if (materialStyle == null || !materialStyle.StyleProperties.Has("material_layers_id"))
                {
                    result.Materials = wall.Materials.Convert();
                }

                this._materialsConverter.FillWallNodePropertiesFromMaterials(result, wall.Materials);

                // Reset before the arc check so a reused node that was an arc wall becomes
                // straight again when the IFC wall is not an ArcWall or has no arc axis.
                result.IsArc = false;
                result.Bulge = 0.0;

                var arcWall = wall as ArcWall;
                if (arcWall != null)
                {
                    var arc = arcWall.CircArcAxis;
                    if (arc != null)
                    {
                        result.IsArc = true;
                        result.Bulge = arc.GetBulge();
                    }
                }

                // Replaces the Main set above: a true LoadBearing value gives Main and false gives
                // Internalpartition.
                result.BearingType = wall.Properties["LoadBearing"].GetValue(true) ? WallType.Main : WallType.Internalpartition;

                var footprint = wall.Footprint;
                // Contours are replaced only when the footprint has an outer loop; otherwise a
                // reused node keeps its previous contours.
                if (footprint != null && footprint.Outer != null)
                {
                    result.Contours = new List<LocationLoops> { new LocationLoops(footprint.Outer) };
                }
            }

            // Recorded for reused nodes too, so GetParentWallId can map an element's modified wall
            // to this node's PosId.
            _wallMap.Add(wall.Guid, result.PosId);

            // Modifiers that are not openings, and openings with no fillings, are imported here
            // through the dispatcher against the wall's storey and tagged with their IFC
            // properties; openings holding a door or window are left out of this loop.
            foreach (var outer in wall.Modifiers)
            {
                var opening = outer as Opening;
                if (opening == null || !opening.Fillings.Any())
                {
                    var importedMc = this.Create(owner.Storey, outer);
                    this.ImportProperties(importedMc, outer);
                }
            }

            return result;
        }

        /// <summary>
        /// Imports an unfilled opening as a DoorNode with a fixed template id; returns null when
        /// OpeningOriginTransformer cannot normalize the opening.
        /// </summary>
        public DoorNode Create(FloorPlanNode owner, LorreVan.Architecture.Opening opening)
        {
            var tmp = new Tools.OpeningOriginTransformer();
            var normalizedOpening = tmp.GetNormalizedOpening(opening);

            if (normalizedOpening == null)
            {
                return null;
            }

            var result = this.CreateWallObject<DoorNode>(owner, opening.Guid, opening);
            if (result != null)
            {
                result.TemplateId = 5582956915504475217L;
                result.Width = opening.Width;
                result.Height = opening.Height;
                // The origin moves half the width along the normalized X axis: origin (0,0), width
                // 900, X (1,0) gives (450,0); the node faces the reversed X axis.
                result.Origin = normalizedOpening.Location.Origin + 0.5 * normalizedOpening.Width * normalizedOpening.Location.Axes.X;
                result.RadianAngle = Ifc.Tools.Helpers.GetRadianAngle(-normalizedOpening.Location.Axes.X);
            }

            return result;
        }

        /// <summary>
        /// Returns null when the door has no storey placement or its filled opening cannot be
        /// normalized.
        /// </summary>
        public DoorNode Create(FloorPlanNode owner, LorreVan.Architecture.Door door)
        {
            LorreVan.Internal.Location doorPosition;
            if (!door.Coordinates.TryGetStoreyPosition(out doorPosition))
            {
                return null;
            }

            var tmp = new Tools.OpeningOriginTransformer();
            var normalizedOpening = tmp.GetNormalizedOpening(door.FilledOpening);

            if (normalizedOpening == null)
            {
                return null;
            }

            var opening = door.FilledOpening;
            var result = this.CreateWallObject<DoorNode>(owner, door.Guid, opening);
            if (result != null)
            {
                result.TemplateId = DoorNode.DefaultTemplateId;
                result.Width = normalizedOpening.Width;
                result.Height = door.Height;
                result.PanelDisposition = door.PanelOffset;

                // sign is +1 when the door's own X axis matches the normalized opening's X axis
                // within the project precision, else -1; it picks which way from the opening
                // origin the node origin lies and which way the node faces.
                var sign = doorPosition.Axes.X.IsEqualTo(normalizedOpening.Location.Axes.X, new Tolerance(door.Project.Precision)) ? 1 : -1;
                // With width 1000 and X (1,0,0), sign +1 puts the origin 500 toward -X and sign -1
                // puts it 500 toward +X; sign -1 gives the same placement as a bare opening.
                result.Origin = normalizedOpening.Location.Origin - sign * 0.5 * normalizedOpening.Width * normalizedOpening.Location.Axes.X;
                result.RadianAngle = Ifc.Tools.Helpers.GetRadianAngle(sign * normalizedOpening.Location.Axes.X);

                // Panel widths are scaled by the normalized opening width: a LEFT value of 0.5 on
                // a 900 wide opening gives LeftPanelWidth 450. Panels at other positions are
                // ignored, and with several LEFT or RIGHT panels the last one wins.
                foreach (var panel in door.Panels)
                {
                    if (panel.Position == IfcDoorPanelPositionEnum.LEFT)
                    {
                        result.LeftPanelWidth = panel.Width * normalizedOpening.Width;
                    }
                    else if (panel.Position == IfcDoorPanelPositionEnum.RIGHT)
                    {
                        result.RightPanelWidth = panel.Width * normalizedOpening.Width;
                    }
                }

                var style = this.CreateStyle(result, door.DefiningType);
                // DefiningType is non-null here because CreateStyle returns null for a null type;
                // the type's OperationType is added to the style on every call, including calls
                // that get a cached style.
                if (style != null)
                {
                    style.StyleProperties.Add("OperationType", door.DefiningType.OperationType);
                }
                result.Style = style;
            }

            return result;
        }

        /// <summary>
        /// Same placement rules as the door overload: storey placement and a normalizable filled
        /// opening are required, and sign chooses the origin side and facing.
        /// </summary>
        public WindowNode Create(FloorPlanNode owner, LorreVan.Architecture.Window window)
        {
            Location windowPosition;
            if (!window.Coordinates.TryGetStoreyPosition(out windowPosition))
            {
                return null;
            }

            var tmp = new Tools.OpeningOriginTransformer();
            var normalizedOpening = tmp.GetNormalizedOpening(window.FilledOpening);

            if (normalizedOpening == null)
            {
                return null;
            }

            var result = this.CreateWallObject<WindowNode>(owner, window.Guid, window.FilledOpening);
            if (result != null)
            {
                result.TemplateId = WindowNode.DefaultTemplateId;
                result.Width = normalizedOpening.Width;
                result.Height = window.Height;
                result.PanelDisposition = window.PanelOffset;

                var sign = windowPosition.Axes.X.IsEqualTo(normalizedOpening.Location.Axes.X, new Tolerance(window.Project.Precision)) ? 1 : -1;
                result.Origin = normalizedOpening.Location.Origin - sign * 0.5 * normalizedOpening.Width * normalizedOpening.Location.Axes.X;
                result.RadianAngle = Ifc.Tools.Helpers.GetRadianAngle(sign * normalizedOpening.Location.Axes.X);

                // Window panel Depth, scaled by the opening width, is stored under rLength1 for
                // LEFT and rLength2 for RIGHT; other positions are ignored.
                foreach (var panel in window.Panels)
                {
                    if (panel.Position == IfcWindowPanelPositionEnum.LEFT)
                    {
                        result.NodeStorage.SetObjProperty("rLength1", panel.Depth * normalizedOpening.Width);
                    }
                    else if (panel.Position == IfcWindowPanelPositionEnum.RIGHT)
                    {
                        result.NodeStorage.SetObjProperty("rLength2", panel.Depth * normalizedOpening.Width);
                    }
                }

                // Windows get a plain type style, with no material layers and no operation type
                // added.
                result.Style = this.CreateStyle(result, window.DefiningType);
            }

            return result;
        }

        /// <summary>
        /// Carries the slab geometry worked out by GetMcSlabData until a SlabNode or RoofNode
        /// exists to receive it.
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

            /// <summary>
            /// Copies every field except SlabType, which the slab overload of Create sets
            /// separately and RoofNode does not receive.
            /// </summary>
            public void Fill<TNode>(TNode node) where TNode : SlabBaseNode
            {
                node.PivotAxisStartPoint = this.StartPoint;
                node.PivotAxisEndPoint = this.EndPoint;

                node.SlopeDegreeAngle = this.SlopeDegreeAngle;
                node.EdgeDegreeAngle = this.EdgeDegreeAngle;
                node.Thickness = this.Thickness;
                node.InStoreyLevel = this.InStoreyLevel;
                node.OffsetFromAxis = this.OffsetFromAxis;
                node.AxisAlignment = this.AxisAlignment;
                node.Contours = this.Contours;
                node.ComponentsAreReversed = this.ComponentsAreReversed;
            }
        }

        /// <summary>
        /// Same steps as the slab overload but produces a RoofNode and sets no SlabType. Slab data
        /// is computed before the node lookup, so a slab that fails the geometry checks takes no
        /// reusable node out of the map.
        /// </summary>
        public RoofNode CreateRoof(FloorPlanNode owner, LorreVan.Architecture.Slab slab)
        {
            var data = this.GetMcSlabData(slab);

            if (data == null)
            {
                return null;
            }

            RoofNode result = this.GetNodeToImportTo(slab.Guid, () => new RoofNode(owner));
            if (this.IsValidForUpdate(result))
            {
                StyleNode materialStyle = this.CreateMaterialStyle(result, slab.DefiningType);
                result.Style = materialStyle;

                // Fill must run before InitSlabMaterials, which XORs the ComponentsAreReversed
                // value that Fill has just set.
                data.Fill(result);
                this.InitSlabMaterials(result, slab, materialStyle);
            }

            return result;
        }

        public SlabNode Create(FloorPlanNode owner, LorreVan.Architecture.Slab slab)
        {
            var data = this.GetMcSlabData(slab);

            if (data == null)
            {
                return null;
            }

            SlabNode result = this.GetNodeToImportTo(slab.Guid, () => new SlabNode(owner));
            if (this.IsValidForUpdate(result))
            {
                StyleNode materialStyle = this.CreateMaterialStyle(result, slab.DefiningType);
                result.Style = materialStyle;

                data.Fill(result);
                this.InitSlabMaterials(result, slab, materialStyle);
                result.SlabType = data.SlabType;
            }

            return result;
        }

        /// <summary>
        /// Gives the product its own materials only when the style has no material layer set. The
        /// reversal flag combines by XOR: Fill set true and direction sense NEGATIVE gives false,
        /// exactly one of them true gives true.
        /// </summary>
        private void InitSlabMaterials(MaterialProductNode materialProduct, LorreVan.Architecture.Slab slab, StyleNode style)
        {
            if (style == null || !style.StyleProperties.Has("material_layers_id"))
            {
                var slabMaterial = slab.Materials;
                var isReversed = false;

                if (slabMaterial != null)
                {
                    isReversed = slabMaterial.DirectionSense == IfcDirectionSenseEnum.NEGATIVE;
                }
                materialProduct.ComponentsAreReversed = materialProduct.ComponentsAreReversed ^ isReversed;
                materialProduct.Materials = slab.Materials.Convert();
            }

        }

        /// <summary>
        /// A roof with its own body yields no node; a roof without one becomes a RoofGroupNode, and
        /// the dispatcher turns slabs whose product owner is such a node into RoofNodes.
        /// </summary>
        internal RoofGroupNode Create(FloorPlanNode owner, Roof ifcRoof)
        {
            if (ifcRoof.HasBody)
            {
                return null;
            }

            RoofGroupNode result = this.GetNodeToImportTo(ifcRoof.Guid, () => new RoofGroupNode(owner));
            return result;
        }


        /// <summary>
        /// Returns null when the space has no storey placement or no outer footprint loop; the
        /// level in the storey comes from the placement origin's Z.
        /// </summary>
        public RoomNode Create(FloorPlanNode owner, LorreVan.Space space)
        {
            RoomNode result = null;

            Location lorreVanLocation;
            bool hasLevelPosition = space.Coordinates.TryGetStoreyPosition(out lorreVanLocation);

            if (hasLevelPosition)
            {
                var footprint = space.Footprint;
                if (footprint == null || footprint.Outer == null)
                {
                    return null;
                }

                result = this.GetNodeToImportTo(space.Guid, () => new RoomNode(owner));
                if (this.IsValidForUpdate(result))
                {
                    result.Contours = new List<LocationLoops>() { footprint.Get2DCoord() };
                    result.LongName = space.Name;
                    result.Number = space.Number;
                    result.ShowBorder = true;
                    result.Height = space.Height;
                    result.InStoreyLevel = lorreVanLocation.Origin.Z;
                    result.ShowMarkers = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Only columns extruded along +Z whose placement rotates them purely about Z are imported;
        /// their contour is rebuilt as an ideal circle or rectangle.
        /// </summary>
        public ColumnNode Create(FloorPlanNode owner, LorreVan.Architecture.Column column)
        {
            ColumnNode result = null;

            LorreVan.Internal.Location lorreVanLocation;
            bool hasLevelPosition = column.Coordinates.TryGetStoreyPosition(out lorreVanLocation);

            if (hasLevelPosition)
            {
                var extrudedAreaSolid = column.GetExtrudedAreaSolidBody();

                if (extrudedAreaSolid == null)
                {
                    return null;
                }

                if (!extrudedAreaSolid.ExtrusionDirection.IsEqualTo(Vector3d.ZAxis))
                {
                    return null;
                }

                // The storey placement is chained with the solid's placement and, for
                // parameterized profiles, the profile placement, so the resulting X axis gives the
                // profile's rotation within the storey.
                lorreVanLocation = lorreVanLocation.TransformBy(extrudedAreaSolid.Location);

                if (extrudedAreaSolid.SweptArea is IIfcParameterizedProfileDef)
                {
                    var parametrizedProfile = (IIfcParameterizedProfileDef)extrudedAreaSolid.SweptArea;
                    var profileLocation = GeometryConverter.ConvertToMc(parametrizedProfile.Position);
                    lorreVanLocation = lorreVanLocation.TransformBy(profileLocation);
                }

                // A combined placement whose Z axis differs from +Z drops the column.
                if (lorreVanLocation.Axes.Z != Vector3d.ZAxis)
                {
                    return null;
                }

                var footprint = column.Footprint;
                if (footprint == null || footprint.Outer == null)
                {
                    return null;
                }

                result = this.GetNodeToImportTo(column.Guid, () => new ColumnNode(owner));
                if (this.IsValidForUpdate(result))
                {
                    Polyline3d baseOutlinePolygon3d = footprint.Outer;
                    // The origin is the center of the footprint's bounding box flattened to 2D,
                    // not the placement origin.
                    Point3d columnOriginPoint2d = baseOutlinePolygon3d.boundBlock().Center.Get2DCoord();
                    result.Origin = columnOriginPoint2d;
                    result.Height = extrudedAreaSolid.ExtrusionDepth;
                    result.RadianAngle = lorreVanLocation.Axes.X.GetRadianAngle();
                    result.InStoreyLevel = lorreVanLocation.Origin.Z;

                    // locationToGlobal combines a rotation by the column angle about Origin with a
                    // displacement by Origin; its inverse brings the footprint into column-local
                    // axes and the matrix itself places the rebuilt outline.
                    Matrix3d locationToGlobal = Matrix3d.Identity;
                    Matrix3d rotationMatrix = Matrix3d.Rotation(result.RadianAngle, Vector3d.ZAxis, result.Origin);
                    locationToGlobal = locationToGlobal.PostMultiplyBy(rotationMatrix);
                    Matrix3d translateMatrix = Matrix3d.Displacement(result.Origin.GetAsVector());
                    locationToGlobal = locationToGlobal.PostMultiplyBy(translateMatrix);

                    CircArc3d arc;
                    bool isCircular = baseOutlinePolygon3d.IsCircle(out arc);
                    result.IsCircular = isCircular;
                    if (isCircular)
                    {
                        result.Diameter = arc.Radius * 2;
                    }
                    else
                    {
                        // Works on a clone so the column's footprint polyline stays as it is; the
                        // local bounding box gives Length along X and Width along Y.
                        var footprintOnLocation = (Polyline3d)((Polyline3d)baseOutlinePolygon3d.Clone()).TransformBy(locationToGlobal.Inverse());
                        var boundblock = footprintOnLocation.boundBlock();
                        result.Width = boundblock.SizeByY;
                        result.Length = boundblock.SizeByX;
                    }

                    // The contour is rebuilt from the measured sizes instead of copied: Length 400
                    // and Width 300 give a rectangle from (-200,-150) to (200,150) around the
                    // local origin before locationToGlobal places it.
                    Polyline3d footprintOnLocation2;
                    if (isCircular)
                    {
                        footprintOnLocation2 = new Polyline3d(new CircArc3d(Point3d.Origin, Vector3d.ZAxis, arc.Radius));
                    }
                    else
                    {
                        footprintOnLocation2 = Polyline3d.CreateRectangle(
                            new Point3d(-result.Length / 2, -result.Width / 2, 0),
                            new Point3d(result.Length / 2, result.Width / 2, 0));
                    }

                    var footprintOnXY = (Polyline3d)footprintOnLocation2.TransformBy(locationToGlobal);
                    result.Contours = new List<LocationLoops> { new LocationLoops(footprintOnXY) };

                    var style = this.CreateStyle(result, column.DefiningType);
                    result.Style = style;
                }
            }

            return result;
        }

        /// <summary>
        /// Grids need a building placement and their node sits on the building's ubiquitous floor
        /// plan; on every update its axes are erased and recreated from the U, V and W axes, then
        /// linked to the grid through ParentPosId.
        /// </summary>
        private CustomAxisGridNode Create(BuildingNode owner, AxisGrid ifcGrid)
        {
            CustomAxisGridNode standardGridNode = null;

            Location axisGridLocation;
            bool hasBuildingPosition = ifcGrid.Coordinates.TryGetBuildingPosition(out axisGridLocation);
            if (hasBuildingPosition)
            {
                var ubiquitous = owner.UbiquitousFloorPlan;
                standardGridNode = this.GetNodeToImportTo(ifcGrid.Guid, () => new CustomAxisGridNode(owner.UbiquitousFloorPlan));
                if (this.IsValidForUpdate(standardGridNode))
                {
                    // newly created every time
                    foreach (var axisNode in standardGridNode.GetAxes())
                    {
                        axisNode.Erase();
                    }

                    var axisNodes = new List<AxisNode>();
                    axisNodes.AddRange(this.Create(ubiquitous, ifcGrid.GetUAxes()));
                    axisNodes.AddRange(this.Create(ubiquitous, ifcGrid.GetVAxes()));
                    axisNodes.AddRange(this.Create(ubiquitous, ifcGrid.GetWAxes()));

                    foreach (var axisNode in axisNodes)
                    {
                        axisNode.ParentPosId = standardGridNode.PosId;
                    }
                }
            }

            return standardGridNode;
        }

        /// <summary>
        /// Curves are tested as a full circle first, then an arc, then a line segment; curves of
        /// any other shape produce no axis. A null axis name becomes an empty string.
        /// </summary>
        private IEnumerable<AxisNode> Create(FloorPlanNodeBase owner, IEnumerable<GridAxis> ifcAxes)
        {
            var mcAxes = new List<AxisNode>();

            foreach (var ifcAxis in ifcAxes)
            {
                AxisNode axisNode = null;

                var axisName = ifcAxis.Name ?? string.Empty;

                LineSeg3d line3d;
                CircArc3d circArc3d;
                if (ifcAxis.Curve.IsCircle(out circArc3d))
                {
                    var center = circArc3d.Center.Get2DCoord();
                    axisNode = new AxisNode(owner);
                    axisNode.SetupCircAxis(axisName, center, circArc3d.Radius);
                }
                else if (ifcAxis.Curve.IsCircArc(out circArc3d))
                {
                    // Arc angles are measured from the arc's reference vector, so that vector's
                    // angle is added: reference at π/2 with start 0 and end π/2 gives π/2 and π.
                    var refVectorAngle = circArc3d.RefVector.GetRadianAngle();
                    var startAng = circArc3d.StartAng + refVectorAngle;
                    var endAng = circArc3d.EndAng + refVectorAngle;
                    var center = circArc3d.Center.Get2DCoord();
                    axisNode = new AxisNode(owner);
                    axisNode.SetupArcAxis(axisName, center, startAng, endAng, circArc3d.Radius);
                }
                else if (ifcAxis.Curve.IsLineSeg(out line3d))
                {
                    var startPoint = line3d.StartPoint.Get2DCoord();
                    var endPoint = line3d.EndPoint.Get2DCoord();
                    axisNode = new AxisNode(owner);
                    axisNode.SetupLineAxis(axisName, startPoint, endPoint);
                }

                if (axisNode != null)
                {
                    mcAxes.Add(axisNode);
                }
            }

            return mcAxes;
        }

        private ProjectNode Create(SolutionNode owner, Project ifcProject)
        {
            ProjectNode result = null;

            // Как не существуют в ifc два проекта, так и в McArch - два уровня проектов..
            ProjectNode[] ownerProjects = owner.Projects.ToArray();
            // Reuses the solution's only project when its only site is still the default one,
            // erasing that site so the imported sites take its place; this path skips the GlobalId
            // lookup.
            if (ownerProjects.Length == 1)
            {
                ProjectNode project = ownerProjects[0];
                var projectSites = project.Sites.ToArray();
                if (projectSites.Length == 1 && projectSites[0].NodeStorage.IsDefault)
                {
                    result = project;

                    var defaultSite = projectSites.FirstOrDefault();
                    if (defaultSite != null)
                    {
                        defaultSite.Erase();
                    }
                }
            }

            if (result == null)
            {
                result = this.GetNodeToImportTo(ifcProject.Guid, () => new ProjectNode(owner));
            }

            // Name fields, phase and true north are written to the reused project as well as to a
            // new one.
            if (this.IsValidForUpdate(result))
            {
                result.Name = ifcProject.Name;
                result.LongName = ifcProject.LongName;
                result.Description = ifcProject.Description;
                result.Phase = ifcProject.Phase;
                result.TrueNorth = ifcProject.ModelTrueNorth;
            }

            return result;
        }

        /// <summary>
        /// Routes one IFC object to a typed creator by the owner node's type. A product owner, such
        /// as a RoofGroupNode, is remembered and replaced by its storey, so the object lands on
        /// that storey and is linked to the product through ParentPosId at the end. Pairs matching
        /// no branch yield null.
        /// </summary>
        private ProjectArchNodeBase Create(ArchNodeBase owner, LorreVan.BaseObject ifcObject)
        {
            ProductNodeBase productOwner = null;
            ProjectArchNodeBase archNode = null;

            ProductNodeBase pOwner = owner as ProductNodeBase;
            if (pOwner != null)
            {
                productOwner = pOwner as ProductNodeBase;
                owner = pOwner.Storey;
            }

            SolutionNode solutionOwner = owner as SolutionNode;
            LorreVan.Project ifcProject = ifcObject as LorreVan.Project;
            if (solutionOwner != null && ifcProject != null)
            {
                archNode = this.Create(solutionOwner, ifcProject);
            }

            ProjectNode projectOwner = owner as ProjectNode;
            if (projectOwner != null)
            {
                LorreVan.Site ifcSite = ifcObject as LorreVan.Site;
                if (ifcSite != null)
                {
                    archNode = this.Create(projectOwner as ISiteOwner, ifcSite);
                }

                LorreVan.Building ifcBuilding = ifcObject as LorreVan.Building;
                if (ifcBuilding != null)
                {
                    archNode = this.Create(projectOwner as IBuildingOwner, ifcBuilding);
                }
            }

            SiteNode siteOwner = owner as SiteNode;
            if (siteOwner != null)
            {
                LorreVan.Building ifcBuilding = ifcObject as LorreVan.Building;
                if (ifcBuilding != null)
                {
                    archNode = this.Create(siteOwner as IBuildingOwner, ifcBuilding);
                }
            }

            BuildingNode buildingOwner = owner as BuildingNode;
            if (buildingOwner != null)
            {
                LorreVan.Storey ifcStorey = ifcObject as LorreVan.Storey;
                if (ifcStorey != null)
                {
                    archNode = this.Create(buildingOwner as IStoreyOwner, ifcStorey);
                }

                LorreVan.Architecture.AxisGrid ifcGrid = ifcObject as LorreVan.Architecture.AxisGrid;
                if (ifcGrid != null)
                {
                    archNode = this.Create(buildingOwner, ifcGrid);
                }
            }

            StandardStoreyNode storeyOwner = owner as StandardStoreyNode;
            if (storeyOwner != null)
            {
                // Objects under a storey that are not a MeasurableObject produce nothing.
                MeasurableObject measurableObject = ifcObject as MeasurableObject;

                // products
                try
                {
                    // Архитектура требует указывать положение относительно уровня, так было так принято..
                    var ownerFloorPlan = storeyOwner.FloorPlans.FirstOrDefault();

                    if (ownerFloorPlan != null && measurableObject != null)
                    {
                        Location storeyPosition;
                        // Returning here skips the generic fallback and the parent link, so an
                        // object without a storey placement produces no node at all.
                        if (!measurableObject.Coordinates.TryGetStoreyPosition(out storeyPosition))
                        {
                            return null;
                        }

                        // Objects that LorreVan does not consider valid skip the typed paths and
                        // are imported as a generic IfcEntityNode.
                        if (!measurableObject.IsLorreVanValid)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject);
                        }
                        else if (measurableObject is AxisGrid)
                        {
                            archNode = this.Create(storeyOwner.Building, measurableObject as AxisGrid);
                        }
                        else if (measurableObject is AxisWall)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as AxisWall);
                        }
                        else if (measurableObject is LorreVan.Architecture.Door)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Door);
                        }
                        else if (measurableObject is LorreVan.Architecture.Window)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Window);
                        }
                        else if (measurableObject is LorreVan.Architecture.Opening)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Opening);
                        }
                        else if (measurableObject is BimSlab && productOwner is RoofGroupNode)
                        {
                            archNode = this.CreateRoof(ownerFloorPlan, ifcObject as LorreVan.Architecture.Slab);
                        }
                        else if (measurableObject is BimSlab)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Slab);
                        }
                        else if (measurableObject is LorreVan.Architecture.Roof)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Roof);
                        }
                        else if (measurableObject is LorreVan.Architecture.Column)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as LorreVan.Architecture.Column);
                        }
                        else if (measurableObject is LorreVan.Space)
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject as BimSpace);
                        }
                        else
                        {
                            archNode = this.Create(ownerFloorPlan, measurableObject);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // dummies
                if (archNode == null && measurableObject != null)
                {
                    // Also covers creators that returned null, such as a door whose opening cannot
                    // be normalized or a column not extruded along +Z, so such objects still
                    // appear as generic entities.
                    var ownerFloorPlan = storeyOwner.FloorPlans.FirstOrDefault();
                    if (ownerFloorPlan != null)
                    {
                        archNode = this.Create(ownerFloorPlan, measurableObject);
                    }
                }
            }

            // Links the new product to its product owner, for example a RoofNode to its
            // RoofGroupNode.
            var productNode = archNode as ProductNodeBase;
            if (productNode != null && productOwner != null)
            {
                productNode.ParentPosId = productOwner.PosId;
            }

            return archNode;
        }

        private IfcEntityNode Create(FloorPlanNode owner, MeasurableObject ifcObject)
        {
            IfcEntityNode result = this.GetNodeToImportTo(ifcObject.Guid, () => new IfcEntityNode(owner));
            if (this.IsValidForUpdate(result))
            {
                // The name combines the IFC entity class name with the GlobalId; the identity
                // matrix leaves the entity unmoved.
                result.Name = string.Format("{0} IfcId={1}", ifcObject.IfcObject.GetType().Name, ifcObject.Guid);
                result.TransformationMatrix = Matrix3d.Identity;
            }

            return result;
        }

        /// <summary>
        /// Returns one StyleNode per IFC type Guid, or null for a null type. The first product of a
        /// type creates the style in its category's style group and, when templated, copies its
        /// template id and name; later products get the cached style.
        /// </summary>
        private StyleNode CreateStyle(ProductNodeBase product, ProductType ifcTemplate)
        {
            if (ifcTemplate == null)
            {
                return null;
            }

            StyleUpdateInfo result;
            if (!_styleMap.TryGetValue(ifcTemplate.Guid, out result))
            {
                var style = new StyleNode(product.Project.StylesRoot.GetStyleGroup(product.StyleCategory));
                style.SetIfcGuid(ifcTemplate.Guid);
                result = new StyleUpdateInfo(style, false);
                _styleMap.Add(ifcTemplate.Guid, result);

                TemplatedProductNodeBase templatedNode = product as TemplatedProductNodeBase;
                if (templatedNode != null)
                {
                    style.StyleProperties.GetProperty("template_id").SetValue(templatedNode.TemplateId);
                    style.StyleProperties.Add("Template", templatedNode.TemplateName);
                }
            }

            // IsUpdated is false only right after creation here, so the name is set once; when
            // CreateMaterialStyle made the entry first, the flag is already true and nothing
            // changes.
            if (!result.IsUpdated)
            {
                result.Style.Name = ifcTemplate.Name;
                result.IsUpdated = true;
            }

            return result.Style;
        }

        /// <summary>
        /// Like CreateStyle, but the style is filled once with a new MaterialLayerCollectionNode
        /// built from the type's layer set and referenced through material_layers_id; a type
        /// without a layer set gets a style holding only its name, and no template is copied.
        /// </summary>
        private StyleNode CreateMaterialStyle(MaterialProductNode materialProduct, LayeredMaterialProductType ifcTemplate)
        {
            if (ifcTemplate == null)
            {
                return null;
            }


            StyleUpdateInfo result;
            if (!_styleMap.TryGetValue(ifcTemplate.Guid, out result))
            {
                var style = new StyleNode(materialProduct.Project.StylesRoot.GetStyleGroup(materialProduct.StyleCategory));
                style.SetIfcGuid(ifcTemplate.Guid);
                result = new StyleUpdateInfo(style, false);
                _styleMap.Add(ifcTemplate.Guid, result);
            }

            if (!result.IsUpdated)
            {
                var style = result.Style;
                style.Name = ifcTemplate.Name;
                var materialLayerSet = ifcTemplate.Materials;
                if (materialLayerSet != null)
                {
                    //create and save material
                    MaterialLayerCollectionNode materialNode = new MaterialLayerCollectionNode(materialProduct.Project.MaterialsRoot.GetMaterialGroup(materialProduct.StyleCategory));
                    materialNode.Materials = materialLayerSet.Convert();
                    materialNode.Name = materialLayerSet.Name;
                    //creare reference to material in style
                    var sp = style.StyleProperties.GetProperty("material_layers_id");
                    // The reference is updated when the style already has the key and added
                    // otherwise.
                    if (sp == null)
                        style.StyleProperties.Add("material_layers_id", materialNode.Id);
                    else
                        sp.SetValue(materialNode.Id);
                }
                result.IsUpdated = true;
            }

            return result.Style;
        }

        /// <summary>
        /// Returns the PosId recorded in _wallMap for the wall the element modifies, or Guid.Empty
        /// when that wall is not a VerticalExtrusionWall or was not imported through the wall
        /// Create.
        /// </summary>
        private Guid GetParentWallId(Element element)
        {
            Guid result;
            var axisWall = element.ModifiedBuildingElement as VerticalExtrusionWall;
            if (axisWall != null && _wallMap.TryGetValue(axisWall.Guid, out result))
            {
                return result;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Tags the node with the IFC GlobalId, id and entity class name, then copies each property
        /// under a name built from its property set (category and index) and its own name; null
        /// properties and null values are skipped.
        /// </summary>
        private void ImportProperties(ProjectArchNodeBase archNode, BaseObject ifcObject)
        {
            if (archNode == null || ifcObject == null)
            {
                return;
            }

            archNode.SetIfcGuid(ifcObject.Guid);
            archNode.SetIfcId(ifcObject.IfcId);
            archNode.SetIfcType(ifcObject.IfcObject.GetType().Name);

            var provider = new IfcPropertyProvider();
            provider.IncludeProperties = true;
            var properties = provider.ProvideFrom(ifcObject);

            foreach (var p in properties.Where(prop => prop != null))
            {
                var name = ArchNodeIfcPropertyDescriptor.CreateProjectNameForAnIfcProperty(
                    ArchNodeIfcPropertyDescriptor.CreateIfcPropertySetName(p.Category, p.CategoryIndex),
                        p.Name);
                var value = p.Value;
                if (value != null)
                {
                    archNode.SetProperty(name, value);
                }
            }
        }

        /// <summary>
        /// Guid.Empty skips the lookup, so such objects always get a fresh node. A registered node
        /// is removed from the map even when it is not a TArchNode; a new node is then created and
        /// the old one is no longer offered. With a null factory the result can be null.
        /// </summary>
        private TArchNode GetNodeToImportTo<TArchNode>(Guid ifcGlobalId, Func<TArchNode> createNewNode) where TArchNode : ProjectArchNodeBase
        {
            // LorreVan & Ifc NOTE:
            // AxisGrids are the only objects that have no Uid. 
            // Ergo they should be always renewed.
            var result = default(TArchNode);
            ProjectArchNodeBase nodeToRenew;
            if (ifcGlobalId != Guid.Empty && _existingObjectsMap.TryGetValue(ifcGlobalId, out nodeToRenew))
            {
                _existingObjectsMap.Remove(ifcGlobalId);
                result = nodeToRenew as TArchNode;
            }

            if (result == null && createNewNode != null)
            {
                result = createNewNode();
            }

            return result;
        }

        /// <summary>
        /// The only check is that a node exists; every non-null node is overwritten by the caller.
        /// </summary>
        private bool IsValidForUpdate(ProjectArchNodeBase node)
        {
            var result = node != null;
            return result;
        }

        /// <summary>
        /// BASESLAB, FLOOR and ROOF map directly; any other value and a missing type give Floor.
        /// </summary>
        private SlabType Convert(IfcSlabTypeEnum? slabType)
        {
            if (slabType.HasValue)
            {
                switch (slabType.Value)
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

            return SlabType.Floor;
        }

        /// <summary>
        /// Offset 0 gives Top, minus half the thickness gives Center, minus the full thickness
        /// gives Bottom, anything else Custom; a reversed slab swaps Top and Bottom. With thickness
        /// 200, offset -100 gives Center and -200 gives Bottom, or Top when reversed.
        /// </summary>
        private SlabAxisAlignment GetSlabAxisAlignment(double offsetFromAxis, double thickness, bool isReversedAlignment)
        {
            SlabAxisAlignment result;

            if (offsetFromAxis.FEQ(0))
            {
                result = isReversedAlignment ? SlabAxisAlignment.Bottom : SlabAxisAlignment.Top;
            }
            else if (offsetFromAxis.FEQ(-thickness / 2))
            {
                result = SlabAxisAlignment.Center;
            }
            else if (offsetFromAxis.FEQ(-thickness))
            {
                result = isReversedAlignment ? SlabAxisAlignment.Top : SlabAxisAlignment.Bottom;
            }
            else
            {
                result = SlabAxisAlignment.Custom;
            }

            return result;
        }

        /// <summary>
        /// For a building whose ubiquitous floor plan has no axes yet, adds unit X and Y axes from
        /// the origin grouped under a new CustomAxisGridNode, then ensures the plan's products
        /// exist on dependent floor plans; other node types are ignored.
        /// </summary>
        private void OnArchNodeFilled(ArchNodeBase archNode)
        {
            BuildingNode buildingNode = archNode as BuildingNode;
            if (buildingNode != null)
            {
                var ubiquitous = buildingNode.UbiquitousFloorPlan;
                if (ubiquitous.GetProducts<AxisNode>().IsEmpty())
                {
                    var ox = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.XAxis);
                    var oy = new LineSeg3d(Point3d.Origin, Point3d.Origin + Vector3d.YAxis);

                    var axes = this.Create(ubiquitous, new[]
                        {
                            new GridAxis(ox, AxisNode.DefaultXAxisName, true),
                            new GridAxis(oy, AxisNode.DefaultYAxisName, true) 
                        });

                    var ubiquitousAxisGrid = new CustomAxisGridNode(ubiquitous);
                    foreach (var axis in axes)
                    {
                        axis.ParentPosId = ubiquitousAxisGrid.PosId;
                    }
                }

                ubiquitous.EnsureProductsExistanceOnDependantFloorPlans();
            }
        }

        /// <summary>
        /// Returns null when the slab has no storey placement, no extruded body, no outer footprint
        /// loop, or an extrusion not perpendicular to the pivot axis.
        /// </summary>
        private SlabDto GetMcSlabData(LorreVan.Architecture.Slab slab)
        {
            Location storeyPosition;
            if (!slab.Coordinates.TryGetStoreyPosition(out storeyPosition))
            {
                return null;
            }

            var geometry = slab.GetExtrudedAreaSolidBody();
            if (geometry == null)
            {
                return null;
            }

            var data = new SlabDto();

            // A body placement pointing straight up or down turns its height into the offset from
            // the axis, negated when pointing down, and moves the origin to Z 0; other tilts keep
            // the origin and use offset 0. Origin Z 50 with the Z axis down gives offset -50.
            if (geometry.Location.Axes.Z.IsCodirectionalTo(Vector3d.ZAxis))
            {
                data.OffsetFromAxis = geometry.Location.Origin.Z;
                geometry.Location.Origin = geometry.Location.Origin.Get2DCoord();
            }
            else if (geometry.Location.Axes.Z.IsCodirectionalTo(Vector3d.ZAxis.Negate()))
            {
                data.OffsetFromAxis = -geometry.Location.Origin.Z;
                geometry.Location.Origin = geometry.Location.Origin.Get2DCoord();
            }
            else
            {
                data.OffsetFromAxis = 0.0;
            }

            // The edge angle arrives in radians and is stored in degrees: 0.5236 becomes 30.
            data.EdgeDegreeAngle = slab.EdgeRadianAngle.RtoA();
            data.Thickness = slab.Thickness;

            // Placement and extrusion direction are both moved into the storey's coordinate
            // system, so InStoreyLevel below is the Z within the storey and the perpendicularity
            // test compares vectors in one system.
            geometry.Location = CoordinateConverter.FromLcsToFirstParentOfTypeCs<Storey>(slab, geometry.Location);
            geometry.ExtrusionDirection = geometry.ExtrusionDirection.TransformBy(geometry.Location.Lcs);
            var footprint = slab.Footprint;
            if (footprint == null || footprint.Outer == null)
            {
                return null;
            }

            data.Contours = new LocationLoops(footprint.Outer, footprint.Inner.ToList());
            data.InStoreyLevel = geometry.Location.Origin.Z;

            {
                // The converter derives the pivot axis, slope and orientation flags from the plane
                // spanned by the placement's X and Y axes.
                var plane = new Plane3d(geometry.Location.Origin, geometry.Location.Axes.X, geometry.Location.Axes.Y);
                var converter = new Plane3dToSlabConverter();
                Point3d start, end;
                double slopeAngle;
                bool isReversed;
                bool isProjectedOnTopPlane;
                converter.Fill(plane, out start, out end, out slopeAngle, out isReversed, out isProjectedOnTopPlane);

                // Trying to search for a plane of another slant angle. Should be perpendicular.
                if ((Math.PI / 2).FNE(geometry.ExtrusionDirection.GetAngleTo(start.GetVectorTo(end))))
                {
                    // Slab will not be imported.
                    return null;
                }

                // A reversed slab flips the edge angle's sign, so 30 becomes -30, and marks its
                // components reversed; !isProjectedOnTopPlane is passed as the reversed flag for
                // the axis alignment.
                if (isReversed)
                {
                    data.EdgeDegreeAngle = -data.EdgeDegreeAngle;
                }

                data.AxisAlignment = this.GetSlabAxisAlignment(data.OffsetFromAxis, data.Thickness, !isProjectedOnTopPlane);
                data.ComponentsAreReversed = isReversed;
                data.StartPoint = start;
                data.EndPoint = end;
                data.SlopeDegreeAngle = slopeAngle;
                data.SlabType = this.Convert(slab.Type);
            }

            return data;
        }

        /// <summary>
        /// Pairs a cached style with a flag telling whether its name, and for material styles its
        /// layer set, has been written; the flag turns true once and stays true.
        /// </summary>
        private class StyleUpdateInfo
        {
            public StyleUpdateInfo(StyleNode style, bool isUpdated)
            {
                this.Style = style;
                this.IsUpdated = isUpdated;
            }

            public StyleNode Style { get; private set; }

            public bool IsUpdated { get; set; }
        }


    }
}
