namespace Viewer.Data
{
	using System;
	using System.Collections;

	/// <summary>
	/// A typed list of content nodes. The children collection of a node also sets the Parent of
	/// what it takes in or gives up.
	/// </summary>
	public class NodeCollection : CollectionBase
	{
		private bool unique;
		private ContentNode owner = null;

		public NodeCollection(bool unique)
		{
			this.unique = unique;
		}

		internal NodeCollection(ContentNode owner) : this(true)
		{
			this.owner = owner;
		}

		public ContentNode this[int index]
		{
			get { return (ContentNode)List[index]; }
		}

		public void Add(ContentNode node)
		{
			if (!unique || !List.Contains(node))
				List.Add(node);
		}

		public void Remove(ContentNode node)
		{
			List.Remove(node);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (owner != null)
				((ContentNode)value).Parent = owner;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (owner != null)
				((ContentNode)value).Parent = null;
		}
	}
}
