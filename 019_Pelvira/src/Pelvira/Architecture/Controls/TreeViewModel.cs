/*
 * Design-time tree view models built with null arguments and filled by hand through Add, which
 * appends straight to Items with no builder involved.
 */
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class DesignTreeViewModel : SolutionTreeViewModel
    {
        /// <summary>
        /// A null solution makes the base constructor skip the collection-change subscription, so
        /// this tree changes only through Add.
        /// </summary>
        public DesignTreeViewModel() : base(null, null)
        {
        }

        public void Add(TreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }

    internal class DesignTreeViewItemViewModel : TreeNodeViewModel
    {
        public DesignTreeViewItemViewModel() : base(null)
        {
        }

        public void Add(TreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }

    internal class DesignPropertySetViewModel : TreeNodeViewModel
    {
        private readonly object _propertySource;
        /// <summary>
        /// The source object is kept as given and exposed unchanged through Source.
        /// </summary>
        public DesignPropertySetViewModel(object propertySource) : base(null, null, null)
        {
            _propertySource = propertySource;
        }

        public object Source
        {
            get { return _propertySource; }
        }

        public void Add(TreeNodeViewModel child)
        {
            Items.Add(child);
        }
    }
}
