/*
 * Gathers the architecture module's shared pieces: the running ArchApp instance, the string keys
 * under which project nodes and their properties are stored, and helpers that turn a newly added
 * drawing entity into a product node on a floor plan. AddObjectToFloorPlan picks a node type from
 * the entity's class, and InitObjectOnFloorPlan then binds the entity, copies its style and
 * spreads the product to dependent floor plans. GenerateMaterialCollectionName builds a display
 * name for a layer collection from material names and layer widths. App is the only mutable state
 * here, and ArchInitializer sets and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Objects;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Projects;

namespace Pelvira.Architecture
{
    public static class ARRoot
    {
        #region application

        /// <summary>
        /// Set by ArchInitializer.InitializeCore and reset to null by TerminateCore.
        /// OnObjectAppended checks it for null before linking, but other readers such as
        /// InitializeUI assume it is set.
        /// </summary>
        internal static ArchApp App { get; set; }

        #endregion

        #region node names
        /// <summary>
        /// Key names for project nodes and other data keypoints.
        /// </summary>
        public static class Keys
		{
            #region general nodes

			/// <summary>
			/// Solution options node name.
			/// </summary>
			public const string ProjectOptions = "Options";

            /// <summary>
            /// Document settings node name.
            /// </summary>
            public const string DocSettings = "doc_settings";

            /// <summary>
            /// Building node name.
            /// </summary>
            public const string Building = "building";

            /// <summary>
            /// Level node name.
            /// </summary>
            public const string Storey = "storey";

            /// <summary>
            /// FloorPlan node name.
            /// </summary>
            public const string FloorPlan = "storey_plan";

            /// <summary>
            /// Styles root node name.
            /// </summary>
            public const string StylesRoot = "styles";

            /// <summary>
            /// StyleGroup node name.
            /// </summary>
            public const string StyleGroup = "style_group";


            /// <summary>
            /// Style node name.
            /// </summary>
            public const string Style = "style";

            /// <summary>
            /// Node names for the plan elements. Lookups match on the string value, not the
            /// constant's name, so a changed value no longer matches nodes saved under the old
            /// string.
            /// </summary>
            public const string Wall = "wall";
            public const string Window = "window";
            public const string Door = "door";
            public const string Space = "space";

            public const string Storage = "storage";
            #endregion
			#region product nodes

            /// <summary>
            /// Common properties key.
            /// </summary>
            public const string CommonPropsNode = "";

            /// <summary>
            /// Position node name.
            /// </summary>
            public const string Position = "pos";

            /// <summary>
            /// Positions root node name.
            /// </summary>
            public const string Positions = "positions";

			/// <summary>
			/// Same as Contour. 
			/// node type becomes outdated, but not the name.
			/// </summary>
			public const string FloorBorder = "zone";

            public const string Column = "column";

            /// <summary>
            /// Three related keys: the node name, its id key and the root of the level list.
            /// Keys.Level is lowercase "level", while PropertyNames.Level is "Level", so the two
            /// are separate keys.
            /// </summary>
            public const string Level = "level";
            public const string LevelId = "level_id";
            public const string Levels = "levels";

            public const string Stair = "stair";

            /// <summary>
            /// Slab node name.
            /// </summary>
            public const string Slab = "slab";

            /// <summary>
            /// Roof node name.
            /// </summary>
            public const string Roof = "roof";
            
            /// <summary>
            /// Hatch node name.
            /// </summary>
            public const string Hatch = "hatch";

			/// <summary>
			/// Materials root node name.
			/// </summary>
			public const string MaterialsRoot = "materials";

			/// <summary>
			/// MaterialGroup node name.
			/// </summary>
			public const string MaterialGroup = "materials_category";

			/// <summary>
			/// MaterialLayer node name.
			/// </summary>
			public const string MaterialLayer = "material_layer";

			/// <summary>
			/// MaterialLayerCollection node name.
			/// </summary>
			public const string MaterialLayerCollection = "material_layer_collection";

			#endregion
			#region property names

			/// <summary>
			/// Name of a property that stores name.
			/// </summary>
			public const string Name = "Name";
            
            /// <summary>
            /// Reports root node name.
            /// </summary>
            public const string Reports = "reports";

            /// <summary>
            /// Report node name.
            /// </summary>
            public const string Report = "report";

		    /// <summary>
		    /// Site node name.
		    /// </summary>
		    public const string Site = "site";

            /// <summary>
            /// Project node name.
            /// </summary>
            public const string Project = "project";

			public const string Solution = "solution";

			public const string PropertyNamesStorage = "property_display_names";

		    public const string Axis = "axis";
		    
			/// <summary>
			/// The value "prjType" does not follow the constant's name, so search for the string
			/// itself when tracing where the project root node is read.
			/// </summary>
			public const string ProjectRoot = "prjType";

		    /// <summary>
		    /// Store and per-entity node names for IFC data. Like the names below, they use
		    /// PascalCase values, unlike the snake_case node names above.
		    /// </summary>
		    public const string IfcEntityStore = "IfcEntityStore";
		    public const string IfcEntity = "IfcEntity";

	        public const string RoofGroup = "RoofGroup";

			public const string UbiquitousFloorPlan = "UbiquitousPlan";

			public const string CustomAxisGrid = "CustomAxisGrid";

		    public const string IfcModifications = "IfcModifications";

            /// <summary>
            /// Current name for contour nodes. It is distinct from the value "zone" that
            /// FloorBorder keeps for the same concept.
            /// </summary>
            public const string ContourNode = "Contour";
			#endregion
        }
		#endregion

		/// <summary>
		/// Property keys read and written on nodes, grouped by node kind in nested classes. The
		/// string is what matters, and several values differ from their constant names: Floor is
		/// "FloorRW", InStoreyLevel is "Elevation" and Wall.Thickness is "Width".
		/// </summary>
		public static class PropertyNames
		{

			/// <summary>
			/// Scale of the drawing. 
			/// </summary>
			public const string Scale = "Scale";
			
			public const string DimScale = "DimScale";

			/// <summary>
			/// Contours are stored under "loops", not under a key spelled like the constant.
			/// </summary>
			public const string Contours = "loops";

			/// <summary>
			/// This is not the same key as Wall.Thickness, whose value is "Width".
			/// </summary>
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

            /// <summary>
            /// The value "FloorRW" does not match the constant name Floor, so search by the value
            /// when tracing readers.
            /// </summary>
            public const string Floor = "FloorRW";
			public const string DbEntityId = "DbEntityId";

			public const string Description = "Description";

            public const string Level = "Level";

	        /// <summary>
	        /// InStoreyLevel is stored under "Elevation". Storey.Elevations below is a different
	        /// key, lowercase and plural.
	        /// </summary>
	        public const string InStoreyLevel = "Elevation";

			/// <summary>
			/// This nested class shares its name with Keys.Project but holds property names, not
			/// node names.
			/// </summary>
			public static class Project
			{
				public const string LevelsStringSeparator = "LevelsSeparator";

				public const string FileName = "FileName";

				public const string IfcFileLastModificationDate = "IfcFileLastModificationDate";

				public const string Phase = "Phase";

				public const string TrueNorthDirection = "TrueNorthDirection";
			}

			/// <summary>
			/// Keys for a format's properties. DrawingName's value ends in "1", so a lookup under
			/// "DrawingName" would not match it.
			/// </summary>
			public static class McFormat
			{
				public const string Origin = "Origin";
				public const string Format = "Format";
				public const string Multiplicity = "Multiplicity";
				public const string Orientation = "Orientation";
				public const string DrawingName = "DrawingName1";
			}

			/// <summary>
			/// Axis keys are phrases with spaces and must be matched exactly, spaces and case
			/// included. Name2 and Name3 each pair with their own HasName flag key.
			/// </summary>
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

			public static class Storey
			{
				public const string Elevations = "elevations";
			}

            /// <summary>
            /// Two keys for an object's template: its id under "template_id" and its name under
            /// "Template".
            /// </summary>
            public static class TemplatedObj
            {
                public const string TemplateId = "template_id";

                public const string TemplateName = "Template";
            }

            /// <summary>
            /// StartPoint, EndPoint, IsArc and Bulge carry the four values that PrjToPTPropMap
            /// lists as wall position properties. That map repeats the literals rather than
            /// referring to these constants, so renaming one of these strings needs the same change
            /// there.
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

            /// <summary>
            /// WallObj keys use short prefixed values. Width, LeftPanelWidth and RightPanelWidth
            /// are "rLength", "rLength1" and "rLength2", and Representation repeats the value of
            /// Wall.Representation.
            /// </summary>
            public static class WallObj
            {
                public const string RadianAngle = "radianAngle";
                public const string Position = "pPosition";
                public const string Height = "H1";
                public const string Width = "rLength";
                public const string PanelDisposition = "rDisp";
                public const string HeightAboveFloor = "rHfloor";
                public const string LeftPanelWidth = "rLength1";
                public const string RightPanelWidth = "rLength2";
                public const string Gabarit = "rGabarit";
                public const string ParentPosId = "ParentPosId";
                public const string Representation = "Representation";
            }

            /// <summary>
            /// RadianAngle and Position share their values with WallObj ("radianAngle" and
            /// "pPosition"). Width and Length are "rH" and "rL", and Diameter is stored under
            /// "rColumnRadius".
            /// </summary>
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
				/// <summary>
				/// The transformation matrix of an IfcEntity node is stored under the short key
				/// "tfm".
				/// </summary>
				public const string TransformationMatrix = "tfm";
			}

		    /// <summary>
		    /// Space values differ from their constant names: LongName is "description", Type is
		    /// "group" and Perimeter is "mc_perimeter".
		    /// </summary>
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
			/// <summary>
			/// All keys in the nested EmbeddedElement class carry the "slab_emb_el_" prefix.
			/// </summary>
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

                public static class EmbeddedElement
                {
                    public const string Type = "slab_emb_el_type";
                    public const string Comment = "slab_emb_el_comment";
                    public const string NodeId = "slab_emb_el_NodeId";
                }
            }
		}

        #region static functions

        /// <summary>
        /// Creates a product node of the kind matching the entity, then initializes it. For
        /// example, an McPTWall yields a WallNode. Entities of any other class get no node, and the
        /// method returns without using the transaction.
        /// </summary>
        internal static void AddObjectToFloorPlan(FloorPlanNodeBase floorPlan, McDbEntity dbEntity, NodeStorageTransaction tr)
        {
            var product = AddNodeToFloorPlan(floorPlan, dbEntity.Entity);
            if (product == null) return;
            InitObjectOnFloorPlan(floorPlan, dbEntity, product, tr);
        }

	    internal static void InitObjectOnFloorPlan(FloorPlanNodeBase floorPlan, McDbEntity dbEntity, ProductNodeBase product, Pelvira.Architecture.Persistance.NodeStorageTransaction tr)
	    {
			// Axis products are made ubiquitous on the building's ubiquitous plan before anything
			// else is set on them.
			if (product is AxisNode)
				product.MakeUbiquitousOn(floorPlan.Building.UbiquitousFloorPlan);
			product.SetObject(dbEntity);
		    // The style comes from the node activated under Keys.Style in the caller's
		    // transaction. When none is found, or the node is not a StyleNode, StyleId keeps its
		    // current value.
		    var style = tr.GetActivatedNodeOf(dbEntity, Keys.Style) as StyleNode;
		    if (style != null)
		    {
			    product.StyleId = style.Id;
		    }
			// EnsureExistanceOnDependentFloorPlans runs before the loop, so dependents it creates
			// are among those enumerated next.
			product.MainProduct.EnsureExistanceOnDependentFloorPlans();

			foreach (var nForPlace in product.MainProduct.GetDependentProducts())
			{
				var plan = nForPlace.FloorPlan;
				// Dependent products whose plan is not on the drawing stay in the node tree but
				// are not placed.
				if (plan.IsOnDrawing)
				{
					nForPlace.PlaceOnDrawing();
				}
			}
		}

		/// <summary>
		/// Tests the entity's class in a fixed order and creates the node for the first match. It
		/// returns null, creating nothing, when no test matches. A new supported class needs its
		/// own test here, placed before any class it derives from, because an is-test on a base
		/// class also matches subclasses.
		/// </summary>
		private static ProductNodeBase AddNodeToFloorPlan(FloorPlanNodeBase floorPlan, McEntity obj)
        {
            if (obj is McRoom)
                return floorPlan.CreateProduct<RoomNode>();
            if (obj is McPTWall)
                return floorPlan.CreateProduct<WallNode>();
            if (obj is McPTWindow)
                return floorPlan.CreateProduct<WindowNode>();
            if (obj is McPTDoor)
                return floorPlan.CreateProduct<DoorNode>();
            if (obj is McPTColumn)
                return floorPlan.CreateProduct<ColumnNode>();
            if (obj is McSlab)
                return floorPlan.CreateProduct<SlabNode>();
            if (obj is McRoof)
                return floorPlan.CreateProduct<RoofNode>();
            if (obj is McAxisEntity)
                return floorPlan.CreateProduct<AxisNode>();
            return null;
        }

        #endregion

        #region GenerateMaterialCollectionName
        /// <summary>
        /// Writes each layer as its material name followed directly by its width, then joins the
        /// layers with spaces. The "0.##" format keeps at most two decimals, drops trailing zeros
        /// and uses the current culture's decimal separator. Example: a 250 layer of "Brick" plus a
        /// 12.5 layer with no material give "Brick250 12.5". A null collection or one with no
        /// layers gives an empty string.
        /// </summary>
        internal static string GenerateMaterialCollectionName(MaterialLayerCollectionBase materialLayers)
        {
            if (materialLayers == null) return string.Empty;
            var result = new List<string>();
            foreach (MaterialLayer item in materialLayers)
            {
                var width = item.Width.ToString("0.##");
                if (item.Material != null)
                {
                    // A material with a null name still contributes its width, so its entry looks
                    // the same as a layer with no material.
                    var name = item.Material.Name ?? string.Empty;
                    result.Add(name + width);
                }
                else
                    result.Add(width);
            }
            return string.Join(" ", result.ToArray());
        }
        #endregion
    }
}
