/*
 * Shows a tree of element specification nodes, modal or modeless, and passes edits to
 * ElementSpecificationDialogViewModel: a selection change sets SelectedNode, the add-group button
 * calls AddNode, and a drop calls DropNode with the target and dragged nodes. Drag state lives in
 * two fields: a left-button press records the pressed TreeViewItem and the start point, a move
 * past the system drag distance starts DoDragDrop, and release, drop or the end of a drag clears
 * it. Drag-over handlers allow Move only over real nodes that are not ElSpecNewNodeViewModel, and
 * they scroll near the edges. Clicks on text boxes inside items get their own focus and caret
 * handling.
 */
using McKM.UI.ViewModels;
using Pelvira.Wpf.Extensions;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace McKM.UI.Views
{
	public partial class ElementSpecificationDialog
	{
		/// <summary>
		/// Setting Owner to the native handle keeps this window above that window;
		/// CommonWindow_Loaded is attached to Loaded.
		/// </summary>
		public ElementSpecificationDialog(IntPtr parentHandle, ElementSpecificationDialogViewModel vm)
		{
			this.InitializeComponent();
			m_VM = vm;
			WindowInteropHelper wih = new WindowInteropHelper(this);
			wih.Owner = parentHandle;
			this.DataContext = m_VM;
			this.Loaded += Pelvira.Wpf.McWindow.CommonWindow_Loaded;
		}

		/// <summary>
		/// Window location and size are the values persisted between sessions.
		/// </summary>
		protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters => Pelvira.Wpf.Extensions.WindowPersistedParameters.Location |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Size |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Location |
																								   Pelvira.Wpf.Extensions.WindowPersistedParameters.Size;

		/// <summary>
		/// When the thread is modal (ShowDialog), setting DialogResult to true closes the window
		/// and returns true to the caller; otherwise the window is closed directly, since
		/// DialogResult may only be set on a modal window.
		/// </summary>
		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			IsClosedOnEnter = true;
			if (System.Windows.Interop.ComponentDispatcher.IsThreadModal == true)
				DialogResult = true; // Возвращение положительного значения
			else
				this.Close();
		}

		private void AddNewGroupButton_Click(object sender, RoutedEventArgs e)
		{
			// Only a Button sender adds a node, always calling AddNode with false.
			if (!(sender is Button)) return;
			m_VM.AddNode(false);
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
		{
			// A cleared selection, or a selected item whose data is not ElSpecBaseNodeViewModel,
			// sets SelectedNode to null.
			ElSpecBaseNodeViewModel node = null;
			if (e.NewValue != null)
			{
				node = e.NewValue as ElSpecBaseNodeViewModel;
			}			
			m_VM.SelectedNode = node;
		}

		#region DragAndDrop
		/// <summary>
		/// Records the drag source (null if sender is not a TreeViewItem) and the press point that
		/// MouseMove measures drag distance from, then selects the item under the pointer so one
		/// press both selects and can start a drag.
		/// </summary>
		private void TreeListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			m_DraggedTreeViewItem = sender as TreeViewItem;
			if (_TreeListView != null)
			{
				m_StartDragPnt = e.GetPosition(_TreeListView);
			}
			TreeViewItem item = e.OriginalSource as System.Windows.Controls.TreeViewItem;
			if (item == null)
			{
				item = ((DependencyObject)e.OriginalSource).FindVisualParent<TreeViewItem>();
			}
			if (item != null)
			{
				if (!item.IsSelected)
				{
					item.IsSelected = true;
				}					
			}

			// A press on an unfocused text box is marked handled so it does not reach the box; a
			// focused box still gets clicks for editing, and focus comes from a double-click.
			TextBox tb = GetTextBox(e);
			if (tb == null)
				return;
			if (tb.IsFocused == false)
				e.Handled = true;
		}

		private void TreeListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Clearing the source on release stops a later move from dragging a stale item.
			if (m_DraggedTreeViewItem != null)
			{
				m_DraggedTreeViewItem = null;
			}
		}

		private void TreeListView_MouseMove(object sender, MouseEventArgs e)
		{
			TreeView treeView = ((DependencyObject)e.OriginalSource).FindVisualParent<TreeView>();
			if (treeView == null) return;

			Point point = e.GetPosition(treeView);
			Vector diff = m_StartDragPnt - point;
			// The drag starts only with the left button held and a move beyond the system minimum
			// on either axis; if that minimum were 4, a 5-pixel horizontal move passes and a
			// 3-pixel one does not.
			if (e.LeftButton == MouseButtonState.Pressed &&
				(Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
				Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
			{
				if (m_DraggedTreeViewItem == null) return;
				if (m_VM == null) return;
				ElSpecBaseNodeViewModel draggedItem = m_DraggedTreeViewItem.DataContext as ElSpecBaseNodeViewModel;
				if (draggedItem == null) return;
				// New-node placeholders cannot be dragged.
				if (draggedItem is ElSpecNewNodeViewModel)
					return;

				// DoDragDrop runs synchronously through the item's dispatcher, so
				// TreeViewItem_Drop still sees m_DraggedTreeViewItem during the drop; the finally
				// clears it only after the drag ends, and any exception is discarded.
				object[] data = new object[] { m_DraggedTreeViewItem, draggedItem };
				try
				{
					m_DraggedTreeViewItem.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ParameterizedThreadStart(InitializeDragDrop), data);
				}
				catch
				{
				}
				finally
				{
					m_DraggedTreeViewItem = null;
				}
			}
		}

		/// <summary>
		/// Expects a two-element array of drag source and dragged node; any other parameter does
		/// nothing, and exceptions are discarded.
		/// </summary>
		private void InitializeDragDrop(object parameter)
		{
			try
			{
				object[] data = parameter as object[];
				if (data != null && data.Length == 2)
				{
					DragDrop.DoDragDrop(data[0] as System.Windows.DependencyObject, data[1], System.Windows.DragDropEffects.Move);
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Allows Move only over a TreeViewItem (sender or its visual parent) whose data is a node
		/// other than ElSpecNewNodeViewModel, otherwise None; the event is marked handled in every
		/// case.
		/// </summary>
		private void SetDragDropEffect(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;

			TreeViewItem thisItem = sender as TreeViewItem;
			if (thisItem == null)
				thisItem = ((DependencyObject)sender).FindVisualParent<TreeViewItem>();
			if (thisItem == null)
			{
				e.Handled = true; // Don't allow item to be dropped anywhere
				return;
			}

			ElSpecBaseNodeViewModel thisItemSource = thisItem.DataContext as ElSpecBaseNodeViewModel;
			if (thisItemSource == null || thisItemSource is ElSpecNewNodeViewModel)
			{
				e.Handled = true; // Don't allow item to be dropped anywhere
				return;
			}

			e.Effects = DragDropEffects.Move;
			e.Handled = true;
		}

		private void TreeViewItem_DragEnter(object sender, DragEventArgs e)
		{
			SetDragDropEffect(sender, e);
		}

		private void TreeViewItem_DragLeave(object sender, DragEventArgs e)
		{
			SetDragDropEffect(sender, e);
		}

		private void TreeViewItem_DragOver(object sender, DragEventArgs e)
		{
			SetDragDropEffect(sender, e);

			DependencyObject DepObj = sender as DependencyObject;
			if (DepObj != null)
			{
				ScrollViewer scrollViewer = DepObj.FindVisualParent<ScrollViewer>();
				if (scrollViewer != null)
				{
					// A pointer within 35 units of the top or bottom edge scrolls 7 units per
					// DragOver in that direction, only if the new offset stays between 0 and
					// ScrollableHeight; at offset 5 an upward step would give -2 and is skipped.
					double tolerance = 35;
					double verticalPos = e.GetPosition(scrollViewer).Y;
					double offset = 7;
					if (Pelvira.Util.FLT(verticalPos, tolerance))
					{ // Up
						if (Pelvira.Util.FGE(scrollViewer.VerticalOffset - offset, 0))
						{
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - offset);
						}
					}
					else if (Pelvira.Util.FGT(verticalPos, scrollViewer.ActualHeight - tolerance)) //Bottom
					{
						if (Pelvira.Util.FLE(scrollViewer.VerticalOffset + offset, scrollViewer.ScrollableHeight))
						{
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + offset);
						}
					}

				}
			}
		}

		/// <summary>
		/// Returns the TextBox that is the event source or its visual ancestor, or null.
		/// </summary>
		private TextBox GetTextBox(RoutedEventArgs e)
		{
			TextBox tb = e.OriginalSource as TextBox;
			if (tb == null && e.OriginalSource is DependencyObject)
			{
				tb = ((DependencyObject)e.OriginalSource).FindVisualParent<TextBox>();
			}

			return tb;
		}

		/// <summary>
		/// Needs both the receiving item's node and the dragged item's node; if either is missing
		/// the event is left unhandled and nothing moves.
		/// </summary>
		private void TreeViewItem_Drop(object sender, DragEventArgs e)
		{
			TreeViewItem itemReceiver = sender as TreeViewItem;

			if (itemReceiver == null) return;

			ElSpecBaseNodeViewModel targetNodeVM = itemReceiver.DataContext as ElSpecBaseNodeViewModel;

			if (targetNodeVM == null) return;

			if (m_DraggedTreeViewItem == null) return;

			ElSpecBaseNodeViewModel sourceNodeVM = m_DraggedTreeViewItem.DataContext as ElSpecBaseNodeViewModel;

			if (sourceNodeVM == null) return;
			m_VM.DropNode(targetNodeVM, sourceNodeVM);
			e.Handled = true;
			m_DraggedTreeViewItem = null;
		}

		/// <summary>
		/// These tunnelling handlers act only over a text box, applying the tree's drop rule and
		/// marking the event handled before the text box's own drag handling runs.
		/// </summary>
		private void TreeViewItem_PreviewDragOver(object sender, DragEventArgs e)
		{
			TextBox tb = GetTextBox(e);
			if (tb == null) return;
			SetDragDropEffect(sender, e);
		}

		private void TreeViewItem_PreviewDragEnter(object sender, DragEventArgs e)
		{
			TextBox tb = GetTextBox(e);
			if (tb == null) return;
			SetDragDropEffect(sender, e);
		}

		private void TreeViewItem_PreviewDragLeave(object sender, DragEventArgs e)
		{
			TextBox tb = GetTextBox(e);
			if (tb == null) return;
			TreeViewItem_DragLeave(sender, e);
		}

		/// <summary>
		/// Focuses the text box and places the caret at the nearest character boundary, handled so
		/// the item does not get the double-click.
		/// </summary>
		private void TreeViewItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			TextBox tb = GetTextBox(e);
			if (tb == null)
				return;
			int prevIndex = tb.GetCharacterIndexFromPoint(e.GetPosition(tb), false);
			int nextIndex = tb.GetCharacterIndexFromPoint(e.GetPosition(tb), true);
			// With snapping off, -1 means the point is past the characters; if the snapped index
			// is the last one, the caret goes after the text, e.g. "abc" gives 2 and then 3.
			if (prevIndex == -1 && (nextIndex + 1) == tb.Text.Length)
			{
				nextIndex++;
			}

			tb.Focus();
			tb.CaretIndex = nextIndex;
			e.Handled = true;
		}
		#endregion
		private ElementSpecificationDialogViewModel m_VM;

		/// <summary>Точка для запуска DragAndDrop</summary>
		private Point m_StartDragPnt = new Point();
		/// <summary>
		/// Set on press, read on move and drop, and cleared on release, after a drop, or when the
		/// drag ends.
		/// </summary>
		private TreeViewItem m_DraggedTreeViewItem;
	}
}
