using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Projects;

namespace CalvoNia
{
    /// <summary>
    /// Holds one top manager per network of each loaded project and tracks which one is active.
    /// </summary>
    public class McNetSwitcher
    {
        protected McTopManager m_ActiveMgr = null;
        protected McTopManager m_DumbMgr = null;
          // если при обращении к ActiveManager окажется, что в результате Main.OnCommandStart(); он все еще == NULL
        public McTopManager ActiveManager
        {    
            get
            {
                // On a miss, command-start handling is run once to load networks before giving up.
                if (m_ActiveMgr != null)
                    return m_ActiveMgr;

                Main.OnCommandStart();

                if (m_ActiveMgr != null)
                    return m_ActiveMgr;

                Main.ErrorDebugMessage("McNetSwitcher::ALARM : ActiveManager is Null");
                // Falls back to a manager with no project so callers never get null; it is created
                // once and reused.
                if ( m_DumbMgr == null)
                    m_DumbMgr = new McTopManager(null, null, 0);
                return m_DumbMgr;
            }
        }
        protected List<McTopManager> m_arrManagers = new List<McTopManager>();
        public List<McTopManager> Managers { get { return m_arrManagers; } }

        /// <summary>
        /// Caches one header per project ID so the root node is looked up only once per project.
        /// </summary>
        protected Dictionary<McObjectId, McProjectHeader> m_mapProjects = new Dictionary<McObjectId, McProjectHeader>();


        public McNetSwitcher()
        {
        }

        //----------------------------------------------------------------------------
        // Использовать сети можно только через этот метод
        public bool ActivateNetwork(McObjectId idProject, uint netId)
        {
            McTopManager topManager = FindNetwork(idProject, netId);
            if (topManager == null)
                return false;

            // The active manager is switched even when there is no active drawing; only the
            // registry write depends on it.
            m_ActiveMgr = topManager;

            McDocument dwg = McDocumentsManager.GetActiveDoc();
            if (dwg != null)
            {  // записываем активную сеть чертежа в реестр проекта
                // The active network is stored per drawing under a key built from the document ID,
                // so each drawing restores its own choice.
                String sKey = "docId:" + dwg.ID.ToString();
                m_ActiveMgr.MgrProject.WriteProjectRegistryValue(sKey, "ActiveNetwork", netId);
            }

            return true;
        }

        //----------------------------------------------------------------------------
        // Поиск нужной сети в проекте
        public McTopManager   FindNetwork(McObjectId idProject, uint netId)
        {
            // A network is identified by the pair of project ID and NetId; NetId alone is not
            // unique across projects.
            Int32 iIndex = m_arrManagers.FindIndex(delegate(McTopManager TopMgr) { return (TopMgr.ProjectID == idProject) && (TopMgr.NetId == netId); });
            if (iIndex > -1)
                    return m_arrManagers[iIndex];

            return null;
        }

        //----------------------------------------------------------------------------
        // Поиск  проекта  с таким ID
        public McTopManager FindProject(McObjectId idProject)
        {
            // Returns the first manager of the project, whichever network it holds.
            Int32 iIndex = m_arrManagers.FindIndex(delegate(McTopManager TopMgr) { return (TopMgr.ProjectID == idProject); });
            if (iIndex > -1)
                return m_arrManagers[iIndex];

            return null;
        }

        //----------------------------------------------------------------------------
        public List<McTopManager> FindManagers4Project(McObjectId idProject)
        {
            List<McTopManager> results = new List<McTopManager>();
            for (int i = 0; i < m_arrManagers.Count; i++ )
            {
                McTopManager topMgr = m_arrManagers[i];
                if (topMgr.ProjectID == idProject)
                {
                    results.Add(topMgr);
                }
            }
            return results;
        }

        //----------------------------------------------------------------------------
        // CreateNewNetwork
        public McTopManager CreateNetwork(McObjectId idProject)
        {
            // A network can only be added to a project that already has a manager here.
            McTopManager parentTopMgr = FindProject(idProject);
            if (parentTopMgr == null)
                return null;

            McProject project = parentTopMgr.Project;
            McPrjNode netRoot = parentTopMgr.NodeRoot;
            if (project == null || netRoot == null)
                return null;

             McProjectHeader header = new McProjectHeader(project, netRoot);

            // With 2 network nodes found, the new net starts from ID 3 and skips IDs already held
            // by a manager of this project.
            uint netId = 1;
            // считаем имеющиеся сетевые узлы, новая сеть получает следующий номер
            String prjTypeStr = String.Format ( McContext.GetCulture (), "[node-type=\"{0}\"]", "Network" ); 
            List <McPrjNode> arrGroupNode = netRoot.SelectNodes(prjTypeStr, false);
            if (arrGroupNode != null)
                    netId = (uint)(arrGroupNode.Count + 1);
            while (FindNetwork(idProject, netId) != null)
                netId++;

            // The manager is registered but not activated; callers must call ActivateNetwork.
            McTopManager netTopMgr = new McTopManager(project, netRoot, netId);
            m_arrManagers.Add(netTopMgr);
            return netTopMgr;
        }

        //----------------------------------------------------------------------------
        // Возвращает узел проекта. Проект он, похоже, должен не только получить, но и создать, 
        // если его не было раньше
        public McProjectHeader GetProjectHeader()
        {
            // НОВОЕ ПРОЕКТНОЕ РЕШЕНИЕ
            McProject project = McProjectManager.GetProject(McProjectManager.GetPrjType.Auto, "Connection");
            // The drawing project is tried first, then the older data store; null when neither
            // exists.
            if (project == null)
            {
                project = McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, "Connection");
                if (project == null)
                    return null;
            }

            McProjectHeader header = null;
            if (m_mapProjects.TryGetValue ( project.ID, out header))
            {
                return header;
            }

            // The true flag lets the root node be created when the project lacks one.
            McPrjNode root = project.GetRootNode("Connection", true);
            if (root == null)
            {            
                return null;
            }

            header = new McProjectHeader(project, root);
            m_mapProjects.Add(project.ID, header);
            return header;
        }

        //----------------------------------------------------------------------------
        public int  ReadActiveProjectNetworks(ReadNetworkModes readMode)
        {
            // Counts only managers newly created in this call; networks already loaded are not
            // counted.
            int  nLoadedCount = 0;

            McProjectHeader header = GetProjectHeader();
            if (header == null)
                return nLoadedCount;

            McProject project = header.Project;
            McPrjNode netRoot =header.NodeRoot;
            if (project == null || netRoot ==  null)
                return nLoadedCount;

            McDocument dwg = McDocumentsManager.GetActiveDoc();

            uint nDefActiveNetwork = 0;

            // создаем топ-менеджеры для сетей из проекта ( хотя пока в проекте только одна сеть )
            // ищем все загруженные в проект сети 
            //-  по проекту в несколько действий выдергиваем группы (сетевые узлы)
            String prjTypeStr = String.Format (  McContext.GetCulture (), "[node-type=\"{0}\"]", "Network" ); 
            List <McPrjNode> arrGroupNode = netRoot.SelectNodes(prjTypeStr, false);
            // A failed selection is treated as an empty project.
            if (arrGroupNode == null)
                arrGroupNode = new List<McPrjNode>();

            foreach ( McPrjNode nodeNet in arrGroupNode)
            {
                // Для каждой группы из проекта получаем NetId
                uint nNetId = 0;
                try
                {
                    // The property is unboxed as int before the uint cast; a missing or
                    // differently typed value throws, and that node is skipped.
                    nNetId = (uint)nodeNet.CustomProperties["NetNetId"];
                }
                catch (Exception e)
                {
                    McContext.DebugOutputMessage(e);
                    continue;
                }

                // если текущего менеджера топ объектов с таким NetId нет в массиве согласованных менеджеров m_arrManagers -
                //                        то создаем и добавляем этот менеджер
                if (FindNetwork(project.ID, nNetId) == null)
                {
                    McTopManager netTopMgr = new McTopManager(project, netRoot, nNetId);
                    // Managers that are not ready are dropped and do not count toward the default
                    // network lookup.
                    if (netTopMgr.IsReady())
                    {
                        m_arrManagers.Add(netTopMgr);
                        nLoadedCount++;

                        // определяется сеть по умолчанию для чертежа 
                        if (dwg != null  &&  1==nLoadedCount )
                        {
                            // сетей в чертеже обычно нет или 1?, но если попалась и вторая сеть, возможно потребуется выбор (слишком рискованно)
                            String sKey = "docId:" + dwg.ID.ToString();
                            // The stored default is read only through the first newly loaded
                            // network's project; a non-int value leaves it at 0, meaning none.
                            object objVal = netTopMgr.MgrProject.ReadProjectRegistryValue(sKey, "ActiveNetwork");
                            if (objVal is int)
                                nDefActiveNetwork = (uint)(int)objVal;
                        }
                    }
                }
            }

            // --------------------------------------
            List<McTopManager> managers = FindManagers4Project (project.ID);

            // если активной сети нет в проекте - создаем ее
            if (managers.Count == 0)
            {
                // Only an explicit command creates network 1 in an empty project; the RebuildTab
                // mode leaves the project without networks.
                if (readMode == ReadNetworkModes.Command)
                {
                    m_arrManagers.Add(new McTopManager(project, netRoot, 1));
                    ActivateNetwork(project.ID, 1);
                    return 1;
                }
                return 0;
            }

            // если активация необходимой сети еще не проводилась - тогда проводим
            // NOTE если activeM_mgr указывает на другой прфект (например, только что загруженный), значит служебные переменные также нужно переинициализировать
            bool isNeedToActivate = false;
            if (m_ActiveMgr == null)
                isNeedToActivate = true;
            else
            {
                // In RebuildTab mode an active manager from another project is kept; only Command
                // mode switches projects.
                if (readMode == ReadNetworkModes.Command)
                {
                    if (m_ActiveMgr != null && m_ActiveMgr.ProjectID != project.ID)
                        isNeedToActivate = true;
                }
            }
            if (isNeedToActivate)
            {
                // надо сначала пробовать дефолтный потом лучше взять первый используя ActivateNetwork (project.ID, FirstTop.NetId);
                bool activated = false;
                // The stored default may name a network that no longer exists, so its failure
                // falls through to the first manager.
                if ( nDefActiveNetwork != 0)
                    activated = ActivateNetwork(project.ID,  nDefActiveNetwork);

                if (!activated)
                    activated = ActivateNetwork(project.ID, managers[0].NetId);

                if (!activated)
                {
                    Main.ErrorDebugMessage("ForcedActivation failed");
                }
            }
            return nLoadedCount;
        }

        //----------------------------------------------------------------------------
        public enum ReadNetworkModes
        { Command = 0, RebuildTab = 1 }
    }
}
