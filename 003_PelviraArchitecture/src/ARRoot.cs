/*
 * Holds the string names used to find nodes in the project tree and properties on objects, plus
 * static helpers for the architecture model. The helpers walk the view-model tree, find or create
 * a project's first site and building, and list the current document's objects.
 * AddObjectToStoreyPlan is the path an entity takes into the model. It maps the entity's runtime
 * type to a node kind and creates that node on the plan. It then binds the entity and its
 * activated style to the node. Last, it fills the dependent plans and shows each dependent object
 * whose plan is on the drawing. App and ProjectTab are shared static slots that are set elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renlelia.Types;
using Renlelia.Types.Generics;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Property;
using ArchProperties = Pelvira.Architecture.Properties;
using ArchitectureResources = Pelvira.Architecture.Properties.Resources;

namespace Pelvira.Architecture
{
    public static class ARRoot
    {
        /// <summary>
        /// Keys name kinds of tree nodes. In the code shown, Style selects the activated style node
        /// in AddObjectToStoreyPlan, and Wall, Column, Door and Window key the position-property
        /// table in PrjToPTPropMap.
        /// </summary>
        public static class Keys
        {
            public const string ProjectOptions = "Options";
            public const string DocSettings = "doc_settings";
            public const string Building = "building";
            public const string Storey = "storey";
            public const string StoreyPlan = "storey_plan";
            public const string Styles = "styles";
            public const string StyleGroup = "style_group";
            public const string Style = "style";
            public const string Wall = "wall";
            public const string Window = "window";
            public const string Door = "door";
            public const string Space = "space";
            public const string Storage = "storage";
            public const string CommonPropsNode = "";
            public const string Position = "pos";
            public const string Positions = "positions";
            public const string Zone = "zone";
            public const string Column = "column";
            public const string Level = "level";
            public const string LevelId = "level_id";
            public const string Levels = "levels";
            public const string Stair = "stair";
            public const string Slab = "slab";
            public const string Roof = "roof";
            public const string Hatch = "hatch";
            public const string MaterialsStore = "materials";
            public const string MaterialsStoreCategory = "materials_category";
            public const string InstanceMaterialsStore = "instance_materials";
            public const string MaterialLayer = "material_layer";
            public const string MaterialLayerCollection = "material_layer_collection";
            public const string Name = "Name";
            public const string Reports = "reports";
            public const string Report = "report";
            public const string Site = "site";
            public const string Project = "project";
            public const string Solution = "solution";
            public const string PropertyNamesStorage = "property_display_names";
            public const string Axis = "axis";
            public const string ProjectRoot = "prjType";
            public const string IfcEntityStore = "IfcEntityStore";
            public const string IfcEntity = "IfcEntity";
            public const string RoofGroup = "RoofGroup";
            public const string UbiquitousPlan = "UbiquitousPlan";
            public const string CustomAxisGrid = "CustomAxisGrid";
        }

        /// <summary>
        /// Names of entries in objects' property bags, grouped by object kind in nested classes.
        /// Some values repeat across groups: Column and WallObj both use the same strings for
        /// RadianAngle and Position, and Origin appears at top level and in McFormat. A name alone
        /// therefore does not tell which kind of object owns it.
        /// </summary>
        public static class PropertyNames
        {
            public const string Scale = "Scale";
            public const string DimScale = "DimScale";
            public const string Contours = "loops";
            public const string Thickness = "thickness";
            public const string MaterialLayersId = "material_layers_id";
            public const string Origin = "Origin";
            public const string Direction = "Direction";
            public const string MajorVersion = "MajorVersion";
            public const string MinorVersion = "MinorVersion";
            public const string IfcGuid = "IfcGlobalId";
            public const string IfcId = "IfcId";
            public const string IfcType = "IfcType";
            public const string ComponentsAreReversed = "ComponentsAreReversed";
            public const string LongName = "LongName";
            public const string Floor = "FloorRW";
            public const string Level = "Level";
            /// <summary>
            /// WallObjectOwnerSyncronizer writes a wall object's height above floor under this name
            /// when the object gets a new host wall.
            /// </summary>
            public const string InStoreyLevel = "Elevation";
            
            public static class Axis
            {
                public const string MarkerRadianAngle = "Axis marker angle";
                public const string MarkerPosition = "Marker position";
                public const string Type = "Axis type";
                public const string Name = "Axis name";
                public const string HasName2 = "Has name 2";
                public const string Name2 = "Axis name 2";
                public const string HasName3 = "Has name 3";
                public const string Name3 = "Axis name 3";
                public const string StartPoint = "Axis start";
                public const string EndPoint = "Axis end";
                public const string CenterPoint = "Axis center";
                public const string Radius = "Axis radius";
                public const string StartRadianAngle = "Axis start angle";
                public const string EndRadianAngle = "Axis end angle";
            }

            public static class Column
            {
                public const string RadianAngle = "radianAngle";
                public const string Position = "pPosition";
                public const string Diameter = "rColumnRadius";
                public const string Width = "rH";
                public const string Length = "rL";
                public const string Height = "rHeight";
            }

            public static class IfcEntity
            {
                public const string TransformationMatrix = "tfm";
            }

            public static class IfcEntityStore
            {
                public const string Stream = "stream";
            }

            public static class McFormat
            {
                public const string Origin = "Origin";
                public const string Format = "Format";
                public const string Multiplicity = "Multiplicity";
                public const string Orientation = "Orientation";
                public const string DrawingName = "DrawingName1";
            }



            public static class Project
            {
                public const string LevelsStringSeparator = "LevelsSeparator";
                public const string FileName = "FileName";
            }

            public static class Slab
            {
                public const string AxisAlignment = "AxisAlignment";
                public const string SlabType = "SlabType";
                public const string EdgeType = "EdgeType";
                public const string PivotAxisStartPoint = "PivotAxisStartPoint";
                public const string PivotAxisEndPoint = "PivotAxisEndPoint";
                public const string EdgeAngle = "EdgeAngle";
                public const string SlopeAngle = "SlopeAngle";
                public const string OffsetFromAxis = "OffsetFromAxis";
            }

            public static class Space
            {
                public const string Number = "number";
                public const string Perimeter = "mc_perimeter";
                public const string LongName = "description";
                public const string Type = "group";
                public const string ShowBorder = "draw_boundary";
                public const string Height = "height";
                public const string ShowMarkers = "show_markers";
            }

            public static class TemplatedObj
            {
                public const string TemplateId = "template_id";
                public const string TemplateName = "Template";
            }

            /// <summary>
            /// StartPoint, EndPoint, IsArc and Bulge are the only names PrjToPTPropMap treats as
            /// position properties, and only for walls.
            /// </summary>
            public static class Wall
			{
                public const string IsArc = "is_arc";
                public const string EndPoint = "End point";
                public const string Bulge = "bulge";
                public const string StartPoint = "Start point";
                public const string OffsetFromCenter = "axis_offset";
                public const string AxisJustify = "Justify";
                public const string Type = "Type";
				public const string Height = "Height";
				public const string Thickness = "Width";
				public const string Representation = "Representation";
				public const string Segment = "Segment";
			}

            public static class WallObj
            {
                public const string RadianAngle = "radianAngle";
                public const string Position = "pPosition";
                public const string Height = "H1";
                public const string Width = "rLength";
                public const string PanelDisposition = "rDisp";
                /// <summary>
                /// Read with a default of 0 when a wall object moves to a new wall, then copied
                /// into InStoreyLevel.
                /// </summary>
                public const string HeightAboveFloor = "rHfloor";
                public const string LeftPanelWidth = "rLength1";
                public const string RightPanelWidth = "rLength2";
                public const string Gabarit = "rGabarit";
                public const string ParentPosId = "ParentPosId";
                public const string Representation = "Representation";
            }
        }

        /// <summary>
        /// Keeps only the StandardStoreyNode entries of Storeys, in the order that collection
        /// yields them; no sorting happens here. A building with no standard storeys gives an empty
        /// list.
        /// </summary>
        internal static List<StandardStoreyNode> GetStoreysRangedByLevel(BuildingNode building)
        {
            return building.Storeys.OfType<StandardStoreyNode>().ToList();
        }

        /// <summary>
        /// Depth-first pre-order walk: each node is tested before its children, and the action runs
        /// on every match at any depth, including the starting node. Recursion depth equals the
        /// depth of the tree.
        /// </summary>
        internal static void ForEachTreeNodeViewModel(Predicate<ArchTreeNodeViewModel> predicate, Action<ArchTreeNodeViewModel> action, ArchTreeNodeViewModel nodeViewModel)
        {
            if (predicate(nodeViewModel))
                action(nodeViewModel);
            foreach (var child in nodeViewModel.Children)
            {
                ForEachTreeNodeViewModel(predicate, action, child);
            }
        }

        /// <summary>
        /// Pre-order search that returns the first match. A node wins over its own descendants.
        /// Select is lazy, so FirstOrDefault stops at the first child subtree that yields a match
        /// and does not search later siblings. Returns null when nothing in the subtree matches.
        /// </summary>
        private static ArchTreeNodeViewModel GetTreeNodeViewModel(Predicate<ArchTreeNodeViewModel> predicate, ArchTreeNodeViewModel nodeViewModel)
        {
            if (predicate(nodeViewModel))
                return nodeViewModel;

            return nodeViewModel.Children.Select(child => GetTreeNodeViewModel(predicate, child)).FirstOrDefault(vm => vm != null);
        }

        /// <summary>
        /// An entity whose type has no node kind gives a null node, and the method returns without
        /// changing anything. SetObject binds the entity before MainObject is used to fill the
        /// dependent plans.
        /// </summary>
        internal static void AddObjectToStoreyPlan(FloorPlanNodeBase floorPlan, McDbEntity dbEntity, RepositoryTransaction tr)
        {
            StoreyObjectNode node = AddNodeToStoreyPlan(floorPlan, dbEntity.Entity);

            if (node == null)
                return;

            // Only axis nodes are also registered on the building's UbiquitousPlan.
            if (node is AxisNode)
                node.MakeUbiquitousOn(floorPlan.Building.UbiquitousPlan);

            node.SetObject(dbEntity);


            // The style is the transaction's activated node of the entity under the Style key. If
            // none is activated, or it is not a StyleNode, StyleId keeps whatever value the node
            // was created with.
            StyleNode styleNode = tr.GetActivatedNodeOf(dbEntity, ARRoot.Keys.Style) as StyleNode;
            if (styleNode != null)
            {
                node.StyleId = styleNode.Id;
            }
            // Dependent instances are ensured before the loop. The loop then places each dependent
            // object on the drawing only when its own storey plan IsOnDrawing; the others are left
            // off the drawing.
            node.MainObject.EnsureExistanceOnDependentPlans();

            foreach (var depNode in node.MainObject.GetDependentObjects())
            {
                FloorPlanNodeBase fplan = depNode.StoreyPlan;
                if (fplan.IsOnDrawing)
                    depNode.PlaceOnDrawing();
            }
        }

        /// <summary>
        /// The first matching type check decides the node kind, e.g. an McPTDoor gives a DoorNode
        /// created on this plan. Because these are "is" tests, a type that derives from an
        /// earlier-checked type takes that earlier kind. Null or any unlisted type gives null.
        /// </summary>
        private static StoreyObjectNode AddNodeToStoreyPlan(FloorPlanNodeBase storeyPlan, McEntity obj)
        {
            if (obj is McRoom)
                return storeyPlan.CreateStoreyObject<RoomNode>();

            if (obj is McPTWall)
                return storeyPlan.CreateStoreyObject<WallNode>();

            if (obj is McPTWindow)
                return storeyPlan.CreateStoreyObject<WindowNode>();

            if (obj is McPTDoor)
                return storeyPlan.CreateStoreyObject<DoorNode>();

            if (obj is McPTColumn)
                return storeyPlan.CreateStoreyObject<ColumnNode>();

            if (obj is McSlab)
                return storeyPlan.CreateStoreyObject<SlabNode>();

            if (obj is McRoof)
                return storeyPlan.CreateStoreyObject<RoofNode>();

            if (obj is McAxisEntity)
                return storeyPlan.CreateStoreyObject<AxisNode>();

            return null;
        }

        /// <summary>
        /// Always resolves to the first site and that site's first building. Each one is created
        /// with its default resource name when its collection is empty.
        /// </summary>
        internal static BuildingNode GetFirstOrCreateBuilding(ProjectNode project)
        {
            var site = GetOrCreateSite(project);
            return GetOrCreateBuilding(site);
        }

        internal static BuildingNode GetOrCreateBuilding(SiteNode site)
        {
            BuildingNode building = site.Buildings.FirstOrDefault();
            if (building == null)
            {
                // Only the constructor receives the site; nothing here adds the new building to
                // site.Buildings explicitly.
                building = new BuildingNode(site) { Name = ArchProperties.Resources.BuildingName };
            }
            return building;
        }

        internal static SiteNode GetOrCreateSite(ProjectNode project)
        {
            SiteNode site = project.Sites.FirstOrDefault();
            if (site == null)
            {
                site = new SiteNode(project) { Name = ArchProperties.Resources.DefaultSiteName };
            }
            return site;
        }

        /// <summary>
        /// Null until some other code assigns it.
        /// </summary>
        internal static ArchApp App { get; set; }

        /// <summary>
        /// Selects the ids of all objects in the current document and opens each one. An id is
        /// skipped when GetObject returns null or the Cast result is null. The result is a fully
        /// built list, not a lazy sequence.
        /// </summary>
        internal static IEnumerable<McDbObject> GetAllObjectsInCurDoc()
        {
            List<McObjectId> objIds = McObjectManager.SelectObjects(new ObjectFilter(true) { AllObjects = true });
            List<McDbObject> result = new List<McDbObject>();

            foreach (McObjectId objId in objIds)
            {
                McDbObject dbObject = objId.GetObject()?.Cast<McDbObject>();

                if (dbObject != null)
                    result.Add(dbObject);
            }
            return result;
        }

        internal static ArchitecturePanelProjectAdapter ProjectTab { get; set; }

        /// <summary>
        /// Joins one token per layer with single spaces. Each token is the material name followed
        /// directly by the width, or just the width when the layer has no material. The width is
        /// formatted with at most two decimals and the current culture's decimal separator.
        /// Example: layers Brick 250 and Plaster 20.5 give "Brick250 Plaster20.5", and a 12.3 layer
        /// without material gives "12.3". Both a null collection and an empty collection give an
        /// empty string.
        /// </summary>
        internal static string GenerateMaterialCollectionName(MaterialLayerCollectionBase materialLayers)
        {
            if (materialLayers == null)
                return string.Empty;

            var materialNames = new List<string>();
            foreach (var mat in materialLayers)
            {
                var thickness = mat.Width.ToString("0.##");
                if (mat.Material != null)
                {
                    // A material with a null name contributes only its width.
                    var materialName = mat.Material.Name ?? string.Empty;
                    materialNames.Add(materialName + thickness);
                }
                else
                {
                    materialNames.Add(thickness);
                }
            }

            return string.Join(" ", materialNames.ToArray());
        }
    }
}
