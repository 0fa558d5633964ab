/*
 * Keeps two stacks of NodeAction objects. Execute performs an action, pushes it on undo and
 * empties redo. Undo and Redo move the top action between the stacks, reversing or repeating it,
 * and every change of the stacks raises Changed.
 */
namespace Viewer.Data
{
	using System;
	using System.Collections;

	/// <summary>
	/// The undo and redo stacks of node actions.
	/// </summary>
	public class History
	{
		private ArrayList undo = new ArrayList();
		private ArrayList redo = new ArrayList();

		public event EventHandler Changed;

		public bool CanUndo
		{
			get { return undo.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redo.Count > 0; }
		}

		public NodeAction UndoAction
		{
			get { return CanUndo ? (NodeAction)undo[undo.Count - 1] : null; }
		}

		public NodeAction RedoAction
		{
			get { return CanRedo ? (NodeAction)redo[redo.Count - 1] : null; }
		}

		/// <summary>
		/// Performs the action; only an action that did not throw can be undone.
		/// </summary>
		public void Execute(NodeAction action)
		{
			// Perform runs first; if it throws, neither stack changes and Changed is not raised.
			action.Perform();
			undo.Add(action);
			// A new action cuts off the undone branch, so redo is emptied.
			redo.Clear();
			onChanged();
		}

		public void Undo()
		{
			NodeAction action = UndoAction;
			if (action == null)
				return;
			// The action is popped before Unperform runs, so if Unperform throws it is on neither
			// stack.
			undo.RemoveAt(undo.Count - 1);
			action.Unperform();
			redo.Add(action);
			onChanged();
		}

		public void Redo()
		{
			NodeAction action = RedoAction;
			if (action == null)
				return;
			redo.RemoveAt(redo.Count - 1);
			action.Perform();
			undo.Add(action);
			onChanged();
		}

		public void Clear()
		{
			undo.Clear();
			redo.Clear();
			onChanged();
		}

		private void onChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
