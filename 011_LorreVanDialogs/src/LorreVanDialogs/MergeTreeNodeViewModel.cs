/*
 * Wraps a container match object as a tree node for the merge dialog. It exposes the Type, Guid
 * and MatchingObject values that the dialog binds as table columns. Child nodes are created from
 * the match object's Properties, which hold the nested spatial containers. When a match changes,
 * MatchingObject is reported as changed so the matched-object column can refresh.
 */
using System;
using System.Linq;
using LorreVan;

namespace LorreVanDialogs
{
    public class MergeTreeNodeViewModel : MatcherTreeNodeViewModel<BaseObject>
    {
        public MergeTreeNodeViewModel(MatchObject<BaseObject> matchObject, TreeViewModel treeView, MergeTreeNodeViewModel parent)
            :
            base(matchObject, treeView, parent)
        {
            m_Caption = matchObject.Name;
        }

        protected override void PopulateChildren()
        {
            foreach (MatchObject<BaseObject> property in m_MatchObject.Properties)
            {
                Children.Add(new MergeTreeNodeViewModel(property, TreeView, this));
            }
        }

        public string Type
        {
            // Keeps the short class name, so "LorreVan.Architecture.Door" becomes "Door".
            get { return m_MatchObject.AssociatedObject.GetType().ToString().Split('.').LastOrDefault(); }
        }

        public string Guid
        {
            get { return m_MatchObject.AssociatedObject.Guid.ToString(); }
        }

        /// <summary>
        /// Shows the first matched object as text, or an empty string while the node is unmatched.
        /// </summary>
        public string MatchingObject
        {
            get
            {
                MatchObject<BaseObject> match = m_MatchObject.MatchedObjects.FirstOrDefault();
                if (match == null) return string.Empty;
                return match.ToString();
            }
        }

        /// <summary>
        /// Only MatchingObject depends on the match, so only that property is reported as changed.
        /// </summary>
        protected override void OnMatchChanged()
        {
            OnPropertyChanged("MatchingObject");
        }
    }
}
