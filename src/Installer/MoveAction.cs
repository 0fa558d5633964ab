namespace Installer
{
	using System;
	using Viewer.Data;

	/// <summary>
	/// Moves a node from one parent to another. Without an old parent it adds the node, without a
	/// new one it deletes it; Unperform moves it back.
	/// </summary>
	internal class MoveAction : NodeAction
	{
		private ContentNode moved;
		private ContentNode from;
		private ContentNode to;

		public MoveAction(string name, ContentNode moved, ContentNode from, ContentNode to) :
			base((to != null) ? to : from, name, true)
		{
			this.moved = moved;
			this.from = from;
			this.to = to;
		}

		public override void Perform()
		{
			base.Perform();
			move(from, to);
		}

		public override void Unperform()
		{
			base.Unperform();
			move(to, from);
		}

		private void move(ContentNode oldParent, ContentNode newParent)
		{
			if (oldParent != null)
			{
				oldParent.Children.Remove(moved);
				oldParent.NotifyDataChanged();
			}
			if (newParent != null)
			{
				newParent.Children.Add(moved);
				newParent.NotifyDataChanged();
			}
		}
	}
}
