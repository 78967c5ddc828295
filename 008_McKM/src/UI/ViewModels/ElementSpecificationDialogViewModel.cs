/*
 * Dialog view model that shows the sections of an RfElsSpecSetup as a list sorted by Order, each
 * with its subtype nodes, plus toolbar commands for delete, add, move up and move down. Add,
 * delete, move and drop first change the data model (section order, subtype order, section
 * membership), then call _UpdateElSpecSections. That method reconciles the view-model tree with
 * the model: sections are keyed by SecID and reused, created or removed, and a new placeholder row
 * is appended, which the code treats as the last item of the sorted view. Target orders are
 * computed from neighbouring items in the sorted views. When a subtype changes section, its keys
 * are saved so it can be selected again after the refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.ViewModels
{
    public class ElementSpecificationDialogViewModel : ViewModelBase
    {
        // Основные элементы - разделы
        ObservableCollection<ElSpecBaseNodeViewModel> m_ElSpecNodeColl = new ObservableCollection<ElSpecBaseNodeViewModel>();
        /// <summary>
        /// Sorted by Order ascending. Index arithmetic in add and move assumes the placeholder is
        /// the last item of this view.
        /// </summary>
        ListCollectionView m_ElSpecNodeCollView;

        private RfElsSpecSetup m_SpecSetup;
        RfSpecificationTypes m_SpecTypes;
        /// <summary>
        /// SecID to section node. This lets a refresh reuse existing nodes instead of rebuilding
        /// them.
        /// </summary>
        Dictionary<string, ElSpecSectionViewModel> m_IDToSectionNodeDict = new Dictionary<string, ElSpecSectionViewModel>();

        private const string HELP_ID = "MCS_HELP_ELEM_SPEC_SETTINGS_DIALOG";
        private string TITLE = Resources.Strings.ElementsSpecSettings;
        protected List<ICommand> m_TopToolbarCommands = new List<ICommand>();
        protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
        // DeleteCommand разделен на самостоятельный объект, потому что нужно обновление его состояния.
        ICommandItem m_DeleteCommand;

        public ElementSpecificationDialogViewModel(RfElsSpecSetup specSetup, RfSpecificationTypes specTypes, KmGroup group)
        {
            if (group != null)
            {
                // With a group, the title becomes the group name and designation, followed by the
                // standard title.
                TITLE = $"{group.Name} {group.Designation} - {TITLE}";
            }

            m_SpecSetup = specSetup;
            m_SpecTypes = specTypes;

            m_DeleteCommand = new ElSpecCommandDeleteSelectedNodes();
            m_TopToolbarCommands.Add(m_DeleteCommand);
            m_TopToolbarCommands.Add(new ElSpecCommandAddNewNode());
            // RaiseCmdsCanExecute skips this null entry.
            m_TopToolbarCommands.Add(null);
            m_TopToolbarCommands.Add(new ElSpecCommandMoveNodeUp());
            m_TopToolbarCommands.Add(new ElSpecCommandMoveNodeDown());

            m_LeftBottomToolbar_Commands.Add(new HelpCommand(HELP_ID));

            
            m_ElSpecNodeCollView = CollectionViewSource.GetDefaultView(m_ElSpecNodeColl) as ListCollectionView;
            if (m_ElSpecNodeCollView != null)
            {
                m_ElSpecNodeCollView.SortDescriptions.Add(new System.ComponentModel.SortDescription
                                                          ("Order", System.ComponentModel.ListSortDirection.Ascending));
            }

            // Builds the initial tree, including the placeholder row.
            _UpdateElSpecSections();
        }

        public ListCollectionView ElSpecNodeCollView
        {
            get { return m_ElSpecNodeCollView; }
        }

        ElSpecBaseNodeViewModel m_SelectedNode = null;
        public ElSpecBaseNodeViewModel SelectedNode
        {
            get
            {
                return m_SelectedNode;
            }
            set
            {
                if (m_SelectedNode != value)
                {
                    m_SelectedNode = value;

                    // Command availability is re-evaluated before the change notification, so
                    // delete and move follow the new selection.
                    RaiseCmdsCanExecute();

                    NotifyPropertyChanged(() => SelectedNode);
                }
            }
        }

        public IEnumerable<ICommand> TopToolbarCommands
        {
            get { return m_TopToolbarCommands; }
        }

        public ICommandItem DeleteCommand
        {
            get { return m_DeleteCommand; }
        }

        public IEnumerable<ICommand> LeftBottomToolbar_Commands
        {
            get { return m_LeftBottomToolbar_Commands; }
        }

        public string HelpID
        {
            get { return HELP_ID; }
        }

        public string Title
        {
            get { return TITLE != null ? TITLE : String.Empty; }
        }

        public void AddNode(bool afterSelectedNode)
        {
            int iOrder = 1;

            // More than one item means at least one section besides the placeholder. The item at
            // Count-2 is then the last real section. Example: sections with orders 1, 2 and 3 plus
            // the placeholder give Count 4, and the item at index 2 has order 3, so the new
            // section gets order 4.
            if (ElSpecNodeCollView.Count > 1)
            {
                ElSpecBaseNodeViewModel nodeVM = ElSpecNodeCollView.GetItemAt(ElSpecNodeCollView.Count - 2) as ElSpecBaseNodeViewModel;
                if (nodeVM == null)
                    return;

                if (afterSelectedNode)
                {
                    if (SelectedNode != null)
                    {
                        // With a subtype selected, the new section goes after that subtype's
                        // section. Example: a subtype in the section with order 2 gives order 3.
                        // With nothing selected, the order stays 1.
                        iOrder = SelectedNode.Parent != null ? SelectedNode.Parent.Order + 1 : SelectedNode.Order + 1;
                    }
                }
                else
                {
                    iOrder = nodeVM.Order + 1;
                }
            }

            // The model creates the section at this order. The refresh below then creates its
            // node.
            m_SpecSetup.InsertElsSection("Группа", iOrder);

            _UpdateElSpecSections();
        }

        public void DeleteSelectedNode()
        {
            if (SelectedNode != null)
            {
                DeleteNode(SelectedNode);
            }
        }

        /// <summary>
        /// Only a section changes the data model. For any other node type the call only refreshes
        /// the tree.
        /// </summary>
        public void DeleteNode(ElSpecBaseNodeViewModel nodeVM)
        {
            ElSpecSectionViewModel elsNodeVM = nodeVM as ElSpecSectionViewModel;
            if (elsNodeVM != null)
            {
                // Удалить из модели
                m_SpecSetup.RemoveElsSection(elsNodeVM.SecID);
            }

            // Обновляем модель представления
            _UpdateElSpecSections();
        }

        #region Перемещение узла для разделов и типов элементов
        public enum eMoveDirection
        {
            eMoveUp,
            eMoveDown
        }

        /// <summary>
        /// Moves the selected node one step in its own sorted view. A section moves within the
        /// dialog's list and a subtype within its section's view. The placeholder has neither, so
        /// it returns at the null check.
        /// </summary>
        public void MoveSelectedNode(eMoveDirection moveDir)
        {
            if (SelectedNode == null)
                return;

            ListCollectionView listView = null;

            // Если это раздел, берем все доступные разделы
            if (SelectedNode is ElSpecSectionViewModel)
            {
                listView = ElSpecNodeCollView;
            }
            // Если это экземпляр элемента, берем все типы элемента из этого раздела
            ElSpecSubtypeViewModel specTypeNodeVM = SelectedNode as ElSpecSubtypeViewModel;
            if (specTypeNodeVM != null)
            {
                ElSpecSectionViewModel elsNodeVM = specTypeNodeVM.Parent as ElSpecSectionViewModel;
                if (elsNodeVM == null)
                    return;
                listView = elsNodeVM.ElSpecSubtypesCollView;
            }

            if (listView == null)
                return;

            // The index comes from the sorted view, so the step goes to the visual neighbour, not
            // the neighbour in the underlying collection.
            int index = listView.IndexOf(SelectedNode);
            if (eMoveDirection.eMoveUp == moveDir)
            {
                index--;
            }
            else
            {
                index++;
            }

            // Stepping past either end: a section does not move, but the tree still refreshes. A
            // subtype moves into the adjacent section instead.
            if (index < 0 || index >= listView.Count)
            {
                // Перемещение экземпляра элемента из одного раздела в другой
                if (specTypeNodeVM != null)
                {
                    // Находим раздел к коорому относится переносимый тип элемента
                    int iParentIndex = ElSpecNodeCollView.IndexOf(specTypeNodeVM.Parent);
                    if (eMoveDirection.eMoveUp == moveDir)
                    {
                        iParentIndex--;
                    }
                    else
                    {
                        iParentIndex++;
                    }

                    // Leaves out the trailing placeholder. Example: three sections plus the
                    // placeholder give Count 4, so valid section indexes are 0 to 2.
                    int nTotalCount = ElSpecNodeCollView.Count - 1; // Не учитываем ElSpecNewNodeViewModel
                    if (iParentIndex < 0 || iParentIndex >= nTotalCount)
                        return;

                    ElSpecSectionViewModel parentNodeVM = ElSpecNodeCollView.GetItemAt(iParentIndex) as ElSpecSectionViewModel;
                    if (parentNodeVM == null)
                        return;

                    // An empty target section receives the subtype at order 1.
                    int iNewOrder = 1;

                    if (parentNodeVM.ElSpecSubtypesCollView.Count != 0)
                    {
                        //Если это перемещение ВВЕРХ, нужно узнать Order последнего типа элемента из предыдущей группы
                        if (eMoveDirection.eMoveUp == moveDir)
                        {
                            ElSpecBaseNodeViewModel lastSpecTypeNodeVM = parentNodeVM.ElSpecSubtypesCollView.GetItemAt(parentNodeVM.ElSpecSubtypesCollView.Count - 1) as ElSpecBaseNodeViewModel;
                            if (lastSpecTypeNodeVM == null)
                                return;

                            // Moving up appends after the previous section's last subtype.
                            // Example: a last order of 5 gives 6.
                            iNewOrder = lastSpecTypeNodeVM.Order + 1;
                        }
                        // Если это перемещение ВНИЗ, нужно узнать Order первого типа элемента из следующей группы
                        else
                        {
                            ElSpecBaseNodeViewModel firstSpecTypeNodeVM = parentNodeVM.ElSpecSubtypesCollView.GetItemAt(0) as ElSpecBaseNodeViewModel;
                            if (firstSpecTypeNodeVM == null)
                                return;

                            // Moving down takes the first subtype's order in the next section.
                            iNewOrder = firstSpecTypeNodeVM.Order;
                        }
                    } 

                    MoveSubtypeToAnotherSection(specTypeNodeVM, iParentIndex, iNewOrder);
                }

                _UpdateElSpecSections();
                return;
            }

            // Перемещение элемента в коллекции
            ElSpecBaseNodeViewModel specTypeVM = listView.GetItemAt(index) as ElSpecBaseNodeViewModel;
            // A section moving down onto the placeholder stops here without changing anything.
            if (specTypeVM is ElSpecNewNodeViewModel)
                return;

            int order = specTypeVM.Order;
            if (eMoveDirection.eMoveDown == moveDir)
                order++;
            MoveNode(SelectedNode, order);

            _UpdateElSpecSections();
        }
        #endregion

        /// <summary>
        /// Resolves the drop target to a section: either the dropped-on section or the section of
        /// the dropped-on subtype. The placeholder is rejected as source or target. A dragged
        /// section goes right after the target section's order. A dragged subtype is re-ordered
        /// within its own section, or moved into the target section.
        /// </summary>
        public void DropNode(ElSpecBaseNodeViewModel destNodeVM, ElSpecBaseNodeViewModel draggedNodeVM)
        {
            if (destNodeVM is ElSpecNewNodeViewModel || draggedNodeVM is ElSpecNewNodeViewModel)
                return;

            // Получаем раздел 
            // destNodeVM может быть экземпляр типа может быть raздел
            ElSpecSectionViewModel elsNodeVM = null;
            if (destNodeVM is ElSpecSubtypeViewModel)
            {
                elsNodeVM = destNodeVM.Parent as ElSpecSectionViewModel;
            }
            else if (destNodeVM is ElSpecSectionViewModel)
            {
                elsNodeVM = destNodeVM as ElSpecSectionViewModel;
            }

            if (elsNodeVM == null)
                return;

            // Перетаскивание раздела
            ElSpecSectionViewModel draggedElsNodeVM = draggedNodeVM as ElSpecSectionViewModel;
            if (draggedElsNodeVM != null)
            {
                MoveNode(draggedElsNodeVM, elsNodeVM.Order + 1);
            }

            // Перетаскивание экземпляра элемента
            ElSpecSubtypeViewModel draggedElSpecSubtypeVM = draggedNodeVM as ElSpecSubtypeViewModel;
            if (draggedElSpecSubtypeVM != null)
            {
                ElSpecSectionViewModel parentElsNodeVM = draggedElSpecSubtypeVM.Parent as ElSpecSectionViewModel;
                if (parentElsNodeVM == null)
                    return;

                // Есть разница, если перетаскивать в пределах одного раздела или нет
                // Если в пределах раздела, то список можно упорядочивать
                if (parentElsNodeVM.SecID == elsNodeVM.SecID)
                {
                    if (destNodeVM is ElSpecSectionViewModel)
                    {
                        // Если перетаскиваем тип элемента на его же раздел, ставим его в конец раздела
                        ElSpecBaseNodeViewModel lastSpecTypeNodeVM = elsNodeVM.ElSpecSubtypesCollView.GetItemAt(elsNodeVM.ElSpecSubtypesCollView.Count - 1) as ElSpecBaseNodeViewModel;
                        if (lastSpecTypeNodeVM == null)
                            return;

                        MoveNode(draggedNodeVM, lastSpecTypeNodeVM.Order + 1);
                    }
                    else if (destNodeVM is ElSpecSubtypeViewModel)
                    {
                        MoveNode(draggedNodeVM, destNodeVM.Order + 1);
                    }
                }
                // В противном случае нужно перемещать тип в другой раздел
                else
                {
                    // Index in the sorted dialog view. MoveSubtypeToAnotherSection resolves the
                    // target section from this view by the same index.
                    int iNewSecIndex = ElSpecNodeCollView.IndexOf(elsNodeVM);

                    if (destNodeVM is ElSpecSectionViewModel)
                    {
                        int iNewOrder = 1;

                        //Если целевой раздел пустой, то можно вставлять в новый раздел под номером 1
                        if (elsNodeVM.ElSpecSubtypesCollView.Count != 0)
                        {
                            ElSpecBaseNodeViewModel lastSpecTypeNodeVM = elsNodeVM.ElSpecSubtypesCollView.GetItemAt(elsNodeVM.ElSpecSubtypesCollView.Count - 1) as ElSpecBaseNodeViewModel;
                            if (lastSpecTypeNodeVM == null)
                                return;

                            iNewOrder = lastSpecTypeNodeVM.Order + 1;
                        }

                        MoveSubtypeToAnotherSection(draggedElSpecSubtypeVM, iNewSecIndex, iNewOrder);
                    }
                    else if (destNodeVM is ElSpecSubtypeViewModel)
                    {
                        // -1 when the target subtype is not in the target section's view.
                        int iNewChindIndex = elsNodeVM.ElSpecSubtypesCollView.IndexOf(destNodeVM);

                        if (iNewChindIndex < 0)
                            return;

                        ElSpecSubtypeViewModel existingSpecTypeVM = elsNodeVM.ElSpecSubtypesCollView.GetItemAt(iNewChindIndex) as ElSpecSubtypeViewModel;
                        if (existingSpecTypeVM == null)
                            return;

                        // The moved subtype lands right after the subtype it was dropped on.
                        MoveSubtypeToAnotherSection(draggedElSpecSubtypeVM, iNewSecIndex, existingSpecTypeVM.Order + 1);
                    }
                }
            }

            _UpdateElSpecSections();
        }

        /// <summary>
        /// Changes the data model only. It returns null when no section has this ID, and the caller
        /// then keeps its old name.
        /// </summary>
        public RfElsSpecSetup.Section RenameSection(string SecID, string newName)
        {
            RfElsSpecSetup.Section foundElsSec = m_SpecSetup.GetSection(SecID);
            if (foundElsSec == null)
                return null;

            // Переименовываем
            foundElsSec.m_sName = newName;
            return foundElsSec;
        }

        #region Private methodes
        /// <summary>
        /// Reconciles the section nodes with the model. Sections marked Removed are skipped. A
        /// known SecID reuses its node and calls Update on it, which also reconciles its subtypes.
        /// An unknown SecID gets a new node. Nodes left in the snapshot are removed, and the
        /// previous placeholder is among them because it never matches a section.
        /// </summary>
        private void _UpdateElSpecSections()
        {
            HashSet<ElSpecBaseNodeViewModel> oldElSectionsHash = new HashSet<ElSpecBaseNodeViewModel>();
            foreach (ElSpecBaseNodeViewModel oldNode in m_ElSpecNodeColl)
            {
                oldElSectionsHash.Add(oldNode);
            }

            if (m_SpecSetup != null)
            {
                foreach (RfElsSpecSetup.Section elsSec in m_SpecSetup.SectionsArr)
                {
                    if (elsSec.Removed)
                        continue;

                    string SecId = elsSec.SecID;
                    ElSpecSectionViewModel foundElsNodeVM = null;
                    // The dictionary lets a section node, with its expansion and selection state,
                    // survive a refresh.
                    if (m_IDToSectionNodeDict.ContainsKey(SecId))
                    {
                        foundElsNodeVM = m_IDToSectionNodeDict[SecId];
                    }

                    if (foundElsNodeVM == null)
                    {
                        foundElsNodeVM = new ElSpecSectionViewModel(this, elsSec, m_SpecTypes);

                        m_ElSpecNodeColl.Add(foundElsNodeVM);
                        m_IDToSectionNodeDict.Add(SecId, foundElsNodeVM);
                    }
                    else
                    {
                        foundElsNodeVM.Update(elsSec, m_SpecTypes);
                        // Если нашли в колекции, убираем из hash, удаленных узлов
                        // hash содержит только узлы, кторые есть в моделе представления но нет в модели данных
                        if (oldElSectionsHash.Contains(foundElsNodeVM))
                            oldElSectionsHash.Remove(foundElsNodeVM);
                    }
                }
            }

            // Удаляем узлы , которых нет больше в модели
            foreach (ElSpecBaseNodeViewModel oldNodeToDel in oldElSectionsHash)
            {
                // Removed from both the collection and the SecID dictionary, so a later section
                // with the same ID gets a fresh node.
                m_ElSpecNodeColl.Remove(oldNodeToDel);

                ElSpecSectionViewModel elsNodeVM = oldNodeToDel as ElSpecSectionViewModel;
                if (elsNodeVM != null)
                {
                    string SecId = elsNodeVM.SecID;
                    if (m_IDToSectionNodeDict.ContainsKey(SecId))
                    {
                        m_IDToSectionNodeDict.Remove(SecId);
                    }
                }
            }

            // The placeholder is added only after all sections, so it ends up in the collection
            // after them.
            m_ElSpecNodeColl.Add(new ElSpecNewNodeViewModel());

            // Reselection must run after the new subtype nodes exist in their sections'
            // dictionaries.
            TryReselectSavedNode();

            RaiseCmdsCanExecute();
        }

        /// <summary>
        /// Writes the new order to the data model only. Every caller refreshes the tree afterwards.
        /// For a subtype, the reference is found through its current parent section.
        /// </summary>
        void MoveNode(ElSpecBaseNodeViewModel movedNodeVM, int iNewOrder)
        {
            if (movedNodeVM == null)
                return;

            ElSpecSectionViewModel sectionVM = movedNodeVM as ElSpecSectionViewModel;
            if (sectionVM != null)
            {
                m_SpecSetup.GetSection(sectionVM.SecID).SetOrder(iNewOrder);
            }

            ElSpecSubtypeViewModel subtypeVM = movedNodeVM as ElSpecSubtypeViewModel;
            if (subtypeVM != null)
            {
                ElSpecSectionViewModel parentVM = subtypeVM.Parent as ElSpecSectionViewModel;
                if (parentVM == null)
                    return;

                RfElsSpecSetup.Section elSection = m_SpecSetup.GetSection(parentVM.SecID);
                RfElsSpecSetup.SubtypeReference elSubtypeRef = GetSubtypeRefFromSection(elSection, subtypeVM);
                if (elSubtypeRef == null)
                    return;

                elSubtypeRef.SetOrder(iNewOrder);
            }
        }

        /// <summary>
        /// Переносит тип элемнта  в другой раздел
        /// </summary>
        /// <param name="specTypeNodeVM"></param>
        /// <param name="newSectionIndex"></param>
        /// <param name="newOrderIndex"></param>
        void MoveSubtypeToAnotherSection(ElSpecSubtypeViewModel specTypeNodeVM, int newSectionIndex, int newOrderIndex)
        {
            // Раздел из которого переносим
            ElSpecSectionViewModel elsNodeVMFrom = specTypeNodeVM.Parent as ElSpecSectionViewModel;
            // Returns without change if the source section or the target section at
            // newSectionIndex cannot be resolved.
            if (elsNodeVMFrom == null)
                return;

            // Раздел в который переносим
            ElSpecSectionViewModel elsNodeVMTo = ElSpecNodeCollView.GetItemAt(newSectionIndex) as ElSpecSectionViewModel;
            if (elsNodeVMTo == null)
                return;

            // Получаем элемент модели не представления
            RfElsSpecSetup.Section elsSectionFrom = m_SpecSetup.GetSection(elsNodeVMFrom.SecID);
            RfElsSpecSetup.SubtypeReference elsSubtypeRef = GetSubtypeRefFromSection(elsSectionFrom, specTypeNodeVM);
            if (elsSubtypeRef == null)
                return;

            // The order is set only after the reference has been re-parented. When SetSectionRef
            // fails, nothing else changes and the selection is not saved.
            RfElsSpecSetup.Section elsSectionTo = m_SpecSetup.GetSection(elsNodeVMTo.SecID);
            // Перемещаем в конец раздела и сортируем
            if (elsSubtypeRef.SetSectionRef(elsSectionTo))
            {
                elsSubtypeRef.SetOrder(newOrderIndex);
            }
            else
            {
                return ;
            }

            // Разворачиваем раздел, в который перенесли
            elsNodeVMTo.IsExpanded = true;

            // Stores the destination section's ID, since the subtype's current parent node is
            // about to be replaced in the refresh.
            SaveSelectedNode(elsNodeVMTo.SecID);
        }

        RfElsSpecSetup.SubtypeReference GetSubtypeRefFromSection(RfElsSpecSetup.Section sect, ElSpecSubtypeViewModel specTypeNodeVM)
        {
            // The reference is found through the setup's type reference for the node's TypeRef,
            // then by SubtypeRef. It returns null when the type is not known.
            RfElsSpecSetup.TypeReference elsTypeRef = m_SpecSetup.GetTypeReference(specTypeNodeVM.TypeRef);
            if (elsTypeRef == null)
                return null;

            // Находим требуему  ссылку на экземпляр типа элемента
            return elsTypeRef.GetSubtypeReference(specTypeNodeVM.SubtypeRef);
        }

        /// <summary>
        /// Only entries that are CommandItem instances get a CanExecuteChanged notification. Null
        /// entries are skipped.
        /// </summary>
        private void RaiseCmdsCanExecute()
        {
            if (m_TopToolbarCommands != null)
            {
                foreach (ICommand command in m_TopToolbarCommands)
                {
                    if (command != null)
                    {
                        CommandItem commandItem = command as CommandItem;
                        if (commandItem != null)
                        {
                            commandItem.RaiseCanExecuteChanged();
                        }
                    }
                }
            }
        }

        private enum eNodeType
        {
            eNone,
            eSection,
            eSubtype,
            eNewNode
        }
        /// <summary>
        /// Pending reselection state: written by SaveSelectedNode, read and cleared by
        /// TryReselectSavedNode.
        /// </summary>
        private eNodeType m_SavedNodeType = eNodeType.eNone;
        string m_NewSelection_SectionID = string.Empty;
        string m_NewSelection_TypeRef = string.Empty;
        string m_NewSelection_SubtypeRef = string.Empty;

        /// <summary>
        /// For a selected section it records that section's own ID and ignores newSectionID. For a
        /// subtype it records the destination section and both reference keys.
        /// </summary>
        private void SaveSelectedNode(string newSectionID)
        {
            if (SelectedNode == null)
                return;

            var secNode = SelectedNode as ElSpecSectionViewModel;
            if (secNode != null)
            {
                m_SavedNodeType = eNodeType.eSection;
                m_NewSelection_SectionID = secNode.SecID;
            }

            var subtypeNode = SelectedNode as ElSpecSubtypeViewModel;
            if (subtypeNode != null)
            {
                m_SavedNodeType = eNodeType.eSubtype;
                m_NewSelection_SectionID = newSectionID;
                m_NewSelection_SubtypeRef = subtypeNode.SubtypeRef;
                m_NewSelection_TypeRef = subtypeNode.TypeRef;
            }
        }

        private void TryReselectSavedNode()
        {
            // Only a saved subtype is acted on. Any other kind returns early and leaves the saved
            // fields as they are.
            if (m_SavedNodeType == eNodeType.eSubtype)
            {
                ElSpecSectionViewModel destSection;
                if (m_IDToSectionNodeDict.TryGetValue(m_NewSelection_SectionID, out destSection))
                {
                    Dictionary<string, ElSpecSubtypeViewModel> destTypeDict;

                    if (destSection.TypeRefToSubtypeDict.TryGetValue(m_NewSelection_TypeRef, out destTypeDict))
                    {
                        ElSpecSubtypeViewModel destType;
                        if (destTypeDict.TryGetValue(m_NewSelection_SubtypeRef, out destType))
                        {
                            // Goes through the three dictionaries: section by ID, then TypeRef,
                            // then SubtypeRef. It selects the rebuilt node only if all three
                            // lookups succeed.
                            destType.IsSelected = true;
                        }
                    }
                }
            }
            else
                return;

            // The state is cleared after every subtype attempt, whether or not the node was found,
            // so a later refresh does not select it again.
            m_SavedNodeType = eNodeType.eNone;
            m_NewSelection_SectionID = string.Empty;
            m_NewSelection_TypeRef = string.Empty;
            m_NewSelection_SubtypeRef = string.Empty;
        }

        #endregion
    }
}
