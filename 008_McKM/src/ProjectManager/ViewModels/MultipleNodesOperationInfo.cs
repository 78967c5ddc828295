/*
 * Holds the set of project nodes that a context-menu copy, cut or delete acts on, together with
 * the source project and per-kind counts. UpdateNodesList fills this state from selected tree view
 * models, and each call first resets everything through Clear. It drops duplicates and nodes whose
 * ancestor is also selected, so each selected family is represented once. When deleting, a root
 * node is expanded into its root groups and a views folder into its views. RemoveNodes later
 * subtracts the nodes held by another instance, matching them by type and ID, and decrements the
 * same counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McKM.UI;
using Pelvira;

namespace McKM.ProjectManager.ViewModels
{
    //================================================
    /// <summary> Сведения о выбранных узлах проекта на момент открытия контекстного меню</summary>
    public class MultipleNodesOperationInfo
    {
        /// <summary> Перечень доступных типов операций, начиатемых из контекстного меню </summary>
        public enum eOperation
        {
            /// <summary>
            /// Zero is the default value of m_Operation, and UpdateNodesList stops early when given
            /// this value.
            /// </summary>
            eUndefined = 0,
            eCopy = 1,
            eCut = 2,
            eDelete = 3
        }
        /// <summary> Курнируемая в данный момент операция (в явном виде)</summary>
        public eOperation m_Operation; 
        /// <summary> Проект-источник</summary>
        public KmProject m_SourceProject;
        /// <summary> Сведения об узлах, для которые следует включить в операцию</summary>
        public HashSet<KmNodeInfo> m_NodesSet = new HashSet<KmNodeInfo>();
        /// <summary> Множество ID требуемых для операции групп</summary>
        public HashSet<McObjectId> m_GroupsIDSet = new HashSet<McObjectId>();
        /// <summary> Кол-во групп, вошедших в операцию</summary>
        public int m_NodesSet_GroupsCount;
        /// <summary> Кол-во метаобъектов, вошедших в операцию</summary>
        public int m_NodesSet_MetaObjectsCount;
        /// <summary> Кол-во видов, вошедших в операцию</summary>
        public int m_NodesSet_ViewsCount;

        /// <summary> Обнуление  перечня для КМ-операций (список m_NodesSet не замещается на пустую переменную!)</summary>
        public void Clear()
        {
            // The sets are emptied in place rather than replaced, so any reference to them held
            // elsewhere sees them empty.
            m_Operation = eOperation.eUndefined; 
            m_SourceProject = null;
            //
            m_NodesSet.Clear();
            m_GroupsIDSet.Clear();
            m_NodesSet_GroupsCount = 0;
            m_NodesSet_MetaObjectsCount = 0;
            m_NodesSet_ViewsCount = 0;
        }

        /// <summary>Обновление списка узлов, каждый из которых не родитель и не потомок элемента из коллекции. А также проверка на CanDelete/CanCopy</summary>
        public void UpdateNodesList(McObjectId docID, IEnumerable<KmNodeViewModel> selectedItemsEnum, MultipleNodesOperationInfo.eOperation operation)
        {
            if (m_NodesSet == null)
                m_NodesSet = new HashSet<KmNodeInfo>();
            // Reset happens before the argument checks, so an undefined operation or a null
            // selection leaves an empty instance with eUndefined.
            Clear();

            if (eOperation.eUndefined == operation)
                return;
            if (selectedItemsEnum == null)
                return;

            // The operation is stored only after both checks pass.
            this.m_Operation = operation;

            // Удаляем дубликаты, проверяем CanDelete/CanCopy
            HashSet<KmNodeViewModel> distinctSelNodesSet = new HashSet<KmNodeViewModel>();
            foreach (KmNodeViewModel selectedNodeViewModel in selectedItemsEnum)
            {
                // Null entries are skipped, and a root node survives only for delete. Duplicates
                // collapse according to the view models' equality in the HashSet.
                if(selectedNodeViewModel is null) continue;
                if(selectedNodeViewModel is KmRootNodeViewModel && eOperation.eDelete != this.m_Operation)
                    continue;

                distinctSelNodesSet.Add(selectedNodeViewModel);
            }

            // Формируем лист copyNodesList, содержащий не более одного элемента на любое семейство
            foreach (KmNodeViewModel nodeViewModel in distinctSelNodesSet)
            {
                // Nodes that do not allow the current copy or cut command are dropped before the
                // ancestor check.
                if (nodeViewModel is null) continue;

                // Оказался ли текущий элемент потомком одного из прежде включённых в выбор узлов?
                if (this.m_Operation == eOperation.eCopy && !nodeViewModel.AllowCopyCommands)
                    continue;
                if (this.m_Operation == eOperation.eCut && !nodeViewModel.AllowCutCommands)
                    continue;

                bool isNodeViewModelAChild = false;
                // Walks up the parents and stops at null or at a root node, so a selected root
                // never excludes its descendants. If group G and its child view V are both
                // selected, V finds G and is skipped, and only G is kept.
                for (KmNodeViewModel anchestorNodeViewModel = nodeViewModel.Parent; anchestorNodeViewModel != null && !(anchestorNodeViewModel is KmRootNodeViewModel);
                     anchestorNodeViewModel = anchestorNodeViewModel.Parent)
                {
                    if (distinctSelNodesSet.Contains(anchestorNodeViewModel))
                    {
                        isNodeViewModelAChild = true;
                        break;
                    }
                }
                if (isNodeViewModelAChild) continue;

                // Сбор требуемой для операции информации в элементе m_NodesSet
                if (this.m_Operation == eOperation.eDelete && nodeViewModel is KmRootNodeViewModel)
                {
                    //По ТЗ заказчика (задача 27991)
                    // - При удалении корня в список вносятся явные сведения обо всех входящих в него корневых папках, 
                    // а не сам узел корня
                    KmRootNodeViewModel projRootNVM = nodeViewModel as KmRootNodeViewModel;
                    // Unk and ByContext root types have no root groups to expand, so nothing is
                    // added for them.
                    if (projRootNVM != null && KmProject.PrjType.Unk != projRootNVM.PrjType && KmProject.PrjType.ByContext != projRootNVM.PrjType)
                    {
                        // Root groups are read from the current project, not from the view model,
                        // and the node is skipped when there is no current project.
                        KmProject prj = KmProject.TryGetCurrent();
                        if(prj is null) continue;
                        List<KmGroup> prjRootGroups = prj.GetRootGroups(projRootNVM.PrjType);
                        if (prjRootGroups != null && 0 < prjRootGroups.Count)
                        {
                            foreach (KmGroup rootGroup in prjRootGroups)
                            {
                                if (rootGroup is null) continue;

                                // Ведем учет для построения множеств предков в проекте-источнике и в итоговом проекте
                                KmNodeInfo rGNodeInfo = KmNodeInfo.sGetNodeInfo(docID, rootGroup);
                                if (rGNodeInfo != null)
                                {
                                    m_NodesSet.Add(rGNodeInfo);
                                    m_NodesSet_GroupsCount++;
                                }
                            }
                        }
                    }
                }
                else if (this.m_Operation == eOperation.eDelete && nodeViewModel is KmViewsFolderViewModel)
                {
                    //По ТЗ заказчика
                    // - При удалении папки видов в список вносятся явные сведения обо всех входящих в нее видах, 
                    // а не сам узел
                    KmGroupNodeViewModel grParent = nodeViewModel.Parent as KmGroupNodeViewModel;
                    // The folder's views are reached only through a parent group node that has a
                    // non-null ProjectNodeID.
                    if (grParent != null)
                    {
                        if (!grParent.ProjectNodeID.IsNull)
                        {
                            KmGroup rootGroup = KmPMHelper.GetGroup(grParent.ProjectNodeID);
                            if (!(rootGroup is null))
                            {
                                //Получаем все виды внутри папки
                                List<KmView> views = rootGroup.GetViews(true);

                                if (views != null && 0 < views.Count)
                                {
                                    foreach (KmView view in views)
                                    {
                                        if (!(view is null))
                                        {
                                            // Ведем учет для построения множеств предков в проекте-источнике и в итоговом проекте
                                            KmNodeInfo vNodeInfo = KmNodeInfo.sGetNodeInfo(docID, view);
                                            if (vNodeInfo != null)
                                            {
                                                m_NodesSet.Add(vNodeInfo);
                                                m_NodesSet_ViewsCount++;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else //Обработка всех остальных случаев
                {
                    // Ordinary case: the node's own info is added, and group IDs are also
                    // collected in m_GroupsIDSet.
                    KmNodeInfo nodeInfo = KmNodeInfo.sGetNodeInfo(docID, nodeViewModel);
                    if (!(nodeInfo is null))
                    {
                        m_NodesSet.Add(nodeInfo);
                        bool isGroup = KmNodeInfo.IsGroup(nodeInfo);
                        if (isGroup && !m_GroupsIDSet.Contains(nodeInfo.NodeID))
                            m_GroupsIDSet.Add(nodeInfo.NodeID);

                        #region [ Сбор информации для завершения операции ]
                        // Сбор информации для завершения операции
                        KmGroup hostGroup = null;
                        // A group is its own host, while any other node type asks for the group
                        // that contains it.
                        if (isGroup)
                        {
                            hostGroup = nodeInfo.GetGroup();
                        }
                        else
                        {
                            hostGroup = nodeInfo.GetHostGroup();
                        }

                        // The source project and the counters are updated only when a host group
                        // is found. A node whose info exists but has no host group is in
                        // m_NodesSet yet is not counted.
                        if (hostGroup != null)
                        {
                            KmProject currProj = hostGroup.Project;
                            if (hostGroup != null)
                                currProj = hostGroup.Project;
                            // The first project found becomes the source. Later nodes from another
                            // project only produce a debug warning and stay in the set.
                            if (m_SourceProject is null)
                            {
                                m_SourceProject = currProj;
                            }
                            else if (currProj != m_SourceProject)
                            {
                                KmUtil.DbgWarnMsg("Warning! CutCopy nodes have different source projects.");
                            }

                            // Checks run in the order group, metaobject, view, so a node matching
                            // none of them is added but counted nowhere.
                            if (isGroup)
                                m_NodesSet_GroupsCount++;
                            else if (true == KmNodeInfo.IsMetaObject(nodeInfo))
                                m_NodesSet_MetaObjectsCount++;
                            else if (true == KmNodeInfo.IsView(nodeInfo))
                                m_NodesSet_ViewsCount++;
                        }
                        #endregion [ Сбор информации для завершения операции ]
                    }
                }
            }
        }


        /// <summary>Очистка перечня на основании группы</summary>
        public void RemoveNodes(MultipleNodesOperationInfo nodesForRemoveInfo)
        {
            // Nothing happens when either set is missing or empty.
            if (nodesForRemoveInfo is null || nodesForRemoveInfo.m_NodesSet is null || 0 == nodesForRemoveInfo.m_NodesSet.Count)
                return;
            if (this.m_NodesSet is null || 0 == this.m_NodesSet.Count)
                return;

            // Ordinary nodes are indexed as type mapped to a set of IDs, so a match needs both the
            // same type and the same ID.
            Dictionary<KmNodeInfo.KmNodeType, HashSet<McObjectId>> nodesIDsByTypeSetMap = new Dictionary<KmNodeInfo.KmNodeType, HashSet<McObjectId>>();
            // Group references are keyed by NodeID and mapped to their context group IDs, because
            // the same reference ID can appear under several contexts.
            Dictionary<McObjectId, HashSet<McObjectId>> groupRefNodeIDsByContextIDsSetMap = new Dictionary<McObjectId, HashSet<McObjectId>>();

            // Entries that are null, have a null ID or have an undefined type are ignored, and the
            // same filters apply to this instance's entries below.
            foreach (KmNodeInfo ni in nodesForRemoveInfo.m_NodesSet)
            {
                if (ni is null) continue;
                if (ni.NodeID.IsNull) continue;
                if (KmNodeInfo.KmNodeType.kUndef == ni.NodeType) continue;


                if (KmNodeInfo.KmNodeType.kGroupRef == ni.NodeType)
                {
                    // A group reference without a context cannot be matched and is ignored.
                    if (ni.GroupRef_ContextGroupID.IsNull)
                        continue;
                    if (!groupRefNodeIDsByContextIDsSetMap.ContainsKey(ni.NodeID))
                    {
                        groupRefNodeIDsByContextIDsSetMap[ni.NodeID] = new HashSet<McObjectId>();
                    }
                    groupRefNodeIDsByContextIDsSetMap[ni.NodeID].Add(ni.GroupRef_ContextGroupID);
                }
                else
                {
                    if (!nodesIDsByTypeSetMap.ContainsKey(ni.NodeType))
                    {
                        nodesIDsByTypeSetMap[ni.NodeType] = new HashSet<McObjectId>();
                    }
                    nodesIDsByTypeSetMap[ni.NodeType].Add(ni.NodeID);
                }
            }

            // Matches are collected first because a HashSet cannot be modified while it is being
            // enumerated.
            List<KmNodeInfo> removeNodes = new List<KmNodeInfo>();
            foreach (KmNodeInfo ni in this.m_NodesSet)
            {
                if (ni is null) continue;
                if (ni.NodeID.IsNull) continue;
                if (KmNodeInfo.KmNodeType.kUndef == ni.NodeType) continue;

                if (KmNodeInfo.KmNodeType.kGroupRef == ni.NodeType)
                {
                    if (ni.GroupRef_ContextGroupID.IsNull)
                        continue;
                    // Both the ID and the context must match. If the other instance holds
                    // reference A under C1 and this one holds A under C1 and A under C2, only the
                    // C1 entry is removed.
                    if (groupRefNodeIDsByContextIDsSetMap.ContainsKey(ni.NodeID) && groupRefNodeIDsByContextIDsSetMap[ni.NodeID].Contains(ni.GroupRef_ContextGroupID))
                    {
                        removeNodes.Add(ni);
                    }
                }
                else if (nodesIDsByTypeSetMap.ContainsKey(ni.NodeType) && nodesIDsByTypeSetMap[ni.NodeType].Contains(ni.NodeID))
                {
                    removeNodes.Add(ni);
                }
            }
            if (0==removeNodes.Count)
                return;

            // Counters are decremented per matched entry using the same group, metaobject, view
            // order as when adding, so m_GroupsIDSet and the counts follow m_NodesSet.
            foreach (KmNodeInfo ni in removeNodes)
            {
                if (ni is null) continue;

                this.m_NodesSet.Remove(ni);
                if (KmNodeInfo.IsGroup(ni))
                {
                    this.m_GroupsIDSet.Remove(ni.NodeID);
                    this.m_NodesSet_GroupsCount -= 1;
                }
                else if (KmNodeInfo.IsMetaObject(ni))
                    this.m_NodesSet_MetaObjectsCount -= 1;
                else if(KmNodeInfo.IsView(ni))
                    this.m_NodesSet_ViewsCount -= 1;
            }
        }
    }
    //================================================
}
