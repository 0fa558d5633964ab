namespace Viewer.Data
{
	using System;

	/// <summary>
	/// An undoable edit of a node; its name is the text that the Undo and Redo menu items show.
	/// </summary>
	public abstract class NodeAction
	{
		private ContentNode node;
		private string name;
		private bool changesData;
		private bool wasChanged = false;

		protected NodeAction(ContentNode node, string name, bool changesData)
		{
			this.node = node;
			this.name = name;
			this.changesData = changesData;
		}

		public ContentNode Node
		{
			get { return node; }
		}

		public virtual void Perform()
		{
			if (changesData)
			{
				wasChanged = node.Changed;
				node.Changed = true;
			}
		}

		public virtual void Unperform()
		{
			if (changesData)
				node.Changed = wasChanged;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
