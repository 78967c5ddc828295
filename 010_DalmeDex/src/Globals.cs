/*
 * Holds shared constants and lookup data for the IFC and BCF tooling: grouping modes, panel names,
 * file extensions, command-name strings, storage keys, WPF margins, BCF camera coefficients and a
 * table from IFC element types to tree-node icons. IfcNodeImages is built when Globals is first
 * initialized. Building it reads thirteen ImageStore node getters, so those icons are loaded at
 * that moment rather than on first display. Only the normal images are in the table, not the _dis
 * variants. An IfcCommonType without an entry has no icon in it.
 */
using Pelvira.BimAccess;
using Pelvira.Wpf.Media;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DalmeDex
{
    public static class Globals
    {
        public enum GroupingModes
        {
            /// <summary>
            /// NotDefined is pinned to -1 so the others count up from 0: Default = 0, Type = 1,
            /// BuildingStorey = 2, Layer = 3, UserDefined = 4; reordering members changes those
            /// numbers.
            /// </summary>
            NotDefined = -1,
            Default,
            Type,
            BuildingStorey,
            Layer,
            UserDefined
        }
        //--------------------------------------------------------------
        public const string BCF_PANEL_NAME = "BCF";
        public const string IFC_PANEL_NAME = "IFC";
        public const string CHECK_IM_PANEL_NAME = "CheckIM";
        //--------------------------------------------------------------
        public const string IFC_EXTENSION_WITH_DOT = ".ifc";
        /// <summary>
        /// Each extension includes its leading dot, the form System.IO.Path.GetExtension returns,
        /// so they compare directly with its result.
        /// </summary>
        public const string BCF_EXTENSION_WITH_DOT = ".bcf";
        public const string BCFZIP_EXTENSION_WITH_DOT = ".bcfzip";
        public const string JSON_EXTENSION_WITH_DOT = ".json";
        //--------------------------------------------------------------
        public const string COMMAND_IMPORT_IFC = "IfcView3D";
        /// <summary>
        /// The string value, not the constant's name, is what gets passed: COMMAND_IMPORT_IFC
        /// carries IfcView3D and COMMAND_REMOVE_SELECTED_NODES carries DeleteIfcEntity.
        /// </summary>
        public const string COMMAND_UPDATE_SELECTED_CHANGED_IFC_MODELS = "UpdateSelectedChangedIfcModels";
        public const string COMMAND_REMOVE_SELECTED_NODES = "DeleteIfcEntity";
        public const string COMMAND_SET_NODES_VISIBILITY = "SetNodesVisibility";
        public const string COMMAND_SET_NODES_VISIBILITY_SHOW_HIDE_ONLY_THIS = "SetNodesVisibilityShowHideOnlyThis";
        public const string COMMAND_APPLY_BCF_SCENE_TO_MODEL_OBJECTS = "ApplyBcfSceneToModelObjects";
        public const string COMMAND_SET_IFC_PROPERTY_VALUE = "SetIfcPropertyValue";
        public const string COMMAND_DOCUMENT_CHANGED = "DocumentChanged";
        public const string COMMAND_BCF_CHANGED = "BcfChanged";
        //--------------------------------------------------------------
        public const string IFC_FILE_PATHS_TO_VIRTUAL_CATALOG_PATHS_MAPPING_STORAGE = "IfcFilePathsToVirtualCatalogPathsMappingStorage";
        /// <summary>
        /// These are keys; changing a value changes the key used, so anything stored under the old
        /// string is no longer reached through it.
        /// </summary>
        public const string IFC_PLANS_PATHS_STORAGE = "IfcPlansPathsStorage";
        public const string IFC_CHECK_MODEL_RULES_SCRIPT_STORAGE = "IfcCheckModelRulesScriptStorage";
        public const string IFC_CHECK_MODEL_REPORTS_STORAGE = "IfcCheckModelReportsStorage";
        //--------------------------------------------------------------
        public static readonly Thickness RightMargin2 = new Thickness(0, 0, 2, 0);
        /// <summary>
        /// Thickness takes left, top, right, bottom, so both margins add space on the right only: 2
        /// and 3 units.
        /// </summary>
        public static readonly Thickness RightMargin3 = new Thickness(0, 0, 3, 0);
        public const int ImageSize16 = 16;
        //--------------------------------------------------------------
        public const double BCF_COEF_UNITS = 1000.0;
        public const double BCF_ORT_CAM_SCALE_COEF = 2.5;
        public const double BCF_PERSP_CAM_OPTIMAL_ANGLE = 65;
        //--------------------------------------------------------------
        public static readonly Dictionary<IfcCommonType, ImageSource> IfcNodeImages = new Dictionary<IfcCommonType, ImageSource> {
            { IfcCommonType.IfcDefault, ImageStore.DefaultNode},
            { IfcCommonType.IfcBuilding, ImageStore.BuildingNode},
            { IfcCommonType.IfcColumn, ImageStore.ColumnNode},
            { IfcCommonType.IfcDoor, ImageStore.DoorNode},
            { IfcCommonType.IfcProject, ImageStore.ProjectNode},
            { IfcCommonType.IfcRoof, ImageStore.RoofNode},
            { IfcCommonType.IfcSite, ImageStore.SiteNode},
            { IfcCommonType.IfcSlab, ImageStore.SlabNode},
            { IfcCommonType.IfcSpace, ImageStore.SpaceNode},
            { IfcCommonType.IfcStair, ImageStore.StairNode},
            { IfcCommonType.IfcStorey, ImageStore.StoreyNode},
            { IfcCommonType.IfcWall, ImageStore.WallNode},
            { IfcCommonType.IfcWindow, ImageStore.WindowNode}
        };
        //--------------------------------------------------------------
    }
}
