/*
 * Plugs the architecture module into the host application. Initialize registers the module's
 * commands and database containers, hooks global object and command events, and creates the shared
 * ARRoot.App. InitializeUI builds the architecture side-bar panel around that app, and Terminate
 * removes the subscriptions and clears ARRoot.App. InitializeUI and the event handlers read
 * ARRoot.App and the static _ArchAppEventAdapter, so Initialize must run first. An appended object
 * can be recorded in the slab around its center and, for project object types, attached to the
 * storey plan whose zone surrounds it, while document and change events reach the adapter as
 * document wrappers and Guid arrays.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.InputJig;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    //
    // Класс-инициализатор модуля "Архитектура"
    //
    public class ArchInitializer : IUIExtensionApplication
    {
        /// <summary>
        /// Object types whose appended instances OnObjectAppended tries to attach to the storey
        /// plan of the surrounding zone.
        /// </summary>
        private static readonly Guid[] MonitoredProjectObjectTypes =
        {
            McPtObject.TypeID,
            McRoom.TypeID,
            McSlab.TypeID,
            McRoof.TypeID,
            McAxisEntity.TypeID
        };

        /// <summary>
        /// Object types that TryEmbedInSurroundingSlab adds to the embedded elements of the slab
        /// found around them.
        /// </summary>
        private static readonly Guid[] SlabEmbeddableObjectTypes =
        {
            McPTStair.TypeID,
            McParametricObject.TypeID,
        };

        /// <summary>
        /// Shared across instances. It is created once by InitGlobalEventsToArchAppAdapter and set
        /// back to null in Terminate. The command and document handlers call it without a null
        /// check.
        /// </summary>
        private static GlobalEventsToArchAppAdapter _ArchAppEventAdapter;

        #region Все команды в на уровне множества документов модуля АРХИТЕКТУРА

        /// <summary>
        /// Names under which Initialize registers the module's commands. They are static and not
        /// readonly, so the value present when Initialize runs is the one registered.
        /// </summary>
        public static string IfcImportCommandName = "IfcImportSb";
        public static string IfcExportCommandName = "IfcExportSb";
        public static string CreateSlabCommandName = "Slab";
        public static string CreateRoofCommandName = "Roof";
        public static string PlaceStyledObjectCommandName = "arch_place_style";
        public static string StoreyObjectOccurenceCommandName = "archObjectOcurrence";
        public static string ImportIfcPlansCommandName = "importIfcPlans";

        #endregion

        public void Initialize()
        {
            // Gives the localized resources the context's culture before later lookups, such as
            // property display names, read them.
            Properties.Resources.Culture = McContext.GetCulture();

            // NeedArchPanelInSpds returns true, so this block always runs.
            if (NeedArchPanelInSpds())
            {
                //Создаём и регистрируем команды СПДС-проекта
                GlobalEvents.ObjectAppended += OnObjectAppended;

                // Command start and end go to _ArchAppEventAdapter, which is only created at the
                // end of this block by InitGlobalEventsToArchAppAdapter.
                GlobalEvents.CommandStart += GlobalEvents_OnCommandStart;
                GlobalEvents.CommandEnded += GlobalEvents_OnCommandEnded;

                // Registers the slab and roof entity types with their database object manager
                // types under the given container paths and names.
                NativeMethods.RegisterEntityObjectContainer(McSlab.TypeID, McSlabDataBaseObjectManager.TypeID, "DB\\Architecture\\Slabs", "Slab");
                NativeMethods.RegisterEntityObjectContainer(McRoof.TypeID, McRoofDataBaseObjectManager.TypeID, "DB\\Architecture\\Roofs", "Roof");

                McContext.RegisterCommand(
                    StoreyObjectOccurenceCommandName,
                    ArchPrj.StoreyPlanOcurrence,
                    CommandFlags.Redraw);

                // register internal command
                McContext.RegisterCommand(
                    McCommandExecutor.g_DelegateRepositoryCommandName,
                    McCommandExecutor.DelegateRepositoryCommand,
                    CommandFlags.Transparent);

                McContext.RegisterCommand(
                    McCommandExecutor.g_DelegateCommandName,
                    McCommandExecutor.DelegateCommand,
                    CommandFlags.Transparent);

                // The style placement command is flagged Transparent like the internal delegate
                // commands. Slab and Roof below require a loaded project instead.
                McContext.RegisterCommand(
                    PlaceStyledObjectCommandName,
                    ArchPrj.ArchPlaceStyle,
                    CommandFlags.Transparent);

                McContext.RegisterCommand(
                    CreateSlabCommandName,
                    McSlab.CreateAndPlace,
                    CommandFlags.RequiresProjectLoaded);

                McContext.RegisterCommand(
                    CreateRoofCommandName,
                    McRoof.CreateAndPlace,
                    CommandFlags.RequiresProjectLoaded);

                // Registered with no flags argument.
                McContext.RegisterCommand(
                    "BrowserTest",
                    BrowserTest);

                // The IFC commands are registered with CommandFlags.Undefined.
                McContext.RegisterCommand(IfcExportCommandName, 
                    IfcCommands.IfcExport, 
                    CommandFlags.Undefined);
                McContext.RegisterCommand(IfcImportCommandName, 
                    IfcCommands.IfcImport, 
                    CommandFlags.Undefined);
                
                McContext.RegisterCommand(ImportIfcPlansCommandName,
                    IfcCommands.IfcImportPlans,
                    CommandFlags.Undefined);

                // The app is kept in ARRoot so InitializeUI, OnObjectAppended and Terminate can
                // reach it. The adapter is bound to this same instance.
                ARRoot.App = new IfcViewerApp();
                InitGlobalEventsToArchAppAdapter(ARRoot.App);
            }
        }

        /// <summary>
        /// Runs as the BrowserTest command. It opens a data-services connection and requests the
        /// elements matching a filter on a fixed ID.
        /// </summary>
        public static void BrowserTest()
        {
            var cnn = new DataServices.Connection();
            var find = new DataServices.ElementFilter();
            find.ID = 6126595229629365309; // плита
            var objects = cnn.GetElements(find);
        }

        /// <summary>
        /// Only the first call creates the adapter and subscribes the document handlers. Later
        /// calls return at once, so handlers are never subscribed twice.
        /// </summary>
        internal void InitGlobalEventsToArchAppAdapter(ArchApp app)
        {
            if (_ArchAppEventAdapter != null)
                return;

            _ArchAppEventAdapter = new GlobalEventsToArchAppAdapter(app, TreeItemViewModelNodeStateManager.Instance);
            // A document that is already the working document is reported as activated right away.
            // The ActivateDocument subscription below only reports activations that happen after
            // it.
            var workingDoc = McDocument.WorkingDocument;
            if (workingDoc != null)
                _ArchAppEventAdapter.OnDocumentActivated(new Document(workingDoc));
            GlobalEvents.ActivateDocument += GlobalEvents_ActivateDocument;
            GlobalEvents.CloseDocument += GlobalEvents_CloseDocument;
            GlobalEvents.ChangesCompleted += GlobalEvents_ChangesCompleted;
        }

        /// <summary>
        /// Depends on ARRoot.App set by Initialize, which is dereferenced below.
        /// </summary>
        public void InitializeUI()
        {
            if (NeedArchPanelInSpds())
            {
                var sideBar = McProjectManager.GetSideBar();
                // Without a side bar, no architecture panel is built and ARRoot.ProjectTab stays
                // unset. The IFC viewer and the current document are still set up.
                if (sideBar != null)
                {
                    var archControlAdapter = new Controls.ArchitecturePanelProjectAdapter(ARRoot.App);
                    // The controller gets the adapter's ArchPanel control, so each RefreshWith
                    // call swaps that control's DataContext for a new view model.
                    ARRoot.App.InitializeUi(new AppPanelController(archControlAdapter.ArchPanel), new AppPanelViewModel());
                    // Ставим подкладку с интерфейсом
                    sideBar.SetSubWindow(McProjectManager.Root_ARCH, archControlAdapter);
                    ARRoot.ProjectTab = archControlAdapter;
                }
            }

            // Компоненты интефейса раздела Архитектура для работы с просмотрщиком IFC файлов
            new IfcViewerInitializer().InitializeUi(this);

            // Есть случаи когда плагин требует активного документа - это происходит при разработке.
            var actDoc = McDocument.ActiveDocument;
            // An active document, if any, becomes the app's current document immediately instead
            // of waiting for an activation event.
            if (actDoc != null)
            {
                ARRoot.App.CurrentDocument = new Document(actDoc);
            }
        }

        /// <summary>
        /// Removes the object and command handlers under the same condition Initialize added them,
        /// then tears down the IFC viewer and the adapter, and clears ARRoot.App last.
        /// </summary>
        public void Terminate()
        {
            if (NeedArchPanelInSpds())
            {
	            GlobalEvents.ObjectAppended -= OnObjectAppended;

                GlobalEvents.CommandStart -= GlobalEvents_OnCommandStart;
                GlobalEvents.CommandEnded -= GlobalEvents_OnCommandEnded;
            }

            new IfcViewerInitializer().Terminate();

            // The document handlers were subscribed together with the adapter's creation, so a
            // non-null adapter tells whether they must be removed.
            if (_ArchAppEventAdapter != null)
            {
                GlobalEvents.ActivateDocument -= GlobalEvents_ActivateDocument;
                GlobalEvents.CloseDocument -= GlobalEvents_CloseDocument;
                GlobalEvents.ChangesCompleted -= GlobalEvents_ChangesCompleted;
                _ArchAppEventAdapter = null;
            }
            ARRoot.App = null;
        }

        /// <summary>
        /// Gate for the module's commands, object events and side-bar panel. It returns true
        /// unconditionally.
        /// </summary>
        private static bool NeedArchPanelInSpds()
        {
            return true;
        }

        #region Операции с графикой

        /// <summary>
        /// Handles every appended object. It first tries slab embedding, then, for monitored types
        /// not yet linked to a project node, finds the storey zone or format around the object's
        /// center and adds the object to that zone's storey plan within a read-write repository
        /// transaction.
        /// </summary>
        private void OnObjectAppended(object sender, ObjectEventArgs arg)
        {
            // Slab embedding runs for every appended object, before and independent of the
            // storey-plan checks below.
            TryEmbedInSurroundingSlab(sender, arg);

            // Попадает ли изменённый объект (добавленный, стёртый или модифицированный) на чертёж этажа.
            // При этом мы игнорируем все операции над уже принадлежащими этажу объектами.
            if (arg.IsObjectType(MonitoredProjectObjectTypes))
            {
                // After Terminate, or before Initialize has set it, there is no app, so objects
                // are not attached.
                if (ARRoot.App == null)
                    return;

                McEntity entity = arg.ObjectId.GetObjectOfType<McEntity>();

                if (entity == null)
                    return;

                McDbEntity dbEntity = entity.DbEntity;

                // проверка наличия флага в обьекте. если обьект имеет флаг то он уже привязан или провязывается к
                // другому отпечатку. он не нужен
                if (dbEntity.ProjectNode != null)
                    return;

                // The bounding-box center picks the area: the storey zone entity or format that
                // surrounds that point.
                Point3d pt = dbEntity.BoundingBox.Center;
                McObjectId obId = AreaManager.GetAreaObjectAround(pt, StoreyZoneEntity.TypeID, McFormat.TypeID);
                McEntity areaEntity = obId.GetObjectOfType<McEntity>();
                if (areaEntity == null)
                    return;

                // If the transaction cannot begin (null), the object is left unattached.
                using (var tr = RepositoryTransaction.Begin(TransactionTypes.ReadWrite))
                {
                    if (tr != null)
                    {
                        // The area's node comes from the cache or is created. A node that is not a
                        // StoreyPlanZoneNode, or a zone without a storey plan, ends the handler.
                        var zoneNode = McPrjNodeRepository.GetFromCashOrCreateActivated(areaEntity.DbEntity.ProjectNode, tr) as StoreyPlanZoneNode;
                        if (zoneNode == null)
                            return;

                        var storeyPlanNode = zoneNode.StoreyPlan;
                        if (storeyPlanNode == null) return;
                        ARRoot.AddObjectToStoreyPlan(storeyPlanNode, dbEntity, tr);
                    }
                }
            }
        }

        /// <summary>
        /// Only objects of SlabEmbeddableObjectTypes are considered. If a slab surrounds the center
        /// of the object's bounding box, the object's id is added to that slab's EmbeddedElements.
        /// Otherwise nothing changes.
        /// </summary>
        private void TryEmbedInSurroundingSlab(object sender, ObjectEventArgs arg)
        {
            if (!arg.IsObjectType(SlabEmbeddableObjectTypes))
                return;

            var mcObject = arg.ObjectId.GetObject();
            if (mcObject == null)
                return;

            // Objects that are not database entities have no bounding box to test, so they are
            // skipped.
            var mcDbEntity = mcObject.Cast<McDbEntity>();
            if (mcDbEntity == null)
                return;

            var point = mcDbEntity.BoundingBox.Center;

            var zoneExtrId = AreaManager.GetAreaObjectAround(point, McSlab.TypeID);
            var slab = zoneExtrId.GetObjectOfType<McSlab>();
            if (slab == null)
                return;

            slab.EmbeddedElements.Add(arg.ObjectId);
        }

        private void GlobalEvents_OnCommandEnded(object sender, StringEventArgs e)
        {
            _ArchAppEventAdapter.OnCommandEnded();
        }

        private void GlobalEvents_OnCommandStart(object sender, StringEventArgs e)
        {
            _ArchAppEventAdapter.OnCommandStart();
        }

        /// <summary>
        /// Erased and appended ids are converted to Guids. Deletions are reported before creations,
        /// each only when non-empty, and each report gets a new WorkingDocument wrapper.
        /// </summary>
        private void GlobalEvents_ChangesCompleted(object sender, ChangesEventsArgs e)
        {
            var deleted = e.getErased().Select(id => id.ToGuid()).ToArray();
            if (deleted.Any())
            {
                _ArchAppEventAdapter.ObjectsDeleted(new WorkingDocument(), deleted);
            }

            var created = e.getAppended().Select(id => id.ToGuid()).ToArray();
            if (created.Any())
            {
                _ArchAppEventAdapter.ObjectsCreated(new WorkingDocument(), created);
            }
        }

        /// <summary>
        /// The raw event document is wrapped in a new Document before it reaches the adapter. The
        /// activation handler below does the same.
        /// </summary>
        private void GlobalEvents_CloseDocument(object sender, DocumentEventArgs e)
        {
            _ArchAppEventAdapter.OnDocumentClosed(new Document(e.Document));
        }

        private void GlobalEvents_ActivateDocument(object sender, DocumentEventArgs e)
        {
            _ArchAppEventAdapter.OnDocumentActivated(new Document(e.Document));
        }

        #endregion
    }

    /// <summary>
    /// Binds the app's panel view model to a WPF control by assigning it as the control's
    /// DataContext.
    /// </summary>
    class AppPanelController : IAppPanelController
    {
        private readonly Control _appPanel;

        public AppPanelController(Control appPanel)
        {
            _appPanel = appPanel;
        }

        /// <summary>
        /// Each call replaces the DataContext, so the control's bindings then resolve against the
        /// given view model.
        /// </summary>
        public void RefreshWith(AppPanelViewModel panelViewModel)
        {
            _appPanel.DataContext = panelViewModel;
        }
    }
}
