/*
 * Base view model for tree nodes that expose a project node's data. Reading Source wraps the base
 * descriptor in a Read transaction on the node and yields null when no transaction can be started.
 */
using Pelvira.Architecture.Persistance;
using System.ComponentModel;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Класс - базовый для всех ViewModel проекта, имеющих отношения к реальным данным конкретного узла ArchServer.
	/// </summary>
	internal abstract class ArchProjectTreeNodeViewModel : ArchTreeNodeViewModel
	{
		protected ArchProjectTreeNodeViewModel(IArchNode archNode, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent)
			: base(archNode, treeView, parent)
		{
		}

		public override ICustomTypeDescriptor Source
		{
			get
			{
				// BeginWith returns null when it cannot start a transaction. The using block
				// accepts null and disposes a started transaction once base.Source has been read.
				using (var transaction = RepositoryTransaction.BeginWith(ArchNodeWithProperties, TransactionTypes.Read))
				{
					if (transaction != null)
						return base.Source;
					return null;
				}
			}
		}

		public new IPlatformCommandExecutor PlatformCommandExecutor
		{
			// The as cast gives null when the base executor is not this IPlatformCommandExecutor
			// type.
			get { return base.PlatformCommandExecutor as IPlatformCommandExecutor; }
			set { base.PlatformCommandExecutor = value; }
		}
	}
}
