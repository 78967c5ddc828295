namespace Pelvira.Architecture.Controls {
    /// <summary>
    ///   The strings of RoomDialogResources, looked up in the embedded resources "Pelvira.Architecture.Controls.RoomDialogResources" for Culture.
    /// </summary>
    internal class RoomDialogResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelvira.Architecture.Controls.RoomDialogResources", typeof(RoomDialogResources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string GarnitureCtl_Area {
            get { return ResourceManager.GetString("GarnitureCtl_Area", resourceCulture); }
        }

        public static string GarnitureCtl_CreateWallGroup {
            get { return ResourceManager.GetString("GarnitureCtl_CreateWallGroup", resourceCulture); }
        }

        public static string GarnitureCtl_MainWallGroup {
            get { return ResourceManager.GetString("GarnitureCtl_MainWallGroup", resourceCulture); }
        }

        public static string GarnitureCtl_Modifier {
            get { return ResourceManager.GetString("GarnitureCtl_Modifier", resourceCulture); }
        }

        public static string GarnitureCtl_NewWallGroup {
            get { return ResourceManager.GetString("GarnitureCtl_NewWallGroup", resourceCulture); }
        }

        public static string GarnitureCtl_Opening {
            get { return ResourceManager.GetString("GarnitureCtl_Opening", resourceCulture); }
        }

        public static string GarnitureCtl_Perimeter {
            get { return ResourceManager.GetString("GarnitureCtl_Perimeter", resourceCulture); }
        }

        public static string GarnitureCtl_PerimeterDoorwaysOnly {
            get { return ResourceManager.GetString("GarnitureCtl_PerimeterDoorwaysOnly", resourceCulture); }
        }

        public static string GarnitureCtl_PerimeterExceptDoorways {
            get { return ResourceManager.GetString("GarnitureCtl_PerimeterExceptDoorways", resourceCulture); }
        }

        public static string GarnitureCtl_WallArea {
            get { return ResourceManager.GetString("GarnitureCtl_WallArea", resourceCulture); }
        }

        public static string GarnitureCtl_WallsAndPartitions {
            get { return ResourceManager.GetString("GarnitureCtl_WallsAndPartitions", resourceCulture); }
        }

        public static string NumberOfSelectedRooms_Format {
            get { return ResourceManager.GetString("NumberOfSelectedRooms_Format", resourceCulture); }
        }

        public static string SelectFloorCrossSection_Prompt {
            get { return ResourceManager.GetString("SelectFloorCrossSection_Prompt", resourceCulture); }
        }

        public static string SpecifyInsertionPoint_Prompt {
            get { return ResourceManager.GetString("SpecifyInsertionPoint_Prompt", resourceCulture); }
        }

        public static string StdMarkerName_Area {
            get { return ResourceManager.GetString("StdMarkerName_Area", resourceCulture); }
        }

        public static string StdMarkerName_FinishedArea {
            get { return ResourceManager.GetString("StdMarkerName_FinishedArea", resourceCulture); }
        }

        public static string StdMarkerName_NameAndArea {
            get { return ResourceManager.GetString("StdMarkerName_NameAndArea", resourceCulture); }
        }

        public static string StdMarkerName_NameAndFinishedArea {
            get { return ResourceManager.GetString("StdMarkerName_NameAndFinishedArea", resourceCulture); }
        }

        public static string StdMarkerName_RoomNumber {
            get { return ResourceManager.GetString("StdMarkerName_RoomNumber", resourceCulture); }
        }
    }
}
