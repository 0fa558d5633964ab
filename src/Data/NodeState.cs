namespace Viewer.Data
{
	using System;

	/// <summary>
	/// The state a node shows in the tree.
	/// </summary>
	public interface INodeState
	{
	}

	/// <summary>
	/// A state shown as the image with the index Icon.
	/// </summary>
	public class ObjectState : INodeState
	{
		private int icon;

		public ObjectState(int icon)
		{
			this.icon = icon;
		}

		public int Icon
		{
			get { return icon; }
		}
	}
}
