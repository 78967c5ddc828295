/*
 * Lazily creates and caches WPF ImageSource icons, one static property per icon and, for all but
 * Warning, a _dis property for the disabled look. Each getter tests its private backing field,
 * fills it on first read and returns that same object afterwards. Images come from McImageService,
 * given an integer id from the fields at the end and returning the common image or its grayed-out
 * form for that id. Other images come from a Properties.Resources bitmap passed to
 * ConvertBitmapToImageSource, with the disabled look stored as a separate resource.
 * Globals.IfcNodeImages reads the node getters while it initializes.
 */
using Pelvira.Wpf.Media;


namespace DalmeDex
{
    public static partial class ImageStore
    {
        public static System.Windows.Media.ImageSource Folder
        {
            get
            {
                // Trace: on the first read m_folder is null, so GetCommonImage(280) runs and its
                // result is stored; a second read finds the field set and returns it with no
                // service call.
                if (m_folder == null)
                {
                    // A null result is not remembered as such: the field stays null, so each later
                    // read calls the service again until an image comes back.
                    m_folder = McImageService.GetCommonImage(m_folder_id);

                }
                return m_folder;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Folder_dis
        {
            get
            {
                if (m_folder_dis == null)
                {
                    // Shares m_folder_id with Folder, so the normal and grayed images always come
                    // from the same id; changing that field moves both properties together.
                    m_folder_dis = McImageService.GetCommonGrayedOutImage(m_folder_id);
                }
                return m_folder_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource OpenFolder
        {
            get
            {
                // Cached apart from Folder; reading one folder icon never loads the other, and
                // each has its own id field.
                if (m_openFolder == null)
                {
                    m_openFolder = McImageService.GetCommonImage(m_openFolder_id);

                }
                return m_openFolder;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource OpenFolder_dis
        {
            get
            {
                // Does not read OpenFolder; the grayed image is requested from the service
                // directly by id, so it can be loaded first or on its own.
                if (m_openFolder_dis == null)
                {
                    m_openFolder_dis = McImageService.GetCommonGrayedOutImage(m_openFolder_id);
                }
                return m_openFolder_dis;
            }
        }

        //------------------------------------------------------------------
        public static System.Windows.Media.ImageSource ListExport
        {
            get
            {
                // Service-backed through m_listExport_id (212); the id is handed over without any
                // check here, so the service alone decides what it resolves to.
                if (m_listExport == null)
                {
                    m_listExport = McImageService.GetCommonImage(m_listExport_id);
                }
                return m_listExport;
            }
        }
        public static System.Windows.Media.ImageSource ListExport_dis
        {
            // Paired with ListExport by id, but cached separately, so the first access to each
            // costs one service call of its own.
            get
            {
                if (m_listExport_dis == null)
                {
                    m_listExport_dis = McImageService.GetCommonGrayedOutImage(m_listExport_id);
                }
                return m_listExport_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource ListImport
        {
            get
            {
                // Unlike ListExport, this icon has no id: it is made once, on first read, from the
                // embedded bitmap list_import by ConvertBitmapToImageSource.
                if (m_listImport == null)
                {
                    m_listImport = ConvertBitmapToImageSource(Properties.Resources.list_import);
                }
                return m_listImport;
            }
        }
        public static System.Windows.Media.ImageSource ListImport_dis
        {
            get
            {
                // The disabled look is its own bitmap, list_import_dis, not a grayed copy of
                // list_import, so editing one resource leaves the other unchanged.
                if (m_listImport_dis == null)
                {
                    m_listImport_dis = ConvertBitmapToImageSource(Properties.Resources.list_import_dis);
                }
                return m_listImport_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Update
        {
            get
            {
                // Id 1 from m_update_id is passed as is; the ids are neither ordered nor
                // contiguous, so the field's value, not its place in the list, decides the image.
                if (m_update == null)
                {
                    m_update = McImageService.GetCommonImage(m_update_id);
                }
                return m_update;
            }
        }
        public static System.Windows.Media.ImageSource Update_dis
        {
            // Grayed counterpart of Update, resolved from the same id 1.
            get
            {
                if (m_update_dis == null)
                {
                    m_update_dis = McImageService.GetCommonGrayedOutImage(m_update_id);
                }
                return m_update_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Delete
        {
            get
            {
                // Uses m_delete_id (3); once cached, every read returns the identical object
                // reference.
                if (m_delete == null)
                {
                    m_delete = McImageService.GetCommonImage(m_delete_id);
                }
                return m_delete;
            }
        }
        public static System.Windows.Media.ImageSource Delete_dis
        {
            // Until Delete_dis is read, m_delete_dis stays null and the service is never asked for
            // the grayed form.
            get
            {
                if (m_delete_dis == null)
                {
                    m_delete_dis = McImageService.GetCommonGrayedOutImage(m_delete_id);
                }
                return m_delete_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Settings
        {
            get
            {
                // Each icon owns one backing field; adding an icon means a property, its private
                // field and, for a service image, an id field in the block at the end.
                if (m_settings == null)
                {
                    m_settings = McImageService.GetCommonImage(m_settings_id);
                }
                return m_settings;
            }
        }
        public static System.Windows.Media.ImageSource Settings_dis
        {
            // Grayed from m_settings_id (72) by the service, loaded independently of Settings.
            get
            {
                if (m_settings_dis == null)
                {
                    m_settings_dis = McImageService.GetCommonGrayedOutImage(m_settings_id);
                }
                return m_settings_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Lens
        {
            get
            {
                // Lens and Lens_dis both resolve through m_lens_id, which holds 242.
                if (m_lens == null)
                {
                    m_lens = McImageService.GetCommonImage(m_lens_id);
                }
                return m_lens;
            }
        }
        public static System.Windows.Media.ImageSource Lens_dis
        {
            // Grayed lens icon; loading it does not populate m_lens.
            get
            {
                if (m_lens_dis == null)
                {
                    m_lens_dis = McImageService.GetCommonGrayedOutImage(m_lens_id);
                }
                return m_lens_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Eye
        {
            get
            {
                // Eye and EyeOne are separate icons with separate ids (526 and 680) and separate
                // caches; loading one does not load the other.
                if (m_eye == null)
                {
                    m_eye = McImageService.GetCommonImage(m_eye_id);
                }
                return m_eye;
            }
        }
        public static System.Windows.Media.ImageSource Eye_dis
        {
            // Grayed form for m_eye_id, cached in m_eye_dis.
            get
            {
                if (m_eye_dis == null)
                {
                    m_eye_dis = McImageService.GetCommonGrayedOutImage(m_eye_id);
                }
                return m_eye_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource EyeOne
        {
            get
            {
                // Same first-read trace as Folder, here with id 680 stored into m_eyeOne.
                if (m_eyeOne == null)
                {
                    m_eyeOne = McImageService.GetCommonImage(m_eyeOne_id);
                }
                return m_eyeOne;
            }
        }
        public static System.Windows.Media.ImageSource EyeOne_dis
        {
            // Grayed counterpart of EyeOne, from the same id 680.
            get
            {
                if (m_eyeOne_dis == null)
                {
                    m_eyeOne_dis = McImageService.GetCommonGrayedOutImage(m_eyeOne_id);
                }
                return m_eyeOne_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Grouping
        {
            get
            {
                // Id 436 via m_grouping_id; loaded only when first read.
                if (m_grouping == null)
                {
                    m_grouping = McImageService.GetCommonImage(m_grouping_id);
                }
                return m_grouping;
            }
        }
        public static System.Windows.Media.ImageSource Grouping_dis
        {
            // Grayed grouping icon, cached in m_grouping_dis.
            get
            {
                if (m_grouping_dis == null)
                {
                    m_grouping_dis = McImageService.GetCommonGrayedOutImage(m_grouping_id);
                }
                return m_grouping_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource Warning
        {
            get
            {
                // Resource-backed from Properties.Resources.warning and the one icon here without
                // a _dis property, so this class offers no disabled form of it.
                if (m_warning == null)
                {
                    m_warning = ConvertBitmapToImageSource(Properties.Resources.warning);
                }
                return m_warning;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource DefaultNode
        {
            get
            {
                // Globals.IfcNodeImages maps IfcCommonType.IfcDefault to this getter, so it is
                // loaded when Globals initializes, even if nothing reads DefaultNode directly.
                if (m_defaultNode == null)
                {
                    m_defaultNode = McImageService.GetCommonImage(m_defaultNode_id);
                }
                return m_defaultNode;
            }
        }
        public static System.Windows.Media.ImageSource DefaultNode_dis
        {
            // None of the node _dis properties are in Globals.IfcNodeImages; each loads only when
            // read directly.
            get
            {
                if (m_defaultNode_dis == null)
                {
                    m_defaultNode_dis = McImageService.GetCommonGrayedOutImage(m_defaultNode_id);
                }
                return m_defaultNode_dis;
            }
        }

        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource StoreyNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcStorey in Globals.IfcNodeImages; id 396.
                if (m_storeyNode == null)
                {
                    m_storeyNode = McImageService.GetCommonImage(m_storeyNode_id);
                }
                return m_storeyNode;
            }
        }
        public static System.Windows.Media.ImageSource StoreyNode_dis
        {
            // Grayed storey icon, same id 396.
            get
            {
                if (m_storeyNode_dis == null)
                {
                    m_storeyNode_dis = McImageService.GetCommonGrayedOutImage(m_storeyNode_id);
                }
                return m_storeyNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource WallNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcWall; id 644.
                if (m_wallNode == null)
                {
                    m_wallNode = McImageService.GetCommonImage(m_wallNode_id);
                }
                return m_wallNode;
            }
        }
        public static System.Windows.Media.ImageSource WallNode_dis
        {
            // Grayed wall icon from id 644.
            get
            {
                if (m_wallNode_dis == null)
                {
                    m_wallNode_dis = McImageService.GetCommonGrayedOutImage(m_wallNode_id);
                }
                return m_wallNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource WindowNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcWindow; id 645.
                if (m_windowNode == null)
                {
                    m_windowNode = McImageService.GetCommonImage(m_windowNode_id);
                }
                return m_windowNode;
            }
        }
        public static System.Windows.Media.ImageSource WindowNode_dis
        {
            // Grayed window icon from id 645.
            get
            {
                if (m_windowNode_dis == null)
                {
                    m_windowNode_dis = McImageService.GetCommonGrayedOutImage(m_windowNode_id);
                }
                return m_windowNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource DoorNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcDoor; id 646.
                if (m_doorNode == null)
                {
                    m_doorNode = McImageService.GetCommonImage(m_doorNode_id);
                }
                return m_doorNode;
            }
        }
        public static System.Windows.Media.ImageSource DoorNode_dis
        {
            // Grayed door icon from id 646.
            get
            {
                if (m_doorNode_dis == null)
                {
                    m_doorNode_dis = McImageService.GetCommonGrayedOutImage(m_doorNode_id);
                }
                return m_doorNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource ColumnNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcColumn; id 647.
                if (m_columnNode == null)
                {
                    m_columnNode = McImageService.GetCommonImage(m_columnNode_id);
                }
                return m_columnNode;
            }
        }
        public static System.Windows.Media.ImageSource ColumnNode_dis
        {
            // Grayed column icon from id 647.
            get
            {
                if (m_columnNode_dis == null)
                {
                    m_columnNode_dis = McImageService.GetCommonGrayedOutImage(m_columnNode_id);
                }
                return m_columnNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource StairNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcStair; id 648.
                if (m_stairNode == null)
                {
                    m_stairNode = McImageService.GetCommonImage(m_stairNode_id);
                }
                return m_stairNode;
            }
        }
        public static System.Windows.Media.ImageSource StairNode_dis
        {
            // Grayed stair icon from id 648.
            get
            {
                if (m_stairNode_dis == null)
                {
                    m_stairNode_dis = McImageService.GetCommonGrayedOutImage(m_stairNode_id);
                }
                return m_stairNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource SpaceNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcSpace; id 366.
                if (m_spaceNode == null)
                {
                    m_spaceNode = McImageService.GetCommonImage(m_spaceNode_id);
                }
                return m_spaceNode;
            }
        }
        public static System.Windows.Media.ImageSource SpaceNode_dis
        {
            // Grayed space icon from id 366.
            get
            {
                if (m_spaceNode_dis == null)
                {
                    m_spaceNode_dis = McImageService.GetCommonGrayedOutImage(m_spaceNode_id);
                }
                return m_spaceNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource SlabNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcSlab; id 650.
                if (m_slabNode == null)
                {
                    m_slabNode = McImageService.GetCommonImage(m_slabNode_id);
                }
                return m_slabNode;
            }
        }
        public static System.Windows.Media.ImageSource SlabNode_dis
        {
            // Grayed slab icon from id 650.
            get
            {
                if (m_slabNode_dis == null)
                {
                    m_slabNode_dis = McImageService.GetCommonGrayedOutImage(m_slabNode_id);
                }
                return m_slabNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource RoofNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcRoof; id 672.
                if (m_roofNode == null)
                {
                    m_roofNode = McImageService.GetCommonImage(m_roofNode_id);
                }
                return m_roofNode;
            }
        }
        public static System.Windows.Media.ImageSource RoofNode_dis
        {
            // Grayed roof icon from id 672.
            get
            {
                if (m_roofNode_dis == null)
                {
                    m_roofNode_dis = McImageService.GetCommonGrayedOutImage(m_roofNode_id);
                }
                return m_roofNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource BuildingNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcBuilding; id 521.
                if (m_buildingNode == null)
                {
                    m_buildingNode = McImageService.GetCommonImage(m_buildingNode_id);
                }
                return m_buildingNode;
            }
        }
        public static System.Windows.Media.ImageSource BuildingNode_dis
        {
            // Grayed building icon from id 521.
            get
            {
                if (m_buildingNode_dis == null)
                {
                    m_buildingNode_dis = McImageService.GetCommonGrayedOutImage(m_buildingNode_id);
                }
                return m_buildingNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource SiteNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcSite; id 291.
                if (m_siteNode == null)
                {
                    m_siteNode = McImageService.GetCommonImage(m_siteNode_id);
                }
                return m_siteNode;
            }
        }
        public static System.Windows.Media.ImageSource SiteNode_dis
        {
            // Grayed site icon from id 291.
            get
            {
                if (m_siteNode_dis == null)
                {
                    m_siteNode_dis = McImageService.GetCommonGrayedOutImage(m_siteNode_id);
                }
                return m_siteNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource ProjectNode
        {
            get
            {
                // Mapped from IfcCommonType.IfcProject; id 575. Because Globals reads every node
                // getter while building its table, their first loads all happen together at that
                // point.
                if (m_projectNode == null)
                {
                    m_projectNode = McImageService.GetCommonImage(m_projectNode_id);
                }
                return m_projectNode;
            }
        }
        public static System.Windows.Media.ImageSource ProjectNode_dis
        {
            // Grayed project icon from id 575, outside the Globals table.
            get
            {
                if (m_projectNode_dis == null)
                {
                    m_projectNode_dis = McImageService.GetCommonGrayedOutImage(m_projectNode_id);
                }
                return m_projectNode_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource FolderAdd
        {
            get
            {
                // Service-backed through m_folderAdd_id (22).
                if (m_folderAdd == null)
                {
                    m_folderAdd = McImageService.GetCommonImage(m_folderAdd_id);
                }
                return m_folderAdd;
            }
        }
        public static System.Windows.Media.ImageSource FolderAdd_dis
        {
            // Grayed form for the same id 22.
            get
            {
                if (m_folderAdd_dis == null)
                {
                    m_folderAdd_dis = McImageService.GetCommonGrayedOutImage(m_folderAdd_id);
                }
                return m_folderAdd_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource FolderRename
        {
            get
            {
                // Resource-backed like ListImport, with folder_rename and folder_rename_dis as two
                // separate bitmaps and no id field.
                if (m_folderRename == null)
                {
                    m_folderRename = ConvertBitmapToImageSource(Properties.Resources.folder_rename);
                }
                return m_folderRename;
            }
        }
        public static System.Windows.Media.ImageSource FolderRename_dis
        {
            get
            {
                if (m_folderRename_dis == null)
                {
                    m_folderRename_dis = ConvertBitmapToImageSource(Properties.Resources.folder_rename_dis);
                }
                return m_folderRename_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource RuleAdd
        {
            get
            {
                // Service id 204 from m_ruleAdd_id.
                if (m_ruleAdd == null)
                {
                    m_ruleAdd = McImageService.GetCommonImage(m_ruleAdd_id);
                }
                return m_ruleAdd;
            }
        }
        public static System.Windows.Media.ImageSource RuleAdd_dis
        {
            // Grayed form for id 204, cached separately from RuleAdd.
            get
            {
                if (m_ruleAdd_dis == null)
                {
                    m_ruleAdd_dis = McImageService.GetCommonGrayedOutImage(m_ruleAdd_id);
                }
                return m_ruleAdd_dis;
            }
        }
        //------------------------------------------------------------------
        public static System.Windows.Media.ImageSource Start
        {
            get
            {
                // Start and Start_dis both come from embedded bitmaps, start and start_dis, each
                // converted once on first read.
                if (m_start == null)
                {
                    m_start = ConvertBitmapToImageSource(Properties.Resources.start);
                }
                return m_start;
            }
        }
        public static System.Windows.Media.ImageSource Start_dis
        {
            get
            {
                if (m_start_dis == null)
                {
                    m_start_dis = ConvertBitmapToImageSource(Properties.Resources.start_dis);
                }
                return m_start_dis;
            }
        }
        //-----------------------------------------------------------------
        public static System.Windows.Media.ImageSource GetFromModel
        {
            get
            {
                // Built from the get_from_model bitmap; the disabled look comes from
                // get_from_model_dis, converted independently.
                if (m_getFromModel == null)
                {
                    m_getFromModel = ConvertBitmapToImageSource(Properties.Resources.get_from_model);
                }
                return m_getFromModel;
            }
        }
        public static System.Windows.Media.ImageSource GetFromModel_dis
        {
            get
            {
                if (m_getFromModel_dis == null)
                {
                    m_getFromModel_dis = ConvertBitmapToImageSource(Properties.Resources.get_from_model_dis);
                }
                return m_getFromModel_dis;
            }
        }
        //-----------------------------------------------------------------
        private static System.Windows.Media.ImageSource m_folder;
        /// <summary>
        /// One backing cache per property; null means not loaded yet or the last load returned
        /// null.
        /// </summary>
        private static System.Windows.Media.ImageSource m_folder_dis;
        private static System.Windows.Media.ImageSource m_openFolder;
        private static System.Windows.Media.ImageSource m_openFolder_dis;
        private static System.Windows.Media.ImageSource m_listExport;
        private static System.Windows.Media.ImageSource m_listExport_dis;
        private static System.Windows.Media.ImageSource m_listImport;
        private static System.Windows.Media.ImageSource m_listImport_dis;
        private static System.Windows.Media.ImageSource m_update;
        private static System.Windows.Media.ImageSource m_update_dis;
        private static System.Windows.Media.ImageSource m_delete;
        private static System.Windows.Media.ImageSource m_delete_dis;
        private static System.Windows.Media.ImageSource m_settings;
        private static System.Windows.Media.ImageSource m_settings_dis;
        private static System.Windows.Media.ImageSource m_lens;
        private static System.Windows.Media.ImageSource m_lens_dis;
        private static System.Windows.Media.ImageSource m_eye;
        private static System.Windows.Media.ImageSource m_eye_dis;
        private static System.Windows.Media.ImageSource m_eyeOne;
        private static System.Windows.Media.ImageSource m_eyeOne_dis;
        private static System.Windows.Media.ImageSource m_grouping;
        private static System.Windows.Media.ImageSource m_grouping_dis;
        /// <summary>
        /// m_warning has no _dis partner, matching the single Warning property.
        /// </summary>
        private static System.Windows.Media.ImageSource m_warning;
        private static System.Windows.Media.ImageSource m_defaultNode;
        private static System.Windows.Media.ImageSource m_defaultNode_dis;
        private static System.Windows.Media.ImageSource m_storeyNode;
        private static System.Windows.Media.ImageSource m_storeyNode_dis;
        private static System.Windows.Media.ImageSource m_wallNode;
        private static System.Windows.Media.ImageSource m_wallNode_dis;
        private static System.Windows.Media.ImageSource m_windowNode;
        private static System.Windows.Media.ImageSource m_windowNode_dis;
        private static System.Windows.Media.ImageSource m_doorNode;
        private static System.Windows.Media.ImageSource m_doorNode_dis;
        private static System.Windows.Media.ImageSource m_columnNode;
        private static System.Windows.Media.ImageSource m_columnNode_dis;
        private static System.Windows.Media.ImageSource m_stairNode;
        private static System.Windows.Media.ImageSource m_stairNode_dis;
        private static System.Windows.Media.ImageSource m_spaceNode;
        private static System.Windows.Media.ImageSource m_spaceNode_dis;
        private static System.Windows.Media.ImageSource m_slabNode;
        private static System.Windows.Media.ImageSource m_slabNode_dis;
        private static System.Windows.Media.ImageSource m_roofNode;
        private static System.Windows.Media.ImageSource m_roofNode_dis;
        private static System.Windows.Media.ImageSource m_buildingNode;
        private static System.Windows.Media.ImageSource m_buildingNode_dis;
        private static System.Windows.Media.ImageSource m_siteNode;
        private static System.Windows.Media.ImageSource m_siteNode_dis;
        private static System.Windows.Media.ImageSource m_projectNode;
        private static System.Windows.Media.ImageSource m_projectNode_dis;
        private static System.Windows.Media.ImageSource m_folderAdd;
        private static System.Windows.Media.ImageSource m_folderAdd_dis;
        private static System.Windows.Media.ImageSource m_folderRename;
        private static System.Windows.Media.ImageSource m_folderRename_dis;
        private static System.Windows.Media.ImageSource m_ruleAdd;
        private static System.Windows.Media.ImageSource m_ruleAdd_dis;
        private static System.Windows.Media.ImageSource m_start;
        private static System.Windows.Media.ImageSource m_start_dis;
        private static System.Windows.Media.ImageSource m_getFromModel;
        private static System.Windows.Media.ImageSource m_getFromModel_dis;
        //-----------------------------------------------------------------
        private static int m_folder_id = 280;
        /// <summary>
        /// Ids are plain static ints, not const or readonly; a getter uses whatever value the field
        /// holds at its first read, and a later change does not replace an image already cached.
        /// </summary>
        private static int m_openFolder_id = 207;
        private static int m_listExport_id = 212;
        private static int m_update_id = 1;
        private static int m_delete_id = 3;
        private static int m_settings_id = 72;
        private static int m_lens_id = 242;
        private static int m_eye_id = 526;
        private static int m_eyeOne_id = 680;
        private static int m_grouping_id = 436;
        private static int m_defaultNode_id = 331;
        private static int m_storeyNode_id = 396;
        private static int m_wallNode_id = 644;
        private static int m_windowNode_id = 645;
        private static int m_doorNode_id = 646;
        private static int m_columnNode_id = 647;
        private static int m_stairNode_id = 648;
        private static int m_spaceNode_id = 366;
        private static int m_slabNode_id = 650;
        private static int m_roofNode_id = 672;
        private static int m_buildingNode_id = 521;
        private static int m_siteNode_id = 291;
        private static int m_projectNode_id = 575;
        private static int m_folderAdd_id = 22;
        /// <summary>
        /// Only service-backed icons have ids; ListImport, Warning, FolderRename, Start and
        /// GetFromModel are resource-backed and have none.
        /// </summary>
        private static int m_ruleAdd_id = 204;
        //-----------------------------------------------------------------
    }
}
