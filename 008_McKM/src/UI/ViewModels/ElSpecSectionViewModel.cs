/*
 * Section node of the specification tree, owning the subtype nodes listed under it. The
 * constructor and Update both call _Update. That method first syncs the name, built-in flag and
 * order from the data section. It then reconciles the child collection with the section's checked
 * subtype references, using a TypeRef/SubtypeRef dictionary to reuse existing nodes, create
 * missing ones and drop stale ones. Finally it rebuilds the path lines. Child order on screen
 * comes from a sorted default view, and a rename is written through the parent dialog into the
 * data model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Pelvira.Wpf.ViewModels;
using System.ComponentModel;
using Pelvira.Wpf.Controls;

namespace McKM.UI.ViewModels
{
    public class ElSpecSectionViewModel : ElSpecBaseNodeViewModel
    {
        /// <summary>
        /// Owner dialog, used to write renames into the data model and to re-sort this node in the
        /// dialog's list.
        /// </summary>
        private ElementSpecificationDialogViewModel m_ParentDialogVM;
        private bool m_IsBuiltIn;

        /// <summary>
        /// Only subtype nodes are added here by the shown code. _Update iterates the collection as
        /// ElSpecSubtypeViewModel.
        /// </summary>
        private ObservableCollection<ElSpecBaseNodeViewModel> m_ElSpecNodeColl = new ObservableCollection<ElSpecBaseNodeViewModel>();
        /// <summary>
        /// Default view of the children, sorted by Order ascending. The dialog's move and drop
        /// logic works with indexes in this view, not in the underlying collection.
        /// </summary>
        private ListCollectionView m_ElSpecSubtypesCollView;


        /// <summary>
        /// Two-level index: the outer key is the TypeRef of the reference's parent type, the inner
        /// key is the SubtypeRef. Example: references (T1,S1), (T1,S2) and (T2,S1) give
        /// {T1:{S1,S2}, T2:{S1}}. Inner dictionaries emptied by removals are left in place.
        /// </summary>
        private Dictionary<string, Dictionary<string, ElSpecSubtypeViewModel>> m_TypeRefToSubtypeDict = new Dictionary<string, Dictionary<string, ElSpecSubtypeViewModel>>();
        private string m_SecID;
        protected bool m_IsExpanded;

        public ElSpecSectionViewModel(ElementSpecificationDialogViewModel dialogVM, RfElsSpecSetup.Section section,
                                      RfSpecificationTypes specTypes)
        {
            m_ParentDialogVM = dialogVM;

            // Fields are set directly, without notifications. Because m_LocalName already equals
            // the section name, the LocalName assignment in UpdateProperties then finds no change
            // and skips the rename call. With a null section the fields stay at their defaults.
            if (section != null)
            {
                m_SecID = section.SecID;
                m_LocalName = section.m_sName;
                m_IsBuiltIn = section.IsBuiltin;
                m_Order = section.Order;
            }

            m_ElSpecSubtypesCollView = CollectionViewSource.GetDefaultView(m_ElSpecNodeColl) as ListCollectionView;
            if (m_ElSpecSubtypesCollView != null)
            {
                m_ElSpecSubtypesCollView.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
            }

            // Passes false because the new node is not yet in the dialog's collection, so there is
            // nothing to re-sort.
            _Update(section, specTypes, false);
        }

        public ElementSpecificationDialogViewModel ParentDialogViewModel
        {
            get { return m_ParentDialogVM; }
        }

        #region Public Properties
        public override string LocalName
        {
            get
            { return m_LocalName != null ? m_LocalName : String.Empty; }
            // When a name already exists, the new name goes to the data model via RenameSection,
            // and the field takes the name the model stored. If no section matches SecID, the
            // field keeps its old value, but the notification still fires, so bound UI reads the
            // old name back.
            set
            {
                if (!string.Equals(m_LocalName, value))
                {
                    // Имя секции может быть равным null
                    if (m_LocalName != null)
                    {
                        RfElsSpecSetup.Section foundSec = ParentDialogViewModel.RenameSection(SecID, value);
                        if (foundSec != null)
                            m_LocalName = foundSec.m_sName;
                    }
                    else
                    {
                        m_LocalName = value;
                    }

                    // Во всех случиях нотифуцируем
                    NotifyPropertyChanged(() => LocalName);
                }
            }
        }

        /// <summary>
        /// Показывает можно ли удалять раздел
        /// </summary>
        public override bool CanItBeDeleted
        {
            // Built-in sections cannot be deleted. All others can.
            get { return !m_IsBuiltIn; }
        }

        public string SecID
        {
            // Empty for a section built from null data. The dialog keys its section dictionary by
            // this value.
            get { return m_SecID != null ? m_SecID : String.Empty; }
        }

        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    NotifyPropertyChanged(() => IsExpanded);
                }
            }
        }

        public ObservableCollection<ElSpecBaseNodeViewModel> ElSpecNodes
        {
            get { return m_ElSpecNodeColl; }
        }

        public ListCollectionView ElSpecSubtypesCollView
        {
            get
            { 
                return m_ElSpecSubtypesCollView; 
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Read by the dialog to find a subtype node again by its keys after a refresh.
        /// </summary>
        public Dictionary<string, Dictionary<string, ElSpecSubtypeViewModel>> TypeRefToSubtypeDict
        {
            get { return m_TypeRefToSubtypeDict; }
        }

        /// <summary>
        /// Фиксирует изменение раздела в ElementSpecificationDialogViewModel.ElSpecNodeCollView,
        /// чтобы представление заново применило сортировку.
        /// Вызывать только после изменения данных этого раздела.
        /// </summary>
        public override void CommitEdit()
        {
            if (ParentDialogViewModel != null &&
                ParentDialogViewModel.ElSpecNodeCollView != null)
            {
                // EditItem opens an edit on this item and CommitEdit closes it, which lets the
                // sorted view place the item by its current Order.
                ParentDialogViewModel.ElSpecNodeCollView.EditItem(this);
                ParentDialogViewModel.ElSpecNodeCollView.CommitEdit();
            }
        }

        /// <summary>
        /// Refresh entry used by the dialog. Passing true lets an order change re-sort this section
        /// in the dialog's list.
        /// </summary>
        public void Update(RfElsSpecSetup.Section section, RfSpecificationTypes specTypes)
        {
            _Update(section, specTypes, true);
        }
        #endregion

        #region Private methods
        void _Update(RfElsSpecSetup.Section section, RfSpecificationTypes specTypes, bool bCallCommitEdit)
        {
            // Обновляем свойства
            UpdateProperties(section, bCallCommitEdit);

            // Snapshot of the current children. Each child found again in the data is taken out,
            // so whatever remains afterwards is stale. Example: children {A,B} and checked
            // references now for B and C: B is updated, C is created, A stays in the set and is
            // removed.
            HashSet<ElSpecSubtypeViewModel> oldSubtypeNodesHash = new HashSet<ElSpecSubtypeViewModel>();
            foreach (ElSpecSubtypeViewModel oldNode in m_ElSpecNodeColl)
            {
                oldSubtypeNodesHash.Add(oldNode);
            }

            if (section != null)
            {
                // Получаем типы в  разделе
                foreach (RfElsSpecSetup.SubtypeReference subtypeRef in section.GetSubtypesRefs())
                {
                    // Unchecked references get no node, and a node that existed for one is left in
                    // the snapshot and removed below.
                    if (!subtypeRef.IsChecked)
                        continue;

                    string subtypeSubRef = subtypeRef.SubtypeRef;

                    ElSpecSubtypeViewModel foundTypeNodeVM = null;
                    Dictionary<string, ElSpecSubtypeViewModel> subRefDestDict;
                    // The lookup keys on the reference's parent TypeRef, while removal below uses
                    // the node's TypeRef. The two must agree for the dictionary entry to be
                    // cleared.
                    bool bFound = m_TypeRefToSubtypeDict.TryGetValue(subtypeRef.Parent.TypeRef, out subRefDestDict);
                    if (bFound)
                    {
                        if (subRefDestDict.ContainsKey(subtypeSubRef))
                        {
                            foundTypeNodeVM = subRefDestDict[subtypeSubRef];
                        }
                    }

                    if (foundTypeNodeVM == null)
                    {
                        // A new node goes into both the child collection and the index, under the
                        // same two keys.
                        foundTypeNodeVM = new ElSpecSubtypeViewModel(this, subtypeRef, specTypes);

                        m_ElSpecNodeColl.Add(foundTypeNodeVM);
                        if (bFound)
                        {
                            subRefDestDict.Add(subtypeSubRef, foundTypeNodeVM);
                        }
                        else
                        {
                            subRefDestDict = new Dictionary<string, ElSpecSubtypeViewModel>();
                            subRefDestDict.Add(subtypeSubRef, foundTypeNodeVM);
                            m_TypeRefToSubtypeDict.Add(subtypeRef.Parent.TypeRef, subRefDestDict);
                        }
                    }
                    else
                    {
                        // A reused node refreshes itself from the current reference and is spared
                        // from removal.
                        foundTypeNodeVM.Update(subtypeRef, specTypes);
                        if (oldSubtypeNodesHash.Contains(foundTypeNodeVM))
                            oldSubtypeNodesHash.Remove(foundTypeNodeVM);
                    }
                }
            }

            // Удовляем старые элементы в коллекции и словаре
            foreach (ElSpecSubtypeViewModel oldNodeToDel in oldSubtypeNodesHash)
            {
                // Removal is from the collection and the inner dictionary only. The outer TypeRef
                // entry stays, even when it becomes empty.
                m_ElSpecNodeColl.Remove(oldNodeToDel);

                string subtypeSubRef = oldNodeToDel.SubtypeRef;
                Dictionary<string, ElSpecSubtypeViewModel> subRefDestDict;
                if (m_TypeRefToSubtypeDict.TryGetValue(oldNodeToDel.TypeRef, out subRefDestDict))
                {
                    if (subRefDestDict.ContainsKey(subtypeSubRef))
                    {
                        subRefDestDict.Remove(subtypeSubRef);
                    }
                }
            }

            // Path lines are rebuilt after every reconcile, since children may have been added,
            // removed or re-ordered.
            UpdatePathLines();
        }

        /// <summary>
        /// A null section resets the properties to an empty name, not built-in, and order 0.
        /// </summary>
        void UpdateProperties(RfElsSpecSetup.Section section, bool bCanCommitEdit)
        {
            bool bOrderChanged = false;

            string sLocName = String.Empty;
            m_IsBuiltIn = false;
            int secOrder = 0;
            if (section != null)
            {
                sLocName = section.m_sName;

                m_IsBuiltIn = section.IsBuiltin;
                
                secOrder = section.Order;
            }

            // Устанавливаем свойства
            LocalName = sLocName;

            if (Order != secOrder)
            {
                Order = secOrder;
                bOrderChanged = true;
            }
            
            // Only an order change re-sorts the node in the dialog. A name change does not.
            if (bCanCommitEdit && bOrderChanged)
            {
                // Selectionchanged потом выделяет строку заново
                CommitEdit();
            }
        }

        public void UpdatePathLines()
        {
            IPathLinesUtils.BuildPathLines(this);
        }

        /// <summary>
        /// Returns the index of the last real child in the sorted view, skipping a trailing
        /// placeholder. Example: three items with the placeholder last gives 1. A single
        /// placeholder item stays at 0 because of the lastIndex &gt; 0 guard, and an empty view
        /// gives -1.
        /// </summary>
        public override int GetLastChildViewIndex()
        {
            if (m_ElSpecSubtypesCollView != null)
            {
                int lastIndex = m_ElSpecSubtypesCollView.Count - 1;

                // ElSpecNewNodeViewModel не отображается в списке
                if (lastIndex >= 0 && m_ElSpecSubtypesCollView.GetItemAt(lastIndex) is ElSpecNewNodeViewModel)
                {
                    if (lastIndex > 0)
                    {
                        lastIndex--;
                    }
                }

                return lastIndex;
            }

            return -1;
        }

        public override int GetChildViewIndex(IPathLinesTreeNode childNode)
        {
            if (childNode != null && m_ElSpecSubtypesCollView != null)
            {
                // IndexOf returns -1 when the node is not in the view.
                return m_ElSpecSubtypesCollView.IndexOf(childNode);
            }

            return -1;
        }

        public override List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
        {
            if (m_ElSpecNodeColl != null)
            {
                // The list follows the underlying collection's insertion order, not the view's
                // sort order.
                return m_ElSpecNodeColl.ToList<IPathLinesTreeNode>();
            }

            return null;
        }
        #endregion
    }
}
