/*
 * A tree node for a model node that carries properties. Source reads the node's Properties inside
 * a repository transaction, and OnUpdateProperties raises a change for Source so bindings read it
 * again.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Property set viewModel base class
    /// </summary>
    internal abstract class PropertySetViewModel : ArchTreeNodeViewModel
    {
        protected PropertySetViewModel(
            IArchNodeWithProperties archNode
            , SolutionTreeViewModel treeView
            , ArchTreeNodeViewModel parent)
            : base(archNode, treeView, parent)
        {
            ArchNode = archNode;
        }

        /// <summary>
        /// View model's initializing node
        /// </summary>
        protected IArchNodeWithProperties ArchNode { get; private set; }

        /// <summary>
        /// Property group's readonly flag
        /// </summary>
        public virtual bool PropertiesAreReadOnly
        {
            // Always false; the setter discards the value unless overridden.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Properties for TypeDescriptionUtility 
        /// </summary>
        public virtual ICustomTypeDescriptor Source
        {
            get
            {
                // Properties is returned only when BeginWith yields a transaction, and it is read
                // before that transaction is disposed. Otherwise the result is null.
                using (var transaction = RepositoryTransaction.BeginWith(ArchNode))
                {
                    if (transaction != null)
                        return ArchNode.Properties;
                }
                return null;
            }
        }

        /// <summary>
        /// Listens Application's events.
        /// </summary>
        public void OnUpdateProperties()
        {
            NotifyPropertyChanged(() => Source);
        }
    }
}
