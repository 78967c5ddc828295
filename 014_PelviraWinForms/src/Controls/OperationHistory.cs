using System;
using System.Collections.Generic;

namespace Pelvira.WinForms.Controls
{
	/// <summary>
	/// Undo and redo of the RichEdit's edits: each edit is stored as the pair of actions that
	/// undoes and redoes it.
	/// </summary>
	public class OperationHistory
	{
		private readonly Stack<KeyValuePair<Action, Action>> undoStack = new Stack<KeyValuePair<Action, Action>>();
		private readonly Stack<KeyValuePair<Action, Action>> redoStack = new Stack<KeyValuePair<Action, Action>>();

		public bool CanUndo { get { return undoStack.Count > 0; } }

		public bool CanRedo { get { return redoStack.Count > 0; } }

		/// <summary>
		/// Runs redo now and stores the pair; the edits undone before are no longer redone.
		/// </summary>
		public void ExecuteAndStore(Action undo, Action redo)
		{
			redo();
			undoStack.Push(new KeyValuePair<Action, Action>(undo, redo));
			redoStack.Clear();
		}

		public void Undo()
		{
			if (undoStack.Count == 0) return;
			KeyValuePair<Action, Action> operation = undoStack.Pop();
			operation.Key();
			redoStack.Push(operation);
		}

		public void Redo()
		{
			if (redoStack.Count == 0) return;
			KeyValuePair<Action, Action> operation = redoStack.Pop();
			operation.Value();
			undoStack.Push(operation);
		}

		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
		}
	}
}
