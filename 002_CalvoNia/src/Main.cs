/*
 * Plugs the CalvoNia module into the Pelvira host. Initialize subscribes handlers to the host's
 * edit, command and parameter events, and the static commands place, extend, tabulate and template
 * engineering-network objects. Static state is shared between them: the pending-erase set, the
 * marker-rebuild set, the removed net-object map, the cached template lists, a lazily built
 * property library and record set, and a per-document painter. Commands and edit events fill this
 * state, and CommandEndedHandler drains it when a command ends. OnCommandStart runs before network
 * or template work and refreshes the highlight colour, the active networks, the template lists
 * and, if its source changed, the library. AddEngineerObject keeps the last placed object of each
 * type in a temp file, and the rest of the code is registry, file, key-handling and geometry
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;

using McUnits;
using Pelvira.DatabaseServices; 
using Pelvira.DataServices; 
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Renlelia.PlacingService;

using CalvoNia.Properties;
using System.Drawing;

using Pelvira.Painter;

namespace CalvoNia
{
    /// <summary>
    /// Implements the host's extension interface. Apart from Initialize, Terminate and the event
    /// handlers, everything is static, so caches and queues live for the whole process rather than
    /// per instance.
    /// </summary>
    public class Main : Pelvira.Runtime.IExtensionApplication
    {
        //---
        public static System.Windows.Forms.IWin32Window MainAppWindow = null;
        //---
        public static NetPrjSwitchTabForm NetTab = null;
        //---
        public static HashSet<McObjectId> Objects4Erase = new HashSet<McObjectId>();
        // Маркированные объекты для перестроения своих маркеров. Список для того чтобы маркеры перестраивались однократно.
        public static HashSet<McObjectId> Objects4RebuildMarkers = new HashSet<McObjectId>();
        //---
        public static Dictionary<uint, HashSet<uint>> RemovedNetObjects = new Dictionary<uint, HashSet<uint>>();
        //---
        public static readonly Color ColorGreen = Color.FromArgb(255, 0, 255, 0);
        /// <summary>
        /// Highlight colour. It starts as opaque green and is replaced by host colour parameter 4
        /// in every OnCommandStart. HighlightObject and DrawStartPlace read it.
        /// </summary>
        public static Color ColorHL = Color.FromArgb(255, 0, 255, 0);
        public static Color ColorGripSimple = Color.Blue;
        public static Color ColorGripIntel = Color.FromArgb(255, 0, 255, 0);
        public static Color ColorLinkGood = Color.Green;
        //---
        public static readonly Tolerance tol = new Tolerance(0.0001);
        //---
        // Map getted from database temlates
        public static Dictionary<int, DbTypeTemplates> mapDbTemplates = new Dictionary<int, DbTypeTemplates>();
        //---
        // Map The-template-UID - Template's connection type
        protected static Dictionary<long, string> mapTemplateConnectTypes = new Dictionary<long, string>(); 
        //---
        // Library RCD SYNCH DATA
        protected static McXPropLibrary m_XPLibrary = null;
        /// <summary>
        /// Sync record for the cached library. It is handed to XTool.InitLibraryXml when the
        /// library is built, and OnCommandStart compares its Time and PathDb with the database
        /// source to decide whether the cache is stale. It is replaced with a fresh instance
        /// whenever the library is dropped.
        /// </summary>
        protected static McLibrarySyncData m_LibData = new McLibrarySyncData();
        //---
        // Network switcher
        protected static McNetSwitcher m_NetSwitcher = null;
        //---
        // Records rcd inside the etitor
        protected static McXRecordSet m_XRecords = null;
        //---
        [DllImport("User32.dll", SetLastError = true)]
        public static extern nint SetFocus(nint hwnd);
        //---
        // Painter
        protected static McPainter m_painter = null;
        /// <summary>
        /// ID of the document m_painter was created for. DocPainter compares it with the active
        /// document to decide whether the cached painter can be reused, and McObjectId.Null means
        /// no painter is held.
        /// </summary>
        protected static McObjectId m_docIdPainter = McObjectId.Null;
        //---
        //---
        [DllImport("user32.dll", EntryPoint = "GetParent")]
        private static extern nint _GetParent(nint handle);
        /// <summary>
        /// CharSet.Unicode makes the string buffer cross into native code as wide characters.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetClassName")]
        private static extern int _GetClassName(nint handle, string name, int nMaxCount);
        /// <summary>
        /// Thin wrapper marked NoInlining, so the native call stays in its own method and is
        /// reached only through the try block in GetParent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static nint GetParentCaller(nint handle)
        {
            return _GetParent(handle);
        }
        /// <summary>
        /// Same wrapper pattern for GetClassName, reached only through the try block in the managed
        /// GetClassName below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetClassNameCaller(nint handle, string name, int nMaxCount)
        {
            return _GetClassName(handle, name, nMaxCount);
        }
        /// <summary>
        /// As 012's NativeMethods: where user32 is missing (a host without Windows), the parent of
        /// the window's control.
        /// </summary>
        private static nint GetParent(nint handle)
        {
            try
            {
                return GetParentCaller(handle);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Fallback walks the WinForms control tree instead. It gives 0 when the handle is
                // not a known control or has no parent, and a 0 handle ends the parent walk in
                // ProcessCmdKey.
                Control control = Control.FromHandle(handle);
                return control == null || control.Parent == null ? 0 : control.Parent.Handle;
            }
        }
        /// <summary>
        /// The class name of a window. GetClassName writes into the buffer in place; the name is
        /// used as filled, including trailing zero characters, which is why the caller matches
        /// with Contains rather than equality. As 012's NativeMethods: where user32 is missing, the
        /// name of the window's control class (a combo box's ComboBox, a tree's label editor's
        /// LabelEditTextBox).
        /// </summary>
        private static string GetClassName(nint handle, int nMaxCount)
        {
            // Buffer of nMaxCount NUL characters, which the native call overwrites from the start
            // with the class name.
            var builder = new String(new Char[nMaxCount]);
            try
            {
                GetClassNameCaller(handle, builder, nMaxCount);
                return builder;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Control control = Control.FromHandle(handle);
                // Empty string when the handle does not belong to a WinForms control, so no class
                // pattern matches for that window.
                return control == null ? string.Empty : control.GetType().Name;
            }
        }
        //---
        // Globals properties
        internal static McXPropLibrary XLibrary
        {
            // Lazily builds the library and the record set together on the first read. It can
            // still return null if XTool fails to build the library.
            get
            {
                if (m_XPLibrary == null)
                {
                    CreateLibraryAndRecords();
                }
                return m_XPLibrary;
            }
            set
            {
                // A null assignment is ignored. A new library disposes the previous one first, so
                // an old instance must not be used after it is replaced.
                if (value != null)
                {
                    if (m_XPLibrary != null)
                        m_XPLibrary.Dispose();

                    m_XPLibrary = value;
                }
            }
        }
        /// <summary>
        /// Builds only the parts that are still missing, sharing one XTool between them. It reports
        /// true only when both the library and the record set exist afterwards.
        /// </summary>
        internal static bool CreateLibraryAndRecords()
        {
            XTool xtool = null;

            if (m_XPLibrary == null)
            {
                if (xtool == null)
                    xtool = new XTool();

                // The library is built against the shared sync data in LibraryData.
                m_XPLibrary = xtool.InitLibraryXml(LibraryData);
            }
            if (m_XRecords == null)
            {
                if (xtool == null)
                    xtool = new XTool();

                m_XRecords = xtool.InitSystemRecordsXml();
            }
            return (m_XPLibrary != null && null != m_XRecords);
        }
        internal static McLibrarySyncData LibraryData
        {
            get { return m_LibData; }
            set { m_LibData = value; }
        }
        /// <summary>
        /// Created on first use and kept for the process. OnCommandStart rereads its networks at
        /// the start of each command.
        /// </summary>
        public static McNetSwitcher NetSwitcher
        {
            get
            {
                if (m_NetSwitcher == null)
                {
                    m_NetSwitcher = new McNetSwitcher();
                }
                return m_NetSwitcher;
            }
        }
        internal static  McXRecordSet XRecords
        {
            get
            {
                // Rebuilds both parts when either is missing, then falls back to an empty
                // McXRecordSet if the records could not be built, so this getter never returns
                // null.
                if (m_XPLibrary == null || m_XRecords == null)
                {
                    CreateLibraryAndRecords();
                }
                if (m_XRecords == null)
                {
                    m_XRecords = new McXRecordSet();
                }
                return m_XRecords;
            }
            set
            {
                // Null is ignored. The old record set is cleared before it is replaced.
                if (value != null)
                {
                    if (m_XRecords != null)
                    {
                        m_XRecords.Clear();
                    }
                    m_XRecords = value;
                }
            }
        }
        public static McPainter DocPainter
        {
            get
            {
                // One painter is kept for one document at a time. The getter returns null when no
                // document is active.
                McDocument doc = McDocumentsManager.GetActiveDoc();
                if (doc == null)
                {
                    return null;
                }
                // For the same document, the painter is reused with whatever it currently draws.
                if (doc.ID == m_docIdPainter)
                {
                    return m_painter;
                }
                // When the active document changes, the old painter's geometry is removed and the
                // empty state is redrawn before the painter is reset and dropped, so nothing stays
                // visible in the previous view.
                if (m_painter != null)
                {
                    m_painter.RemoveAll();
                    m_painter.Update();
                    m_painter.Reset();
                    m_painter = null;
                    m_docIdPainter = McObjectId.Null;
                }
                // The new painter draws in the active view of the now active document.
                m_painter = new McPainter();
                m_painter.Init(doc.ActiveView, OverlayTypes.Auto, DrawingModes.Auto);
                m_docIdPainter = doc.ID;
                return m_painter;
            }
            set
            {
                // Only assigning null has an effect: it clears and releases the painter, and the
                // next read creates a fresh one. Non-null values are ignored.
                if (value != null)
                {
                    return;
                }
                if (m_painter != null)
                {
                    m_painter.RemoveAll();
                    m_painter.Update();
                    m_painter.Reset();
                    m_painter = null;
                    m_docIdPainter = McObjectId.Null;
                }
            }
        }
        //---
        //---
        public void Initialize()
        {
            // Resources follow the host culture, so prompts and notifications match the host
            // language.
            Resources.Culture = McContext.GetCulture();
            //---
            GlobalEvents.EditObject += NetObjectEdit;
            GlobalEvents.EditObjects += NetObjectsEdit;
            GlobalEvents.ChangesCompleted += NetChangesCompleted;
            GlobalEvents.CustomEvent += CustomEventHandler;
            GlobalEvents.ParamChanged += ParamChangedHandler;
            GlobalEvents.ObjectAppended += ObjectAppendedHandler;
            // CommandEnded is where the deferred work in RemovedNetObjects, Objects4Erase and
            // Objects4RebuildMarkers is carried out.
            GlobalEvents.CommandEnded += CommandEndedHandler;
        }
        //---
        //---
        public void Terminate()
        {
            // Only drops the reference to the side-panel tab. The static caches and queues are
            // left as they are.
            if (NetTab != null)
            {
                NetTab = null;
            }
        }
        //---
        private void CustomEventHandler(object sender, CustomEventEventArgs arg)
        {
            // Reacts only to the project-bar build event. The tab is created once and added to the
            // side bar under the name Connection, the same project name CommandEndedHandler looks
            // up.
            if (CustomEventEventArgs.CustomEventEnum.BuildProjectBar == arg.Event)
            {
                if (NetTab == null)
                {
                    Pelvira.Projects.McProjectCtrl sidepanel = Pelvira.Projects.McProjectManager.GetSideBar();
                    // If the side bar does not exist yet, NetTab stays null and a later
                    // BuildProjectBar event tries again.
                    if (sidepanel != null)
                    {
                        NetTab = new NetPrjSwitchTabForm();
                        sidepanel.SetSubWindow("Connection", NetTab);
                    }
                }

            }
        }
        //---
        private void NetObjectEdit(object sender, EditObjectArgs arg)
        {
            // Only the start of an edit is handled. Both edit handlers skip events already marked
            // EditComplete.
            if (arg.EditComplete)
            {
                return;
            }
            // For a single connector, trace, equipment or schematic-links object, this handler
            // only refreshes shared state through OnCommandStart and leaves EditComplete
            // unchanged.
            if (arg.Entity.ClassID == McConnectorObj2.TypeID || arg.Entity.ClassID == McTraceObj2.TypeID ||
                arg.Entity.ClassID == McEquipmentObj2.TypeID || arg.Entity.ClassID == McSchematicLinksObj2.TypeID)
            {
                OnCommandStart();
            }
        }
        /// <summary>
        /// Multi-object edits of connectors, traces and equipment go to one template dialog. Unlike
        /// the single-object handler, schematic-links objects are not collected here.
        /// </summary>
        private void NetObjectsEdit(object sender, EditObjectsArgs arg)
        {
            if (arg.EditComplete)
            {
                return;
            }
            List<McObjectId> net_objs = new List<McObjectId>();
            List<McObjectId> cons = arg.GetObjectsByType(McConnectorObj2.TypeID);
            List<McObjectId> traces = arg.GetObjectsByType(McTraceObj2.TypeID);
            List<McObjectId> equips = arg.GetObjectsByType(McEquipmentObj2.TypeID);
            net_objs.AddRange(cons);
            net_objs.AddRange(traces);
            net_objs.AddRange(equips);
            // When no selected object is one of these three types, the event is left untouched.
            if (net_objs.Count > 0)
            {
                OnCommandStart();
                using (UniversalObjectTemplateForm dlgObjs = new UniversalObjectTemplateForm())
                {
                    // If the dialog cannot be prepared for these objects, the handler returns
                    // without setting EditComplete.
                    if (!dlgObjs.InitTask(UniversalObjectTemplateForm.TaskModes.EditObjects, net_objs))
                    {
                        return;
                    }
                    dlgObjs.ShowDialog(McContext.MainWindow());
                    // Set after the modal dialog closes, whichever button closed it, marking the
                    // edit as handled.
                    arg.EditComplete = true;
                }
            }
        }
        //---
        private void NetChangesCompleted(object sender, ChangesEventsArgs arg)
        {
        }
        //---
        private void CommandEndedHandler(object sender, StringEventArgs e)
        {
            // Запускальщик модуля линков два
            if (RemovedNetObjects.Count > 0)
            {
                // Pending removals are applied at command end. The Connection project of the
                // active document is looked up, and each of its managers' schematic-links objects
                // drops the net ids recorded for its network.
                McDocument doc = McDocumentsManager.GetActiveDoc();
                Pelvira.Projects.McProject project = Pelvira.Projects.McProjectManager.GetProject(doc,
                    Pelvira.Projects.McProjectManager.GetPrjType.Auto, "Connection", null);
                var managers = NetSwitcher.FindManagers4Project(project.ID);
                foreach (McTopManager mgr_t in managers)
                {
                    // A project that is not ready gets a chance to load before its links object is
                    // requested. Managers whose links object comes back null are skipped.
                    if (!mgr_t.MgrProject.IsReady())
                    {
                        mgr_t.MgrProject.TryReady();
                    }
                    McSchematicLinksObj2 links = mgr_t.MgrProject.GetSchematicLinksObject(doc);
                    if (links != null)
                    {
                        bool bModified = false;
                        // RemovedNetObjects maps a network id to object net ids. With {5: {12,
                        // 17}}, a links object whose NetworkId is 5 tries to remove 12 and 17, and
                        // entries for other networks are ignored for it.
                        foreach (var t in RemovedNetObjects)
                        {
                            if (t.Key == links.NetworkId)
                            {
                                foreach (var objNetId in t.Value)
                                {
                                    if (links.RemoveNetId(objNetId))
                                    {
                                        bModified = true;
                                    }
                                }
                            }
                        }
                        // The database entity is updated once per links object, and only if at
                        // least one id was actually removed.
                        if (bModified)
                        {
                            links.DbEntity.Update();
                        }
                    }
                }
                // Cleared after all managers are processed, so ids for networks with no matching
                // links object are dropped as well.
                RemovedNetObjects.Clear();
            }
            //---
            // Erase
            if (Objects4Erase.Count > 0)
            {
                // Erasure waits for command end. Because the ids are held in a set, each one is
                // erased once even if it was queued several times.
                foreach (McObjectId objId in Objects4Erase)
                {
                    McObjectManager.Erase(objId);
                }
                Objects4Erase.Clear();
            }
            //---
            // Rebuild markers for placed objs
            if (Objects4RebuildMarkers.Count > 0)
            {
                // Phase one gathers, for each queued object that still resolves, the rules
                // PrepareMarkers4Rebuild reports. Objects for which it returns false are left out
                // of the request.
                Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>> mapRules =
                    new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>();
                foreach (McObjectId id in Objects4RebuildMarkers)
                {
                    McDynPropObject2 objPlaced = id.GetObject() as McDynPropObject2;
                    if (objPlaced != null)
                    {
                        List<KeyValuePair<long, McObjectId>> listRules = null;
                        if (objPlaced.PrepareMarkers4Rebuild(out listRules))
                        {
                            mapRules.Add(id, listRules);
                        }
                    }
                }
                // The three engineering object types are registered with the placing service once
                // per process, before its first MarkObjects call.
                if (m_bPlaceServiceInitialized == false)
                {
                    // placing service
                    Type[] allowedObjTypesResult =
                        new Type[] { typeof(McConnectorObj2), typeof(McEquipmentObj2), typeof(McTraceObj2) };
                    Renlelia.PlacingService.PlacingService.InitializeExternalTypesForRules(allowedObjTypesResult);
                    m_bPlaceServiceInitialized = true;
                }
                //---
                var mapMarkersResult = Renlelia.PlacingService.PlacingService.MarkObjects(mapRules);
                //---
                if (mapMarkersResult != null)
                {
                    // Phase two replaces each returned object's markers: existing ones are
                    // cleared, then one marker is added per code in the result.
                    foreach (McObjectId id in mapMarkersResult.Keys)
                    {
                        McDynPropObject2 objPlaced = id.GetObject() as McDynPropObject2;
                        if (objPlaced != null)
                        {
                            objPlaced.ClearMarkers();
                            var vars = mapMarkersResult[id];
                            foreach (long code in vars.Keys)
                            {
                                objPlaced.AddMarker(code, vars[code]);
                            }
                        }
                    }
                }
                // Cleared even when MarkObjects returns null, so a failed rebuild is not retried
                // at the next command end.
                Objects4RebuildMarkers.Clear();
            }
        }
        //---
        private void ParamChangedHandler(object sender, ParamEventArgs arg)
        {
            //---
            // Переинициализация БД по шаблонам конструкций из БД
            if (arg.idParam == 9)
            {
                // Parameter 9 is also the one whose string OnCommandStart compares with the stored
                // library path. The cached connect types are cleared first, so
                // RegetDatabaseTemplates reads them from the database again.
                mapTemplateConnectTypes.Clear();

                RegetDatabaseTemplates();
                //---
                // REINIT LIBRARY TO RESYNC
                if (m_XPLibrary != null)
                {
                    // The library, its sync data and the record set are dropped together, and the
                    // next XLibrary or XRecords read rebuilds them. Nothing is done when no
                    // library was built.
                    m_XPLibrary.Dispose();
                    m_XPLibrary = null;
                    m_LibData = new McLibrarySyncData();
                    m_XRecords = null;
                }
            }
        }
        //---
        private void ObjectAppendedHandler( object sender, ObjectEventArgs e )
        {
        }
        //---
        //---
        // Дополнительное хранилище найденных объектов
        public static bool AddNetObject4DelayLinksUpdate(McDynPropObject2 obj)
        {
            // Queues the object's ObjNetId under its NetNetId for CommandEndedHandler, and
            // duplicates collapse in the set. It returns false only for a null object.
            if (obj == null)
            {
                return false;
            }
            HashSet<uint> objects = null;
            // For example, objects with NetNetId 5 and ObjNetIds 12, 12 and 17 leave the single
            // entry {5: {12, 17}}.
            if (RemovedNetObjects.TryGetValue(obj.NetNetId, out objects))
            {
                objects.Add(obj.ObjNetId);
            }
            else
            {
                objects = new HashSet<uint>();
                objects.Add(obj.ObjNetId);
                RemovedNetObjects.Add(obj.NetNetId, objects);
            }
            return true;
        }
        //---
        //---
        //---
        [Pelvira.Runtime.CommandMethod("Port", Pelvira.Runtime.CommandFlags.NoTileMode)]
        public static void cmd_AddConnector()
        {
            // Starts from template 0, the "no template" entry. Each successful placement writes
            // its template into idTemplate for the next pass, and the loop ends at the first
            // negative hresult.
            long idTemplate = 0;
            while (0 <= AddEngineerObject(820, ref idTemplate, true)) { }
        }
        [Pelvira.Runtime.CommandMethod("Trace", Pelvira.Runtime.CommandFlags.NoTileMode)]
        public static void cmd_AddTrace()
        {
            long idTemplate = 0;
            // Same placement loop for the type the Trace command uses.
            while (0 <= AddEngineerObject(821, ref idTemplate, true)) { }

        }
        [Pelvira.Runtime.CommandMethod("ExtendTrace", Pelvira.Runtime.CommandFlags.NoTileMode | Pelvira.Runtime.CommandFlags.NoPaperSpace)]
        public static void cmd_ExtendTrace()
        {
            // Only trace objects can be picked. An empty pick returns without changes.
            McObjectId objId = McObjectManager.SelectObject(Resources.IDS_SELECT_TRACE_TO_EXTEND, McTraceObj2.TypeID);
            if (objId.IsNull)
            {
                return;
            }
            McTraceObj2 trace = objId.GetObject() as McTraceObj2;
            if (trace == null)
            {
                return;
            }
            // A trace whose ParamEnd is already set cannot be extended. Only traces with a null
            // end parameter reach ExtendObject.
            if (!trace.ParamEnd.IsNull)
            {
                McContext.ShowNotification(Resources.IDS_UNABLE_TO_EXTEND_FIXED_TRACE);
                return;
            }
            trace.ExtendObject();
        }
        //---
        [Pelvira.Runtime.CommandMethod("Equipment", Pelvira.Runtime.CommandFlags.NoTileMode)]
        public static void cmd_AddEquipment()
        {
            long idTemplate = 0;
            // Same placement loop for the equipment type, the only type whose saved state includes
            // children.
            while (0 <= AddEngineerObject(822, ref idTemplate, true)) { }

        }
        //---
        // Размещение объекта инженерной сети с восстановлением состояния последнего размещенного
        internal static hresult AddEngineerObject(int DbType, ref long uidTemplate, bool bRestoreFromPreviousState)
        {
            // Each object type has its own temp file. An unsupported type gives an empty path and
            // e_InvalidArg before any state is touched.
            string sPath = GetFilePathForEngineerDbType(DbType);
            if (sPath == string.Empty)
            {
                return hresult.e_InvalidArg;
            }
            OnCommandStart();
            McDynPropObject2 obj = null;
            List<McEntity> listChildren = null;
            // Only equipment carries child objects (its built-in ports) in the saved data, so only
            // equipment reads and writes children.
            bool bEquipment = DbType == 822;
            //---
            if (bRestoreFromPreviousState)
            {
                // Restoring reads the bytes saved after the last successful placement of this
                // type.
                byte[] data = LoadBinaryDataFromFile(sPath);
                McDynPropObject2 objRestored = null;
                if (bEquipment)
                {
                    objRestored = McEntity.DeserializeNewFromBytes(data, out listChildren) as McDynPropObject2;
                }
                else
                {
                    objRestored = McEntity.DeserializeNewFromBytes(data) as McDynPropObject2;
                }
                // The host's own format is read first. If that yields nothing or an object of
                // another data type, NetDeserializeFromBytes is tried as a second reading.
                if (objRestored != null && objRestored.IsCoincidentDataType(DbType))
                {
                    obj = objRestored;
                }
                else if (bEquipment)
                {
                    List<McDynPropObject2> listNetChildren;
                    obj = McDynPropObject2.NetDeserializeFromBytes(data, out listNetChildren);
                    // Network children are copied into the McEntity list, so the port handling
                    // below works the same for both readings.
                    if (listNetChildren != null)
                    {
                        listChildren = new List<McEntity>();
                        foreach (McEntity child in listNetChildren)
                        {
                            listChildren.Add(child);
                        }
                    }
                }
                else
                {
                    obj = McDynPropObject2.NetDeserializeFromBytes(data);
                }
                //---
                // Встроенные порты оборудования
                if (obj != null)
                {
                    // Restored equipment and its ports are added to the container before
                    // placement. Each port is parented to the equipment's entity id, and its
                    // geometry parameter ID is set to that id too.
                    if (bEquipment && listChildren != null)
                    {
                        McObjectManager.Add2Container(obj);
                        McPhysLevelManager mgrPhys = NetSwitcher.ActiveManager.MgrPhys;
                        foreach (McEntity child in listChildren)
                        {
                            McDynPropObject2 objChild = child as McDynPropObject2;
                            if (objChild != null)
                            {
                                objChild.InitNetDefaultState();
                                objChild.InsertAsIs = true;
                                McObjectManager.Add2Container(objChild);
                                objChild.DbEntity.ParentId = obj.DbEntity.ID;
                                (objChild as McConnectorObj2).Param.ID = obj.DbEntity.ID;
                                // Around each port's OnPlaceStart, the physical-level manager
                                // records a free object id before the call and the port's ObjNetId
                                // after it.
                                mgrPhys.AddChildTempId(mgrPhys.GetFreeObjectId());
                                objChild.OnPlaceStart();
                                mgrPhys.AddChildTempId(objChild.ObjNetId);
                            }
                        }
                    }
                }
            }
            //---
            if (obj == null)
            {
                // When nothing was restored, a new object of the type is created, carrying the
                // template remembered from the previous pass if there is one.
                obj = McDynPropObject2.CreateObject4DataType(DbType);
                if (obj == null)
                {
                    return hresult.e_InvalidArg;
                }
                if (0 != uidTemplate)
                {
                    obj.TemplateUId = uidTemplate;
                }
            }
            else
            {
                // A restored object keeps its properties but not its placement. Its geometry
                // parameters, axes and angles are reset, so it is positioned afresh.
                obj.InitNetDefaultState();
                obj.InsertAsIs = true;
                if (obj is McConnectorObj2)
                {
                    McConnectorObj2 conn = obj as McConnectorObj2;
                    conn.Param = new McGeomParam();
                    conn.ucsX = Vector3d.XAxis;
                    conn.ucsY = Vector3d.YAxis;
                    conn.AssocFreeNormalAngle = 0.0;
                    conn.AssocFreeXAngle = 0.0;
                }
                else if (obj is McEquipmentObj2)
                {
                    McEquipmentObj2 equip = obj as McEquipmentObj2;
                    equip.Param = new McGeomParam();
                    equip.ucsX = Vector3d.XAxis;
                    equip.ucsY = Vector3d.YAxis;
                }
                else if (obj is McTraceObj2)
                {
                    McTraceObj2 trace = obj as McTraceObj2;
                    trace.ParamStart = new McGeomParam();
                    trace.ParamEnd = new McGeomParam();
                    trace.Trace = new Polyline3d();
                    // Both ends of a restored trace get -1.0 for attach angle and attach distance,
                    // while connectors get 0.0 angles.
                    trace.AttachAngleStart = -1.0;
                    trace.AttachAngleEnd = -1.0;
                    trace.AttachDistanceStart = -1.0;
                    trace.AttachDistanceEnd = -1.0;
                }
            }
            //---
            hresult hr = obj.PlaceObject();
            // On success, the template is remembered for the next loop pass and the object becomes
            // the new restore state for its type.
            if (0 <= hr)
            {
                uidTemplate = obj.TemplateUId;
                byte[] dataSaved = null;
                if (obj is McConnectorObj2)
                {
                    // A built-in connector (one with a parent) saves the entity held in
                    // m_dbBuiltInConnectorBefore instead of itself. That field is cleared after
                    // use, so it applies to one placement only.
                    if (!obj.DbEntity.ParentId.IsNull && m_dbBuiltInConnectorBefore != null)
                    {
                        dataSaved = m_dbBuiltInConnectorBefore.Entity.SerializeToBytes();
                        m_dbBuiltInConnectorBefore = null;
                    }
                }
                if (dataSaved == null)
                {
                    // The flag asks for children only for equipment, matching the child-aware
                    // reading above.
                    dataSaved = obj.SerializeToBytes(bEquipment);
                }
                SaveBinaryDataToFile(sPath, dataSaved);
            }
            else if (bEquipment && listChildren != null)
            {
                // When equipment placement fails, the ports that were added to the container in
                // advance are removed again.
                foreach (McEntity child in listChildren)
                {
                    McObjectManager.RemoveFromContainer(child.ID);
                }
            }
            // A negative result ends the calling command's loop.
            return hr;
        }
        //---
        // Создание шаблонов конструкций
        [Pelvira.Runtime.CommandMethod("CreatePort", Pelvira.Runtime.CommandFlags.NoCheck)]
        public static void cmd_TemplateConnector()
        {
            // Each template command passes one of the three supported types to
            // OnCmdCreateTemplate.
            OnCmdCreateTemplate(820);
        }
        [Pelvira.Runtime.CommandMethod("CreateTrace", Pelvira.Runtime.CommandFlags.NoCheck)]
        public static void cmd_TemplateTrace()
        {
            OnCmdCreateTemplate(821);
        }
        [Pelvira.Runtime.CommandMethod("CreateEquipment", Pelvira.Runtime.CommandFlags.NoCheck)]
        public static void cmd_TemplateEquipment()
        {
            OnCmdCreateTemplate(822);
        }
        //---
        // Таблица соединителей
        [Pelvira.Runtime.CommandMethod("PortTable", Pelvira.Runtime.CommandFlags.NoPaperSpace)]
        public static void cmd_ConnectionsTable()
        {
            // Only one connectors table is shown at a time. The flag is set here before showing,
            // and this method never clears it.
            if (IsConnectorsTableFormVisible)
            {
                return;
            }
            OnCommandStart();
            // Show is modeless, so the command returns while the table stays open.
            ConnectorsTableForm dlg = new ConnectorsTableForm();
            IsConnectorsTableFormVisible = true;
            dlg.Show(Control.FromHandle(McContext.MainWindow().Handle)); // Mono shows a form only over a window of its own
        }
        //---
        // Редактор шаблонов конструкций
        [Pelvira.Runtime.CommandMethod("EquipmentLibrary", Pelvira.Runtime.CommandFlags.NoCheck)]
        public static void cmd_EditTemplates()
        {
            OnCommandStart();
            UniversalObjectTemplateForm dlg = new UniversalObjectTemplateForm();
            // Returns without showing anything when the dialog cannot prepare template editing.
            if (!dlg.InitTask(UniversalObjectTemplateForm.TaskModes.EditTemplates))
            {
                return;
            }
            dlg.ShowDialog(McContext.MainWindow());
        }
        // Трассировка
        [Pelvira.Runtime.CommandMethod("TracingAdd", Pelvira.Runtime.CommandFlags.NoPaperSpace)]
        public static void cmd_MakeTracing()
        {
            // Loads network info, lets the user pick ports and segment ports, rebuilds the math
            // model for them and traces. The network info is unloaded afterwards whether or not
            // the selection returned true.
            OnCommandStart();
            var idsPorts = new HashSet<uint>();
            var segmentPortIds = new HashSet<uint>();
            NetSwitcher.ActiveManager.MgrProject.LoadObjectsNetInfo(false);
            if (NetSwitcher.ActiveManager.MgrPhys.SelectObjectsForTracing(idsPorts, segmentPortIds))
            {
                NetSwitcher.ActiveManager.MgrMath.RebuildMathModel(idsPorts, segmentPortIds);
                NetSwitcher.ActiveManager.MgrPhys.MakeTracing();
            }
            NetSwitcher.ActiveManager.MgrProject.UnloadObjectsNetInfo();
        }
        //---
        // Создать шаблон конструкции
        [Pelvira.Runtime.CommandMethod("EquipmentSaveTemplate", Pelvira.Runtime.CommandFlags.NoPaperSpace | Pelvira.Runtime.CommandFlags.UsePickSet)]
        public static void cmd_SaveObjectAsTemplate()
        {
            // Uses the pick set when exactly one object is preselected. Otherwise it asks for one
            // object and replaces the selection collection with it.
            ICollection<McObjectId> coll = McObjectManager.SelectionSet.CurrentSelection;
            //---
            if (1 != coll.Count)
            {
                var id = McObjectManager.SelectObject(Resources.IDS_SELECT_ENGINEERING_NETWORK_OBJECT);
                coll.Clear();
                coll.Add(id);
            }
            //---
            var obj = coll.First().GetObject() as McDynPropObject2;
            // Only McDynPropObject2 objects can be saved as templates.
            if (obj == null)
            {
                return;
            }
            //---
            int dbType = obj.GetDefaultClassFilter();
            string objName = McDynPropObject2.GetObjectLocalName(dbType);
            //---
            // открытие диалога сохраниения
            string dbfolder = McDynPropObject2.GetDbFolder4Template(dbType);
            //---
            Connection dbConnection = new Connection();
            if (dbConnection == null)
            {
                return;
            }
            // The database dialog starts from the object's localised type name inside the type's
            // template folder.
            Element dbelem = dbConnection.ShowCreateElementDialog(null, objName, dbfolder);
            if (dbelem == null)
            {
                return;
            }
            if (!dbelem.IsValid())
            {
                return;
            }
            //---
            if (dbType != dbelem.DataType)
            {
                // The element is forced to the object's data type, because RegetDatabaseTemplates
                // filters templates by data type and would otherwise not find it.
                dbelem.DataType = dbType;
                dbelem.Update();
            }
            // The object takes the element's name before its data is written to the element.
            obj.CustomName = dbelem.Name;
            obj.Save2Element(dbConnection, dbelem, true);
        }
        //---
        //---
        // Управляющие флажки
        internal static bool IsConnectorsTableFormVisible = false;
        /// <summary>
        /// Entity held before a built-in connector is placed. AddEngineerObject saves it as restore
        /// data instead of the placed connector and then resets it.
        /// </summary>
        internal static McDbEntity m_dbBuiltInConnectorBefore = null;
        /// <summary>
        /// Guards the one-time registration of object types with the placing service.
        /// </summary>
        private static bool m_bPlaceServiceInitialized = false;
        //---
        //---
        // Вспомогательные процедуры
        //---
        //---
        //---
        internal static void OnCommandStart()
        {
            // Получить актуальный цвет подсветки
            ColorHL = Pelvira.AplicationServices.McParamManager.GetColorParam(4);
            //---
            // Переопределить сетевики для основного потока команд согласно его типу вызова
            NetSwitcher.ReadActiveProjectNetworks(
                McNetSwitcher.ReadNetworkModes.Command);
            // Template lists for all three types are reread from the database at the start of
            // every command.
            RegetDatabaseTemplates();
            //---
            if (m_XPLibrary != null)
            {
                // The cached library is kept only when the source element's modification time and
                // the parameter 9 path both equal the values stored in m_LibData. Any mismatch, or
                // no source found, drops it.
                bool reGetLibrary = true;
                Connection dbConnection;
                Element dbelem;
                Document dbdoc;
                if (XTool.DatabaseGetLibrarySource(out dbConnection, out dbelem, out dbdoc))
                {
                    string strCurrent = Pelvira.AplicationServices.McParamManager.GetStringParam(9);
                    if (dbelem.ModifiedTime.CompareTo(m_LibData.Time) == 0 &&
                        strCurrent.CompareTo(m_LibData.PathDb) == 0)
                    {
                        reGetLibrary = false;
                    }
                }
                //---
                if (reGetLibrary)
                {
                    // REINIT LIBRARY TO RESYNC
                    m_XPLibrary.Dispose();
                    m_XPLibrary = null;
                    m_LibData = new McLibrarySyncData();
                    m_XRecords = null;
                }
            }
        }
        //---
        internal static bool OnCmdCreateTemplate(int DbType)
        {
            // проверка важности параметра
            if (DbType != 820 && DbType != 821 && DbType != 822)
            {
                // Unsupported types return false before any refresh or dialog.
                return false;
            }
            OnCommandStart();
            UniversalObjectTemplateForm dlg = new UniversalObjectTemplateForm();
            //---
            // Ограничимся возможностью создания шаблонов порта
            int[] arr = null;
            // For equipment, the dialog also receives the connector type (the one the Port command
            // uses) as an extra type. For the other two types this argument stays null.
            if (DbType == 822)
            {
                arr = new int[] { 820 };
            }
            //---
            if (!dlg.InitTask(UniversalObjectTemplateForm.TaskModes.CreateTemplate, null, new int[] { DbType }, arr))
            {
                // A failed initialisation is undone with UnInitTask before returning false.
                dlg.UnInitTask();
                return false;
            }
            //---
            dlg.ShowDialog(McContext.MainWindow());
            return true;
        }
        //---
        internal static bool RegetDatabaseTemplates()
        {
            Connection dbConnection = new Connection();
            ElementFilter dbfilter = new ElementFilter();
            if (dbConnection == null || dbfilter == null)
            {
                return false;
            }
            // The map is rebuilt from scratch for all three types on every call.
            mapDbTemplates.Clear();
            //---
            int[] arrDbTypes = new int[3] {
                820,
                821,
                822 } ;
            foreach (int DbType in arrDbTypes)
            {
                //---
                // пооиск шаблонов конструкций в библиотеке
                dbfilter.DataType = DbType;
                ICollection<Element> listTemplates = null;
                string dbfolder = McDynPropObject2.GetDbFolder4Template(DbType);
                Folder rootFolder = dbConnection.GetRoot(dbfolder);
                // When the type's template folder exists, the search covers it and its subfolders.
                // Otherwise the whole database is searched with the same data-type filter.
                if (rootFolder != null && rootFolder.IsValid())
                {
                    dbfilter.IncludeSubfolders = true;
                    listTemplates = rootFolder.GetElements(dbfilter);
                }
                else
                {
                    listTemplates = dbConnection.GetElements(dbfilter);
                }
                //---
                DbTypeTemplates templates = new DbTypeTemplates();
                // Index 0 of each list is a "no template" entry with UID 0 and an empty connect
                // type. This keeps the three lists aligned and is why UID 0 means no template
                // elsewhere.
                templates.ListTemplateNames.Add(Resources.IDS_NO_TEMPLATE);
                templates.ListTemplateUIDs.Add(0);
                templates.ListConnectTypes.Add(string.Empty);
                if (listTemplates != null)
                {
                    foreach (Element elem in listTemplates)
                    {
                        AddDatabaseTemplate(templates, elem, DbType);
                    }
                }
                // Add cannot meet a duplicate key here, because the map was cleared above and each
                // type appears once in the array.
                mapDbTemplates.Add(DbType, templates);
            }
            return true;
        }
        //---
        // Добавить шаблон конструкции в мапу для его возможного поллзования
        internal static bool AddDatabaseTemplate(DbTypeTemplates templates, Element elemT, int DbType)
        {
            // Returns false for a null list or element, or an unsupported type, without adding
            // anything.
            if (templates == null || elemT == null)
            {
                return false;
            }
            if (DbType != 820 && DbType != 821 && DbType != 822)
            {
                return false;
            }
            // Appends one entry to all three lists at the same index, keeping them parallel.
            templates.ListTemplateNames.Add(elemT.Name);
            templates.ListTemplateUIDs.Add(elemT.ID);
            templates.ListConnectTypes.Add(string.Empty);
            // Only traces carry a connect type. It is read from the template's ConnectType
            // property the first time a UID is seen, taken from mapTemplateConnectTypes after
            // that, and empty when the property is absent.
            if (DbType == 821)
            {
                if (!mapTemplateConnectTypes.ContainsKey(elemT.ID))
                {
                    var rls = McDynPropObject2.GetTemplateProperties(elemT);
                    string sValue = null;
                    if (!rls.TryGetValue("ConnectType",
                        out sValue))
                    {
                        sValue = String.Empty;
                    }
                    // Overwrites the empty placeholder just appended at the last index.
                    templates.ListConnectTypes[templates.ListConnectTypes.Count - 1] = sValue;
                    mapTemplateConnectTypes[elemT.ID] = sValue;
                }
                else
                {
                    templates.ListConnectTypes[templates.ListConnectTypes.Count - 1] = mapTemplateConnectTypes[elemT.ID];
                }
            }
            return true;
        }
        //---
        // Удалить шаблон конструкции из списка если была удалена в редакторе
        internal static bool RemoveDatabaseTemplate(long uidT, int DbType)
        {
            if (DbType != 820 && DbType != 821 && DbType != 822)
            {
                return false;
            }
            DbTypeTemplates templates = null;
            // Returns false when no list exists yet for the type or the UID is not in it.
            if (!mapDbTemplates.TryGetValue(DbType, out templates))
            {
                return false;
            }
            int index = templates.ListTemplateUIDs.IndexOf(uidT);
            if (-1 == index)
            {
                return false;
            }
            // The same index is removed from all three lists, so they stay parallel.
            templates.ListTemplateNames.RemoveAt(index);
            templates.ListTemplateUIDs.RemoveAt(index);
            templates.ListConnectTypes.RemoveAt(index);
            if (DbType == 821)
            {
                // The cached connect type of a removed trace template is dropped, so a template
                // re-added with that UID is read afresh.
                mapTemplateConnectTypes.Remove(uidT);
            }
            return true;
        }
        //---
        // Утилиты разные
        //---
        // U-long
        public static UInt64 MakeUInt64(UInt32 Hi, UInt32 Lo)
        {
            // Hi fills the upper 32 bits and Lo the lower 32. For example, Hi 1 and Lo 2 give
            // 0x0000_0001_0000_0002, which is 4294967298.
            UInt64 H = Hi;
            return (H << 32) + Lo;
        }
        // LONG
        public static Int64 MakeInt64(Int32 Hi, Int32 Lo)
        {
            // Hi is sign-extended before the shift and Lo is added as a signed value, so a
            // negative Lo borrows from the high part. For example, Hi 1 and Lo -1 give 4294967295.
            Int64 H = Hi;
            return (H << 32) + Lo;
        }
        //---
        public static void GetDWords(UInt64 N, out UInt32 Hi, out UInt32 Lo)
        {
            // Inverse of MakeUInt64: 4294967298 splits into Hi 1 and Lo 2.
            Hi = (UInt32)((N & 0xFFFF_FFFF_0000_0000) >> 32);
            Lo = (UInt32)(N & 0x0000_0000_FFFF_FFFF);
        }
        public static void GetWords(UInt32 N, out UInt16 Hi, out UInt16 Lo)
        {
            // Same split for 32 bits: 0x0001_0002 gives Hi 1 and Lo 2.
            Hi = (UInt16)((N & 0xFFFF_0000) >> 16);
            Lo = (UInt16)(N & 0x0000_FFFF);
        }
        //---
        //---
        public static bool HideModalForm(System.Windows.Forms.Form form)
        {
            // Returns false only for null. An already hidden form counts as success without
            // calling the host helper.
            if (form == null)
            {
                return false;
            }
            if (!form.Visible)
            {
                return true;
            }
            Pelvira.WinForms.Helpers.HideForm(form);
            return true;
        }
        public static bool RestoreModalForm(System.Windows.Forms.Form form)
        {
            if (form == null)
            {
                return false;
            }
            // Shows the form through the host helper even if it is already visible.
            Pelvira.WinForms.Helpers.ShowForm(form);
            return true;
        }
        //---
        //---
        public static void Swap<T>(ref T x, ref T y)
        {
            T tmp = x;
            x = y;
            y = tmp;
        }
        public static bool Swap<T>(IList<T> list, int idx1, int idx2)
        {
            // Out-of-range indices leave the list unchanged and return false. Equal indices are a
            // valid no-op that returns true.
            if (idx1 < 0 || idx1 >= list.Count || idx2 < 0 || idx2 >= list.Count)
            {
                return false;
            }
            T tmp = list[idx1];
            list[idx1] = list[idx2];
            list[idx2] = tmp;
            return true;
        }
        //---
        public static string RegGetModulePath()
        {
            string pathRu = McContext.GetDataPath(McContext.DataPathType.DATA_REG_PATH);
            // Module settings live in a CalvoNia subkey under the host's registry data path.
            string path = pathRu + @"\CalvoNia";
            return path;
        }
        public static RegistryKey RegGetModuleKey(bool bWriteable)
        {
            string path = RegGetModulePath();
            //---
            RegistryKey key = null;
            try
            {
                // Open errors are swallowed so the code falls through to creating the key. A key
                // created there is opened writable whatever bWriteable says.
                key = Registry.CurrentUser.OpenSubKey(path, bWriteable);
            }
            catch (Exception ex) { ex.ToString(); }
            if (key == null)
            {
                try
                {
                    key = Registry.CurrentUser.CreateSubKey(path);
                }
                catch (Exception e)
                {
                    McContext.DebugOutputMessage(e);
                }
            }
            // Null when both opening and creating failed.
            return key;
        }
        public static RegistryKey RegGetSubKey(RegistryKey keyTop, string sSubKey, bool bWriteable)
        {
            if (keyTop == null || sSubKey == null)
            {
                return null;
            }
            string pathMain = RegGetModulePath();
            RegistryKey key = null;
            try
            {
                // Same open-then-create pattern as RegGetModuleKey, relative to keyTop.
                key = keyTop.OpenSubKey(sSubKey, bWriteable);
            }
            catch (Exception ex) { ex.ToString(); }
            if (key == null)
            {
                try
                {
                    key = keyTop.CreateSubKey(sSubKey);
                }
                catch (Exception e)
                {
                    McContext.DebugOutputMessage(e);
                }
            }
            return key;
        }
        public static bool RegPutKeyValue(RegistryKey key, string sName, object value)
        {
            if (key == null || sName == null || value == null)
            {
                return false;
            }
            try
            {
                // SetValue picks the registry value kind from the value's runtime type. Any
                // failure is logged and reported as false.
                key.SetValue(sName, value);
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
                return false;
            }
            return true;
        }
        public static object RegGetKeyValue(RegistryKey key, string sName)
        {
            if (key == null || sName == null)
            {
                return false;
            }
            try
            {
                // GetValue returns null for an absent name, and exceptions are logged and also
                // give null.
                return key.GetValue(sName);
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            return null;
        }
        public static bool RegCloseKey(RegistryKey key)
        {
            if (key == null)
            {
                return false;
            }
            try
            {
                // Returns true once the key is closed. A failure is logged and returns false.
                key.Close();
                return true;
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            return false;
        }
        //---
        public static string GetSystemTypeName(object obj)
        {
            string name = obj.GetType().ToString();
            // Drops only the text up to the first dot. CalvoNia.Main becomes Main, A.B.C becomes
            // B.C, and a name without a dot is returned unchanged.
            int index = name.IndexOf(".");
            if (index > 0)
            {
                name = name.Substring(index + 1);
            }
            return name;
        }
        public static void ErrorDebugMessage(string sMessage)
        {
            McContext.DebugOutputMessage(sMessage, McContext.DebugMessageTypeEnum.Error);
        }
        public static bool IsNumeric(TypeCode code)
        {
            // Integer, floating-point and decimal type codes count as numeric. Boolean, Char,
            // DateTime, String and the rest do not.
            switch (code)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
        //---
        public enum GeomDirectionModes
        {
            Freeware = 0,
            Parallel_Forward = 1,
            Parallel_Backward = 2,
            Perpendicular_Forward = 3,
            Perpendicular_Backward = 4,
            /// <summary>
            /// GetGeomParamDirection has no branch for FromEquipment, so there it behaves like
            /// Freeware.
            /// </summary>
            FromEquipment = 5
        }
        public static Vector3d GetGeomParamDirection(EntityGeometry geom,
            Point3d pointTo, GeomDirectionModes mode)
        {
            // Starts as a zero vector, which is returned as is for null geometry.
            Vector3d dir = Point3d.Origin.GetAsVector();
            if (null == geom)
            {
                return dir;
            }
            var id = geom.GeometryType;
            switch (id)
            {
                // For lines and arrows the base is the segment's own direction. Backward modes
                // negate it, Perpendicular modes take GetPerpendicularVector, and Freeware keeps
                // it as Parallel_Forward does.
                case EntityGeomType.kLine://0x100
                case EntityGeomType.kArrow://0x8000000:
                    {
                        if (EntityGeomType.kLine == id)
                        {
                            dir = geom.LineSeg.Direction;
                        }
                        else if (EntityGeomType.kArrow == id)
                        {
                            dir = geom.ArrowGeom.Direction;
                        }
                        if (mode == GeomDirectionModes.Parallel_Backward)
                        {
                            dir = -dir;
                        }
                        else if (mode == GeomDirectionModes.Perpendicular_Forward)
                        {
                            dir = dir.GetPerpendicularVector();
                        }
                        else if (mode == GeomDirectionModes.Perpendicular_Backward)
                        {
                            dir = -dir.GetPerpendicularVector();
                        }
                        break;
                    }
                // For arcs the base is radial, from the centre to pointTo. Perpendicular modes
                // stay radial and Parallel modes rotate by ±90° about the arc normal to give a
                // tangent. With centre at the origin, pointTo (1,0,0) and normal Z,
                // Parallel_Forward gives (0,1,0) and Perpendicular_Backward gives (-1,0,0).
                case EntityGeomType.kCircArc://0x200:
                case EntityGeomType.kEllipticArc://0x400:
                    {
                        Point3d cntr = Point3d.Origin;
                        Vector3d norm = Vector3d.Identity;
                        if (EntityGeomType.kCircArc == id)
                        {
                            cntr = geom.CircArc.Center;
                            norm = geom.CircArc.Normal;
                        }
                        else if (EntityGeomType.kEllipticArc == id)
                        {
                            cntr = geom.EllipArc.Center;
                            norm = geom.EllipArc.Normal;
                        }
                        dir = pointTo - cntr;
                        if (mode == GeomDirectionModes.Perpendicular_Backward)
                        {
                            dir = -dir;
                        }
                        else if (mode == GeomDirectionModes.Parallel_Forward)
                        {
                            dir = dir.RotateBy(Math.PI / 2, norm);
                        }
                        else if (mode == GeomDirectionModes.Parallel_Backward)
                        {
                            dir = dir.RotateBy(-Math.PI / 2, norm);
                        }
                        break;
                    }
                default:
                    {
                        // Other geometry uses its own GetDirection, with the same mode handling as
                        // lines.
                        dir = geom.GetDirection();
                        if (mode == GeomDirectionModes.Parallel_Backward)
                        {
                            dir = -dir;
                        }
                        else if (mode == GeomDirectionModes.Perpendicular_Forward)
                        {
                            dir = dir.GetPerpendicularVector();
                        }
                        else if (mode == GeomDirectionModes.Perpendicular_Backward)
                        {
                            dir = -dir.GetPerpendicularVector();
                        }
                        break;
                    }
            }
            // A zero-length result, such as pointTo at an arc's centre, is returned unnormalised
            // because it has no direction. Otherwise the result is a unit vector.
            if (dir.IsZeroLength(tol))
            {
                return dir;
            }
            dir = dir.GetNormal();
            return dir;
        }
        //---
        public static bool HighlightObject(McObjectId id, bool bHighlight)
        {
            // Null ids and ids that do not resolve to an McEntity return false.
            if (id.IsNull)
            {
                return false;
            }
            McEntity obj = id.GetObject() as McEntity;
            if (obj == null)
            {
                return false;
            }
            return HighlightObject(obj.DbEntity, bHighlight);
        }
        public static bool HighlightObject(McDbEntity DbEntity, bool bHighlight)
        {
            if (DbEntity == null)
            {
                return false;
            }
            var doc = McDocumentsManager.GetActiveSheet();
            // Only entities of the active sheet are handled. Others return false.
            if (DbEntity.DocumentID != doc.ID)
            {
                return false;
            }
            // Built-in connectors (those with a parent) are not highlighted through their entity.
            // A start-place marker is drawn with the document painter instead.
            if (!DbEntity.ParentId.IsNull)
            {
                // Подсветка built-in коннекторов
                McConnectorObj2 conn = DbEntity.Entity as McConnectorObj2;
                if (conn != null)
                {
                    //---
                    if (bHighlight)
                    {
                        DrawStartPlace(DocPainter, conn.ucsOrigin, conn.Direction);
                    }
                    else
                    {
                        // Assigning null clears and releases the painter. The DocPainter read just
                        // below then creates a new, empty one for the active document and updates
                        // it.
                        DocPainter = null;
                    }
                    if (DocPainter != null)
                    {
                        DocPainter.Update();
                    }
                }
            }
            else
            {
                // Other entities use the host highlight in the colour last read by OnCommandStart.
                DbEntity.Highlight(bHighlight, ColorHL);
            }
            return true;
        }
        public static McDbEntity Id2DbEnity(McObjectId id)
        {
            McObject obj = id.GetObject();
            if (obj == null)
            {
                return null;
            }
            // Null when the id does not resolve to an object.
            return obj.Cast<McDbEntity>();
        }
        //---
        public static bool DrawStartPlace(McPainter painter, Point3d ptStart, Vector3d vStart)
        {
            if (painter == null)
            {
                return false;
            }
            //---
            double sc = McObjectManager.CurrentStyle.Scale;
            // Sizes scale with the current style. At scale 1 the ring radius is 0.5, the arrow is
            // 10 long and each head stroke is 2 long.
            double dDeltaLen = 0.5 * sc;
            double dArrowLen = 10.0 * sc;
            double dArrowSize = 2.0 * sc;
            //---
            List<EntityGeometry> listGeoms = new List<EntityGeometry>();
            Polyline3d pline= new Polyline3d();
            pline = new Polyline3d();
            // Two half arcs through the -X, -Y, +X and +X, +Y, -X offsets close into a circle of
            // radius dDeltaLen around ptStart in the XY plane, which is then hatched.
            pline.AddGeometry(new CircArc3d(
                ptStart - Vector3d.XAxis * dDeltaLen,
                ptStart - Vector3d.YAxis * dDeltaLen,
                ptStart + Vector3d.XAxis * dDeltaLen));
            pline.AddGeometry(new CircArc3d(
                ptStart + Vector3d.XAxis * dDeltaLen,
                ptStart + Vector3d.YAxis * dDeltaLen,
                ptStart - Vector3d.XAxis * dDeltaLen));
            pline.SetClosed(true);
            listGeoms.Add(pline);
            Hatch hat = new Hatch(pline, 0, 0, false);
            listGeoms.Add(hat);
            //---
            if (!vStart.IsZeroLength(tol))
            {
                Point3d ptArrowTo = ptStart + dDeltaLen * vStart;
                Point3d ptArrowFrom = ptStart + dArrowLen * vStart;
                Vector3d vArrowTmp = -vStart;
                Vector3d vArrowFrom1 = vArrowTmp.RotateBy(Util.AtoR(15), Vector3d.ZAxis);
                Vector3d vArrowFrom2 = (-vStart).RotateBy(Util.AtoR(-15), Vector3d.ZAxis);
                listGeoms.Add(new LineSeg3d(ptArrowTo, ptArrowFrom));
                listGeoms.Add(new LineSeg3d(ptArrowFrom, ptArrowFrom + vArrowFrom1 * dArrowSize));
                listGeoms.Add(new LineSeg3d(ptArrowFrom, ptArrowFrom + vArrowFrom2 * dArrowSize));
            }
            // Every piece, ring, hatch and arrow, gets the highlight colour and the same line type
            // and weight.
            for (int i = 0; i < listGeoms.Count; ++i)
            {
                EntityGeometry geom = listGeoms[i];
                geom.Color = ColorHL;
                geom.LineType = 1;
                geom.Weight = 1;
            }
            // The painter shows only this marker, because earlier custom geometry is removed
            // first.
            painter.RemoveAll();
            painter.AddCustom(listGeoms);
            painter.Update();
            listGeoms.Clear();
            return true;
        }
        internal static bool ProcessCmdKey(System.Windows.Forms.Message msg, System.Windows.Forms.Form form)
        {
            if (form == null)
            {
                return false;
            }
            // Only a key-down message (WM_KEYDOWN, 0x0100) carrying Escape is handled.
            if (msg.Msg == 0x0100 && (nint)Keys.Escape == msg.WParam)
            {
                string[] arrParents = new string[] { "combobox", "menu", "edit" };
                List<IntPtr> listHandles = new List<IntPtr>();
                List<string> listClasses = new List<string>();
                // Walks from the window that received the key up its parent chain, recording each
                // window's lower-case class name, and stops at the form itself or at a zero
                // handle.
                for (IntPtr hWnd = msg.HWnd; hWnd.ToInt64() != 0; hWnd = GetParent(hWnd))
                {
                    //---
                    int length = 256;
                    var builder = GetClassName(hWnd, length);
                    listClasses.Add(builder.ToLowerInvariant());
                    //---
                    listHandles.Add(hWnd);
                    if (hWnd == form.Handle)
                    {
                        break;
                    }
                }
                // Keys from windows outside this form are ignored and return false.
                if (listHandles.Contains(form.Handle))
                {
                    bool bParentOk = false;
                    // Escape is left to the control when any recorded window is a combo box or a
                    // menu, or is an edit whose next recorded parent is a tree view. Class names
                    // are matched by substring, not equality.
                    for (int i = 0; i < listClasses.Count; i++)
                    {
                        string cls = listClasses[i];
                        foreach (var s in arrParents)
                        {
                            if (cls.Contains(s))
                            {
                                if (s == "edit")
                                {
                                    // edit учитывается только если за ним идет treeview
                                    if (i + 1 >= listClasses.Count)
                                    {
                                        continue;
                                    }
                                    string strNext = listClasses[i + 1];
                                    if (!strNext.Contains("treeview"))
                                    {
                                        continue;
                                    }
                                }
                                bParentOk = true;
                                break;
                            }
                        }
                        if (bParentOk)
                        {
                            break;
                        }
                    }
                    //---
                    if ( !bParentOk )
                    {
                        // With no such control, Escape sets Cancel and closes the form, and true
                        // tells the caller the key was consumed.
                        if ((nint)Keys.Escape == msg.WParam)
                        {
                            form.DialogResult = DialogResult.Cancel;
                        }
                        else
                        {
                            form.DialogResult = DialogResult.OK;
                        }
                        form.Close();
                        return true;
                    }
                }
            }
            return false;
        }
        internal static string GetFilePathForEngineerDbType(int DbType)
        {
            if (820 != DbType && 821 != DbType && 822 != DbType)
            {
                return String.Empty;
            }
            // Files live in the host's temporary data folder, one per type. For example, type 821
            // gives db821.dat there.
            string dir = McContext.GetDataPath( McContext.DataPathType.TEMPORARY );
            //---
            string name = String.Format(McContext.GetCulture(), "db{0}.dat", DbType);
            string path = Path.Combine(dir, name);
            return path;
        }
        internal static bool SaveBinaryDataToFile(string sPath, byte[] data)
        {
            if (sPath == null || data == null)
            {
                return false;
            }
            try
            {
                //---
                FileStream stream = null;
                // An existing file is first opened with Truncate and closed, emptying it, so
                // shorter data written through OpenOrCreate leaves no old bytes behind.
                if (System.IO.File.Exists(sPath))
                {
                    stream = new FileStream(sPath, FileMode.Truncate, FileAccess.ReadWrite);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                stream = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.Write);
                if (stream == null)
                {
                    return false;
                }
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                // Any IO error is logged and reported as false.
                McContext.DebugOutputMessage(e);
            }
            return false;
        }
        internal static byte[] LoadBinaryDataFromFile(string sPath)
        {
            if (sPath == null)
            {
                return null;
            }
            try
            {
                //---
                byte[] data = null;
                int count = 0;
                // A missing file throws, is logged and yields null. An empty file also yields
                // null, because nothing is read.
                FileStream stream = new FileStream(sPath, FileMode.Open, FileAccess.Read);
                if (stream != null && stream.Length > 0)
                {
                    data = new byte[stream.Length];
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    count = stream.Read(data, 0, (int)stream.Length);
                }
                if (stream != null)
                {
                    stream.Close();
                }
                // Data is returned only when at least one byte was read.
                if (count > 0)
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            return null;
        }
        //---
    }
}
