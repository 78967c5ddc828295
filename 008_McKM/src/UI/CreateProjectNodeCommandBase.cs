/*
 * Builds the root of the project manager's create menu and the theme-aware base for its items.
 * ThemedCommandItem loads icons through UpdateImages on construction and again on each
 * KmPMHelper.OnThemeChanged event. CommandCreateProjectUnit holds the top-level entries, while
 * CommandCreateKmObject and CommandCreateRfObject group the Km and Rf creation commands, mixing
 * shared singletons with new instances. Each of these three containers is enabled when no command
 * is running, at most one item is selected and at least one child reports CanExecute true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelvira;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
	public abstract class ThemedCommandItem : Pelvira.Wpf.ViewModels.Commands.CommandItem
	{
		public abstract void UpdateImages();

		public ThemedCommandItem(string name) : base(name)
		{
			// This virtual call runs before any derived constructor body, so overrides may use
			// only what exists already, such as the static ImageStore images the shown overrides
			// read.
			UpdateImages();
			// The static event keeps a reference to every item it was added to, each submenu child
			// included, and no handler is removed here.
			KmPMHelper.OnThemeChanged += OnThemeChanged;
		}

		private void OnThemeChanged(object sender, EventArgs e)
		{
			UpdateImages();
		}
	}

	public class CommandCreateProjectUnit : ThemedCommandItem
	{
		#region --- PrivateMemebers ---

		private ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem> m_children = new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();

		#endregion

		#region --- Constructor ---

		public CommandCreateProjectUnit() : base(Strings.PM_CreateCommand)
		{
			// Entries appear in the submenu in the order of these Add calls.
			m_children.Add(new CommandCreateGroup(KmGroup.KmGroupType.kConstruction));
			m_children.Add(new CommandCreateView(false));
			m_children.Add(new CommandCreateKmObject());
			m_children.Add(new CommandCreateRfObject());
			m_children.Add(new CommandCreateEmbeddedGroup());
		}

		#endregion

		#region --- ICommandItem implementation ---

		public override IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> Children
		{
			get
			{
				return m_children;
			}
		}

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

			if (m_children == null)
				return false;

			// Returns at the first child that can execute; null entries are skipped, and an empty
			// list gives false.
			foreach (var child in m_children)
			{
				if (child != null && child.CanExecute(parameter))
				{
					return true;
				}
			}
			return false;
		}

		#endregion
		public override void UpdateImages()
		{
			Image = ImageStore.Plus_16x16;
			DisabledImage = ImageStore.Plus_16x16;
		}
	}

	/// <summary>
	/// Not a themed item, so it has no icons of its own and does not react to theme changes.
	/// </summary>
	public class CommandCreateKmObject : Pelvira.Wpf.ViewModels.Commands.CommandItem
	{
		#region --- PrivateMemebers ---

		private ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem> m_children = new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();

		#endregion

		#region --- Constructor ---

		public CommandCreateKmObject() : base(Strings.KM_Object)
		{
			// Instance is shared: every CommandCreateKmObject adds the same singleton, so its type
			// list and event subscription exist only once.
			m_children.Add(CommandCreateKmMetaObject.Instance);
			m_children.Add(new CommandCreateKmMetaPlate());
			m_children.Add(new CommandCreateKmMetaFence());
		}

		#endregion --- Constructor ---

		#region --- ICommandItem implementation ---

		public override IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> Children
		{
			get
			{
				return m_children;
			}
		}

		public override bool CanExecute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return false;

			if (vm.IsInCommand)
				return false;

			if (vm.SelectedItemsCount > 1)
				return false;

			if (m_children == null)
				return false;

			foreach (var child in m_children)
			{
				if (child != null && child.CanExecute(parameter))
				{
					return true;
				}
			}
			return false;
		}

		#endregion
	}

	public class CommandCreateRfObject : Pelvira.Wpf.ViewModels.Commands.CommandItem
	{
		#region --- PrivateMemebers ---

		private ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem> m_children = new ObservableCollection<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();

		#endregion

		#region --- Constructor ---

		public CommandCreateRfObject() : base(Strings.RF_Object)
		{
			// The bar and material commands are shared singletons; the grid and pile commands are
			// new for each container.
			m_children.Add(CommandCreateRfBarObject.Instance);
			m_children.Add(new CommandCreateRfMetaGrid());
			m_children.Add(new CommandCreateKmMetaPile());
			m_children.Add(CommandCreateRfMaterial.Instance);
		}

		#endregion

		#region --- ICommandItem implementation ---

		public override IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> Children
		{
			get
			{
				return m_children;
			}
		}

		/// <summary>
		/// Same rule as the Km container: enabled only if some child, such as the grid or pile
		/// command on a single group node, can execute.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return false;

			if (vm.IsInCommand)
				return false;

			if (vm.SelectedItemsCount > 1)
				return false;

			if (m_children == null)
				return false;

			foreach (var child in m_children)
			{
				if (child != null && child.CanExecute(parameter))
				{
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
