using System.Linq;
using System.Windows.Media;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Ifc.ViewModels
{
	/// <summary>
	/// ViewModel of IFC viewer.
	/// </summary>
	internal class IfcNodeViewModel : Multicad.Architecture.ViewModels.PropertySetViewModel, System.IDisposable
	{
		#region ctor&dtor


		internal IfcNodeViewModel(IArchNodeWithProperties obj, SolutionTreeViewModel treeView)
			: this(obj, treeView, null)
		{
		}

		internal IfcNodeViewModel(IArchNodeWithProperties obj, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent)
			: base(obj, treeView, parent)
		{
			var node = obj as IfcArchNodeBase;
			if (node != null)
			{
				// Any change to the node's children marks the cached child view models stale and
				// refreshes this item.
				node.Children.CollectionChanged += ifcNodeChildren_CollectionChanged;

				var arch = obj as IfcArchNode;
				if (arch != null)
				{
					// Only IfcArchNode raises Selected; other IfcArchNodeBase nodes are tracked
					// for child changes only.
					arch.Selected += Entity_Selected;
				}
			}
		}
		#endregion

		#region public properties
		/// <summary>
		/// Gets or sets a value indicating whether children of this node are initialized (all children are matching
		/// their actual state).
		/// </summary>
		/// <value><c>true</c> if children are initialized; otherwise, <c>false</c>.</value>
		internal bool ChildrenAreInitialized { get; set; }
		#endregion
		#region override methods

		/// <summary>
		/// Инициализирует коллекцию контекстных команд для удаления, и для Multicad.
		/// Переопределено для поставки команд удаления.
		/// </summary>
		/// <returns>Коллекция команд для объекта.</returns>
		protected override System.Collections.Generic.IEnumerable<ICommandItem> InitCommandsCore()
		{
			var result = new System.Collections.Generic.List<ICommandItem>();

			var archNode = this.ArchObject as IfcArchNode;
			// Project nodes get no select-in-drawing command and no show or hide commands.
			if (archNode != null && !(archNode is IProjectNode))
			{
				result.Add(new SelectDbEntityCommand(new McObjectId(archNode.Id), new CurrentDrawingObjectSelector { BringToView = true }));
			}

			if (!(archNode is IProjectNode))
			{
				result.Add(new ShowHideCommand(TreeViewModel));
				result.Add(new ShowHideOnlyThisCommand(TreeViewModel));
			}

			// Поставим команды удаления
			if (archNode != null)
			{
				// Null entry acts as a separator before the delete command.
				result.Add(null);
				result.Add(new DeleteIfcEntityCommand(IfcViewerInitializer.IfcViewerApp, archNode.IfcObject));
			}

			return result;
		}

		/// <summary>
		/// Уведомляет подписчиков об изменении значения свойства.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);

			if (propertyName == Util.GetNameOf(() => IsChecked))
			{
				var visible = ArchObject as IVisible;
				if (visible != null)
				{
					bool? isChecked = IsChecked;
					// Visible unless the box is explicitly unchecked; the indeterminate state
					// counts as visible.
					visible.Visible = (isChecked ?? false) || isChecked == null;
				}
			}
		}

		/// <summary>
		/// Обновляет состояние свойства IsChecked.
		/// </summary>
		protected override void RefreshIsChecked()
		{
			bool visible = true;
			var visibleObject = ArchObject as IVisible;
			if (visibleObject != null)
			{
				visible = visibleObject.Visible;
			}

			// A hidden object forces the box off without consulting the base logic.
			if (!visible)
			{
				IsChecked = false;
			}
			else
			{
				base.RefreshIsChecked();
			}
		}

		/// <summary>
		/// Refreshes the children.
		/// </summary>
		public override void RefreshChildren()
		{
			if (ChildrenAreInitialized)
			{
				// Once built, children are refreshed in place instead of being rebuilt.
				foreach (var child in Items.OfType<ArchTreeNodeViewModel>())
				{
					child.Refresh();
				}
			}
			else
			{
				base.RefreshChildren();
				// Set after the base rebuild; a collection change clears it to force a rebuild
				// next time.
				ChildrenAreInitialized = true;
			}		
		}

		#region image property

		/// <summary>
		/// Getter of image property.
		/// </summary>
		protected override ImageSource ImageCore
		{
			get
			{
				var productGroup = ArchObject as IfcProductGroupNode;
				if (productGroup != null)
				{
					return McArchProjectTreeViewModelBuilder.GetImage(productGroup.ContentType);
				}

				return base.ImageCore;
			}
		}

		#endregion

		#endregion

		#region private methods
		/// <summary>
		/// Entities the selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Entity_Selected(object sender, System.EventArgs e)
		{

			var tree = TreeViewModel;
			if (tree != null)
			{
				// Selection raised from the model replaces the whole tree selection with this
				// node.
				tree.SelectedItems.Clear();
			}

			IsSelected = true;
		}
		/// <summary>
		/// Ifcs the node children_ collection changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		void ifcNodeChildren_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			ChildrenAreInitialized = false;
			Refresh();
		}
		#endregion



		#region public methods
		/// <summary>
		/// Executes application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{

			var node = ArchObject as IfcArchNodeBase;
			if (node != null)
			{
				node.Children.CollectionChanged -= ifcNodeChildren_CollectionChanged;
			}

			var arch = ArchObject as IfcArchNode;
			if (arch != null)
			{
				// Selected is subscribed only for IfcArchNode.
				arch.Selected -= Entity_Selected;
			}

			ClearChildren();
		}
		#endregion
	}
}
