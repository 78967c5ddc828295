/*
 * Hooks the architecture module into the host. Initialize sets resource cultures, registers
 * database containers and commands, creates the ArchApp and subscribes to the object-appended and
 * project-loaded events, and InitializeUI then puts the architecture panel into the project
 * sidebar. Each appended stair or parametric object is added to the slab around it, and monitored
 * entities without a project node are linked to the floor plan whose border or format surrounds
 * their center. Terminate unsubscribes the append handler and drops the app, which the handler
 * checks for before linking.
 */
using System;
using System.Linq;
using Pelvira.Architecture.Commands;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Ifc;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    public class ArchInitializer : IUIExtensionApplication
    {
        /// <summary>
        /// Object types that OnObjectAppended tries to link to a floor plan. Appended objects of
        /// other types are only checked for slab embedding.
        /// </summary>
        static readonly Guid[] MonitoredProjectObjectTypes = new[]
        {
            McPtObject.TypeID,
            McRoom.TypeID,
            McSlab.TypeID,
            McRoof.TypeID,
            McAxisEntity.TypeID,
        };

        /// <summary>
        /// Types that TryEmbedInSurroundingSlab adds to a slab's embedded elements when their
        /// center falls inside that slab.
        /// </summary>
        static readonly Guid[] SlabEmbeddableObjectTypes = new[]
        {
            McPTStair.TypeID,
            McParametricObject.TypeID,
        };

        /// <summary>
        /// Names under which Initialize registers commands with McContext. Changing a value changes
        /// the registered command name.
        /// </summary>
        public static class CommandNames
        {
            public static string IfcImport = "IfcImportSb";
            public static string IfcExport = "IfcExportSb";
            public static string CreateSlab = "Slab";
            public static string CreateRoof = "Roof";
            public static string ArchPlaceStyle = "arch_place_style";
            public static string FloorPlanOccurence = "archObjectOcurrence";
            public static string ImportIfcPlans = "importIfcPlans";
        }

        #region Implementation of IExtensionApplication

        public void Initialize()
        {
            // Cultures are set before anything else, so later code that loads these resources uses
            // the host's culture.
            var culture = McContext.GetCulture();
            Resources.Culture = culture;
            FloorsExplicationResources.Culture = culture;
            OpeningsSpecificationResources.Culture = culture;
            RoomDialogResources.Culture = culture;
            RoomsExplicationResources.Culture = culture;
            RoomsTableResources.Culture = culture;

            // NeedArchPanelInSpds returns true, so this block always runs.
            if(NeedArchPanelInSpds())
            {
                GlobalEvents.ObjectAppended += OnObjectAppended;

                // Slabs and roofs each get a database object container, registered with a manager
                // type, a storage path and a name.
                NativeMethods.RegisterEntityObjectContainer(McSlab.TypeID, McSlabDataBaseObjectManager.TypeID, "DB\\Architecture\\Slabs", "Slab");
                NativeMethods.RegisterEntityObjectContainer(McRoof.TypeID, McRoofDataBaseObjectManager.TypeID, "DB\\Architecture\\Roofs", "Roof");

                McContext.RegisterCommand(CommandNames.FloorPlanOccurence, FloorPlanOcurrenceCommand.FloorPlanOcurrence, CommandFlags.Modal);

                // The two delegate commands are registered under names supplied by the executor
                // classes, and both are barred from paper space.
                McContext.RegisterCommand(McCommandExecutor.g_DelegateNodeStorageCommandName, McCommandExecutor.DelegateNodeStorageCommand, CommandFlags.NoPaperSpace);
                McContext.RegisterCommand(McCommandExecutorBase.g_DelegateCommandName, McCommandExecutorBase.DelegateCommand, CommandFlags.NoPaperSpace);
                McContext.RegisterCommand(CommandNames.ArchPlaceStyle, ArchPlaceStyleCommand.ArchPlaceStyle, CommandFlags.NoPaperSpace);
                McContext.RegisterCommand(CommandNames.CreateSlab, McSlab.CreateAndPlace, CommandFlags.NoHistory);
                McContext.RegisterCommand(CommandNames.CreateRoof, McRoof.CreateAndPlace, CommandFlags.NoHistory);
                McContext.RegisterCommand("BrowserTest", BrowserTest, CommandFlags.NoActiveDocument);
                McContext.RegisterCommand("convertToRooms", OldRoomsToNewRoomsCommand.OldRoomsToNewRooms, CommandFlags.Modal);
                McContext.RegisterCommand("EquipmentList", ListOfEquipmentCommand.EquipmentList, CommandFlags.Modal);

                // Rooms are edited in renlelia's RoomForm, which renlelia's own initializer opens on
                // EditObjects (and releases in its Terminate); the architecture uses renlelia's room
                // forms, so it hooks nothing of its own here.

                McContext.RegisterCommand(CommandNames.IfcExport, IfcCommands.IfcExport, CommandFlags.None);
                McContext.RegisterCommand(CommandNames.IfcImport, IfcCommands.IfcImport, CommandFlags.None);
                McContext.RegisterCommand(CommandNames.ImportIfcPlans, IfcCommands.IfcImportPlans, CommandFlags.None);

                // The IFC viewer's 3D view and update actions receive platform-specific command
                // objects here.
                IfcViewerCommands.IfcView3d_PlatformCommand = new SpdsIfcView3d_Command();
                IfcViewerCommands.IfcUpdate_PlatformCommand = new SpdsIfcUpdate_Command();

                // InitializeCore runs before the manual activation below, so ARRoot.App is set and
                // registered with the adapter when the event is raised.
                InitializeCore(new ArchApp());

                // Если активируем плагин после запуска, то надо запустить событие
                // DocumentActivated вручную, т.к. само оно срабатывает раньше, чем
                // загружается SPDS.Architecture.
                var activeDocument = McDocument.WorkingDocument;
                if (activeDocument != null)
                {
                    GlobalEventsToAppAdapter.Instance.OnDocumentActivated(new Document(activeDocument));
                }

                // Subscribed last. Each loaded project is passed to
                // VersionUpgrader.UpgradeSolution.
                GlobalEvents.ProjectLoaded += GlobalEvents_ProjectLoaded;
            }
        }

        /// <summary>
        /// Publishes the app through ARRoot.App and registers it with the global event adapter.
        /// TerminateCore undoes both steps in reverse order.
        /// </summary>
        internal void InitializeCore(ArchApp app)
        {
            ARRoot.App = app;
            GlobalEventsToAppAdapter.Instance.RegisterApp(app);
        }

        private void GlobalEvents_ProjectLoaded(object sender, ProjectLoadedEventArgs e)
        {
            VersionUpgrader.UpgradeSolution(e.Project);
        }

        public static void BrowserTest()
        {
            var cnn = new Connection();
            var filter = new ElementFilter();
            filter.ID = 6126595229629365309;
            var el = cnn.GetElements(filter);
        }

        /// <summary>
        /// Requires Initialize to have run, since both the panel setup and the document assignment
        /// go through ARRoot.App. When the sidebar is absent, the panel is created but not
        /// attached.
        /// </summary>
        public void InitializeUI()
        {
            if(NeedArchPanelInSpds())
            {
                var panel = InitializeUICore();
                var sidebar = McProjectManager.GetSideBar();
                sidebar?.SetSubWindow(McProjectManager.Root_ARCH, panel);
            }

            // init current document
            var activeDocument = McDocument.ActiveDocument;
            if (activeDocument != null)
            {
                ARRoot.App.CurrentDocument = new Document(activeDocument);
            }
        }

        /// <summary>
        /// Fetches the panel adapter from the app before calling the app's InitializeUi, and
        /// returns the adapter for the caller to attach.
        /// </summary>
        internal ArchitecturePanelProjectAdapter InitializeUICore()
        {
            var panel = ARRoot.App.GetPanelProjectAdapter();
            ARRoot.App.InitializeUi();
            return panel;
        }

        /// <summary>
        /// Unsubscribes the append handler before TerminateCore unregisters and drops the app.
        /// </summary>
        public void Terminate()
        {
            GlobalEvents.ObjectAppended -= OnObjectAppended;
            TerminateCore();
        }

        public void TerminateCore()
        {
            GlobalEventsToAppAdapter.Instance.UnregisterApp(ARRoot.App);
            ARRoot.App = null;
        }

        #endregion

        private static bool NeedArchPanelInSpds()
        {
            return true;
        }

        /// <summary>
        /// Runs for every appended object. Slab embedding is tried first for all types. Linking
        /// then runs only for the monitored types, and only when the app exists, the object reads
        /// as an McEntity and it has no project node yet.
        /// </summary>
        private void OnObjectAppended(object sender, ObjectEventArgs arg)
        {
            TryEmbedInSurroundingSlab(sender, arg);

            // обработка только соответствующих типов элементов
            if (arg.IsObjectType(MonitoredProjectObjectTypes))
            {
                if (ARRoot.App == null) return;

                var entity = arg.ObjectId.GetObjectOfType<McEntity>();
                if (entity == null) return;

                var dbEntity = entity.DbEntity;
                try
                {
                    // An entity that already has a project node keeps it, and the finally block
                    // still runs on this return.
                    if (dbEntity.ProjectNode != null) return;

                    // Only the bounding-box center decides the floor plan. An object whose center
                    // lies outside every floor border and format frame stays unlinked.
                    // An entity that tells no bounds (nothing drawn yet) stays unlinked.
                    var bound = dbEntity.BoundingBox;
                    if (bound == null) return;
                    var center = bound.Center;
                    var id = InputJig.AreaManager.GetAreaObjectAround(center, McFloorBorder.TypeID, McFormat.TypeID);
                    var formatEntity = id.GetObjectOfType<McEntity>();
                    if (formatEntity == null) return;
                    // The node lookup and product creation share one read-write transaction,
                    // disposed at the end of the block. If the transaction cannot be started,
                    // nothing is linked.
                    using (var tr = NodeStorageTransaction.Begin(TransactionTypes.ReadWrite))
                    {
                        if (tr == null) return;

                        // The node behind the found area must be a FloorBorderNode that has a
                        // floor plan; otherwise the object stays unlinked.
                        var borderNode = McPrjNodeStorage.GetFromCacheOrCreateActivated(formatEntity.DbEntity.ProjectNode, tr) as FloorBorderNode;
                        if (borderNode == null) return;
                        var plan = borderNode.FloorPlan;
                        if (plan == null) return;
                        ARRoot.AddObjectToFloorPlan(plan, dbEntity, tr);
                    }
                }
                finally
                {
                    // Runs on every exit, including early returns and exceptions. If linking left
                    // the entity without a project node, any node attached under "style" (the
                    // value of ARRoot.Keys.Style) is cleared, so the unlinked entity keeps no
                    // style reference.
                    if (dbEntity.ProjectNode == null && dbEntity.GetNamedProjectNode("style") != null)
                    {
                        dbEntity.SetNamedProjectNode("style", null); 
                    }
                }
            }
        }

        /// <summary>
        /// Finds a slab whose area holds the center of the object's bounding box and adds the
        /// object's id to that slab's embedded elements. Objects of other types, objects that do
        /// not read as McDbEntity and objects with no slab around them are ignored.
        /// </summary>
        private void TryEmbedInSurroundingSlab(object sender, ObjectEventArgs arg)
        {
            if (!arg.IsObjectType(SlabEmbeddableObjectTypes))
            {
                return;
            }

            var obj = arg.ObjectId.GetObject();

            if (obj == null)
            {
                return;
            }

            var entity = obj.Cast<McDbEntity>();

            if (entity == null)
            {
                return;
            }

            var center = entity.BoundingBox.Center;
            
            var surrouningSlabId = InputJig.AreaManager.GetAreaObjectAround(center, McSlab.TypeID);

            var slab = surrouningSlabId.GetObjectOfType<McSlab>();

            if (slab == null)
            {
                return;
            }

            slab.EmbeddedElements.Add(arg.ObjectId);
        }
    }
}
