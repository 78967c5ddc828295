namespace CalvoNia
{
    using Pelvira;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Projects;
    using Pelvira.CustomObjectBase;
    using Pelvira.Runtime;
    using System;

    /// <summary>
    /// The GUID registers this adapter type with the platform and must stay fixed, because saved
    /// project nodes refer to it.
    /// </summary>
    [CustomEntity("92CEB46A-43A3-48a6-9098-B1EF455BED49", "McNetObjectAdapter", "McNetObjectAdapter")]
    public class McNetObjectAdapter : McObjectAdapter
    {
        /// <summary>
        /// The type ID is read from the CustomEntity attribute of this class at each call.
        /// </summary>
        public static Guid TypeID => McCustomBase.GetTypeID(typeof(McNetObjectAdapter));

        // Fields.
        protected McProjectLevelManager m_MgrProject;

        //---------------------------------------------------------------------------------------------------------------

        public McNetObjectAdapter()
        {
            m_MgrProject = null;
            // The check runs as soon as the adapter is built, so the project manager can be
            // captured before any node callback arrives.
            CheckActiveProject();
        }

        //---------------------------------------------------------------------------------------------------------------

        protected bool CheckActiveProject()
        {
            // Starting at true means that when there is no current "Connection" project, the
            // network switch below still runs.
            bool Res = true; // считаем что что-то работает не так, и пытаемся сделать.

            // Если текущего проекта нету в Платформе, выходим - все настройки берем из данных объекта.
            McProject Project = McProjectManager.GetProject(McProjectManager.GetPrjType.GetCurrent, "Connection");
            // Res is true when the active network manager belongs to a different project, so it
            // has to be rebuilt or reread.
            if (Project != null)
                Res = Project.ID != Main.NetSwitcher.ActiveManager.ProjectID; // true, если менеджер неактивен, и нужно его постараться активировать
                                                                         // не совсем верное условие, прочитанные данные всегда корректны - либо ничего нет,
                                                                         // либо есть прочитанные из файла данные - ProjectID совпадает с id проекта

            // Если там правильные настройки - выход
            if (Res)
            { // Jump - не активирован.
              // Выполняем переключение по условию:
              // 1. Если вкладка активна, перестроим ее.
              // 2. В противном случае чтение в команде и пересборку менеджеров для текущего проекта.
                if (Main.NetTab != null && Main.NetTab.IsTabActivated())
                    Main.NetTab.RebuildTab();
                else
                    Main.NetSwitcher.ReadActiveProjectNetworks(McNetSwitcher.ReadNetworkModes.Command);
            }

            // The value stays null while the active manager is not ready, and then no manager is
            // captured below.
            McObjectId PrjModel = McObjectId.Null; // пусть пока будет нулл
            if (Main.NetSwitcher.ActiveManager.IsReady())
                PrjModel = Main.NetSwitcher.ActiveManager.MgrProject.TopMgr.ProjectID;

            // The manager is captured only once. Later calls keep it even if the active manager
            // changes, so added objects still sync into it.
            if (m_MgrProject == null && !PrjModel.IsNull)
                m_MgrProject = Main.NetSwitcher.ActiveManager.MgrProject; // адаптер - синглтон, при удалении всех объектов может отвязаться. Запомним менеджер, чтобы в него однозначно синхронизировать добавляемые объекты при удалении всех исходных.

            // This is true only when the remembered manager belongs to the model of the currently
            // active manager.
            Res = m_MgrProject != null && m_MgrProject.TopMgr.ProjectID == PrjModel;
            if (!Res)
                Main.ErrorDebugMessage("McNetObjectAdapter.CheckActiveProject failed");

            return Res;
        }

        //---------------------------------------------------------------------------------------------------------------

        public override void Init(McDbObject entity, McObjNode node)
        { }

        public override bool UpdateObject(McObjNode node, McDbObject DbObject)
        { return false; }

        public override bool UpdateNode(McObjNode node, McDbObject DbObject, bool firstObject)
        {
            // если данных нет - выходим потихоньку,
            // если объект - первый, выходим тихо
            if ((node == null) || (DbObject == null) || firstObject)
                return false;

            // проверяем, наш ли объект?
            if ((DbObject as McDbEntity)?.Entity is McDynPropObject2 NetObj)
            {
                // The active project is checked again before writing, since the node may come from
                // a project that is not yet active.
                CheckActiveProject();
                if (m_MgrProject == null)
                    return false;

                // Обновляем свойства узла.
                if (NetObj is McConnectorObj2)
                    m_MgrProject.WriteConnectorProperties((NetObj as McConnectorObj2), node.Cast<McPrjNode>());
                else if (NetObj is McTraceObj2)
                    m_MgrProject.WriteTraceProperties(NetObj as McTraceObj2, node.Cast<McPrjNode>());
                else if (NetObj is McEquipmentObj2)
                    m_MgrProject.WriteEquipmentProperties((NetObj as McEquipmentObj2), node.Cast<McPrjNode>());
            }
            else return false;

            // This returns true for any network object, even a subtype that none of the branches
            // above writes.
            return true;
        }

        public override void Replace(McPrjNode node, McInsertionNode oldInsertion)
        { }

        public override bool Place(McPrjNode node)
        { return false; }

        public override bool Place(McPrjNode pNode, McInsertionNode pSource)
        { return false; }

        public override void Rebind(McDocument doc, McProject target, McProject source, McPrjNode node)
        { }

        public override void OnNewProject(McProject Project)
        { }

        public override void ObjectTransfered(McEntity newObject, McObjNode oldNode)
        {
            if ((newObject == null) || (oldNode == null))
                return;

            // если сетевой объект
            if (newObject.Cast<McDynPropObject2>() is McDynPropObject2 NetObj)
            {
                CheckActiveProject();
                // Without a captured manager there is nowhere to register the copied object, so it
                // is skipped.
                if (m_MgrProject == null)
                    return;

                // Order matters: the default state is reset first, then network IDs are renewed,
                // and only then are sub-objects rebuilt from them.
                NetObj.InitNetDefaultState();

                NetObj.UpdateNetIDs();
                NetObj.RebuildSubObjects();

                // Добавляем объект менеджер физлогики
                Main.NetSwitcher.ActiveManager.MgrPhys.AddObject(NetObj);

                // Markers are rebuilt later for every object queued here.
                Main.Objects4RebuildMarkers.Add(NetObj.ID);
            }
        }

        public override void Erase(McBasePrjNode node, bool byUser, bool before)
        {
            // The handler acts only on the call made after erasure.
            if (before)
                return; // реагируем только после

            McObjectId tid = node.ID;

            if (node.IsKindOf(typeof(McObjNode)))
            {
                McObjNode Entity = node.Cast<McObjNode>();
                McObjectId id = Entity.ID;
                // The handler goes on only when the cast node keeps the same ID as the erased
                // node.
                if (tid != id)
                    return;

                McPrjNode pPrj = node.Cast<McPrjNode>();
                if (pPrj != null)
                {
                    // Connector, equipment and trace nodes are erased together with their object.
                    if (pPrj.NodeType == "Connector" || pPrj.NodeType == "Equipment" || pPrj.NodeType == "Trace")
                    {
                        pPrj.Erase(false);
                        return;
                    }
                    // Links group nodes are erased the same way.
                    if (pPrj.NodeType == "LinksObject")
                    {
                        pPrj.Erase(false);
                        return;
                    }
                }
            }
            else if (node.IsKindOf(typeof(McInsertionNode)))
            {
                McInsertionNode Entity = node.Cast<McInsertionNode>();
                McObjectId id = Entity.ID;
                if (tid != id)
                    return;
            }
            else if (node.IsKindOf(typeof(McPrjNode)))
            {
                McPrjNode Entity = node.Cast<McPrjNode>();
                McObjectId id = Entity.ID;
                if (tid != id)
                    return;
            }
        }

        public override void Unerase(McBasePrjNode node)
        { }
    }
}
