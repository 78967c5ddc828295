/*
 * Defines view-model nodes for a WPF tree of IFC content: an abstract base with bindable display
 * state and a child collection, plus node, folder and group variants. Adding items to any node's
 * TviReps sets their Parent to that node, so the tree's back links come only from collection
 * inserts. Node items copy display data from an IfcNodeRep and register themselves on it, and
 * folders carry a set of file indices. Groups also keep a running count of visible IFC nodes below
 * them, adjusted on child add and remove and through ChangeChildTviRepVisibility, and hide
 * themselves when that count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Base for every tree item; only some setters raise PropertyChanged, so changes to Parent,
    /// ImageSource, IfcNodeRep, IsFolder, IsProjectNode, IsAuxiliary and IsGreyItalic after binding
    /// are not pushed to the view.
    /// </summary>
    public abstract class TviRep : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Child items; the collection is created once per node and never replaced, so the handler
        /// hooked in the constructor stays attached.
        /// </summary>
        ObservableCollection<TviRep> m_tviReps = new ObservableCollection<TviRep>();
        public ObservableCollection<TviRep> TviReps { get { return m_tviReps; } }

        int m_index;
        public int Index
        {
            get { return m_index; }
            set
            {
                if (m_index != value)
                {
                    m_index = value;
                    Utils.PropertyChangedNotify(this, () => this.Index, PropertyChanged);
                }
            }
        }

        TviRep m_parent;
        /// <summary>
        /// The guard lets every assignment through except re-setting the same instance, so this
        /// acts as a plain store; the same pattern holds for the other reference-typed setters
        /// below.
        /// </summary>
        public TviRep Parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent == null || !Object.ReferenceEquals(m_parent, value))
                {
                    m_parent = value;
                }
            }
        }


        /// <summary>
        /// Wires new children to this node as their Parent; an item moved from another node is
        /// re-parented here.
        /// </summary>
        void TviReps_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets carry no NewItems, so removed children keep their old Parent
            // reference.
            if ((e == null) || (e.NewItems == null))
            {
                return;
            }
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (TviRep item in e.NewItems)
                    {
                        item.Parent = this;
                    }
                    break;
            }
        }

        /// <summary>
        /// Subclasses that hook their own handler in their constructor run after this one, so
        /// Parent is already set when they see an added child.
        /// </summary>
        public TviRep()
        {
            TviReps.CollectionChanged += TviReps_CollectionChanged;
        }

        ItemContainerGenerator m_itemContainerGenerator;
        public ItemContainerGenerator ItemContainerGenerator
        {
            get { return m_itemContainerGenerator; }
            set
            {
                if (m_itemContainerGenerator == null || !Object.ReferenceEquals(m_itemContainerGenerator, value))
                {
                    m_itemContainerGenerator = value;
                }
            }
        }

        IfcNodeRep m_ifcNodeRep;
        public IfcNodeRep IfcNodeRep
        {
            get { return m_ifcNodeRep; }
            set
            {
                if (m_ifcNodeRep == null || !Object.ReferenceEquals(m_ifcNodeRep, value))
                {
                    m_ifcNodeRep = value;
                }
            }
        }

        bool? m_checkBoxState;
        /// <summary>
        /// Three-state value for a check box; null to null counts as no change and raises nothing.
        /// </summary>
        public bool? CheckBoxState
        {
            get { return m_checkBoxState; }
            set
            {
                if (!(m_checkBoxState == value))
                {
                    m_checkBoxState = value;
                    Utils.PropertyChangedNotify(this, () => this.CheckBoxState, PropertyChanged);
                }
            }
        }

        ImageSource m_imageSource;
        public ImageSource ImageSource
        {
            get { return m_imageSource; }
            set
            {
                if (m_imageSource == null || !Object.ReferenceEquals(m_imageSource, value))
                {
                    m_imageSource = value;
                }
            }
        }

        string m_name;
        public string Name
        {
            get { return m_name; }
            set
            {
                // While the stored name is null any assignment, even null, raises a notification.
                if (m_name == null || m_name != value)
                {
                    m_name = value;
                    Utils.PropertyChangedNotify(this, () => this.Name, PropertyChanged);
                }
            }
        }

        string m_visibleItemsCountText;
        public string VisibleItemsCountText
        {
            get { return m_visibleItemsCountText; }
            set
            {
                if (m_visibleItemsCountText == null || m_visibleItemsCountText != value)
                {
                    m_visibleItemsCountText = value;
                    Utils.PropertyChangedNotify(this, () => this.VisibleItemsCountText, PropertyChanged);
                }
            }
        }

        string m_folderEditText;
        public string FolderEditText
        {
            get { return m_folderEditText; }
            set
            {
                if (m_folderEditText == null || m_folderEditText != value)
                {
                    m_folderEditText = value;
                    Utils.PropertyChangedNotify(this, () => this.FolderEditText, PropertyChanged);
                }
            }
        }

        bool m_isProjectNode;
        public bool IsProjectNode
        {
            get { return m_isProjectNode; }
            set
            {
                if (m_isProjectNode != value)
                {
                    m_isProjectNode = value;
                }
            }
        }

        bool m_isAuxiliary;
        public bool IsAuxiliary
        {
            get { return m_isAuxiliary; }
            set
            {
                if (m_isAuxiliary != value)
                {
                    m_isAuxiliary = value;
                }
            }
        }

        bool m_isFolder;
        public bool IsFolder
        {
            get { return m_isFolder; }
            set
            {
                if (m_isFolder != value)
                {
                    m_isFolder = value;
                }
            }
        }

        /// <summary>
        /// Items start visible; groups then switch this from their own count of visible nodes.
        /// </summary>
        bool m_visibility = true;
        public bool Visibility
        {
            get { return m_visibility; }
            set
            {
                if (m_visibility != value)
                {
                    m_visibility = value;
                    Utils.PropertyChangedNotify(this, () => this.Visibility, PropertyChanged);
                }
            }
        }

        bool m_isExpanded;
        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                if (m_isExpanded != value)
                {
                    m_isExpanded = value;
                    Utils.PropertyChangedNotify(this, () => this.IsExpanded, PropertyChanged);
                }
            }
        }

        bool m_isSelected;
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    Utils.PropertyChangedNotify(this, () => this.IsSelected, PropertyChanged);
                }
            }
        }

        bool m_isPreselected;
        public bool IsPreselected
        {
            get { return m_isPreselected; }
            set
            {
                if (m_isPreselected != value)
                {
                    m_isPreselected = value;
                    Utils.PropertyChangedNotify(this, () => this.IsPreselected, PropertyChanged);
                }
            }
        }

        bool m_isFileChanged;
        public bool IsFileChanged
        {
            get { return m_isFileChanged; }
            set
            {
                if (m_isFileChanged != value)
                {
                    m_isFileChanged = value;
                    Utils.PropertyChangedNotify(this, () => this.IsFileChanged, PropertyChanged);
                }
            }
        }

        bool m_isNearVisibleNotExpandedTviParent;
        public bool IsNearVisibleNotExpandedTviParent
        {
            get { return m_isNearVisibleNotExpandedTviParent; }
            set
            {
                if (m_isNearVisibleNotExpandedTviParent != value)
                {
                    m_isNearVisibleNotExpandedTviParent = value; 
                    Utils.PropertyChangedNotify(this, () => this.IsNearVisibleNotExpandedTviParent, PropertyChanged);
                } 
            }
        }

        bool m_isGreyItalic;
        public bool IsGreyItalic
        {
            get { return m_isGreyItalic; }
            set
            {
                if (m_isGreyItalic != value)
                {
                    m_isGreyItalic = value;
                }
            }
        }

        bool m_isVisibleItemsCountTextVisible;
        public bool IsVisibleItemsCountTextVisible
        {
            get { return m_isVisibleItemsCountTextVisible; }
            set
            {
                if (m_isVisibleItemsCountTextVisible != value)
                {
                    m_isVisibleItemsCountTextVisible = value;
                    Utils.PropertyChangedNotify(this, () => this.IsVisibleItemsCountTextVisible, PropertyChanged);
                }
            }
        }

        bool m_folderEditTextBoxVisibility;
        public bool FolderEditTextBoxVisibility
        {
            get { return m_folderEditTextBoxVisibility; }
            set
            {
                if (m_folderEditTextBoxVisibility != value)
                {
                    m_folderEditTextBoxVisibility = value;
                    Utils.PropertyChangedNotify(this, () => this.FolderEditTextBoxVisibility, PropertyChanged);
                }
            }
        }

        /// <summary>
        /// True as soon as one direct child is visible; grandchildren are not inspected and an
        /// empty node returns false.
        /// </summary>
        public bool IsVisibleItemsExist()
        {
            bool res = false;
            foreach (var tviRep in TviReps)
            {
                if (tviRep.Visibility)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    public class TviRepCommon : TviRep
    {
        /// <summary>
        /// With a node, copies its display fields once; later changes on the IfcNodeRep are not
        /// mirrored here.
        /// </summary>
        public TviRepCommon(IfcNodeRep ifcNodeRepresentation)
        {
            IfcNodeRep = ifcNodeRepresentation;
            if (IfcNodeRep != null)
            {
                IsProjectNode = IfcNodeRep.IsProjectNode;
                CheckBoxState = IfcNodeRep.CheckBoxState;
                Name = IfcNodeRep.Name;
                IsGreyItalic = IfcNodeRep.IsGreyItalic;
                ImageSource = IfcNodeRep.ImageSource;
                // Back-reference so code holding the IfcNodeRep can reach its tree item.
                IfcNodeRep.TviRep = this;
            }
            else
            {
                // A null node marks a placeholder item with no IFC data behind it.
                IsAuxiliary = true;
            }
        }
    }

    public class TviRepFolder : TviRep
    {
        HashSet<int> m_ifcFileRepIndices = new HashSet<int>();
        /// <summary>
        /// The setter keeps the current set when the new one enumerates in the same order; because
        /// SequenceEqual compares enumeration order, two sets with equal members can still be
        /// swapped.
        /// </summary>
        public HashSet<int> IfcFileRepIndices
        {
            get { return m_ifcFileRepIndices; }
            set
            {
                if (m_ifcFileRepIndices == null || !m_ifcFileRepIndices.SequenceEqual(value))
                {
                    m_ifcFileRepIndices = value;
                }
            }
        }

        /// <summary>
        /// Folders have a fixed icon and are flagged so they can be told apart from node and group
        /// items.
        /// </summary>
        public TviRepFolder()
        {
            IsFolder = true; 
            ImageSource = ImageStore.Folder;
        }
    }

    public class TviRepGroup : TviRep
    {
        IfcDocRep m_docRep;
        public IfcDocRep DocRep
        {
            get { return m_docRep; }
        }

        /// <summary>
        /// Number of visible, non-erased IFC nodes counted under this group, including those
        /// reported by visible child groups; drives Visibility and the "(n)" text.
        /// </summary>
        int m_visibleIfcNodesCount;

        /// <summary>
        /// Sets icon and caption from the document's grouping tables, looked up by property and
        /// value index.
        /// </summary>
        public TviRepGroup(IfcDocRep docRep, int propertyIndex, int valueIndex)
        {
            // Adds a second handler next to the base one, so both Parent wiring and counting run
            // on each change.
            TviReps.CollectionChanged += TviReps_CollectionChanged;
            m_docRep = docRep;
            // Only property index 5 takes its icon from GroupingValuesIfcCommonTypes; any other
            // index, or a missing value, falls through to the default icon below.
            if (m_docRep != null && propertyIndex == 5 && m_docRep.GroupingValuesIfcCommonTypes.ContainsKey(valueIndex))
            {
                Pelvira.BimAccess.IfcCommonType ifcCommonType = m_docRep.GroupingValuesIfcCommonTypes[valueIndex];
                ImageSource = Globals.IfcNodeImages[ifcCommonType];
            }
            // Default icon keyed by the enum's zero value, so every group has an image.
            if (ImageSource == null)
            {
                ImageSource = Globals.IfcNodeImages[default(Pelvira.BimAccess.IfcCommonType)];
            }
            // A property or value index of 0 or less, or one missing from GroupingValues, yields
            // an empty name. A null docRep also yields an empty name.
            if (propertyIndex > 0 && valueIndex > 0 && docRep != null &&
                docRep.GroupingValues.ContainsKey(propertyIndex) && 
                docRep.GroupingValues[propertyIndex].ContainsKey(valueIndex))
            {
                Name = docRep.GroupingValues[propertyIndex][valueIndex];
            }
            else
            {
                Name = string.Empty;
            }
        }

        /// <summary>
        /// Keeps m_visibleIfcNodesCount in step with children being added or removed.
        /// </summary>
        void TviReps_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e == null) || (e.NewItems == null && e.OldItems == null))
            {
                return;
            }
            int deltaCount = 0;
            // Removals report their items in OldItems, not NewItems, so those are counted when
            // there are no new items.
            foreach (var tviRep in e.NewItems ?? e.OldItems)
            {
                // Example: adding a visible child group counting 3 plus one non-erased node item
                // gives a delta of 4; a hidden child group adds nothing unless its own IfcNodeRep
                // was set.
                if ((tviRep is TviRepGroup) && ((TviRepGroup)tviRep).Visibility)
                {
                    deltaCount += ((TviRepGroup)tviRep).m_visibleIfcNodesCount;
                }
                else if (((TviRep)tviRep).IfcNodeRep != null && !((TviRep)tviRep).IfcNodeRep.Erased)
                {
                    deltaCount++;
                }
            }
            // Replace, Move and Reset are ignored, so such changes leave the count as it was.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    ChangeVisibleItemsCount(deltaCount);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    ChangeVisibleItemsCount(-deltaCount);
                    break;
            }
        }

        /// <summary>
        /// Applies a delta and derives visibility: a count of 0 hides the group and leaves the old
        /// text in place, while any other value refreshes the text and shows the group.
        /// </summary>
        private void ChangeVisibleItemsCount(int delta)
        {
            m_visibleIfcNodesCount += delta;
            if (m_visibleIfcNodesCount == 0)
            {
                Visibility = false;
            }
            else
            {
                UpdateVisibleItemsCountText();
                Visibility = true;
            }
        }

        /// <summary>
        /// Sets a child's visibility and moves the count of each group ancestor by one; e.g. a node
        /// inside group A inside group B raises both A and B by 1 when shown.
        /// </summary>
        public void ChangeChildTviRepVisibility(TviRep childTreeViewItem, bool visibility)
        {
            // With no panel, or a modal one, nothing changes, not even the child's own Visibility.
            if (Initializer.IsPanelInstanceNullOrModal())
            {
                return;
            }
            var parents = Initializer.IfcPanelInstance.GetAllTviRepParents(childTreeViewItem);
            foreach (var parent in parents)
            {
                // The child's Visibility is set only when a group ancestor exists; counts shift by
                // one per call, so they stay matched only when calls reflect a real state change.
                if (parent is TviRepGroup)
                {
                    childTreeViewItem.Visibility = visibility;
                    TviRepGroup tviRepGroup = (TviRepGroup)parent;
                    if (childTreeViewItem.Visibility)
                    {
                        tviRepGroup.ChangeVisibleItemsCount(1);
                    }
                    else
                    {
                        tviRepGroup.ChangeVisibleItemsCount(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Formats the current count in parentheses, e.g. 3 gives "(3)", and makes that text
        /// visible.
        /// </summary>
        public void UpdateVisibleItemsCountText()
        {
            VisibleItemsCountText = string.Format("({0})", m_visibleIfcNodesCount);
            IsVisibleItemsCountTextVisible = true;
        }
    }
}
