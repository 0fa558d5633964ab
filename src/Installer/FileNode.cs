namespace Installer
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.IO;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using Viewer.Data;

	/// <summary>
	/// A file of the installed product, taken from SourcePath when the package is built.
	/// </summary>
	[DisplayMenu("F&ile")]
	public class FileNode : ContentNode
	{
		public const int ICON_FILE = 1;
		public const int ICON_MISSING = 2;

		private string sourcePath;

		public FileNode(string name, string sourcePath) : base(name, true)
		{
			this.sourcePath = sourcePath;
		}

		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string SourcePath
		{
			get { return sourcePath; }
			set { sourcePath = value; }
		}

		public override bool AllowNameEdit
		{
			get { return mayEdit; }
		}

		/// <summary>
		/// The icon marks a source file that is gone.
		/// </summary>
		public override INodeState State
		{
			get { return new ObjectState(File.Exists(sourcePath) ? ICON_FILE : ICON_MISSING); }
		}

		private bool mayEdit
		{
			get { return !IncludeNode.IsIncluded(this); }
		}

		[Action("Delete", State = "mayEdit")]
		public void Delete()
		{
			EditContext.History.Execute(new MoveAction("Delete " + Name, this, Parent, null));
		}

		public override DragDropEffects mayDrag(object sender, ItemDragEventArgs e)
		{
			return mayEdit ? DragDropEffects.Move : DragDropEffects.None;
		}
	}
}
