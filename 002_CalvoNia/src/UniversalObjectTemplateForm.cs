/*
 * Runs a Windows Forms dialog that creates a template, edits templates or edits existing objects,
 * depending on the TaskModes value given to InitTask. InitTask resets the per-task state and fills
 * the input-object list and the allowed type and sub-type sets, drawn from the values 820, 821 and
 * 822. In CreateTemplate mode it also builds a default object and saves it into a template element
 * picked through the template manager. OnStartTask relies on that state: it sets up tabs,
 * auto-checks template nodes, gathers input-object markers and calls UpdateObjectsTabSet.
 * UpdateObjectsTabSet groups the checked objects or templates by type into McNetObjectsSet
 * instances, each bound to one tab page and property grid. IsValidTask guards these steps.
 */
#region using

using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Constants;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

using CalvoNia.Properties;

#endregion

namespace CalvoNia
{
    #region UniversalObjectTemplateForm

    public partial class UniversalObjectTemplateForm : System.Windows.Forms.Form
    {
        #region Public data

        #endregion

        #region Protected data

        /// <summary>
        /// Set only by InitTask. While it is Undefined, IsValidTask fails, so every guarded step
        /// does nothing.
        /// </summary>
        protected TaskModes m_TaskMode = TaskModes.Undefined;
        /// <summary>
        /// Template types the task works with. InitTask keeps only 820, 821 and 822 from the
        /// caller, or derives the types from the input objects' class filters when the caller gives
        /// none of these.
        /// </summary>
        protected HashSet<int> m_hsetDbTemplateTypes = new HashSet<int>();
        /// <summary>
        /// Sub-types whose children may be scanned. Only 820 is accepted, and it is added
        /// automatically when an input object has type 822. IsEnableScanSubObjects tests whether
        /// this set is non-empty.
        /// </summary>
        protected HashSet<int> m_hsetDbTemplateSubTypes = new HashSet<int>();
        
        /// <summary>
        /// Object set of the tab being shown. UpdateObjectsTabSet resets it to null on each call
        /// and picks it again from the previously selected tab type or from the first tab.
        /// </summary>
        protected McNetObjectsSet m_ObjSetActive = null;
        protected McUndoPoint m_Undo = new McUndoPoint();

        /// <summary>
        /// Objects under edit. In CreateTemplate mode it holds only the default object built by
        /// InitTask, which is also the single entry of m_listTemplateObjects.
        /// </summary>
        protected List<McDynPropObject2> m_listInputObjects = new List<McDynPropObject2>();
        protected List<McDynPropObject2> m_listTemplateObjects = new List<McDynPropObject2>();

        /// <summary>
        /// Filled by OnStartTask in EditObjects mode. It maps the ID of each input object, and of
        /// each child that is a McDynPropObject2, to that object's markers (key to source ID),
        /// after markers whose referenced object no longer resolves have been dropped.
        /// </summary>
        protected Dictionary<McObjectId, Dictionary<long, McObjectId>> m_mapInputObjMarkers =
            new Dictionary<McObjectId, Dictionary<long, McObjectId>>();

        /// <summary>
        /// Holds one set per type 820, 821 or 822, created on first use by AddObject2Set.
        /// UpdateObjectsTabSet clears the sets but never removes them.
        /// </summary>
        protected List<McNetObjectsSet> m_listObjSet = new List<McNetObjectsSet>();
        /// <summary>
        /// Every tabControlObjects page, captured on the first UpdateObjectsTabSet call in designer
        /// order, so a page removed from the control can be added back later. Entry i belongs to
        /// the type GetDbType4Page(i).
        /// </summary>
        protected List<TabPage> m_listObjTabPages = new List<TabPage>();

        protected McTemplateManager m_MgrDbTemplates = null;
        protected McMarkerManager m_MgrDbMarkers = null;

        protected List<McDynPropObject2> m_listVirtualSubObjects = new List<McDynPropObject2>();
        /// <summary>
        /// Raised only around the tab-removal loop in UpdateObjectsTabSet and lowered right after
        /// it.
        /// </summary>
        protected bool m_bLockTabPageAfterSelectHandler = false;

        private int m_idxSelFoundPropTemplate = -1;
        protected List<TreeNode> m_listFoundPropTemplates = new List<TreeNode>();

        /// <summary>
        /// Nodes checked in the template, marker and object trees. GetCheckedTemplates and
        /// GetCheckedObjects turn these nodes into objects, so the type tabs follow the checked
        /// nodes rather than the selected node.
        /// </summary>
        protected HashSet<TreeNode> m_hsetCheckedTemplateNodes = new HashSet<TreeNode>();
        protected HashSet<TreeNode> m_hsetCheckedMarkerNodes = new HashSet<TreeNode>();
        protected HashSet<TreeNode> m_hsetCheckedObjectNodes = new HashSet<TreeNode>();

        protected Pelvira.WinForms.RealModify m_FormRegSaver = null;
        /// <summary>
        /// Cleared by the constructor when the form's registry key already exists under the
        /// current-user hive.
        /// </summary>
        protected bool m_bFirstRun = true;
        protected string sRegistryKeyTemplateTreeName = "TemplateTreeState";

        #endregion

        #region Constructors

        public UniversalObjectTemplateForm()
        {
            // add event handler for preparation
            this.Load += new System.EventHandler(this.onPreLoad);
            // The key name joins the module path and the form's system type name. The same name is
            // handed to m_FormRegSaver.
            string path = Main.RegGetModulePath();
            string keyName = path + @"\" + Main.GetSystemTypeName(this);
            Microsoft.Win32.RegistryKey regKeyXY = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName);
            if (null != regKeyXY)
            {
                m_bFirstRun = false;
                regKeyXY.Close();
            }
            m_FormRegSaver = new Pelvira.WinForms.RealModify(keyName, this);
            // Subscribed after onPreLoad, so on Load it runs second.
            this.Load += new System.EventHandler(this.onPostLoad); // save form position

            m_MgrDbTemplates = new McTemplateManager();
            m_MgrDbMarkers = new McMarkerManager();

            McInitializeComponent();
        }

        #endregion

        #region Public interface

        public enum TaskModes
        {
            Undefined           = 0,
            CreateTemplate      = 1,
            EditObjects         = 2,
            EditTemplates       = 3,
        };

        public TaskModes TaskMode { get { return m_TaskMode; } }
        
        public bool InitTask(TaskModes mode)
        {
            return InitTask(mode, null, null, null);
        }

        public bool InitTask(TaskModes mode, ICollection<McObjectId> listIdsObjects)
        {
            return InitTask(mode, listIdsObjects, null, null);
        }

        public bool InitTask(TaskModes mode, ICollection<McObjectId> listIdsObjects, ICollection<int> listDbTypes)
        {
            return InitTask(mode, listIdsObjects, listDbTypes, null);
        }

        /// <summary>
        /// Full overload; the shorter overloads pass null for the omitted collections. IDs whose
        /// objects are not McDynPropObject2 are skipped without error. Returns false when any
        /// CreateTemplate step fails or when IsValidTask rejects the result.
        /// </summary>
        public bool InitTask(TaskModes mode, ICollection<McObjectId> listIdsObjects,
            ICollection<int> listDbTypes, ICollection<int> listDbSubTypes)
        {
            m_listInputObjects.Clear();
            m_listTemplateObjects.Clear();
            m_hsetDbTemplateTypes.Clear();
            m_hsetDbTemplateSubTypes.Clear();
            m_hsetCheckedTemplateNodes.Clear();

            m_TaskMode = mode;
             
            // prepare input objects type
            if (null != listIdsObjects)
            {
                foreach (McObjectId idObj in listIdsObjects)
                {
                    McDynPropObject2 obj = idObj.GetObject() as McDynPropObject2;
                    if (null != obj) { m_listInputObjects.Add(obj); }
                }
            }

            // prepare template type
            HashSet<int> hsetDbTypes = new HashSet<int>(new int[] { 820, 821, 822 });

            // Caller types outside the allowed three are dropped. For example, {820, 999} yields
            // {820}.
            if (null != listDbTypes) { foreach (int pt in listDbTypes) { if (hsetDbTypes.Contains(pt)) { m_hsetDbTemplateTypes.Add(pt); } } }

            // prepare sub template type
            HashSet<int> hsetDbSubTypes = new HashSet<int>(new int[] { 820 });

            // Only 820 is accepted as a sub-type.
            if (null != listDbSubTypes) { foreach (int pt in listDbSubTypes) { if (hsetDbSubTypes.Contains(pt)) { m_hsetDbTemplateSubTypes.Add(pt); } } }

            // make input objects type correction
            if (m_hsetDbTemplateTypes.Count == 0)
            {
                foreach (McDynPropObject2 obj in m_listInputObjects)
                {
                    int ptype = obj.GetDefaultClassFilter();
                    if (!m_hsetDbTemplateTypes.Contains(ptype)) { m_hsetDbTemplateTypes.Add(ptype); }
                }
            }

            // Sub-type 820 is implied whenever any input object reports type 822. Without such an
            // object the set stays empty, and IsEnableScanSubObjects returns false in
            // CreateTemplate and EditObjects modes.
            if (m_hsetDbTemplateSubTypes.Count == 0)
            {
                foreach (McDynPropObject2 obj in m_listInputObjects)
                {
                    int ptype = obj.GetDefaultClassFilter();
                    if (ptype == 822) { m_hsetDbTemplateSubTypes.Add(820); }
                }
            }

            // prepare template
            if (m_TaskMode == TaskModes.CreateTemplate)
            {
                // A template is made for exactly one type, so zero or several resolved types abort
                // the task.
                if (1 != m_hsetDbTemplateTypes.Count)
                {
                    return false;
                }

                // clear input object list
                m_listInputObjects.Clear();

                // prepare template
                int dbType = m_hsetDbTemplateTypes.FirstOrDefault();
                // The default object replaces the input objects cleared above. It becomes the only
                // input and template object and is registered with McObjectManager before the
                // graphics request.
                McDynPropObject2 objInpDefault = McDynPropObject2.CreateObject4DataType(dbType);
                if (null == objInpDefault) { return false; }

                m_listInputObjects.Add(objInpDefault);
                m_listTemplateObjects.Add(objInpDefault);
                McObjectManager.Add2Container(objInpDefault);

                // Type 821 skips the graphics selection. For type 822, SelectGraphics must report
                // a marker. For type 820, a missing marker is accepted only when bStateConnect
                // comes back true.
                if (dbType != 821)
                {
                    // request begin graph
                    bool bStateConnect = false;
                    bool bHasMarker = SelectGraphics(out bStateConnect);
                    if (!bHasMarker)
                    {
                        if (dbType == 822) { return false; }
                        else if ((dbType == 820) && (!bStateConnect)) { return false; }
                    }
                }

                // select template path
                string sTemplateName = McDynPropObject2.GetObjectLocalName(dbType);
                string sDbFolder = McDynPropObject2.GetDbFolder4Template(dbType);
                // The template element comes from the template manager; a null element aborts the
                // task.
                Element DbTemplateElm = m_MgrDbTemplates.AskTemplatePath(null, sTemplateName, sDbFolder);
                if (null == DbTemplateElm) { return false; }

                // The element's stored data type is made to match the created object before the
                // object is saved into it.
                if (dbType != DbTemplateElm.DataType)
                {
                    DbTemplateElm.DataType = dbType;
                    DbTemplateElm.Update();
                }

                // The object takes the element's name and is then written into that element
                // through the template manager's connection.
                objInpDefault.CustomName = DbTemplateElm.Name;
                objInpDefault.Save2Element(m_MgrDbTemplates.Connection, DbTemplateElm, true);
            }
            else if (m_TaskMode == TaskModes.EditTemplates)
            {
                // EditTemplates ignores both caller and object types and works with all three
                // types and sub-type 820.
                m_hsetDbTemplateTypes.Clear();
                m_hsetDbTemplateSubTypes.Clear();

                foreach (int dbType in hsetDbTypes) { m_hsetDbTemplateTypes.Add(dbType); }
                foreach (int dbType in hsetDbSubTypes) { m_hsetDbTemplateSubTypes.Add(dbType); }
            }

            // check task
            bool bRes = IsValidTask();
            if (!bRes) { Main.ErrorDebugMessage("CalvoNia::UniversalObjectTemplateForm::InitTask() failed!"); }
            return bRes;
        }

        #endregion

        #region Private implementation

        /// <summary>
        /// CreateTemplate needs exactly one type and at least one sub-type. EditObjects needs a
        /// sub-type plus either a single input object or an active type-822 set. EditTemplates
        /// needs only an active type-822 set.
        /// </summary>
        private bool IsEnableScanSubObjects()
        {
            if (m_TaskMode == TaskModes.CreateTemplate)
            {
                if (m_hsetDbTemplateTypes.Count == 1 && m_hsetDbTemplateSubTypes.Count > 0) { return true; }
            }
            else if (m_TaskMode == TaskModes.EditObjects)
            {
                if (m_hsetDbTemplateSubTypes.Count > 0)
                {
                    if (m_listInputObjects.Count == 1) { return true; }
                    if (null != m_ObjSetActive && m_ObjSetActive.m_DbDataType == 822) { return true; }
                }
            }
            else if (m_TaskMode == TaskModes.EditTemplates)
            {
                if (null != m_ObjSetActive && m_ObjSetActive.m_DbDataType == 822) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Checks the counts each mode needs. CreateTemplate needs exactly one input object, one
        /// template object and one type. EditObjects needs at least one input object and one type.
        /// EditTemplates needs at least one type. Undefined always fails.
        /// </summary>
        private bool IsValidTask()
        {
            if (TaskModes.Undefined == m_TaskMode) { return false; }
            
            if (TaskModes.CreateTemplate == m_TaskMode)
            {
                if (1 != m_listInputObjects.Count) { return false; } // tests
                if (1 != m_listTemplateObjects.Count) { return false; }
                if (1 != m_hsetDbTemplateTypes.Count) { return false; }
            }
            else if (TaskModes.EditObjects == m_TaskMode)
            {
                if (0 == m_listInputObjects.Count) { return false; } // tests
                if (0 == m_hsetDbTemplateTypes.Count) { return false; }
            }
            else if (TaskModes.EditTemplates == m_TaskMode)
            {
                if (0 == m_hsetDbTemplateTypes.Count) { return false; } // tests
            }
            return true;
        }

        /// <summary>
        /// Resolves checked object-tree nodes by the prefix of their names. Object nodes carry an
        /// McObjectId in Tag. Sub-object nodes carry an int index into the ChildrenIds of their
        /// parent node's object. Nodes whose objects no longer resolve are skipped, and the order
        /// follows the hash set's enumeration.
        /// </summary>
        private List<McDynPropObject2> GetCheckedObjects()
        {
            List<McDynPropObject2> listObjs = new List<McDynPropObject2>();
            foreach (TreeNode treeNode in m_hsetCheckedObjectNodes)
            {
                if (treeNode.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                {
                    McObjectId idInp = (McObjectId)treeNode.Tag;
                    McDynPropObject2 dynProp = idInp.GetObject() as McDynPropObject2;
                    if (null != dynProp) { listObjs.Add(dynProp); }
                }
                else if (treeNode.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
                {
                    McObjectId idParentInp = (McObjectId)treeNode.Parent.Tag;
                    McDynPropObject2 dynPropParent = idParentInp.GetObject() as McDynPropObject2;

                    int idxSubInp = (int)treeNode.Tag;
                    // Index check: with three children, indices 0 to 2 are used, and -1 or 3 are
                    // ignored.
                    if (null != dynPropParent && idxSubInp > -1 && idxSubInp < dynPropParent.DbEntity.ChildrenIds.Count)
                    {
                        McDynPropObject2 dynPropChild = dynPropParent.DbEntity.ChildrenIds[idxSubInp].GetObject() as McDynPropObject2;
                        if (null != dynPropChild) { listObjs.Add(dynPropChild); }
                    }
                }
            }
            return listObjs;
        }

        /// <summary>
        /// Works like GetCheckedObjects, except that template nodes carry a long database ID looked
        /// up through the template manager. Sub-template nodes index the children of the template
        /// found from the parent node's ID.
        /// </summary>
        private List<McDynPropObject2> GetCheckedTemplates()
        {
            List<McDynPropObject2> listObjs = new List<McDynPropObject2>();
            foreach (TreeNode treeNode in m_hsetCheckedTemplateNodes)
            {
                if (treeNode.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
                {
                    long dbId = (long)treeNode.Tag;
                    McDynPropObject2 dynProp = m_MgrDbTemplates.GetTemplateObject(dbId) as McDynPropObject2;
                    if (null != dynProp) { listObjs.Add(dynProp); }
                }
                else if (treeNode.Name.StartsWith(m_MgrDbTemplates.SubObjectNodeSymbol))
                {
                    int idxSub = (int)treeNode.Tag;
                    McDynPropObject2 dynPropParent = m_MgrDbTemplates.GetTemplateObject((long)treeNode.Parent.Tag) as McDynPropObject2;
                    if (null != dynPropParent && idxSub > -1 && idxSub < dynPropParent.DbEntity.ChildrenIds.Count)
                    {
                        McDynPropObject2 dynPropChild = dynPropParent.DbEntity.ChildrenIds[idxSub].GetObject() as McDynPropObject2;
                        if (null != dynPropChild) { listObjs.Add(dynPropChild); }
                    }
                }
            }
            return listObjs;
        }

        /// <summary>
        /// Rebuilds the type tabs and their object sets from the checked nodes: objects in
        /// EditObjects mode, templates otherwise. Returns how many objects were loaded, or 0 when
        /// the task is invalid or nothing is checked. When bEnableSaveState is true, each existing
        /// set saves its state before it is cleared.
        /// </summary>
        private int UpdateObjectsTabSet(bool bEnableSaveState)
        {
            if (!IsValidTask()) { return 0; }

            // init list of object tabs pages
            int i = 0;
            // Captured once, while all designer pages are still present. Each page is tagged with
            // its type, and later code reads these tags.
            if (m_listObjTabPages.Count == 0)
            {
                for (i = 0; i < tabControlObjects.TabPages.Count; i++)
                {
                    tabControlObjects.TabPages[i].Tag = GetDbType4Page(i);
                    m_listObjTabPages.Add(tabControlObjects.TabPages[i]);
                }
            }

            // current tab type
            int idxTypeTabSel = -1;
            // The selected tab's type is remembered so that the same type can be reselected after
            // the rebuild.
            if (null != tabControlObjects.SelectedTab) { idxTypeTabSel = (int)tabControlObjects.SelectedTab.Tag; }

            // get object type set
            HashSet<int> hsetObjTypes = new HashSet<int>();
            List<McDynPropObject2> listObjects = null;
            if (m_TaskMode == TaskModes.EditObjects) { listObjects = GetCheckedObjects(); }
            else { listObjects = GetCheckedTemplates(); }

            if (null != listObjects)
            {
                foreach (McDynPropObject2 obj in listObjects)
                {
                    int dbType = obj.GetDefaultClassFilter();
                    hsetObjTypes.Add(dbType);
                }
            }

            // get current tab type set
            HashSet<int> hsetTabTypes = new HashSet<int>();
            for (i = 0; i < tabControlObjects.TabPages.Count; i++) { hsetTabTypes.Add((int)tabControlObjects.TabPages[i].Tag); }

            // compare sets
            bool bNeedRebuildObjTabs = (hsetTabTypes.Count != hsetObjTypes.Count);
            if (!bNeedRebuildObjTabs)
            {
                foreach (int dbType in hsetObjTypes) { if (!hsetTabTypes.Contains(dbType)) { bNeedRebuildObjTabs = true; break; } }
            }

            // prepare tab pages
            if (bNeedRebuildObjTabs)
            {
                // add initial objects tab
                for (i = 0; i < m_listObjTabPages.Count; i++)
                {
                    // Pages for newly needed types are appended from the captured list; pages
                    // already shown are left in place.
                    int idxType = GetDbType4Page(i);
                    if (hsetObjTypes.Contains(idxType) && !hsetTabTypes.Contains(idxType))
                    {
                        tabControlObjects.TabPages.Add(m_listObjTabPages[i]);
                    }
                }

                // remove unnecessary tabs
                m_bLockTabPageAfterSelectHandler = true;
                // Removal walks backwards so that removing a page does not shift the indices still
                // to be visited. Removing the selected page also forgets the remembered type, so
                // another tab is chosen below.
                for (i = tabControlObjects.TabPages.Count - 1; i >= 0; i--)
                {
                    int idxType = (int)tabControlObjects.TabPages[i].Tag;
                    if (!hsetObjTypes.Contains(idxType))
                    {
                        TabPage tabPage = tabControlObjects.TabPages[i];
                        if (tabPage == tabControlObjects.SelectedTab)
                        {
                            tabControlObjects.DeselectTab(tabPage);
                            idxTypeTabSel = -1;
                        }
                        tabControlObjects.TabPages.Remove(tabPage);
                    }
                }
                m_bLockTabPageAfterSelectHandler = false;
            }

            m_ObjSetActive = null;

            // clear objlist
			foreach (McNetObjectsSet objSet in m_listObjSet)
			{
				// Sets are emptied and refilled on every call, even when the tabs were kept.
				if (bEnableSaveState) { objSet.SaveState(); }
				objSet.Clear();
			}

			// stop on empty list
            if (0 == tabControlObjects.TabPages.Count || null == listObjects || 0 == listObjects.Count)
            {
                tabControlObjects.Update();
                return 0;
            }

            // fill list
            foreach (McDynPropObject2 obj in listObjects) { AddObject2Set(obj); }
            
            // mark changed tab
            for (i = m_listObjSet.Count - 1; i >= 0; i--)
            {
                // TestChanges marks which sets need their page rebuilt. The active set's flag
                // decides below whether the selection handler is called directly.
                McNetObjectsSet objSet = m_listObjSet[i];
                objSet.m_bNeedRebuildPage = objSet.TestChanges();
            }

            // recover active tab
            if (-1 != idxTypeTabSel)
            {
                // Matching by page Tag restores the previously selected type. If that type has no
                // set, the set of the first tab is used instead.
                for (i = 0; i < m_listObjSet.Count; i++)
                {
                    if (idxTypeTabSel == (int)m_listObjSet[i].m_page.Tag) { m_ObjSetActive = m_listObjSet[i]; }
                }
            }

            // if no selected  tab
            if (null == m_ObjSetActive)
            {
                int idxType = (int)tabControlObjects.TabPages[0].Tag;
                for (i = 0; i < m_listObjSet.Count; i++)
                {
                    int idxType2 = (int)m_listObjSet[i].m_page.Tag;
                    if (idxType == idxType2)
                    {
                        m_ObjSetActive = m_listObjSet[i];
                        break;
                    }
                }
            }

            if (tabControlObjects.SelectedTab != m_ObjSetActive.m_page)
            {
                // Select a tab triggered tabControlObjects_Selected event, force data binding
                tabControlObjects.SelectedTab = m_ObjSetActive.m_page;
            }
            else if (m_ObjSetActive.m_bNeedRebuildPage)
            {
                // The tab related to the selected object has not updated data, force 
                // tabControlObjects_Selected to update.
                TabControlEventArgs e = new TabControlEventArgs(m_ObjSetActive.m_page, 
                    tabControlObjects.SelectedIndex, TabControlAction.Selected);
                tabControlObjects_Selected(null, e);
            }
            
            tabControlObjects.Update();
            return listObjects.Count;
        }

        /// <summary>
        /// Maps a designer tab index to a type: 0 gives 820, 1 gives 821, 2 gives 822, and any
        /// other index gives -1. AddObject2Set uses the same index-to-type pairing when it picks a
        /// captured page.
        /// </summary>
        private int GetDbType4Page(int idxPage)
        {
            int idxType = -1;
            if (0 == idxPage) { idxType = 820; }
            else if (1 == idxPage) { idxType = 821; }
            else if (2 == idxPage) { idxType = 822; }
            return idxType;
        }

        /// <summary>
        /// Puts an object into the set for its default class filter. On first use it creates that
        /// set with the captured page at the matching index and that type's property grid. Returns
        /// false for a null object or a type below 1.
        /// </summary>
        private bool AddObject2Set(McDynPropObject2 obj)
        {
            if (null == obj) { return false; }
            int dbType = obj.GetDefaultClassFilter();
            if (dbType < 1) { return false; }

            McNetObjectsSet objset = null;

            int idxObjSet = -1;

            for (int i = 0; i < m_listObjSet.Count; i++)
            {
                McNetObjectsSet objSet = m_listObjSet[i];
                // The first set whose type matches is reused, so each type has only one set.
                if (null != objSet && objSet.m_DbDataType == dbType) { idxObjSet = i; break; }
            }

            if (-1 == idxObjSet)
            {
                if (820 == dbType)
                {
                    idxObjSet = 0;
                    objset = new McNetObjectsSet();
                    objset.m_propertyGridObject = propertyGridConnector;
                }
                else if (821 == dbType)
                {
                    idxObjSet = 1;
                    objset = new McNetObjectsSet();
                    objset.m_propertyGridObject = propertyGridTrace;
                }
                else if (822 == dbType)
                {
                    idxObjSet = 2;
                    objset = new McNetObjectsSet();
                    objset.m_propertyGridObject = propertyGridEquipment;
                }
                objset.m_form = this;
                objset.m_page = m_listObjTabPages[idxObjSet];
                // The page Name becomes the set's index as a string, formatted with the
                // application culture.
                objset.m_page.Name = idxObjSet.ToString(McContext.GetCulture());
                objset.m_DbDataType = dbType;
                
                m_listObjSet.Add(objset);
            }
            else { objset = m_listObjSet[idxObjSet]; }

            objset.AddObject(obj);
            return true;
        }

        /// <summary>
        /// Prepares the dialog for the task that InitTask set up, and returns false if IsValidTask
        /// fails. Template nodes are checked and markers gathered before UpdateObjectsTabSet reads
        /// the checked nodes, and focus is set last.
        /// </summary>
        private bool OnStartTask()
        {
            if (!IsValidTask()) { return false; }

            // prepare templates and objects tabs
            if (m_TaskMode == TaskModes.EditObjects) { tabControlTemplatesMarkers.SelectedTab = tabPageObjects; }
            else
            {
                tabControlTemplatesMarkers.SelectedTab = tabPageTemplates;
                tabControlTemplatesMarkers.TabPages.Remove(tabPageObjects);
            }
            
            // check automatic for show child templates and objects
            if (m_hsetCheckedTemplateNodes.Count > 0) { m_hsetCheckedTemplateNodes.Clear(); }

            // In CreateTemplate mode, a template tree with one root is checked automatically: the
            // root, and, when the root has exactly one child, that child and all of its children.
            if (m_TaskMode == TaskModes.CreateTemplate)
            {
                if (1 == treeViewTemplate.Nodes.Count)
                {
                    m_hsetCheckedTemplateNodes.Add(treeViewTemplate.Nodes[0]);

                    if (1 == treeViewTemplate.Nodes[0].Nodes.Count)
                    {
                        m_hsetCheckedTemplateNodes.Add(treeViewTemplate.Nodes[0].Nodes[0]);

                        foreach (TreeNode subnode in treeViewTemplate.Nodes[0].Nodes[0].Nodes) { m_hsetCheckedTemplateNodes.Add(subnode); }
                    }
                }
            }
            else if (m_TaskMode == TaskModes.EditTemplates)
            {
                // read last setting and uncheck pre-checked nodes
                TreeViewTemplate_LoadState();

                // remove readonly templates
                UncheckReadOnlyTemplateNodes();
            }

            // set templates
            if (m_hsetCheckedTemplateNodes.Count > 0)
            {
                 foreach (TreeNode node in m_hsetCheckedTemplateNodes) { if (!node.Checked) { node.Checked = true; } }
            }

            if (m_TaskMode != TaskModes.EditTemplates) { treeViewTemplate.SelectedNode = m_hsetCheckedTemplateNodes.FirstOrDefault(); }
            treeViewTemplate.Update();

            // move active and save state
            if (treeViewObject.Nodes.Count > 0) { treeViewObject.SelectedNode = treeViewObject.Nodes[0]; }
            if (treeViewTemplate.Nodes.Count > 0) { treeViewTemplate.SelectedNode = treeViewTemplate.Nodes[0]; }

            // collect input object markers and remove those with lost references
            m_mapInputObjMarkers.Clear();
            // Each marker of an input object, or of a child that is a McDynPropObject2, is kept if
            // its ID is null or still resolves. Lost markers are removed only after the loop, so
            // the marker collection is not changed while it is being enumerated. For example,
            // markers {1: null ID, 2: deleted object, 3: live object} give the map {1, 3}, and
            // marker 2 is removed.
            if (m_TaskMode == TaskModes.EditObjects)
            {
                List<long> listMKeys = new List<long>();
                foreach (McDynPropObject2 objInput in m_listInputObjects)
                {
                    listMKeys.Clear();
                    Dictionary<long, McObjectId> mapMarkerSrcEntElm = new Dictionary<long, McObjectId>();
                    foreach (KeyValuePair<long, McObjectId> pair in objInput.Markers)
                    {
                        if (pair.Value.IsNull) { mapMarkerSrcEntElm.Add(pair.Key, pair.Value); }
                        else if (null == pair.Value.GetObject()) { listMKeys.Add(pair.Key); } // reference lost
                        else { mapMarkerSrcEntElm.Add(pair.Key, pair.Value); }
                    }
                    m_mapInputObjMarkers.Add(objInput.ID, mapMarkerSrcEntElm);
                    foreach (long mKey in listMKeys) { objInput.RemoveMarker(mKey); }

                    // if children is DynPropObject append it too
                    foreach (McObjectId idChild in objInput.DbEntity.ChildrenIds)
                    {
                        McDynPropObject2 objChild = idChild.GetObject() as McDynPropObject2;
                        if (null != objChild)
                        {
                            listMKeys.Clear();
                            Dictionary<long, McObjectId> mapMarkerSrcEntElm2 = new Dictionary<long, McObjectId>();
                            foreach (KeyValuePair<long, McObjectId> pair in objChild.Markers)
                            {
                                if (pair.Value.IsNull) { mapMarkerSrcEntElm2.Add(pair.Key, pair.Value); }
                                else if (null == pair.Value.GetObject()) { listMKeys.Add(pair.Key); } // reference lost
                                else { mapMarkerSrcEntElm2.Add(pair.Key, pair.Value); }
                            }
                            m_mapInputObjMarkers.Add(objChild.ID, mapMarkerSrcEntElm2);
                            foreach (long mKey in listMKeys) { objChild.RemoveMarker(mKey); }
                        }
                    }
                }
                listMKeys.Clear();
            }

            // fill link info
            if (m_TaskMode == TaskModes.EditObjects) { Main.NetSwitcher.ActiveManager.MgrScheme.adInitLinksInformation(); }
            
            // prepare tabs and tabpages
            treeViewTemplate.LabelEdit = false;
            toolStripButtonBackResult.Enabled = false;
            toolStripButtonNextResult.Enabled = false;

            if (m_TaskMode == TaskModes.EditObjects)
            {
                // EditObjects hides every template toolbar item that comes before
                // toolStripButtonTemplatePreview. CreateTemplate hides only the new and erase
                // buttons.
                foreach (ToolStripItem item in this.toolStripTemplateTop.Items)
                {
                    if (item == this.toolStripButtonTemplatePreview) { break; }
                    item.Visible = false;
                }
            }
            else if (m_TaskMode == TaskModes.CreateTemplate)
            {
                this.toolStripButtonNewTemplate.Visible = false;
                this.toolStripButtonEraseTemplate.Visible = false;
            }
            
            UpdateObjectsTabButtons();
            UpdateTemplatesTabButtons();

            UpdateMarkerTreeView();
            // Runs after nodes are checked and markers gathered; passing true lets existing sets
            // save their state before they are refilled.
            UpdateObjectsTabSet(true);

            UpdateCaption4Task();

            // move focus
            if (m_TaskMode == TaskModes.EditObjects)
            {
                if (m_hsetCheckedObjectNodes.Count > 0) { treeViewObject.SelectedNode = m_hsetCheckedObjectNodes.First(); }
                ActivateObjectsPage(treeViewObject.SelectedNode);
                treeViewObject.Focus();
            }
            else
            {
                if (m_hsetCheckedTemplateNodes.Count > 0) { treeViewTemplate.SelectedNode = m_hsetCheckedTemplateNodes.First(); }
                ActivateObjectsPage(treeViewTemplate.SelectedNode);
                treeViewTemplate.Focus();
            }

            // finish
            return true;
        }

        /// <summary>
        /// Index 0 is read without a check; for CreateTemplate and EditObjects, IsValidTask has
        /// already required at least one input object.
        /// </summary>
        private void UpdateCaption4Task()
        {
            if (!IsValidTask()) { return; }

            if (m_TaskMode == TaskModes.CreateTemplate)
            {
                this.Text = Resources.IDS_TEMPLATE_CREATION + @" : ";
                this.Text += McDynPropObject2.GetObjectLocalName(m_listInputObjects[0].ClassID);
            }
            else if (m_TaskMode == TaskModes.EditObjects)
            {
                if (m_listInputObjects.Count > 1)
                {
                    this.Text = Resources.IDS_OBJECTS_EDITION;
                    // Several objects show their count, so three objects add " (3)" to the
                    // caption.
                    this.Text += string.Format(McContext.GetCulture(), @" ({0})", m_listInputObjects.Count);
                }
                else
                {
                    this.Text = Resources.IDS_OBJECT_EDITION + @" : ";
                    this.Text += McDynPropObject2.GetObjectLocalName(m_listInputObjects[0].ClassID);
                }
            }
            else if (m_TaskMode == TaskModes.EditTemplates) { this.Text = Resources.IDS_TEMPLATES_EDITION; }
        }

        /// <summary>
        /// Stops the task only while the form has no DialogResult yet. Once a result is set, it
        /// returns false and OnStopTask is not called.
        /// </summary>
        public bool UnInitTask()
        {
            if (DialogResult.None != DialogResult) { return false; }

            OnStopTask();
            return true;
        }
        #endregion
    }

    #endregion
}
