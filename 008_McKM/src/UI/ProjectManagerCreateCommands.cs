using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;
using Pelvira;
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI
{
	/// <summary>
	/// The project tree's commands that create a construction, a view or a reinforcement material
	/// in the selected group (or, on a root node, in that part of the project).
	/// </summary>
	internal static class ProjectManagerCreateCommands
	{
		/// <summary>The selected group (or the group of a selected views folder) and the part of the project; false when the selection is no place to create in.</summary>
		internal static bool GetTarget(object parameter, bool bViewsFolder, out McObjectId groupId, out KmProject.PrjType prjType)
		{
			groupId = McObjectId.Null;
			prjType = KmProject.PrjType.Unk;
			var vm = parameter as KmProjectManagerViewModel;
			if (vm == null || vm.IsInCommand || vm.SelectedItemsCount > 1)
				return false;
			KmNodeViewModel node = vm.SingleSelectedKmNodeVM;
			if (bViewsFolder && node is KmViewsFolderViewModel)
				node = node.Parent;
			if (node is KmRootNodeViewModel root)
			{
				prjType = root.PrjType;
				return true;
			}
			if (node is KmGroupNodeViewModel group && !group.ProjectNodeID.IsNull)
			{
				groupId = group.ProjectNodeID;
				return true;
			}
			return false;
		}
	}

	/// <summary>Creates a group of a kind (a construction) in the selected group or part.</summary>
	public class CommandCreateGroup : ThemedCommandItem
	{
		private readonly KmGroup.KmGroupType m_groupType;

		public CommandCreateGroup(KmGroup.KmGroupType groupType) : base(Strings.Construction)
		{
			m_groupType = groupType;
		}

		public override bool CanExecute(object parameter)
		{
			return m_groupType == KmGroup.KmGroupType.kConstruction
				&& ProjectManagerCreateCommands.GetTarget(parameter, false, out _, out _);
		}

		public override void Execute(object parameter)
		{
			if (!CanExecute(parameter))
				return;
			ProjectManagerCreateCommands.GetTarget(parameter, false, out McObjectId groupId, out KmProject.PrjType prjType);
			KmPMHelper.Command = KmProjectManagerCommand.kCreate_Construction;
			KmPMHelper.Command_ProjectNodeID = groupId;
			KmPMHelper.Command_PrjType = prjType;
			KmPMHelper.RunCommand();
		}

		public override void UpdateImages() { }
	}

	/// <summary>
	/// Creates a view of the selected group: its items are the kinds of view (simple or full
	/// projection). In the views folder's menu the folder's group is meant.
	/// </summary>
	public class CommandCreateView : ThemedCommandItem
	{
		private readonly bool m_bViewsFolder;
		private readonly KmView.KmViewType m_viewType;
		private readonly ObservableCollection<ICommandItem> m_children = new ObservableCollection<ICommandItem>();

		public CommandCreateView(bool bViewsFolder) : base(Strings.PM_Views)
		{
			m_bViewsFolder = bViewsFolder;
			foreach (KmView.KmViewType viewType in new[] { KmView.KmViewType.k2dSimpleProj, KmView.KmViewType.k2dExactProj })
				m_children.Add(new CommandCreateView(bViewsFolder, viewType));
		}

		private CommandCreateView(bool bViewsFolder, KmView.KmViewType viewType) : base(KmView._cvtViewTypeToDisplayName(viewType))
		{
			m_bViewsFolder = bViewsFolder;
			m_viewType = viewType;
		}

		public override IEnumerable<ICommandItem> Children { get { return m_children; } }

		public override bool CanExecute(object parameter)
		{
			return ProjectManagerCreateCommands.GetTarget(parameter, m_bViewsFolder, out _, out _);
		}

		public override void Execute(object parameter)
		{
			if (m_viewType == KmView.KmViewType.kUndef
				|| !ProjectManagerCreateCommands.GetTarget(parameter, m_bViewsFolder, out McObjectId groupId, out KmProject.PrjType prjType))
				return;
			KmPMHelper.Command = KmProjectManagerCommand.kGroup_CreateView;
			KmPMHelper.Command_ProjectNodeID = groupId;
			KmPMHelper.Command_PrjType = prjType;
			KmPMHelper.Command_ViewType = m_viewType;
			KmPMHelper.RunCommand();
		}

		public override void UpdateImages() { }
	}

	/// <summary>
	/// Creates a reinforcement material of the selected group: its items are the subtypes of the
	/// project's material type.
	/// </summary>
	public class CommandCreateRfMaterial : ThemedCommandItem
	{
		private static CommandCreateRfMaterial m_Instance;
		private readonly string m_subTypeId;
		private readonly ObservableCollection<ICommandItem> m_children = new ObservableCollection<ICommandItem>();

		private CommandCreateRfMaterial() : base(Strings.Materials)
		{
			KmPMHelper.OnSpecTypesChanged += (sender, e) => GetSubTypes();
			GetSubTypes();
		}

		private CommandCreateRfMaterial(RfElementType.RfTypeData subType) : base(subType.m_sLocalName)
		{
			m_subTypeId = subType.ID;
		}

		public static CommandCreateRfMaterial Instance
		{
			get { return m_Instance ?? (m_Instance = new CommandCreateRfMaterial()); }
		}

		public override IEnumerable<ICommandItem> Children { get { return m_children; } }

		public override bool CanExecute(object parameter)
		{
			return ProjectManagerCreateCommands.GetTarget(parameter, false, out McObjectId groupId, out _) && !groupId.IsNull;
		}

		public override void Execute(object parameter)
		{
			if (string.IsNullOrEmpty(m_subTypeId) || !ProjectManagerCreateCommands.GetTarget(parameter, false, out McObjectId groupId, out _) || groupId.IsNull)
				return;
			KmPMHelper.Command = KmProjectManagerCommand.kGroup_CreateRfMetaMaterial;
			KmPMHelper.Command_ProjectNodeID = groupId;
			KmPMHelper.Command_ObjectType = m_subTypeId;
			KmPMHelper.RunCommand();
		}

		private void GetSubTypes()
		{
			m_children.Clear();
			RfElementType material = KmProject.TryGetCurrent()?.GetRfElement("Material");
			if (material?.SubtypesArr == null)
				return;
			foreach (RfElementType.RfTypeData subType in material.SubtypesArr)
			{
				if (subType != null && !string.IsNullOrEmpty(subType.m_sLocalName))
					m_children.Add(new CommandCreateRfMaterial(subType));
			}
		}

		public override void UpdateImages() { }
	}
}
