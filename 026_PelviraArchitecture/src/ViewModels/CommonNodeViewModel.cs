/*
 * Tree-node view models for the architecture solution tree. A shared base class exposes the node's
 * property source only while a read transaction on the model object is open. A concrete node
 * builds its context-menu commands by testing which kind of model object it wraps, also inside a
 * read transaction. When there is no model object, or the transaction cannot be opened, the node
 * offers no commands.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using Pelvira.Architecture.Ifc.ViewModels.Commands;
using Pelvira.Architecture.Properties;
using Pelvira.AplicationServices;
using Pelvira.Architecture;

namespace Pelvira.Architecture.ViewModels
{
	internal abstract class ArchTreeNodeViewModelBase : TreeNodeViewModel
	{
		protected ArchTreeNodeViewModelBase(IModelObject modelObject, SolutionTreeViewModel treeView, TreeNodeViewModel parent)   
		  : base(modelObject, treeView, parent)
		{ }

		/// <summary>
		/// Returns the base property source only if a read transaction on ModelObjectWithProperties
		/// can be opened. If BeginWith returns null, the result is null. The value is read before
		/// the transaction is disposed.
		/// </summary>
		public override System.ComponentModel.ICustomTypeDescriptor Source
		{
			get
			{
				using (NodeStorageTransaction tr = NodeStorageTransaction.BeginWith(this.ModelObjectWithProperties, TransactionTypes.Read))
				{
					if (tr != null)
						return base.Source;
				}
				return null;
			}
		}

		/// <summary>
		/// Hides the base property with a typed view. The getter uses a cast with "as", so it
		/// returns null when the stored executor is of some other type.
		/// </summary>
		public new IPlatformCommandExecutor PlatformCommandExecutor
		{
			get { return base.PlatformCommandExecutor as IPlatformCommandExecutor; }
			set { base.PlatformCommandExecutor = value; }
		}
	}

	internal class CommonNodeViewModel : ArchTreeNodeViewModelBase
	{
		internal CommonNodeViewModel(IModelObject modelObject, SolutionTreeViewModel treeView, TreeNodeViewModel parent) 
		  : base(modelObject, treeView, parent)
		{ }

		private bool _isReadOnlyProperties;
		public override bool IsReadOnlyProperties
		{
			get { return _isReadOnlyProperties; }
			// Notification is raised only on an actual change, so setting the same value again
			// raises no event.
			set
			{
				if (_isReadOnlyProperties != value)
				{
					_isReadOnlyProperties = value;
					NotifyPropertyChanged(() => IsReadOnlyProperties);
				}
			}
		}

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			var result = new List<ICommandItem>();
			// A node without a model object gets an empty list, and no transaction is attempted.
			if (ModelObject == null)
				return result;
			using (NodeStorageTransaction tr = NodeStorageTransaction.BeginWith(this.ModelObject, TransactionTypes.Read))
			{
				// A null transaction means read access could not be opened, so the list stays
				// empty.
				if (tr == null)
					return result;


				// Only the first matching branch runs. A type that matched two of these checks
				// would get only the earlier branch's commands.
				if (this.ModelObject is StandardStoreyNode)
				{
					var standardStoreyNode = this.ModelObject as StandardStoreyNode;

					result.AddRange(new CommandProvider(PlatformCommandExecutor).GetCommands(this, this.ModelObject));

					result.Add(new EditStandardStoreyCommand(standardStoreyNode, DialogManager.Instance, 
					PlatformCommandExecutor));
					result.Add(new DeleteStandardStoreyCommand(standardStoreyNode, DialogManager.Instance, 
					PlatformCommandExecutor));
				} 
				else if (this.ModelObject is LevelCollectionNode)
				{
					var command = new AddLevelCommand((LevelCollectionNode)ModelObject, DialogManager.Instance, OwnerWindowProvider.Instance, PlatformCommandExecutor);
					result.Add(command);
				}
				else if (this.ModelObject is FloorPlanNode)
				{
					var floorPlanNode = this.ModelObject as FloorPlanNode;
					// Placing is offered only for a floor plan not yet on a drawing; copy and
					// delete are always added.
					if (!floorPlanNode.IsOnDrawing)
					{
						result.Add(new PlaceFloorPlanCommand(floorPlanNode, PlatformCommandExecutor));
					}

					result.Add(new CopyFloorPlanCommand(floorPlanNode, DialogManager.Instance, PlatformCommandExecutor));
					result.Add(new DeleteFloorPlanCommand(floorPlanNode, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (this.ModelObject is LevelNode)
				{
					result.Add(new DeleteLevelCommand(this.ModelObject as LevelNode, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (this.ModelObject is ProjectNode)
				{
					var projectNode = this.ModelObject as ProjectNode;

					result.Add(new CreateSiteCommand(projectNode, PlatformCommandExecutor));
					result.Add(new Create3DProjectModelCommand(projectNode, ARRoot.App, PlatformCommandExecutor));
					// IFC import is added as a named command rather than one bound to this project
					// node.
					result.Add(new McCommandItem(ArchInitializer.CommandNames.IfcImport, Resources.IfcImportCommand_DisplayName, McContext.Images.ImportIfc, PlatformCommandExecutor));
					result.Add(new IfcExportProjectCommand(projectNode, PlatformCommandExecutor));

					// Updating from IFC is offered only when the project has a non-empty
					// IfcFileName.
					if (!string.IsNullOrEmpty(projectNode.IfcFileName))
						result.Add(new Pelvira.Ifc.IfcViewer.ViewModels.Commands.IfcUpdateProjectCommand(projectNode, PlatformCommandExecutor));

				}
				else if (this.ModelObject is SiteNode)
				{
					result.Add(new CreateBuildingCommand(this.ModelObject as SiteNode, PlatformCommandExecutor));
					result.Add(new DeleteSiteCommand(this.ModelObject as SiteNode, DialogManager.Instance, PlatformCommandExecutor));
				}
				else if (this.ModelObject is BuildingNode)
				{
					result.Add(new DeleteBuildingCommand(this.ModelObject as BuildingNode, DialogManager.Instance, PlatformCommandExecutor));
				}

				else if (this.ModelObject is ProductNodeBase)
				{
					result.Add(new DeleteProductCommand(ModelObject as ProductNodeBase, PlatformCommandExecutor));
				}
				
				// Model object types matching no branch fall through to here with an empty list.
				return result;
			}
		}
	}

}
