/*
 * Defines the creation commands for Km meta objects and the enablement rule they share.
 * CommandCreateMetaObjectBase gives all subclasses one CanExecute: enabled only when one group
 * node is selected and no command is running. CommandCreateKmMetaObject is a singleton menu parent
 * whose children, one per localized Column or Profile object type except the plate type, each run
 * kMetaObject_Create with their own type name. The plate, fence and pile commands are single
 * entries issuing their own KmProjectManagerCommand. Every Execute finds the target node from the
 * selection or the working group and passes the request through KmPMHelper's static properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelvira;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
	public abstract class CommandCreateMetaObjectBase : ThemedCommandItem
	{
		protected CommandCreateMetaObjectBase(string strLocalName)
			: base(strLocalName)
		{
		}

		#region --- ICommandItem implementation ---

		/// <summary>
		/// Checks run in order: parameter type, command in progress, multi-selection, no single
		/// node, then node kind. Only KmGroupNodeViewModel passes, while the subclasses' Execute
		/// still handles a root node or no node when called directly.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return false;

			if (vm.IsInCommand)
				return false;

			// По заданию MPY-2622
			if (vm.SelectedItemsCount > 1)
				return false;

			KmNodeViewModel nodeVM = vm.SingleSelectedKmNodeVM;
			if (nodeVM == null)
			{
				return false;
			}

			if (nodeVM is KmGroupNodeViewModel)
				return true;

			return false;
		}

		#endregion
		/// <summary>
		/// Empty, so this base adds no icon. ThemedCommandItem calls it from its constructor and on
		/// each theme change.
		/// </summary>
		public override void UpdateImages() { }
	}

	public class CommandCreateKmMetaObject : CommandCreateMetaObjectBase
	{
		#region Interface Implement

		#region Fields

		private string m_objType = string.Empty;
		private static CommandCreateKmMetaObject m_Instance = null;

		private ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem> m_children =
			new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();

		#endregion

		#region Constructors

		/// <summary>
		/// Parent constructor: the only instance that subscribes to OnSpecTypesChanged and builds
		/// children, and its own m_objType stays empty.
		/// </summary>
		private CommandCreateKmMetaObject() // Родитель
			: base(Strings.ObjInstClsName)
		{
			KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
			GetObjectTypes();
		}

		/// <summary>
		/// Child constructor: the type name is both the displayed name and the object type sent
		/// with the command. It neither subscribes nor builds children.
		/// </summary>
		private CommandCreateKmMetaObject(string metaObjectType)
			: base(metaObjectType)
		{
			m_objType = metaObjectType;
		}

		#endregion

		#region Properties

		public static CommandCreateKmMetaObject Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new CommandCreateKmMetaObject();

				return m_Instance;
			}
		}

		public override IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> Children
		{
			get { return m_children; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Определяет идентификатор начального узла для команды создания метаобьектов
		/// и вызывает команду с указанием типа создаваемого метаобьекта
		/// </summary>
		public override void Execute(object parameter)
		{
			// A selected group node supplies ProjectNodeID directly. Otherwise, with a project
			// open, the KM working group, or the working group of the selected root node's
			// PrjType, supplies its PrjNode ID. A null ID at the end means no command runs.
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			McObjectId nodeId = McObjectId.Null;
			KmGroupNodeViewModel groupNodeVM = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (groupNodeVM != null)
			{
				nodeId = groupNodeVM.ProjectNodeID;
			}
			else
			{
				// Если проект открыт
				KmProject prj = KmProject.TryGetCurrent();
				if (prj != null)
				{
					KmProject.PrjType partPrj = KmProject.PrjType.KM;
					KmRootNodeViewModel partGroupNodeVM = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
					if (partGroupNodeVM != null)
					{
						partPrj = partGroupNodeVM.PrjType;
					}
					KmGroup group = prj.GetWorkingGroup(true, partPrj);
					if (group != null)
					{
						Pelvira.McObject nodeObj = group.PrjNode;
						if (nodeObj != null)
						{
							nodeId = nodeObj.ID;
						}
					}
				}
			}

			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId;
				// The child's m_objType decides which kind of object KmPMHelper creates at the
				// resolved node.
				KmPMHelper.Command_ObjectType = m_objType;
				KmPMHelper.RunCommand();
			}
		}
		#endregion
		#region Event handlers
		private void OnSpecTypesChanged(object sender, EventArgs e)
		{
			 GetObjectTypes();
		}

		/// <summary>
		/// Keeps the same collection instance, so Clear and Add raise the collection changes
		/// themselves. Entries keep the order returned, Column types first and then Profile types,
		/// unsorted.
		/// </summary>
		private void GetObjectTypes()
		{
			if (m_children == null)
			{
				m_children = new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();
			}

			m_children.Clear();

			KmProject project = KmProject.TryGetCurrent();
			if (project == null)
				return;

			List<string> types = project.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Column", false);
			// Profile names are appended to the Column names with no de-duplication, so a name
			// returned by both queries gets two entries.
			types.AddRange(project.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Profile", false));
			if (types == null)
				return;

			foreach (var type in types)
			{
				// Этот тип отдельной кнопкой через команоду CommandCreateKmMetaPlate.
				if (String.Compare(type, KmProject.BuildInTypes.Plate) == 0)
					continue;

				m_children.Add(new CommandCreateKmMetaObject(type));
			}
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Plate command: no object type is passed, and kMetaPlate_Create alone identifies what is
	/// created.
	/// </summary>
	public class CommandCreateKmMetaPlate : CommandCreateMetaObjectBase
	{
		public CommandCreateKmMetaPlate() : base(Strings.PlateClsName)
		{
		}

		public override void Execute(object parameter)
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			McObjectId nodeId = McObjectId.Null;
			KmGroupNodeViewModel groupNodeVM = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (groupNodeVM != null)
			{
				nodeId = groupNodeVM.ProjectNodeID;
			}
			else
			{
				// Если проект открыт
				KmProject prj = KmProject.TryGetCurrent();
				if (prj != null)
				{
					KmProject.PrjType partPrj = KmProject.PrjType.KM;
					KmRootNodeViewModel partGroupNodeVM = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
					if (partGroupNodeVM != null)
					{
						partPrj = partGroupNodeVM.PrjType;
					}
					KmGroup group = prj.GetWorkingGroup(true, partPrj);
					if (group != null)
					{
						Pelvira.McObject nodeObj = group.PrjNode;
						if (nodeObj != null)
						{
							nodeId = nodeObj.ID;
						}
					}
				}
			}

			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kMetaPlate_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId;
				KmPMHelper.RunCommand();
			}
		}

		public override void UpdateImages()
		{
			// Same image for enabled and disabled states, reloaded by ThemedCommandItem on theme
			// change.
			Image = ImageStore.CustomPlate_16x16;
			DisabledImage = ImageStore.CustomPlate_16x16;
		}
	}

	/// <summary>
	/// Fence command: the same node resolution as the plate command, issuing kMetaFence_Create
	/// without an object type.
	/// </summary>
	public class CommandCreateKmMetaFence : CommandCreateMetaObjectBase
	{
		public CommandCreateKmMetaFence() : base(Strings.FenceClsName)
		{
		}

		public override void Execute(object parameter)
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			McObjectId nodeId = McObjectId.Null;
			KmGroupNodeViewModel groupNodeVM = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (groupNodeVM != null)
			{
				nodeId = groupNodeVM.ProjectNodeID;
			}
			else
			{
				// Если проект открыт
				KmProject prj = KmProject.TryGetCurrent();

				if (prj != null)
				{
					KmProject.PrjType partPrj = KmProject.PrjType.KM;
					KmRootNodeViewModel partGroupNodeVM = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
					if (partGroupNodeVM != null)
					{
						partPrj = partGroupNodeVM.PrjType;
					}

					KmGroup group = prj.GetWorkingGroup(true, partPrj);
					if (group != null)
					{
						Pelvira.McObject nodeObj = group.PrjNode;
						if (nodeObj != null)
						{
							nodeId = nodeObj.ID;
						}
					}
				}
			}

			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kMetaFence_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId;
				KmPMHelper.RunCommand();
			}
		}

		public override void UpdateImages()
		{
			Image = ImageStore.Fence_16x16;
			DisabledImage = ImageStore.Fence_16x16;
		}
	}

	/// <summary>
	/// Pile command: it shares the KM fallback for the working group, yet CommandCreateRfObject
	/// places it in the Rf object submenu.
	/// </summary>
	public class CommandCreateKmMetaPile : CommandCreateMetaObjectBase
	{
		public CommandCreateKmMetaPile() : base(Strings.PileClsName)
		{
		}

		public override void Execute(object parameter)
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			McObjectId nodeId = McObjectId.Null;
			KmGroupNodeViewModel groupNodeVM = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (groupNodeVM != null)
			{
				nodeId = groupNodeVM.ProjectNodeID;
			}
			else
			{
				// Если проект открыт
				KmProject prj = KmProject.TryGetCurrent();
				if (prj != null)
				{
					KmProject.PrjType partPrj = KmProject.PrjType.KM;
					KmRootNodeViewModel partGroupNodeVM = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
					if (partGroupNodeVM != null)
					{
						partPrj = partGroupNodeVM.PrjType;
					}
					KmGroup group = prj.GetWorkingGroup(true, partPrj);
					if (group != null)
					{
						Pelvira.McObject nodeObj = group.PrjNode;
						if (nodeObj != null)
						{
							nodeId = nodeObj.ID;
						}
					}
				}
			}

			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kMetaPile_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId;
				KmPMHelper.RunCommand();
			}
		}

		public override void UpdateImages()
		{
			Image = ImageStore.Pile_16x16;
			DisabledImage = ImageStore.Pile_16x16;
		}
	}
}
