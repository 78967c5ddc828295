/*
 * Builds the Rf bar creation command and its submenu of per-subtype commands. A lazily created
 * singleton is the menu parent. Its constructor subscribes to KmPMHelper.OnSpecTypesChanged and
 * fills the children from the subtypes of the current project's "PartRod" element, then fills them
 * again on each such event. Each child carries one subtype's local name. Its Execute resolves a
 * target project node and hands the request to KmPMHelper as kRfMetaBar_Create with that name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;
using McKM.UI.ViewModels;

namespace McKM.UI
{
	public class CommandCreateRfBarObject : CommandCreateMetaObjectBase
	{
		#region --- PrivateMemebers ---

		private string m_localizedObjType = string.Empty;
 		/// <summary>
 		/// Created on the first read of Instance; only this parent instance subscribes to the
 		/// spec-types event and owns a filled child list.
 		/// </summary>
 		private static CommandCreateRfBarObject m_Instance = null;

		private ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem> m_children = 
			new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();
		#endregion

		#region --- Constructor ---
		private CommandCreateRfBarObject() // Родитель
			: base(Strings.RfBarClsName) 
		{
			KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
			GetObjectTypes();
		}

		/// <summary>
		/// Child constructor: the base name is Strings.ObjInstClsName, but Name is then overwritten
		/// with the subtype name, which is what the menu shows and what GetObjectTypes sorts by.
		/// Children never subscribe to the event.
		/// </summary>
		private CommandCreateRfBarObject(string localizedRFMetaObjectType) // Наследник
			: base(Strings.ObjInstClsName)
		{
			m_localizedObjType = localizedRFMetaObjectType;
			Name = localizedRFMetaObjectType;
		}

		public static CommandCreateRfBarObject Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new CommandCreateRfBarObject();

				return m_Instance;
			}
		}
		#endregion


		#region ICommandItem implementation

		public override IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> Children
		{
			get
			{
				return m_children;
			}
		}

		public override void Execute(object parameter)
		{
			// The target node is the selected group node. Otherwise, with a project open, it is
			// the working group of type KM, or of the selected root node's PrjType. When no node
			// ID results, nothing runs.
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			Pelvira.McObjectId nodeId = Pelvira.McObjectId.Null;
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

			// The request is passed through KmPMHelper's static properties rather than arguments,
			// so all of them are set before RunCommand. The parent instance itself passes an empty
			// object type.
			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kRfMetaBar_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId;
				KmPMHelper.Command_ObjectType = m_localizedObjType;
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
		/// Rebuilds the children from scratch. The early returns for no open project or no subtypes
		/// leave the list empty, and only the full path raises the Children notification.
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

			RfElementType typePartRod = project.GetRfElement("PartRod");
			if (typePartRod == null || typePartRod.SubtypesArr == null)
				return;

			foreach (var subtype in typePartRod.SubtypesArr)
			{
				// Subtypes that are null or have an empty local name get no entry.
				if (subtype != null && !string.IsNullOrEmpty(subtype.m_sLocalName))
				{
					m_children.Add(new CommandCreateRfBarObject(subtype.m_sLocalName));
				}
			}

			// Ordering produces a new collection, so m_children is replaced. The Children
			// notification below lets bindings pick up the new instance instead of the cleared old
			// one.
			m_children = new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>
				(m_children.OrderBy(x => x.Name, System.Collections.Generic.Comparer<string>.Create(ViewModels.AlphanumComparatorFast.Compare)));
			NotifyPropertyChanged(() => Children);
		}
		#endregion
	}
}
