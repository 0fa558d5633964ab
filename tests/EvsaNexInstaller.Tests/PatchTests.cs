/*
 * Tests build two real packages through CompileTests.CompileMsi and run the patch dialog on them,
 * reading its message log once its close button reads Close. runPatch turns on cross-thread checks
 * for the run, so touching the dialog from another thread throws. The patch file is read as text
 * and must hold only rows that changed: ProductVersion differs between the builds, ProductName
 * does not. The wizard test checks that Next needs a target package.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using Viewer.Wizard;
using Xunit;

/// <summary>
/// File > Create Patch...: the wizard's rules and the patch build with the Patcher stand-in.
/// </summary>
public class PatchTests
{
	/// <summary>
	/// Runs the build dialog with .NET's check that only the dialog's own thread touches it.
	/// </summary>
	private static string runPatch(string target, string upgraded, string output)
	{
		Control.CheckForIllegalCrossThreadCalls = true;
		CompilePatch dialog = new CompilePatch();
		dialog.Targets = new string[] { target };
		dialog.Upgraded = upgraded;
		dialog.OutputMsp = output;
		dialog.Show();
		// WaitForText pumps messages for up to a minute until the button says Close, marking the
		// end of the build; on timeout the log is read as it stands.
		Kit.WaitForText((Control)Kit.Field(dialog, "BTClose"), "Close");
		ListBox log = (ListBox)Kit.Field(dialog, "LB_MessageLog");
		string text = "";
		// Each log entry becomes one line ending in \n, so the error test can match a message
		// spread over two entries.
		foreach (string line in log.Items)
			text += line + "\n";
		dialog.Close();
		Control.CheckForIllegalCrossThreadCalls = false;
		return text;
	}

	[Fact]
	public void CompilePatchWritesTheRowsThatChanged()
	{
		string target = CompileTests.CompileMsi(Kit.NewDir(), "1.0.0");
		string upgraded = CompileTests.CompileMsi(Kit.NewDir(), "1.0.1");
		string output = Path.Combine(Kit.NewDir(), "update.msp");
		string log = runPatch(target, upgraded, output);
		Assert.StartsWith("Please wait while patch is created:", log);
		Assert.Contains("Patch successfully created!", log);
		string patch = File.ReadAllText(output);
		Assert.Contains("[Table] Property", patch);
		Assert.Contains("ProductVersion\t1.0.1", patch);
		// ProductName is Demo in both builds, so its row must be absent.
		Assert.DoesNotContain("ProductName\tDemo", patch);
	}

	[Fact]
	public void NonMsiTargetGivesTheErrorText()
	{
		string dir = Kit.NewDir();
		string upgraded = CompileTests.CompileMsi(dir, "1.0.1");
		// a.txt is plain text, so using it as the target must fail with its path in the message.
		string log = runPatch(Path.Combine(dir, "a.txt"), upgraded, Path.Combine(dir, "update.msp"));
		Assert.Contains("Error while creating patch:\n" + Path.Combine(dir, "a.txt") + " is not a Windows Installer package", log);
	}

	[Fact]
	public void WizardRefusesNextWithoutTarget()
	{
		CreatePatchWizard wizard = new CreatePatchWizard(null);
		wizard.Show();
		Application.DoEvents();
		WizardControl control = (WizardControl)Kit.Field(wizard, "wizardControl1");
		// The first Next leaves the opening page; the second finds no targets, shows a message
		// answered OK, and stays on page 1.
		Kit.Click(wizard, "Next >");
		Assert.Equal(1, control.SelectedIndex);
		Kit.Answer(DialogResult.OK);
		Kit.Click(wizard, "Next >");
		Kit.Stop();
		Assert.Equal(1, control.SelectedIndex);
		((ListBox)Kit.Field(wizard, "LB_Targets")).Items.Add("/tmp/old.msi");
		Kit.Click(wizard, "Next >");
		Assert.Equal(2, control.SelectedIndex);
		wizard.Close();
	}
}
