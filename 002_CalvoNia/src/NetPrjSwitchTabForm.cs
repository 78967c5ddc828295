/*
 * Shows the networks of the active document's "Connection" project as a tree, each with its
 * equipment, trace and connector objects, and lets the user switch the active network, select
 * objects for editing and rename networks. RebuildTab asks Main.NetSwitcher to read the networks,
 * restores the last active network from the project registry and fills the tree through
 * AddObjectsNodes. The checkboxes do two jobs: checking a network node activates that network, and
 * checking object nodes gathers them in m_hsetCheckedNodes for the bulk edit command. The check
 * handler, DeepCheckNodes and RebuildTab share the checked-node set, the active network node and
 * the m_bLocAfterCheckHandler guard, which mutes AfterCheck while the code changes checks itself.
 * UI resources are loaded through the nested McCompResMan, which prefers the culture reported by
 * McContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using System.IO;

using Pelvira;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Constants;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.Geometry;

namespace CalvoNia
{
    public class NetPrjSwitchTabForm : UserControl, IMgdProjectSubWindow, IMgdBaseDialog
    {
        // localized component resource manager
        // прибиваем локализованный ресурсный менеджер временно, до тех пор,
        // пока MC.NET CTP13 Update6 не заработает, затем этот класс можно будет удалить
        class McCompResMan : ComponentResourceManager
        {
            /// <summary>
            /// Read from McContext on every access, so a change of application culture takes effect
            /// on the next resource lookup.
            /// </summary>
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    return McContext.GetCulture();
                }
            }

            public McCompResMan(Type t) : base (t) { }

            // переопределяем только метод GetObject()
            public override object GetObject(string name)
            {
                // Tries the McContext culture first; if that lookup throws for any reason, the
                // exception is swallowed and the lookup falls back to the base overload with no
                // explicit culture.
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch { /* ignore */ }

                return base.GetObject(name);
            }

            public UnmanagedMemoryStream GetStream(string name)
            {
                // Same fallback as GetObject: the McContext culture first, then the default lookup
                // if it throws.
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch { /* ignore */ }

                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                // Same two-step lookup for strings, so a missing localized entry does not stop the
                // control from loading.
                try
                {
                    return base.GetString(name, Culture);
                }
                catch { /* ignore */ }

                return base.GetString(name);
            }

            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                // The culture argument passed in is ignored and the McContext culture is used
                // instead. If that throws, the invariant culture is tried, and a second failure is
                // swallowed, leaving the control with whatever properties it already had.
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { /* ignore */ }
                }
            }
        }

        //--------------------- Ключи узлов в проекте ------------------------

        protected const string m_sKeyProject = "P";
        /// <summary>
        /// Node Name keys. The handlers tell network, group and object nodes apart only by
        /// comparing TreeNode.Name with these values, so each node kind must keep its own key.
        /// </summary>
        protected const string m_sKeyNetwork = "N";
        protected const string m_sKeyGroupConnector = "GC";
        protected const string m_sKeyGroupEquipment = "GE";
        protected const string m_sKeyGroupTrace = "GT";
        protected const string m_sKeyConnector = "C";
        protected const string m_sKeyEquipment = "E";
        protected const string m_sKeyTrace = "T";

        /// <summary>
        /// Object nodes currently checked in the active network. DeepCheckNodes fills it, it is
        /// emptied on rebuild and whenever another network is activated, and it enables and feeds
        /// the edit-checked-objects command.
        /// </summary>
        protected HashSet<TreeNode> m_hsetCheckedNodes = new HashSet<TreeNode>();
        /// <summary>
        /// Maps a NetId to its tree node while one network is being built, so branch objects can be
        /// attached under their parent node. It is cleared before and after each network, so a
        /// parent is only found within the same network and only if it was added earlier.
        /// </summary>
        protected Dictionary<uint, TreeNode> m_mapSessionNetId2Nodes = new Dictionary<uint, TreeNode>();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The only child control; its events drive all the behaviour of this tab.
        /// </summary>
        private TreeView treeViewSwitcher;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Standard WinForms disposal: the designer component container is released only on
            // explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetPrjSwitchTabForm));
            this.treeViewSwitcher = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeViewSwitcher
            // 
            this.treeViewSwitcher.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewSwitcher.CheckBoxes = true;
            resources.ApplyResources(this.treeViewSwitcher, "treeViewSwitcher");
            this.treeViewSwitcher.FullRowSelect = true;
            this.treeViewSwitcher.HideSelection = false;
            this.treeViewSwitcher.LabelEdit = true;
            this.treeViewSwitcher.Name = "treeViewSwitcher";
            this.treeViewSwitcher.ShowNodeToolTips = true;
            this.treeViewSwitcher.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSwitcher_AfterCheck);
            this.treeViewSwitcher.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewSwitcher_AfterLabelEdit);
            this.treeViewSwitcher.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewSwitcher_MouseUp);
            this.treeViewSwitcher.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewSwitcher_BeforeLabelEdit);
            this.treeViewSwitcher.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewSwitcher_KeyDown);
            // 
            // NetPrjSwitchTabForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewSwitcher);
            this.Name = "NetPrjSwitchTabForm";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Builds the same layout and event wiring as InitializeComponent, but applies resources
        /// through McCompResMan so the McContext culture is used; the constructor calls this
        /// method.
        /// </summary>
        private void McInitializeComponent()
        {
            // применяем локализованный ресурсный менеджер для локализации UI
            McCompResMan resources = new McCompResMan(typeof(NetPrjSwitchTabForm));

            this.treeViewSwitcher = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeViewSwitcher
            // 
            this.treeViewSwitcher.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewSwitcher.CheckBoxes = true;
            resources.ApplyResources(this.treeViewSwitcher, "treeViewSwitcher");
            this.treeViewSwitcher.FullRowSelect = true;
            this.treeViewSwitcher.HideSelection = false;
            this.treeViewSwitcher.LabelEdit = true;
            this.treeViewSwitcher.Name = "treeViewSwitcher";
            this.treeViewSwitcher.ShowNodeToolTips = true;
            this.treeViewSwitcher.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSwitcher_AfterCheck);
            this.treeViewSwitcher.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewSwitcher_AfterLabelEdit);
            this.treeViewSwitcher.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewSwitcher_MouseUp);
            this.treeViewSwitcher.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewSwitcher_BeforeLabelEdit);
            this.treeViewSwitcher.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewSwitcher_KeyDown);
            // 
            // NetPrjSwitchTabForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewSwitcher);
            this.Name = "NetPrjSwitchTabForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handle creates the native window if it has not been created yet.
        /// </summary>
        public IntPtr GetHandle()
        {
            return Handle;
        }

        /// <summary>
        /// Reports success without using its arguments; the tree is only refreshed through
        /// UpdateProject.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            return true;
        }

        public bool SetApplicationType(string sAppType)
        {
            return true;
        }

        public bool SetProject(McProject Project)
        {
            return true;
        }

        /// <summary>
        /// Always reports success, even when RebuildTab returns false because there is no document
        /// or project.
        /// </summary>
        public bool UpdateProject()
        {
            RebuildTab();
            return true;
        }

        /// <summary>
        /// The tree stays empty until RebuildTab runs, so IsTabActivated returns false before the
        /// first rebuild.
        /// </summary>
        public NetPrjSwitchTabForm()
        {
            McInitializeComponent( );
        }

        /// <summary>
        /// True once a rebuild has added at least one network node; group and object nodes are
        /// never top-level.
        /// </summary>
        public bool IsTabActivated()
        {
            return treeViewSwitcher.Nodes.Count > 0;
        }

        /// <summary>
        /// Node under the cursor at the last right click; set in MouseUp and cleared after a menu
        /// command and on rebuild.
        /// </summary>
        protected TreeNode m_NodeContextMenu = null;
        /// <summary>
        /// The one network node that is kept checked; it mirrors the network last activated through
        /// the tree.
        /// </summary>
        protected TreeNode m_NodeActiveNetwork = null;
        /// <summary>
        /// Stays Empty until RebuildTab has read the networks; the network commands in the context
        /// menu appear only in the NetWorks state.
        /// </summary>
        protected SwitchTreeStates m_TreeState = SwitchTreeStates.Empty;
        /// <summary>
        /// Set around every Checked change made by code, so that treeViewSwitcher_AfterCheck
        /// returns at once instead of treating it as a user action.
        /// </summary>
        protected bool m_bLocAfterCheckHandler = false;

        //========================================================================================
        /// <summary>Перестраивает дерево объектов.
        /// 
        /// Вызывается перед отображением вкладки и всякий раз, когда меняется активный проект
        /// в сессии. Если в активном проекте нет сетевых объектов, перечитывает сети проекта.
        /// 
        /// </summary>
        public bool RebuildTab()
        {
            // Every return after this point must call EndUpdate, as the two early exits below do,
            // or the tree stays frozen.
            treeViewSwitcher.BeginUpdate();

            // The previous tree and all node references into it are dropped before anything is
            // read, so an early return leaves an empty tree.
            m_NodeActiveNetwork = null;
            m_NodeContextMenu = null;
            m_hsetCheckedNodes.Clear();
            treeViewSwitcher.Nodes.Clear();
            treeViewSwitcher.ImageList = McContext.CommonImageList;
            m_TreeState = SwitchTreeStates.Empty;

            //  Согласно протоколу GetActiveDoc может вернуть null
            McDocument AcDoc = McDocumentsManager.GetActiveDoc();
            // With no active document the method returns false and leaves the tree empty.
            if (AcDoc == null)
            {
                treeViewSwitcher.EndUpdate();
                return false;
            }

            bool bNetworkSystemsExist = false;
            McProject AcProject = McProjectManager.GetProject(AcDoc, McProjectManager.GetPrjType.GetCurrent, "Connection", null);
            if (AcProject != null)
            {
                McPrjNode prjRoot = AcProject.GetRootNode("Connection", false);
                if (prjRoot != null)
                {
                    // Builds a selector for nodes whose node-type attribute is "Network",
                    // formatted with the McContext culture.
                    String strNetworkNodeFilter = String.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Network");
                    List<McPrjNode> listNetworkNode = prjRoot.SelectNodes(strNetworkNodeFilter, false);
                    if (listNetworkNode != null && listNetworkNode.Count > 0)
                    {
                        bNetworkSystemsExist = true;
                    }
                }
            }

            // If the project is missing or has no network nodes, the networks are read in Command
            // mode first. The project is then looked up again, because that read may have created
            // it.
            if (AcProject == null || !bNetworkSystemsExist)
            {
                //  В проекте нет сетевых объектов. Нужно добавить П.С.
                Main.NetSwitcher.ReadActiveProjectNetworks(McNetSwitcher.ReadNetworkModes.Command);
                if(AcProject == null)
                {
                    AcProject = McProjectManager.GetProject(AcDoc, McProjectManager.GetPrjType.GetCurrent, "Connection", null);
                }
            }

            // Still no project after the read, so there is nothing to show.
            if (AcProject == null)
            {
                treeViewSwitcher.EndUpdate();
                return false;
            }

            // The networks are read once more in RebuildTab mode on every rebuild. From here the
            // tree counts as populated even if no manager is found.
            Main.NetSwitcher.ReadActiveProjectNetworks(McNetSwitcher.ReadNetworkModes.RebuildTab);
            m_TreeState = SwitchTreeStates.NetWorks;

            List<McTopManager> lstMgrTops = Main.NetSwitcher.FindManagers4Project(AcProject.ID);

            //  Загружаем последнюю активную сеть из свойств проекта
            uint nActiveNetId = 0;
            // With no managers, nActiveNetId stays 0 and nothing is activated below.
            if (lstMgrTops.Count > 0)
            {
                string strActiveNetKey = "docId:" + AcDoc.ID.ToString();
                object res = lstMgrTops[0].MgrProject.ReadProjectRegistryValue(strActiveNetKey, "ActiveNetwork");
                if (res is Int32)
                {
                    // The stored Int32 is reinterpreted as uint without a range check. Any value
                    // other than Int32, including a missing one, falls back to the first manager's
                    // NetId.
                    nActiveNetId = (uint)(int)res;
                }
                else
                {
                    nActiveNetId = lstMgrTops[0].NetId;
                }
            }

            //  1. Попробуем найти сеть, запомннтую в настройках проденту
            foreach (McTopManager mgrTop in lstMgrTops)
            {
                // Step 1 activates the remembered network, but only if it belongs to the current
                // project.
                if (mgrTop.ProjectID == AcProject.ID
                    && mgrTop.NetId == nActiveNetId)
                {
                    Main.NetSwitcher.ActivateNetwork(mgrTop.ProjectID, mgrTop.NetId);
                    break;
                }
            }

            //  2. Если запомненной активной сети нет или она неактивна, выбираем первую из списка
            if (Main.NetSwitcher.ActiveManager.ProjectID != AcProject.ID)
            {
                // Step 2 runs only when the active manager still belongs to another project, that
                // is when step 1 found no match, and activates the first manager of this project.
                foreach (McTopManager mgrTop in lstMgrTops)
                {
                    if (mgrTop.ProjectID == AcProject.ID)
                    {
                        Main.NetSwitcher.ActivateNetwork(mgrTop.ProjectID, mgrTop.NetId);
                        break;
                    }
                }
            }

            TreeNode NodeNetwork, NodeEquipment, NodeTrace, NodeConnector;
            foreach (McTopManager mgrTop in lstMgrTops)
            {
                // Branch lookup is limited to one network, so a matching NetId in another network
                // cannot capture a node.
                m_mapSessionNetId2Nodes.Clear();

                NodeNetwork = new TreeNode();
                NodeNetwork.Text = mgrTop.NetName;
                NodeNetwork.Name = m_sKeyNetwork;
                // Network nodes carry their NetId as a uint Tag; the check and label-edit handlers
                // rely on this type when casting.
                NodeNetwork.Tag = mgrTop.NetId;
                NodeNetwork.SelectedImageIndex = NodeNetwork.ImageIndex = 207;

                // The active network's node is checked with the guard raised, so building the tree
                // does not run the activation logic in AfterCheck again.
                if (Main.NetSwitcher.ActiveManager.NetId == mgrTop.NetId)
                {
                    m_bLocAfterCheckHandler = true;
                    NodeNetwork.Checked = true;
                    m_bLocAfterCheckHandler = false;
                    m_NodeActiveNetwork = NodeNetwork;
                }

                NodeEquipment = new TreeNode();
                NodeEquipment.Text = Properties.Resources.IDS_EQUIPMENT;
                NodeEquipment.Name = m_sKeyGroupEquipment;
                // Group nodes carry an int -1 Tag, so treeViewSwitcher_BeforeLabelEdit refuses to
                // rename them.
                NodeEquipment.Tag = -1;
                NodeEquipment.SelectedImageIndex = NodeEquipment.ImageIndex = McDynPropObject2.GetObjectImageIndex(822);
                NodeNetwork.Nodes.Add(NodeEquipment);
                // Groups are filled in the order equipment, traces, connectors. Connectors come
                // last, so branches whose parent is an equipment or trace node find that parent
                // already in the map.
                AddObjectsNodes(mgrTop, NodeEquipment, QueryNetObjects.AllEquipment, m_sKeyEquipment);

                NodeTrace = new TreeNode();
                NodeTrace.Text = Properties.Resources.IDS_TRACES;
                NodeTrace.Name = m_sKeyGroupTrace;
                NodeTrace.Tag = -1;
                NodeTrace.SelectedImageIndex = NodeTrace.ImageIndex = McDynPropObject2.GetObjectImageIndex(821);
                NodeNetwork.Nodes.Add(NodeTrace);
                AddObjectsNodes(mgrTop, NodeTrace, QueryNetObjects.AllTraces, m_sKeyTrace);

                NodeConnector = new TreeNode();
                NodeConnector.Text = Properties.Resources.IDS_CONNECTORS;
                NodeConnector.Name = m_sKeyGroupConnector;
                NodeConnector.Tag = -1;
                NodeConnector.SelectedImageIndex = NodeConnector.ImageIndex = McDynPropObject2.GetObjectImageIndex(820);
                NodeNetwork.Nodes.Add(NodeConnector);
                AddObjectsNodes(mgrTop, NodeConnector, QueryNetObjects.AllConnectors, m_sKeyConnector);

                treeViewSwitcher.Nodes.Add(NodeNetwork);

                m_mapSessionNetId2Nodes.Clear();
            }

            // All levels are expanded so that every object and its checkbox can be seen.
            treeViewSwitcher.ExpandAll();
            treeViewSwitcher.EndUpdate();

            return true;
        }

        //========================================================================================
        /// <summary>Добавляем узлы объектов соединения PrjNode в дерево объектов NodeGroup</summary>
        /// <param name="MgrTop">Проект систем</param>
        /// <param name="NodeGroup">Группа объектов</param>
        /// <param name="queryType">Тип запрашиваемых объектов</param>
        /// <param name="sNodesKey">Ключ именования узлов</param>
        private int AddObjectsNodes(McTopManager MgrTop, TreeNode NodeGroup, QueryNetObjects queryType, string sNodesKey)
        {
            // A null manager, group or key adds nothing and returns 0.
            if (MgrTop == null
                || NodeGroup == null
                || sNodesKey == null) return 0;

            // Returns a dictionary of McNetCustomInfo for the requested kind of object; null means
            // nothing is added.
            var mapNetObjs = MgrTop.MgrProject.GetNetObjectsCustomInfo(queryType, false);
            if (mapNetObjs == null) return 0;

            //  Прописываем спеьифическое изображение по типу объекта
            int nImageIndex = 0;
            // The icon is chosen from the query type, using the same values as the group icons in
            // RebuildTab; other query types keep 0.
            switch (queryType)
            {
                case QueryNetObjects.AllConnectors:
                    nImageIndex = 820;
                    break;

                case QueryNetObjects.AllEquipment:
                    nImageIndex = 822;
                    break;

                case QueryNetObjects.AllTraces:
                    nImageIndex = 821;
                    break;
            }

            int nCount = 0;
            foreach(var de in mapNetObjs)
            {
                var ncInfo = de.Value;
                // Entries without a drawing object are skipped and never reach the tree or the
                // NetId map.
                if(ncInfo.ObjectId.IsNull) continue;

                TreeNode NodeNew = new TreeNode();
                // The label joins the custom name and id with a dot; for example, name "Pump" and
                // id 3 give "Pump.3".
                NodeNew.Text = String.Format(McContext.GetCulture(), "{0}.{1}",
                    ncInfo.CustomName, ncInfo.CustomId);
                NodeNew.Name = sNodesKey;
                // The object's NetId is kept in Tag; the edit command later looks it up again in
                // the active manager's dictionaries.
                NodeNew.Tag = ncInfo.NetId;
                NodeNew.SelectedImageIndex = NodeNew.ImageIndex = McDynPropObject2.GetObjectImageIndex(nImageIndex);

                // если это ответвление, то добавляем в родительский узел ответвлений
                if (ncInfo.ParentNetId != 0)
                {
                    // Any branch gets the connector icon, whatever group it was queried for. If
                    // its parent NetId is not yet in the map, the node is not added to the tree,
                    // although it is still registered below.
                    NodeNew.SelectedImageIndex = NodeNew.ImageIndex = McDynPropObject2.GetObjectImageIndex(820);

                    TreeNode NodeParent = null;
                    if (m_mapSessionNetId2Nodes.TryGetValue(ncInfo.ParentNetId, out NodeParent))
                    {
                        NodeParent.Nodes.Add(NodeNew);
                    }
                }
                else
                {
                    NodeGroup.Nodes.Add(NodeNew);
                }

                // Dictionary.Add throws on a duplicate NetId. The error is only logged, the first
                // node stays in the map, and the duplicate node is still in the tree.
                try
                {
                    m_mapSessionNetId2Nodes.Add(ncInfo.NetId, NodeNew);
                }
                catch(Exception e)
                {
                    McContext.DebugOutputMessage(e);
                    string message = String.Format(McContext.GetCulture(), "NetId <{0}> existed already!", ncInfo.NetId);
                    Main.ErrorDebugMessage(message);
                }
            }

            return nCount;
        }

        private void treeViewSwitcher_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Programmatic changes made under the guard end here.
            if (m_bLocAfterCheckHandler) return;
            if (e.Node == null) return;
            // Only clicks and key presses count. Check changes made by code arrive with another
            // action, for example when the previous network node is unchecked below.
            if (TreeViewAction.ByKeyboard != e.Action
                && TreeViewAction.ByMouse != e.Action) return;

            //  Проверка узла сети фиксированно означает выделение 
            if ( !e.Node.Checked && e.Node.Name == m_sKeyNetwork)
            {
                // A network cannot be unchecked by the user; its check is restored at once, so the
                // only way to switch is to check another network.
                m_bLocAfterCheckHandler = true;
                e.Node.Checked = true;
                m_bLocAfterCheckHandler = false;
                treeViewSwitcher.Update();
                return;
            }

            if (e.Node.Name == m_sKeyNetwork)
            {
                if (m_NodeActiveNetwork != null)
                {
                    // The previous network is unchecked so that only one network node stays
                    // checked.
                    m_NodeActiveNetwork.Checked = false;
                    m_NodeActiveNetwork = null;
                }

                m_NodeActiveNetwork = e.Node;

                if (m_NodeActiveNetwork != null)
                {
                    // Network nodes hold a uint NetId in Tag. The network is activated within the
                    // active manager's project.
                    uint newActiveNetId = (uint)m_NodeActiveNetwork.Tag;
                    Main.NetSwitcher.ActivateNetwork(Main.NetSwitcher.ActiveManager.ProjectID, newActiveNetId);
                }

                //  При выборе новой сети все чекинги снимаются
                m_bLocAfterCheckHandler = true;
                // The checked objects belonged to the previous network, so all of them are
                // unchecked with the guard raised and the set is emptied.
                foreach(TreeNode chn in m_hsetCheckedNodes)
                {
                    chn.Checked = false;
                }
                m_hsetCheckedNodes.Clear();
                m_bLocAfterCheckHandler = false;
            }
            else
            {
                // For an object node, the loop climbs through the group node to the network node.
                // It relies on every object sitting under a network, since only network nodes
                // carry the network key.
                bool bSkip = false;

                //  Проверка объекта сети фактически означает выбор сети
                //  Выбираем сеть, к узлу которой относится объект
                TreeNode nodeNetwork = e.Node.Parent;
                while (nodeNetwork.Name != m_sKeyNetwork) nodeNetwork = nodeNetwork.Parent;

                if (nodeNetwork != m_NodeActiveNetwork)
                {
                    // An object in an inactive network cannot be checked; the check is undone and
                    // the change is not passed to its children.
                    m_bLocAfterCheckHandler = true;
                    e.Node.Checked = false;
                    m_bLocAfterCheckHandler = false;

                    bSkip = true;
                }

                //  Если Parents сменилась, то checked оставлять нельзя.
                if (!bSkip)
                {
                    // The new state is passed down to all branch nodes with the guard raised, so
                    // the Checked changes made there do not re-enter this handler.
                    m_bLocAfterCheckHandler = true;
                    DeepCheckNodes(e.Node, e.Node.Checked);
                    m_bLocAfterCheckHandler = false;
                }
            }

            treeViewSwitcher.Update();
        }

        /// <summary>
        /// Sets the node and its subtree to bCheck and keeps m_hsetCheckedNodes in step. A child is
        /// always added to or removed from the set, but its own subtree is visited only when the
        /// child's state actually changed.
        /// </summary>
        private int DeepCheckNodes(TreeNode Node, bool bCheck)
        {
            if (Node == null) return 0;
            int nCount = 1;


            if (bCheck)
            {
                if(!Node.Checked)
                {
                    Node.Checked = true;
                }
                // The set is updated even when the node already had the requested state, so the
                // set follows the tree even if it had drifted.
                m_hsetCheckedNodes.Add(Node);

                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    m_hsetCheckedNodes.Add(ChildNode);
                    if (!ChildNode.Checked)
                    {
                        // The count grows only for direct children whose state changed; nodes
                        // changed inside the recursive call are not added to it.
                        ++nCount;

                        ChildNode.Checked = true;
                        if (ChildNode.Nodes.Count > 0)
                        {
                            DeepCheckNodes(ChildNode, bCheck);
                        }
                    }
                }
            }
            else
            {
                if (Node.Checked)
                {
                    Node.Checked = false;
                }
                // Remove on a node that is not in the set does nothing, so unchecking an
                // unselected subtree is harmless.
                m_hsetCheckedNodes.Remove(Node);

                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    m_hsetCheckedNodes.Remove(ChildNode);
                    if (ChildNode.Checked)
                    {
                        ++nCount;

                        ChildNode.Checked = false;
                        if (ChildNode.Nodes.Count > 0)
                        {
                            DeepCheckNodes(ChildNode, bCheck);
                        }
                    }
                }
            }

            return nCount;
        }

        private void treeViewSwitcher_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the right button opens the menu.
            if (MouseButtons.Right != e.Button) return;

            Point MousePos = Control.MousePosition;
            // The hit test uses the current cursor position converted to tree coordinates, not the
            // event's own coordinates; the same screen point is used to show the menu.
            TreeViewHitTestInfo hitTest = treeViewSwitcher.HitTest(treeViewSwitcher.PointToClient(MousePos));
            if (hitTest == null) return;

            // The clicked node may be null when the click hits empty space; the menu is still
            // built.
            m_NodeContextMenu = hitTest.Node;

            // A new menu is built on each right click, so its items always reflect the current
            // state and checked set.
            ContextMenuStrip menu = new ContextMenuStrip();

            if (m_TreeState == SwitchTreeStates.NetWorks)
            {
                ToolStripMenuItem menu_new = new ToolStripMenuItem(Properties.Resources.IDS_CREATE_NEW_NETWORK);
                menu_new.Tag = NetTreeViewSwitchCommands.CreateNewNetwork;
                menu.Items.Add(menu_new);

                ToolStripMenuItem menu_edit = new ToolStripMenuItem(Properties.Resources.IDS_EDIT_CHECKED_OBJECTD);
                menu_edit.Tag = NetTreeViewSwitchCommands.EditCheckedObjects;
                // Editing is offered only while at least one object is checked.
                menu_edit.Enabled = (m_hsetCheckedNodes.Count > 0);
                menu.Items.Add(menu_edit);

                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem menu_rebuild = new ToolStripMenuItem(Properties.Resources.IDS_REFRESH);
                menu_rebuild.Tag = NetTreeViewSwitchCommands.RebuildTree;
                menu.Items.Add(menu_rebuild);
            }

            // Making a trace is offered only when the right click hits a network node.
            if (hitTest.Node != null
                && hitTest.Node.Name == m_sKeyNetwork)
            {
                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem menu_torasingMake = new ToolStripMenuItem(Properties.Resources.IDS_MAKE_TRACING);
                menu_torasingMake.Tag = NetTreeViewSwitchCommands.TracingAdd;
                menu.Items.Add(menu_torasingMake);
            }

            if (menu.Items.Count > 0)
            {
                // The handler is attached to this new menu only, so each click handles each
                // command once.
                menu.ItemClicked += new ToolStripItemClickedEventHandler(menu_ItemClicked);
                menu.Show(MousePos);
            }
        }

        private void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == null) return;
            bool bNeedToRebuild = false;

            // Menu item Tags hold the command codes as ints and are compared with the
            // NetTreeViewSwitchCommands values.
            if (NetTreeViewSwitchCommands.RebuildTree == (int)e.ClickedItem.Tag)
            {
                bNeedToRebuild = true;
            }
            else if (NetTreeViewSwitchCommands.CreateNewNetwork == (int)e.ClickedItem.Tag)
            {
                // The new network is created in the active manager's project and activated, so the
                // rebuild shows it checked.
                McTopManager mgrNew = Main.NetSwitcher.CreateNetwork(Main.NetSwitcher.ActiveManager.ProjectID);
                if (mgrNew != null)
                {
                    Main.NetSwitcher.ActivateNetwork(mgrNew.ProjectID, mgrNew.NetId);
                    bNeedToRebuild = true;
                }
            }
            else if (NetTreeViewSwitchCommands.EditCheckedObjects == (int)e.ClickedItem.Tag)
            {
                // Each dictionary is fetched at most once per command, only when a checked node of
                // that kind is met.
                Dictionary<uint, McNetCustomInfo> dictEquipment = null;
                Dictionary<uint, McNetCustomInfo> dictTraces = null;
                Dictionary<uint, McNetCustomInfo> dictConnectors = null;

                HashSet<McObjectId> hsetObjIds = new HashSet<McObjectId>();
                // First pass: equipment and trace nodes are turned into drawing object ids through
                // the active manager. AfterCheck keeps checks inside the active network, so these
                // NetIds belong to it.
                foreach (TreeNode chn in m_hsetCheckedNodes)
                {
                    Dictionary<uint, McNetCustomInfo> dictCur = null;
                    if (chn.Name == m_sKeyEquipment)
                    {
                        if (dictEquipment == null)
                        {
                            dictEquipment = Main.NetSwitcher.ActiveManager.MgrProject.GetNetObjectsCustomInfo(QueryNetObjects.AllEquipment, false);
                        }
                        dictCur = dictEquipment;
                    }
                    else if (chn.Name == m_sKeyTrace)
                    {
                        if (dictTraces == null)
                        {
                            dictTraces = Main.NetSwitcher.ActiveManager.MgrProject.GetNetObjectsCustomInfo(QueryNetObjects.AllTraces, false);
                        }
                        dictCur = dictTraces;
                    }

                    if(dictCur != null)
                    {
                        McNetCustomInfo ncinf = null;
                        if (dictCur.TryGetValue((uint)chn.Tag, out ncinf))
                        {
                            hsetObjIds.Add(ncinf.ObjectId);
                        }
                    }
                }


                // на этом этапе все объекты оборудования и трасс оказались внесены
                // в список редактируемых, среди них будут и объекты, которые входят
                // в состав двух проверяемых компонентов; теперь отфильтруем все
                // объекты, которые входят в состав компонентов трасс и оборудования

                foreach (TreeNode chn in m_hsetCheckedNodes)
                {
                    // Second pass, for connectors only: it runs after all equipment and trace ids
                    // are known.
                    Dictionary<uint, McNetCustomInfo> dictCur = null;
                    if (chn.Name == m_sKeyConnector)
                    {
                        if (dictConnectors == null)
                        {
                            dictConnectors = Main.NetSwitcher.ActiveManager.MgrProject.GetNetObjectsCustomInfo(QueryNetObjects.AllConnectors, false);
                        }
                        dictCur = dictConnectors;
                    }

                    if (dictCur != null)
                    {
                        McNetCustomInfo ncinf = null;
                        if (dictCur.TryGetValue((uint)chn.Tag, out ncinf))
                        {
                            McDynPropObject2 dynObj = ncinf.ObjectId.GetObject() as McDynPropObject2;
                            if (dynObj != null)
                            {
                                // A connector is added only if its parent entity is not already
                                // selected. For example, with an equipment and its own connector
                                // both checked, only the equipment id goes to the editor.
                                if (!hsetObjIds.Contains(dynObj.DbEntity.ParentId)) // если компонент не принадлежит объекту (трассе или оборудованию), то добавляем в список
                                {
                                    hsetObjIds.Add(ncinf.ObjectId);
                                }
                            }
                        }
                    }
                }


                // The editor opens only if some ids were found and InitTask accepts them; it is
                // shown modally, owned by the main window.
                if (hsetObjIds.Count > 0)
                {
                    UniversalObjectTemplateForm wndParams = new UniversalObjectTemplateForm();
                    if (wndParams.InitTask(UniversalObjectTemplateForm.TaskModes.EditObjects, hsetObjIds))
                    {
                        wndParams.ShowDialog(Pelvira.AplicationServices.McContext.MainWindow());
                    }
                }
            }
            else if (NetTreeViewSwitchCommands.TracingAdd == (int)e.ClickedItem.Tag)
            {
                // Tracing needs an active network. The tree is rebuilt afterwards, because the
                // command may add objects.
                McTopManager mgrTop = Main.NetSwitcher.ActiveManager;
                if (mgrTop != null)
                {
                    Main.cmd_MakeTracing();
                    bNeedToRebuild = true;
                }
            }

            // The context node is reset before the rebuild, which would also reset it.
            m_NodeContextMenu = null;

            if(bNeedToRebuild)
            {
                RebuildTab();
            }

        }

        private void treeViewSwitcher_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node == null) return;

            // Editing is refused by default. Only nodes whose Tag is a uint may be edited, so
            // group nodes with their int -1 Tag never can.
            e.CancelEdit = true;
            if(e.Node.Tag is uint)
            {
                e.CancelEdit = false;
            }
        }

        private void treeViewSwitcher_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // The label is reverted unless the new name is stored. A null Label means the user
            // left the text unchanged.
            e.CancelEdit = true;
            if (e.Node == null || e.Label == null) return;
            // Only network names are stored; edits to any other node are reverted here.
            if (e.Node.Tag is uint && e.Node.Name == m_sKeyNetwork)
            {
                uint netId = (uint)(e.Node.Tag);
                McTopManager mgrTop = Main.NetSwitcher.FindNetwork(Main.NetSwitcher.ActiveManager.ProjectID, netId);
                if (mgrTop != null)
                {
                    // The new name is written to the network's properties; if no manager matches
                    // the NetId, the old text comes back.
                    mgrTop.NetName = e.Label;
                    mgrTop.WriteNetProperties();
                    e.CancelEdit = false;
                }
            }
        }

        private void treeViewSwitcher_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.F2 == e.KeyCode && treeViewSwitcher.SelectedNode != null)
            {
                // F2 starts the same editing as a click, so BeforeLabelEdit still decides whether
                // the node may be edited.
                treeViewSwitcher.SelectedNode.BeginEdit();
            }
        }
    }//class NetPrjSwitchTabForm
}
