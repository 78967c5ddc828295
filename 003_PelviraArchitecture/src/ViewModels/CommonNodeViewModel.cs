/*
 * Tree view model for a node with properties that builds its context commands from the node's
 * runtime type. Commands are assembled while a read transaction on the node is open. Each command
 * gets the shared dialog manager and the platform command executor so it can run its own work
 * later.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Ifc;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Architecture.ViewModels.GridEditors;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
	class CommonNodeViewModel
		: PropertySetViewModel
	{
		/// <summary>
		/// Является ли единственным возможным действием только просмотр параметров.
		/// </summary>
		private bool _propertiesAreReadOnly;

		internal CommonNodeViewModel(IArchNodeWithProperties obj, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent)
			: base(obj, treeView, parent)
		{
		}

		public override bool PropertiesAreReadOnly
		{
			get { return _propertiesAreReadOnly; }
			set
			{
				// Raising the notification only on a real change avoids redundant updates to bound
				// controls.
				if (_propertiesAreReadOnly != value)
				{
					_propertiesAreReadOnly = value;
					NotifyPropertyChanged(() => PropertiesAreReadOnly);
				}
			}
		}

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			var list = new List<ICommandItem>();

			if (ArchObject == null)
			{
				return list;
			}

			// The read transaction stays open for all the type checks below and is disposed on
			// every return inside the using block; if it cannot be opened, the node offers no
			// commands.
			using (var tr = RepositoryTransaction.BeginWith(ArchObject, TransactionTypes.Read))
			{
				if (tr == null)
				{
					return list;
				}

				// The checks form one else-if chain, so a node that matches several of these types
				// gets only the first matching branch's commands.
				if (ArchObject is StandardStoreyNode)
				{
					var node = ArchObject as StandardStoreyNode;

					// Provider commands are added first, so the create-plan command comes before
					// edit and delete in the list.
					list.AddRange(new CommandProvider(PlatformCommandExecutor)
						.GetCommands(this, ArchObject));

					list.Add(new Commands.EditStandardStoreyCommand(node, DialogManager.Instance, PlatformCommandExecutor));
					list.Add(new Commands.DeleteStandardStoreyCommand(node, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (ArchObject is LevelCollectionNode)
				{
					var addCommand = new AddLevelCommand(
											  (LevelCollectionNode)ArchObject,
											  DialogManager.Instance,
											  OwnerWindowProvider.Instance,
											  PlatformCommandExecutor);
					list.Add(addCommand);
				}
				else if (ArchObject is StoreyPlanNode)
				{
					var node = ArchObject as StoreyPlanNode;
					// A plan already placed on the drawing is not offered for placing again, while
					// copy and delete are always offered.
					if (!node.IsOnDrawing)
					{
						list.Add(new PlacePlanCommand(node, PlatformCommandExecutor));
					}

					list.Add(new CopyStoreyPlanCommand(
						ArchObject as StoreyPlanNode,
						DialogManager.Instance,
						PlatformCommandExecutor));

					list.Add(new DeleteStoreyPlanCommand(node, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (ArchObject is LevelNode)
				{
					list.Add(new DeleteLevelCommand(ArchObject as LevelNode, DialogManager.Instance, PlatformCommandExecutor));

				}
				else if (ArchObject is ProjectNode)
				{
					var node = ArchObject as ProjectNode;
					list.Add(new CreateSiteCommand(node, PlatformCommandExecutor));
					list.Add(new Create3DProjectModelCommand(node, Ifc.IfcViewerInitializer.IfcViewerApp, PlatformCommandExecutor));
					// IFC import is a platform command invoked by its registered name, and it is
					// not given the project node.
					list.Add(new McCommandItem(
						ArchInitializer.IfcImportCommandName,
						Properties.Resources.IfcImportCommand_DisplayName,
						AplicationServices.McContext.Images.MC_BT_ARCHIW_WSTAW,
						PlatformCommandExecutor));

					list.Add(new Ifc.ViewModels.Commands.IfcExportProjectCommand(node, PlatformCommandExecutor));
				}
				else if (ArchObject is SiteNode)
				{
					list.Add(new CreateBuildingCommand(ArchObject as SiteNode, PlatformCommandExecutor));
					list.Add(new DeleteSiteCommand(ArchObject as SiteNode, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (ArchObject is BuildingNode)
				{
					list.Add(new DeleteBuildingCommand(ArchObject as BuildingNode, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (ArchObject is StoreyObjectNode)
				{
					list.Add(new DeletePlanObjectCommand(ArchObject as StoreyObjectNode, PlatformCommandExecutor));
				}

				return list;
			}

		}

	}
}
