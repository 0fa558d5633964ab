/*
 * A folder of the installer tree that can gain subfolders and files, be deleted and take part in
 * drag and drop. Every edit goes through EditContext.History as a MoveAction, so it can be undone.
 * Folders under an IncludeNode are read-only. The folder directly under the root, which is the
 * install folder, can be neither deleted nor dragged.
 */
namespace Installer
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using Viewer.Data;

	/// <summary>
	/// A folder of the installed product; the root's own folder is the install folder.
	/// </summary>
	[DisplayMenu("&Folder")]
	public class FolderNode : ContentNode
	{
		public FolderNode(string name) : base(name, false)
		{
		}

		public override bool AllowNameEdit
		{
			get { return mayEdit; }
		}

		private bool mayEdit
		{
			get { return !IncludeNode.IsIncluded(this); }
		}

		private bool mayDelete
		{
			// A folder whose parent is the root is the install folder, so it stays in place.
			get { return mayEdit && !(Parent is InstallerRoot); }
		}

		[Action("Add folder", State = "mayEdit")]
		public void AddFolder()
		{
			EditContext.History.Execute(new MoveAction("Add folder", new FolderNode("New Folder"), null, this));
		}

		[Action("Add files...", State = "mayEdit")]
		public void AddFiles()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = true;
			ofd.Title = "Add files...";
			if (ofd.ShowDialog(InstallerRoot.MasterForm) != DialogResult.OK)
				return;
			foreach (string file in ofd.FileNames)
			{
				string name = Path.GetFileName(file);
				// Each picked file becomes its own undo step, named after the file and keeping its
				// absolute path as source.
				EditContext.History.Execute(new MoveAction("Add file " + name, new FileNode(name, Path.GetFullPath(file)), null, this));
			}
		}

		[Action("Delete", Group = 1, State = "mayDelete")]
		public void Delete()
		{
			EditContext.History.Execute(new MoveAction("Delete " + Name, this, Parent, null));
		}

		public override DragDropEffects mayDrag(object sender, ItemDragEventArgs e)
		{
			return mayDelete ? DragDropEffects.Move : DragDropEffects.None;
		}

		/// <summary>
		/// Takes a dragged file or folder, but never a folder into itself or below it.
		/// </summary>
		public override DragDropEffects mayDrop(object sender, DragEventArgs e)
		{
			ContentNode dragged = draggedNode(e);
			if (dragged == null || !mayEdit)
				return DragDropEffects.None;
			// Walks from this folder up to the root. Meeting the dragged node means the target
			// lies inside it, and the move would cut that subtree off the tree.
			for (ContentNode n = this; n != null; n = n.Parent)
			{
				if (n == dragged)
					return DragDropEffects.None;
			}
			return DragDropEffects.Move;
		}

		public override void doDrop(object sender, DragEventArgs e)
		{
			ContentNode dragged = draggedNode(e);
			EditContext.History.Execute(new MoveAction("Move " + dragged.Name, dragged, dragged.Parent, this));
		}

		private static ContentNode draggedNode(DragEventArgs e)
		{
			// File data is tried first, then folder data; anything else gives null, and mayDrop
			// refuses it.
			object data = e.Data.GetData(typeof(FileNode));
			if (data == null)
				data = e.Data.GetData(typeof(FolderNode));
			return data as ContentNode;
		}
	}
}
