namespace Viewer.Data
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Names the main menu that a node class puts up while it or a node below it is selected.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DisplayMenuAttribute : Attribute
	{
		private string text;

		public DisplayMenuAttribute(string text)
		{
			this.text = text;
		}

		public string Text
		{
			get { return text; }
		}
	}

	/// <summary>
	/// Makes a node method a menu item. State names a bool member that enables the item;
	/// QueryUser asks before the action runs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class ActionAttribute : Attribute
	{
		private string actionName;
		public int Group = 0;
		public Shortcut Shortcut = Shortcut.None;
		public string State = null;
		public bool QueryUser = false;

		public ActionAttribute(string actionName)
		{
			this.actionName = actionName;
		}

		public string ActionName
		{
			get { return actionName; }
		}
	}
}
