/*
 * Tests save projects with Kit.Project and reopen or edit them through the form: the recent list
 * with an included project, undo and redo over edits made on the node objects, drop rules between
 * folders, icons for missing sources, names from a localization file, and a failed open.
 * InstallerRoot.Instance, EditContext.History and MyRegistry.LocalizationDB are static, so each
 * test reads them right after its own form starts, and the localization test restores the registry
 * value in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Installer;
using Viewer;
using Viewer.Data;
using Xunit;

/// <summary>
/// Projects: save and open, the recent list, undo and redo, drag and drop, state, localization.
/// </summary>
public class ProjectTests
{
	[Fact]
	public void SavedProjectWithIncludeOpensFromRecentProjectsWithSameTree()
	{
		string dir = Kit.NewDir();
		string included = Kit.Project(dir, "1.0.0");
		InstallerRoot root = new InstallerRoot();
		root.init();
		root.Name = "Main";
		root.Version = "2.0.0";
		// The included project sits beside Main's install folder and reloads as a subtree named
		// demo, after its file.
		root.Children.Add(new IncludeNode(included));
		root.InstallFolder.Children.Add(new FolderNode("empty"));
		root.FileName = Path.Combine(dir, "main.jwdi");
		root.Save(false);

		MasterForm form = MainWindowTests.Start(included);
		// The recent list is filled by the menu's popup handler, so it is called by hand; item 1
		// must be main.jwdi.
		Kit.Call(form, "menuItem1_Popup", null, null);
		MenuItem recent = ((MenuItem)Kit.Field(form, "miRecentProjects")).MenuItems[1];
		Assert.Equal(root.FileName, recent.Text);
		recent.PerformClick();

		TreeNode top = MainWindowTests.Tree(form).Nodes[0];
		// New Product is the default name of Main's install folder, which holds the added folder
		// empty.
		Assert.Equal("Main[demo[a.txt,sub[b.txt]],New Product[empty]]", Kit.Dump(top));
		Assert.Equal("2.0.0", InstallerRoot.Instance.Version);
		Assert.Equal(root.UpgradeCode, InstallerRoot.Instance.UpgradeCode);
		// A project fresh from disk must report no pending changes.
		Assert.False(InstallerRoot.Instance.ContainsAnyChanges());
		foreach (TreeNode n in top.Nodes)
			Assert.Equal(n.Text == "demo" ? Color.Gray : Color.Black, n.ForeColor);
		form.Close();
	}

	[Fact]
	public void UndoAndRedoRevertAndRepeatAddDeleteMoveAndRename()
	{
		MasterForm form = MainWindowTests.Start(Kit.Project(Kit.NewDir(), "1.0.0"));
		TreeView tree = MainWindowTests.Tree(form);
		FolderNode install = InstallerRoot.Instance.InstallFolder;
		FolderNode sub = (FolderNode)install.Children[1];
		string start = Kit.Dump(tree.Nodes[0]);

		// Four edits follow: add a folder, delete sub, drag a.txt into the new folder, rename the
		// product; each goes into EditContext.History.
		install.AddFolder();
		sub.Delete();
		ContentNode a = install.Children[0];
		// After the delete the children are a.txt and New Folder, so Children[1] is the new
		// folder; the DataObject carries the node itself.
		install.Children[1].doDrop(null, new DragEventArgs(new DataObject(a), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
		tree.SelectedNode = tree.Nodes[0];
		Kit.Call(form, "contentTree_KeyDown", tree, new KeyEventArgs(Keys.F2));
		// While editing, the label editor is the tree's first child control; setting its text and
		// ending the edit commits the rename.
		tree.Controls[0].Text = "Renamed";
		tree.SelectedNode.EndEdit(false);
		string end = Kit.Dump(tree.Nodes[0]);
		Assert.Equal("Renamed[Demo[New Folder[a.txt]]]", end);
		Assert.Equal("Undo Rename Demo to Renamed", ((MenuItem)Kit.Field(form, "miUndo")).Text);

		// Exactly four undos reach the start and empty the undo stack; four redos replay to the
		// same end tree.
		for (int i = 0; i < 4; i++)
			EditContext.History.Undo();
		Assert.Equal(start, Kit.Dump(tree.Nodes[0]));
		Assert.False(EditContext.History.CanUndo);
		for (int i = 0; i < 4; i++)
			EditContext.History.Redo();
		Assert.Equal(end, Kit.Dump(tree.Nodes[0]));
		Assert.True(InstallerRoot.Instance.ContainsAnyChanges());

		// Closing with unsaved changes asks first: Cancel keeps the form open, No closes it
		// without saving.
		Kit.Answer(DialogResult.Cancel);
		form.Close();
		Assert.False(form.IsDisposed);
		Kit.Answer(DialogResult.No);
		form.Close();
		Kit.Stop();
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void FolderTakesNoDropOfItselfOrItsParent()
	{
		FolderNode top = new FolderNode("top");
		FolderNode below = new FolderNode("below");
		top.Children.Add(below);
		FolderNode other = new FolderNode("other");
		DataObject dragged = new DataObject(top);
		// A folder may be dropped neither onto its own child nor onto itself; an unrelated folder
		// accepts the move.
		Assert.Equal(DragDropEffects.None, below.mayDrop(null, new DragEventArgs(dragged, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)));
		Assert.Equal(DragDropEffects.None, top.mayDrop(null, new DragEventArgs(dragged, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)));
		Assert.Equal(DragDropEffects.Move, other.mayDrop(null, new DragEventArgs(dragged, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)));
	}

	[Fact]
	public void MissingSourceShowsItsStateIcon()
	{
		string dir = Kit.NewDir();
		string project = Kit.Project(dir, "1.0.0");
		// a.txt is deleted before loading, so its node shows the missing icon while b.txt under
		// sub still shows the file icon.
		File.Delete(Path.Combine(dir, "a.txt"));
		MasterForm form = MainWindowTests.Start(project);
		TreeNode install = MainWindowTests.Tree(form).Nodes[0].Nodes[0];
		foreach (TreeNode n in install.Nodes)
		{
			if (n.Text == "a.txt")
				Assert.Equal(FileNode.ICON_MISSING, n.ImageIndex);
			else
				Assert.Equal(FileNode.ICON_FILE, n.Nodes[0].ImageIndex);
		}
		form.Close();
	}

	[Fact]
	public void TreeShowsLocalizedNamesOnceDatabaseIsSelected()
	{
		string dir = Kit.NewDir();
		string project = Kit.Project(dir, "1.0.0");
		string db = Path.Combine(dir, "texts.locdb");
		// Each line maps a name to its text; UTF-8 keeps the accented letters.
		File.WriteAllText(db, "Demo=Démo localisée\nsub=Unterordner\n", System.Text.Encoding.UTF8);
		string old = MyRegistry.LocalizationDB;
		MasterForm form = MainWindowTests.Start(project);
		try
		{
			MyRegistry.LocalizationDB = db;
			// The tree is redrawn through NotifyDataChanged once the path points at the file.
			InstallerRoot.Instance.NotifyDataChanged();
			TreeView tree = MainWindowTests.Tree(form);
			// Product and install folder are both named Demo, so both get the translation; the
			// file names have no entry and stay as they are.
			Assert.Equal("Démo localisée[Démo localisée[a.txt,Unterordner[b.txt]]]", Kit.Dump(tree.Nodes[0]));
			// F2 edits the raw name; a cancelled edit (no label) puts the localized text back.
			tree.SelectedNode = tree.Nodes[0];
			Kit.Call(form, "contentTree_KeyDown", tree, new KeyEventArgs(Keys.F2));
			Assert.Equal("Demo", tree.Nodes[0].Text);
			// Args built from the node alone carry a null label, which counts as a cancelled edit.
			Kit.Call(form, "contentTree_AfterLabelEdit", tree, new NodeLabelEditEventArgs(tree.Nodes[0]));
			Assert.Equal("Démo localisée", tree.Nodes[0].Text);
		}
		finally
		{
			MyRegistry.LocalizationDB = old;
			form.Close();
		}
	}

	[Fact]
	public void OpeningNonProjectKeepsTheOldProject()
	{
		string dir = Kit.NewDir();
		MasterForm form = MainWindowTests.Start(Kit.Project(dir, "1.0.0"));
		InstallerRoot before = InstallerRoot.Instance;
		string text = Path.Combine(dir, "a.txt");
		// loadFromFile throws on a text file; load on the form then shows a dialog, answered OK,
		// and keeps the old Instance and tree.
		Assert.ThrowsAny<Exception>(new Func<object>(delegate { return InstallerRoot.loadFromFile(text); }));
		Kit.Answer(DialogResult.OK);
		Kit.Call(form, "load", text);
		Kit.Stop();
		Assert.Same(before, InstallerRoot.Instance);
		Assert.Equal("Demo", MainWindowTests.Tree(form).Nodes[0].Text);
		form.Close();
	}
}
