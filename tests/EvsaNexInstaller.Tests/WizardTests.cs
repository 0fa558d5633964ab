/*
 * Tests drive the new-project wizard: one through the main form's newInstaller, which blocks on
 * the modal wizard, so a timer fills it in and finishes it from the message loop; the other on a
 * bare WizardForm to check the product name rule. source is static because the timer handler has
 * no other way to get the test's folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using Installer;
using Viewer;
using Viewer.Wizard;
using Xunit;

/// <summary>
/// File > New Project (Wizard) on the WizardControl stand-in.
/// </summary>
public class WizardTests
{
	private static string source;

	/// <summary>
	/// The timer is stopped as soon as a visible wizard is found, so the wizard is filled in only
	/// once.
	/// </summary>
	private static void fillWizard(object sender, EventArgs e)
	{
		foreach (Form f in new ArrayList(Application.OpenForms))
		{
			if (f is WizardForm && f.Visible)
			{
				((Timer)sender).Stop();
				((TextBox)Kit.Field(f, "TB_Name")).Text = "Product";
				Kit.Click(f, "Next >");
				((TextBox)Kit.Field(f, "TB_Source")).Text = source;
				Kit.Click(f, "Finish");
			}
		}
	}

	[Fact]
	public void FinishedWizardFillsTheNewProjectTree()
	{
		source = Kit.NewDir();
		MasterForm form = MainWindowTests.Start(Kit.Project(source, "1.0.0"));
		// Deleting the project file leaves only a.txt and sub/b.txt as source for the new project.
		File.Delete(Path.Combine(source, "demo.jwdi"));
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += new EventHandler(fillWizard);
		timer.Start();
		// The call returns once Finish has closed the wizard and the new tree is built.
		Kit.Call(form, "newInstaller", true);
		Assert.Equal("Product[Product[a.txt,sub[b.txt]]]", Kit.Dump(MainWindowTests.Tree(form).Nodes[0]));
		Assert.Same(InstallerRoot.Instance, Kit.Field(form, "rootNode"));
		// The new project has unsaved changes, so closing asks, and No discards them.
		Kit.Answer(DialogResult.No);
		form.Close();
		Kit.Stop();
	}

	[Fact]
	public void NextWithEmptyProductNameStaysOnFirstPage()
	{
		InstallerRoot root = new InstallerRoot();
		root.init();
		WizardForm wizard = new WizardForm(root);
		wizard.Show();
		Application.DoEvents();
		WizardControl control = (WizardControl)Kit.Field(wizard, "wizardControl1");
		// An empty name shows a message answered OK, and the wizard stays on page 0.
		Kit.Answer(DialogResult.OK);
		Kit.Click(wizard, "Next >");
		Kit.Stop();
		Assert.Equal(0, control.SelectedIndex);
		((TextBox)Kit.Field(wizard, "TB_Name")).Text = "Product";
		Kit.Click(wizard, "Next >");
		Assert.Equal(1, control.SelectedIndex);
		wizard.Close();
	}
}
