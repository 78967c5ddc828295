/*
 * Base view model for the nodes of the element-specification tree: sections, the subtype nodes
 * inside them, and a placeholder "new node" row. It holds the parent link, name, sort order and
 * selection flag, and it implements IPathLinesTreeNode with leaf defaults that section nodes
 * override. Type checks against the subtype and placeholder classes decide which nodes can be
 * deleted or selected.
 */
using System;
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels;
using System.Collections.ObjectModel;
using Pelvira.Wpf.Controls;

namespace McKM.UI.ViewModels
{
    public abstract class ElSpecBaseNodeViewModel : ViewModelBase, IPathLinesTreeNode
    {
        /// <summary>
        /// Returned by TreePathLinesCollection. No shown code replaces the instance, so bindings to
        /// it keep seeing the same collection object.
        /// </summary>
        protected ObservableCollection<eTreePathLine> m_TreePathLinesColl = new ObservableCollection<eTreePathLine>();
        /// <summary>
        /// Backs both Parent and PathLinesParentNode. The dialog reads Parent.Order of a selected
        /// subtype, so a subtype node is expected to hold its section here.
        /// </summary>
        protected ElSpecBaseNodeViewModel m_Parent;

        protected string m_ParentTypeLocalName;
        protected string m_LocalName;
        protected int m_Order;
        protected bool m_IsSelected;

        /// <summary>
        /// The section implementation re-sorts the node inside the dialog's sorted view.
        /// </summary>
        public abstract void CommitEdit();

        #region Public Properties
        public ElSpecBaseNodeViewModel Parent
        {
            get { return m_Parent; }
        }

        public string ParentTypeLocalName
        {
            get
            { return m_ParentTypeLocalName != null ? m_ParentTypeLocalName : String.Empty; }
            // The getter maps null to empty, but the setter compares the raw field. With the field
            // null, setting "" stores "" and raises a notification, even though the getter
            // returned "" both before and after.
            set
            {
                // The static string comparison accepts a null stored value as well as a null
                // new value.
                if (!string.Equals(m_ParentTypeLocalName, value))
                {
                    m_ParentTypeLocalName = value;
                    NotifyPropertyChanged(() => ParentTypeLocalName);
                }
            }
        }

        public virtual string LocalName
        {
            get
            { return m_LocalName != null ? m_LocalName : String.Empty; }
            set
            {
                if (!string.Equals(m_LocalName, value))
                {
                    m_LocalName = value;
                    NotifyPropertyChanged(() => LocalName);
                }
            }
        }

        public int Order
        {
            get { return m_Order; }
            set
            {
                if (m_Order != value)
                {
                    m_Order = value;
                    NotifyPropertyChanged(() => Order);
                }
            }
        }

        /// <summary>
        /// Subtype and placeholder nodes always report false here. Section nodes override this with
        /// their own built-in rule.
        /// </summary>
        public virtual bool CanItBeDeleted
        {
            get
            {
                // Экземпляры элемента в разделе не удаляются
                if (this is ElSpecSubtypeViewModel)
                {
                    return false;
                }

                if (this is ElSpecNewNodeViewModel)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    // The placeholder row refuses selection. The setter returns before storing or
                    // notifying, so the flag stays false.
                    if (this is ElSpecNewNodeViewModel)
                    {
                        return;
                    }

                    m_IsSelected = value;
                    NotifyPropertyChanged(() => IsSelected);
                }
            }
        }
        #endregion

        #region IPathLinesTreeNode interface methods
        public IPathLinesTreeNode PathLinesParentNode
        {
            get { return m_Parent; }
        }

        public ObservableCollection<eTreePathLine> TreePathLinesCollection
        {
            get { return m_TreePathLinesColl; }
        }

        /// <summary>
        /// The -1 returned by these defaults means "no child". Section nodes override the
        /// last-child and child-index lookups.
        /// </summary>
        public virtual int GetLastChildViewIndex()
        {
            return -1;
        }

        public virtual int GetChildViewIndex(IPathLinesTreeNode childNode)
        {
            return -1;
        }

        public int GetMarkedChildViewIndex()
        {
            return -1;
        }

        /// <summary>
        /// Reports a custom, default-constructed path line only when the child is the placeholder
        /// row. Every other child gets false.
        /// </summary>
        public bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine)
        {
            childNodePathLine = new eTreePathLine();
            return (childNode is ElSpecNewNodeViewModel);
        }

        /// <summary>
        /// Null means no children, which is the default for leaf nodes.
        /// </summary>
        public virtual List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
        {
            return null;
        }

        #endregion
    }
}
