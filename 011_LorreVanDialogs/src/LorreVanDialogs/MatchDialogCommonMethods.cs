/*
 * Connects TableTreeView controls to a TreeMatchDialogViewModel: it mirrors view-model nodes into
 * tree nodes and turns drag, drop and right-click events into view-model calls. Each tree node
 * keeps its view model in AssociatedObject, which is how every handler here finds the view model
 * under the mouse. Drags start only for nodes the view model allows and use the Link effect. A
 * missing source or target node is passed on as null.
 */
namespace LorreVanDialogs
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>
	/// Содержит методы, которые могут быть использованы в нескольких различных окнах для матчинга
	/// </summary>
	public class MatchDialogCommonMethods
	{
		/// <summary>
		/// Отображает элементы ViewModel в указанном дереве
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="tableTreeView">Дерево для заполнения узлами</param>
		/// <param name="syncNodes">Синхронизируемая модель представления</param>
		internal static void PopulateTreeView<T>(MyControls.TableTreeView.TableTreeView tableTreeView, IEnumerable<MatcherTreeNodeViewModel<T>> syncNodes)
		{
			// A null tree raises an ApplicationException. Otherwise the tree is rebuilt from
			// scratch, header first, so calling this again replaces the nodes rather than adding
			// to them.
			if (tableTreeView != null)
			{
				tableTreeView.Nodes.Clear();
				tableTreeView.AddHeader();
				foreach (MatcherTreeNodeViewModel<T> rootNode in syncNodes)
					PopulateTreeViewNode<T>(tableTreeView, null, rootNode);
			}
			else
				throw new ApplicationException("Целевое дерево не укаано в экземпляре объекта. Действие: заполнение дерева узлами");
		}

		private static void PopulateTreeViewNode<T>(MyControls.TableTreeView.TableTreeView tableTreeView, MyControls.TableTreeView.TableTreeNode parentNode, MatcherTreeNodeViewModel<T> node)
		{
			MyControls.TableTreeView.TableTreeNode currentNode;
			// Only property-set nodes get their caption as node text; other nodes are created
			// without text.
			if (node.MatchObject.MatchObjectType == MatchObjectType.PropertySet)
				currentNode = new MyControls.TableTreeView.TableTreeNode(node.Caption);
			else
				currentNode = new MyControls.TableTreeView.TableTreeNode();

			currentNode.AssociatedObject = node;
			currentNode.BackColor = node.BackColor;
			currentNode.ForeColor = node.ForeColor;
			if (parentNode == null)
				tableTreeView.Nodes.Add(currentNode);
			else
				parentNode.Nodes.Add(currentNode);
			// Recurses over children that are matcher view models of the same type argument; any
			// other child is skipped.
			foreach (MatcherTreeNodeViewModel<T> childNode in node.Children.OfType<MatcherTreeNodeViewModel<T>>())
				PopulateTreeViewNode(tableTreeView, currentNode, childNode);
		}

		internal static void DragOver<T>(TreeMatchDialogViewModel<T> viewModel, object sender, DragEventArgs e)
		{
			MyControls.TableTreeView.TableTreeNode sourceTreeNodeView = (MyControls.TableTreeView.TableTreeNode)e.Data.GetData(typeof(MyControls.TableTreeView.TableTreeNode));
			// DragEventArgs X and Y are screen coordinates, so they are converted to client
			// coordinates before the hit test. A point over empty space yields a null target view
			// model.
			MyControls.TableTreeView.TableTreeView tree = (MyControls.TableTreeView.TableTreeView)sender;
			// Find targetTreeNodeView
			MyControls.TableTreeView.TableTreeNode targetTreeNodeView = tree.HitTest(tree.PointToClient(new System.Drawing.Point(e.X, e.Y))).Node;
			viewModel.DragOver(sourceTreeNodeView != null ? sourceTreeNodeView.AssociatedObject as MatcherTreeNodeViewModel<T> : null, targetTreeNodeView != null ? targetTreeNodeView.AssociatedObject as MatcherTreeNodeViewModel<T> : null);
		}

		/// <summary>
		/// Same lookup as DragOver, but the match is committed through the view model's DragDrop.
		/// </summary>
		internal static void DragDrop<T>(TreeMatchDialogViewModel<T> viewModel, object sender, DragEventArgs e)
		{
			MyControls.TableTreeView.TableTreeNode sourceTreeNodeView = (MyControls.TableTreeView.TableTreeNode)e.Data.GetData(typeof(MyControls.TableTreeView.TableTreeNode));
			MyControls.TableTreeView.TableTreeView tree = (MyControls.TableTreeView.TableTreeView)sender;
			// Find targetTreeNodeView
			MyControls.TableTreeView.TableTreeNode targetTreeNodeView = tree.HitTest(tree.PointToClient(new System.Drawing.Point(e.X, e.Y))).Node;
			viewModel.DragDrop(sourceTreeNodeView != null ? sourceTreeNodeView.AssociatedObject as MatcherTreeNodeViewModel<T> : null, targetTreeNodeView != null ? targetTreeNodeView.AssociatedObject as MatcherTreeNodeViewModel<T> : null);
		}

		internal static void ItemDrag<T>(Form form, TreeMatchDialogViewModel<T> viewModel, ItemDragEventArgs e)
		{
			MyControls.TableTreeView.TableTreeNode currentItem = (MyControls.TableTreeView.TableTreeNode)e.Item;
			// Starts a Link drag only when the node's view model passes NodeMatchIsAllowed. The
			// matcher view model in this program also rejects nodes whose AssociatedObject is not
			// a matcher view model.
			if (currentItem != null && viewModel.NodeMatchIsAllowed(currentItem.AssociatedObject as MatcherTreeNodeViewModel<T>))
				form.DoDragDrop(e.Item, DragDropEffects.Link);
		}

		/// <summary>
		/// Очищает сопоставление для сопоставления элемента модели представления
		/// </summary>
		/// <param name="viewModel">Модель представления диалога</param>
		/// <param name="sender">Дерево</param>
		/// <param name="e">Данные события</param>
		internal static void TreeViewMouseDown(TreeMatchDialogViewModel<object> viewModel, object sender, MouseEventArgs e)
		{
			// Mouse event coordinates are already relative to the client area, so no conversion is
			// needed here, unlike in the drag handlers.
			MyControls.TableTreeView.TableTreeViewHitTestInfo currentNode = ((MyControls.TableTreeView.TableTreeView)sender).HitTest(new System.Drawing.Point(e.X, e.Y));
			// Nodes that are not PropertyMatcherDialogTreeNodeViewModel, and clicks on empty
			// space, give null, which is passed to ClearMatch unchanged.
			PropertyMatcherDialogTreeNodeViewModel matchObject = currentNode.Node != null ? currentNode.Node.AssociatedObject as PropertyMatcherDialogTreeNodeViewModel : null;

			// Удаление сопоставления по правой кнопке мыши
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
				viewModel.ClearMatch(matchObject);
		}
	}
}
