/*
 * Manages one numbered network inside the project. It finds or creates a "Network" node under the
 * root node and mirrors the network's state, type, name and next free ID into that node's custom
 * properties. It also holds one manager per level, each built with a back-reference to this
 * object. Construction builds the managers and then runs InitNetNode; Init and IsReady let callers
 * retry or check that binding later. OnEvent is the write path during editing: each handled event
 * updates the in-memory fields and saves them at once through WriteNetProperties.
 */
namespace CalvoNia
{
    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.Projects;
    using System;

    public class McTopManager : McProjectHeader
    {
        /// <summary>
        /// Next free ID. Starts at 1, goes up by one for each ObjectAppended event and is saved as
        /// "FreeId".
        /// </summary>
        protected uint m_FreeId;
        protected McObjectId m_idNodeNet;
        protected McDeviceLevelManager m_MgrDevice;
        protected McLogicLevelManager m_MgrLogic;
        protected McMathLevelManager m_MgrMath;
        protected McPhysLevelManager m_MgrPhys;
        protected McProjectLevelManager m_MgrProject;
        protected McReportManager m_MgrReport;
        protected McSchemeLevelManager m_MgrScheme;
        protected uint m_NetId;
        protected string m_NetName;
        /// <summary>
        /// Bit flags built up by OnEvent; nothing in this class clears them.
        /// </summary>
        protected uint m_NetState;
        protected uint m_NetType;

        public McTopManager(McProject Project, McPrjNode NodeRoot, uint NetId) : base(Project, NodeRoot)
        {
            this.m_NetId = NetId;
            this.m_NetType = 1;
            this.m_FreeId = 1;
            this.m_NetName = Properties.Resources.IDS_NETWORK + NetId.ToString(McContext.GetCulture());
            // Each level manager receives this before m_idNodeNet is set and before InitNetNode
            // runs, so its constructor sees an unbound network node.
            this.m_MgrPhys = new McPhysLevelManager(this);
            this.m_MgrScheme = new McSchemeLevelManager(this);
            this.m_MgrLogic = new McLogicLevelManager(this);
            this.m_MgrMath = new McMathLevelManager(this);
            this.m_MgrDevice = new McDeviceLevelManager(this);
            this.m_MgrProject = new McProjectLevelManager(this);
            this.m_MgrReport = new McReportManager(this);
            this.m_idNodeNet = McObjectId.Null;
            this.InitNetNode();
        }

        /// <summary>
        /// Binds m_idNodeNet to the network node. It needs both base IDs, so a header built with
        /// null arguments leaves the network unbound until the IDs exist and Init is called.
        /// </summary>
        private bool InitNetNode()
        {
            if (this.m_idRoot.IsNull || this.m_idProject.IsNull)
            {
                return false;
            }
            if (!this.m_idNodeNet.IsNull)
            {
                return true;
            }
            // For NetId 5 the combined filter is [node-type="Network"] and [NetNetId=5]. It
            // matches the NetNetId property that WriteNetProperties stores.
            string xpr = string.Format(McContext.GetCulture(), "[node-type=\"{0}\"]", "Network");
            string xprNetId = string.Format(McContext.GetCulture(), "[{0}={1}]", "NetNetId", this.m_NetId);
            string xpath = xpr + " and " + xprNetId;
            McPrjNode node = this.NodeRoot.SelectSingleNode(xpath, false);
            if (node != null)
            {
                this.m_idNodeNet = node.ID;
                node = null;
                // If an existing node's properties cannot be read, they are overwritten with the
                // current in-memory values.
                if (!this.ReadNetProperties())
                {
                    this.WriteNetProperties();
                }
            }
            else
            {
                node = this.NodeRoot.Create("Network");
                if (node != null)
                {
                    this.m_idNodeNet = node.ID;
                    node = null;
                }
                this.WriteNetProperties();
            }
            return true;
        }

        public bool IsReady()
        {
            if (this.m_idProject.IsNull)
            {
                return false;
            }
            if (this.m_idRoot.IsNull)
            {
                return false;
            }
            if (this.m_idNodeNet.IsNull)
            {
                return false;
            }
            // A stored node ID that no longer resolves is cleared, so the next Init searches for
            // the node again or creates it.
            if (this.Project.GetNode(this.m_idNodeNet.ToGuid()) == null)
            {
                this.m_idNodeNet = McObjectId.Null;
                return false;
            }
            return true;
        }

        public bool Init()
        {
            if (this.m_idNodeNet.IsNull)
            {
                this.InitNetNode();
            }
            // True only when the project, root and network node IDs are all set. It does not check
            // that the node still exists; IsReady does.
            return ((!this.m_idRoot.IsNull && !this.m_idProject.IsNull) && !this.m_idNodeNet.IsNull);
        }

        public bool OnEvent(NetEvents netEvent)
        {
            switch (netEvent)
            {
                // Only ObjectAppended moves the free ID forward. Each handled event ORs its own
                // mask into m_NetState, and all four masks include bit 0x1.
                case NetEvents.ObjectAppended:
                    this.m_FreeId++;
                    this.m_NetState |= 9;
                    this.WriteNetProperties();
                    break;

                case NetEvents.ObjectRemoved:
                    this.m_NetState |= 0x11;
                    this.WriteNetProperties();
                    break;

                case NetEvents.ObjectNetGeomChanged:
                    this.m_NetState |= 0x21;
                    this.WriteNetProperties();
                    break;

                case NetEvents.ObjectNetDataChanged:
                    this.m_NetState |= 0x41;
                    this.WriteNetProperties();
                    break;

                // Unknown events leave the state unchanged, write nothing and return false.
                default:
                    return false;
            }
            return true;
        }

        public bool ReadNetProperties()
        {
            McPrjNode node = this.NetNode;
            if (node == null)
            {
                return false;
            }
            try
            {
                // These unboxing casts need the stored values to be exactly uint or string. Any
                // exception returns false, and fields assigned before the failing line keep their
                // new values.
                this.m_NetState = (uint)node.CustomProperties["State"];
                this.m_NetType = (uint)node.CustomProperties["NetType"];
                this.m_FreeId = (uint)node.CustomProperties["FreeId"];
                this.m_NetName = (string)node.CustomProperties["Name"];
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool WriteNetProperties()
        {
            McPrjNode node = this.NetNode;
            if (node == null)
            {
                return false;
            }
            try
            {
                // NetNetId is written every time because InitNetNode finds the node by that
                // property.
                node.CustomProperties["NetNetId"] = this.m_NetId;
                node.CustomProperties["State"] = this.m_NetState;
                node.CustomProperties["NetType"] = this.m_NetType;
                node.CustomProperties["Name"] = this.m_NetName;
                node.CustomProperties["FreeId"] = this.m_FreeId;
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
                return false;
            }
            return true;
        }

        public uint NetFreeId
        {
            get { return this.m_FreeId; }
        }

        public McPrjNode NetNode
        {
            get
            {
                McProject project = this.Project;
                if (project == null)
                {
                    return null;
                }
                // Resolving through Project means a switched project also gives null here, and
                // then every read and write returns false.
                McPrjNode node = project.GetNode(this.m_idNodeNet.ToGuid()) as McPrjNode;
                if (node == null)
                {
                    Main.ErrorDebugMessage("NetNode is Null");
                }
                return node;
            }
        }

        public string NetName
        {
            get { return this.m_NetName; }
            set { this.m_NetName = value; }
        }

        public uint NetState
        {
            get { return this.m_NetState; }
        }

        public uint NetType
        {
            get { return this.m_NetType; }
        }

        public McDeviceLevelManager MgrDevice
        {
            get { return this.m_MgrDevice; }
        }

        public McLogicLevelManager MgrLogic
        {
            get { return this.m_MgrLogic; }
        }

        public McMathLevelManager MgrMath
        {
            get { return this.m_MgrMath; }
        }

        public McPhysLevelManager MgrPhys
        {
            get { return this.m_MgrPhys; }
        }

        public McProjectLevelManager MgrProject
        {
            get { return this.m_MgrProject; }
        }

        public McReportManager MgrReport
        {
            get { return this.m_MgrReport; }
        }

        public McSchemeLevelManager MgrScheme
        {
            get { return this.m_MgrScheme; }
        }

        public uint NetId
        {
            get { return this.m_NetId; }
        }
    }
}
