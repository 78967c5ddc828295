/*
 * Wraps a match object for a tree view. The constructor records the object, hooks its match events
 * and builds the child nodes through the subclass's PopulateChildren. When a match is added or
 * removed, the subclass hook OnMatchChanged runs and then a BackColor change is raised. A match
 * state change raises only the BackColor change, and the BackColor getter maps the object's State
 * to a colour from the application's palette.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace LorreVanDialogs
{
    /// <summary>
    /// A node of a matching tree: it shows a match object, its children show the object's
    /// properties, and its colours follow the object's match state.
    /// </summary>
    public abstract class MatcherTreeNodeViewModel<T> : INotifyPropertyChanged
    {
        protected MatchObject<T> m_MatchObject;
        protected string m_Caption;

        /// <summary>
        /// PopulateChildren is called last, so an override already sees TreeView, Parent and the
        /// event hooks set, but it runs before a derived constructor's body.
        /// </summary>
        protected MatcherTreeNodeViewModel(MatchObject<T> matchObject, TreeViewModel treeView, MatcherTreeNodeViewModel<T> parent)
        {
            m_MatchObject = matchObject;
            m_Caption = matchObject.ToString();
            TreeView = treeView;
            Parent = parent;
            matchObject.MatchAdded += (s, e) => MatchChanged();
            matchObject.MatchRemoved += (s, e) => MatchChanged();
            matchObject.MatchStateChanged += (s, e) => OnPropertyChanged("BackColor");
            PopulateChildren();
        }

        public MatchObject<T> MatchObject
        {
            get { return m_MatchObject; }
        }

        public TreeViewModel TreeView { get; }

        public MatcherTreeNodeViewModel<T> Parent { get; }

        public MatcherTreeNodeViewModel<T> Root
        {
            // Walks up through Parent recursively: for a property node under a property set under
            // an object, the object's node is returned.
            get { return Parent == null ? this : Parent.Root; }
        }

        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>();

        public string Caption
        {
            get { return m_Caption; }
        }

        public Color BackColor
        {
            get
            {
                // Unmatched, and any state not listed here, falls to the default colour.
                switch (m_MatchObject.State)
                {
                    case MatchState.Matched: return AppProperties.MyColors.MatchedItemBackColor;
                    case MatchState.PartiallyMatchedNode: return AppProperties.MyColors.PartiallyMatchedItemBackColor;
                    case MatchState.DontNeedMatch: return AppProperties.MyColors.DontNeedMatchItemBackColor;
                    default: return AppProperties.MyColors.UnmatchedItemBackColor;
                }
            }
        }

        public Color ForeColor
        {
            get { return AppProperties.MyColors.TextColor; }
        }

        /// <summary>
        /// Adds a child node for each property of the match object.
        /// </summary>
        protected abstract void PopulateChildren();

        private void MatchChanged()
        {
            // The subclass hook runs before listeners are told to read BackColor again.
            OnMatchChanged();
            OnPropertyChanged("BackColor");
        }

        protected virtual void OnMatchChanged()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return m_Caption;
        }
    }
}
