/*
 * Tests open the main form on a saved sample project, or with no arguments, and read its private
 * tree, status bar and menus through Kit's reflection helpers. Start is used by the other test
 * classes too: it shows the form and pumps pending messages once before returning. The nested
 * BaseNode and OverridingNode check that a menu item built from an Action attribute on a base
 * method runs the override.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Installer;
using Viewer;
using Viewer.Data;
using Xunit;

/// <summary>
/// Starting the program, its status bar and its node menus.
/// </summary>
public class MainWindowTests
{
	public static MasterForm Start(string project)
	{
		MasterForm form = new MasterForm(new string[] { project });
		form.Show();
		Application.DoEvents();
		return form;
	}

	public static TreeView Tree(MasterForm form)
	{
		// contentTree is a private field, so it is read by reflection.
		return (TreeView)Kit.Field(form, "contentTree");
	}

	[Fact]
	public void StartsWithProjectArgumentAndShowsItsTree()
	{
		string project = Kit.Project(Kit.NewDir(), "1.0.0");
		MasterForm form = Start(project);
		Assert.StartsWith("EvsaNex Installer [", form.Text);
		// Dump sorts each node's children, so the string does not depend on tree order: product,
		// install folder, a.txt and sub holding b.txt.
		Assert.Equal("Demo[Demo[a.txt,sub[b.txt]]]", Kit.Dump(Tree(form).Nodes[0]));
		// InstallerRoot.Instance is static and refers to the project the latest form loaded.
		Assert.Equal(project, InstallerRoot.Instance.FileName);
		Assert.Equal("Ready", ((StatusBar)Kit.Field(form, "statusBar")).Text);
		form.Close();
	}

	[Fact]
	public void StartScreenButtonsDoWhatLoadSays()
	{
		// With no project argument a start dialog appears: Cancel gives a new empty product, and
		// Abort closes the form so it is disposed.
		Kit.Answer(DialogResult.Cancel);
		MasterForm form = new MasterForm(new string[0]);
		form.Show();
		Application.DoEvents();
		Kit.Stop();
		Assert.Equal("New Product[New Product]", Kit.Dump(Tree(form).Nodes[0]));
		form.Close();

		Kit.Answer(DialogResult.Abort);
		form = new MasterForm(new string[0]);
		form.Show();
		Application.DoEvents();
		Kit.Stop();
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void ErrorLogTurnsStatusBarToErrors()
	{
		MasterForm form = Start(Kit.Project(Kit.NewDir(), "1.0.0"));
		StatusMessage.Error = false;
		// Writing to the shared ErrorLog alone switches the status bar text, with no compile
		// involved.
		EditContext.ErrorLog.WriteLine("something failed");
		Assert.Equal("Errors! View error log!", ((StatusBar)Kit.Field(form, "statusBar")).Text);
		StatusMessage.Error = false;
		form.Close();
	}

	[Fact]
	public void NodeMenusFollowActionAttributes()
	{
		MasterForm form = Start(Kit.Project(Kit.NewDir(), "1.0.0"));
		TreeView tree = Tree(form);
		tree.SelectedNode = tree.Nodes[0].Nodes[0];
		Menu.MenuItemCollection menus = form.Menu.MenuItems;
		// With the install folder selected there are four top menus, the last two for the product
		// and for the folder.
		Assert.Equal(4, menus.Count);
		Assert.Equal("&Installer", menus[2].Text);
		Assert.Equal("&Folder", menus[3].Text);
		// Groups are split by a separator; the install folder cannot be deleted.
		Assert.Equal("-", menus[3].MenuItems[2].Text);
		Assert.Equal("Delete", menus[3].MenuItems[3].Text);
		Assert.False(menus[3].MenuItems[3].Enabled);
		form.Close();
	}

	[DisplayMenu("Test")]
	public class BaseNode : ContentNode
	{
		public int Runs = 0;

		public BaseNode() : base("base", true)
		{
		}

		[Action("Run")]
		public virtual void Run()
		{
			Runs++;
		}
	}

	public class OverridingNode : BaseNode
	{
		public override void Run()
		{
			Runs += 10;
		}
	}

	[Fact]
	public void OverriddenActionRunsFromItsInheritedMenuItem()
	{
		// With null arguments the form loads nothing; it is never shown, only disposed.
		MasterForm form = new MasterForm(null);
		OverridingNode node = new OverridingNode();
		// Clicking the item built from BaseNode's Action attribute must add 10, the override's
		// step, and not 1.
		MenuItem[] items = (MenuItem[])Kit.Call(form, "buildMenu", node, 0);
		Assert.Equal("Run", items[0].Text);
		items[0].PerformClick();
		Assert.Equal(10, node.Runs);
		form.Dispose();
	}
}
