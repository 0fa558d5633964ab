namespace Installer
{
	using System;
	using System.ComponentModel;
	using System.Xml;
	using Viewer.Data;

	/// <summary>
	/// Another project whose install folder's folders and files belong to this installer too.
	/// Its content is read from that project's file and is not edited here.
	/// </summary>
	[DisplayMenu("In&clude")]
	public class IncludeNode : ContentNode
	{
		private string path;
		private bool loaded = false;

		public IncludeNode(string path) : base(System.IO.Path.GetFileNameWithoutExtension(path), false)
		{
			this.path = path;
			Load(false);
		}

		public string Path
		{
			get { return path; }
		}

		public override bool ShouldLoad
		{
			get { return !loaded; }
		}

		/// <summary>
		/// Reads the other project's install folder; a file that cannot be read is reported in
		/// the error log and leaves the include unloaded.
		/// </summary>
		public override void Load(bool force)
		{
			if (loaded && !force)
				return;
			Children.Clear();
			try
			{
				XmlElement project = InstallerRoot.readProject(path);
				XmlElement folder = (XmlElement)project.SelectSingleNode("Folder");
				if (folder != null)
					InstallerRoot.readChildren(folder, this);
				loaded = true;
			}
			catch (Exception e)
			{
				EditContext.ErrorLog.WriteLine("Cannot load include " + path + ": " + e.Message);
			}
			NotifyDataChanged();
		}

		[Action("Remove")]
		public void Remove()
		{
			EditContext.History.Execute(new MoveAction("Remove " + Name, this, Parent, null));
		}

		internal static bool IsIncluded(ContentNode node)
		{
			for (ContentNode n = node; n != null; n = n.Parent)
			{
				if (n is IncludeNode)
					return true;
			}
			return false;
		}
	}
}
