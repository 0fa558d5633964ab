/*
 * Each test writes the sample project into a fresh temp folder, starts the main form on it and
 * runs the form's private compile methods by reflection. It then checks what landed on disk: the
 * package tables through the msiinfo command, the generated WiX source, the error log and status
 * bar, or the setup assembly's name. The boolean passed with "compile" decides whether a package
 * is built (false) or only demo.wxs is written (true). CompileMsi is also used by the patch tests
 * to build two packages of different versions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installer;
using Viewer;
using Viewer.Data;
using Xunit;

/// <summary>
/// Compile, Compile to Xml and Compile Splasher from the started program.
/// </summary>
public class CompileTests
{
	/// <summary>
	/// Returns all standard output of one msiinfo run; redirection needs UseShellExecute off, and
	/// the output is read to the end before WaitForExit so a full pipe cannot stall the child
	/// process.
	/// </summary>
	public static string Msiinfo(string arguments)
	{
		ProcessStartInfo psi = new ProcessStartInfo("msiinfo", arguments);
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		Process p = Process.Start(psi);
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output;
	}

	/// <summary>
	/// Builds dir/demo.msi of the sample project through File > Compile.
	/// </summary>
	public static string CompileMsi(string dir, string version)
	{
		// The project path is the only command-line argument, so the form loads the Demo sample
		// before compiling.
		MasterForm form = MainWindowTests.Start(Kit.Project(dir, version));
		Kit.Call(form, "compile", false);
		form.Close();
		return Path.Combine(dir, "demo.msi");
	}

	[Fact]
	public void CompileBuildsMsiWithEveryFile()
	{
		string msi = CompileMsi(Kit.NewDir(), "1.2.3");
		// The asserts expect the exported tables as tab-separated rows: file names in File, and
		// name, tab, value in Property.
		string files = Msiinfo("export \"" + msi + "\" File");
		Assert.Contains("a.txt", files);
		Assert.Contains("b.txt", files);
		string properties = Msiinfo("export \"" + msi + "\" Property");
		Assert.Contains("ProductName\tDemo", properties);
		Assert.Contains("ProductVersion\t1.2.3", properties);
	}

	[Fact]
	public void CompileToXmlWritesWixSourceOnly()
	{
		string dir = Kit.NewDir();
		MasterForm form = MainWindowTests.Start(Kit.Project(dir, "1.0.0"));
		Kit.Call(form, "compile", true);
		form.Close();
		string wxs = File.ReadAllText(Path.Combine(dir, "demo.wxs"));
		Assert.Contains("<Product Id=\"*\" Name=\"Demo\" Version=\"1.0.0\" Manufacturer=\"ACME\"", wxs);
		Assert.Contains("Name=\"a.txt\" Source=\"a.txt\"", wxs);
		// b.txt keeps its subfolder in Source, relative to the project folder, while its Name is
		// the bare file name.
		Assert.Contains("Name=\"b.txt\" Source=\"sub/b.txt\"", wxs);
		Assert.False(File.Exists(Path.Combine(dir, "demo.msi")));
	}

	[Fact]
	public void MissingSourceFailsCompileWithItsNameInTheLog()
	{
		string dir = Kit.NewDir();
		MasterForm form = MainWindowTests.Start(Kit.Project(dir, "1.0.0"));
		Kit.Call(form, "compile", false);
		// A first good compile leaves a package, so its absence at the end shows the failed
		// compile removed it.
		Assert.True(File.Exists(Path.Combine(dir, "demo.msi")));
		File.Delete(Path.Combine(dir, "sub/b.txt"));
		// StatusMessage.Error is static and shared by every test, so it is cleared before and
		// after to keep the error status from leaking.
		StatusMessage.Error = false;
		// The failing compile opens a modal dialog; Answer closes it with OK every 100 ms so the
		// call can return.
		Kit.Answer(DialogResult.OK);
		Kit.Call(form, "compile", false);
		Kit.Stop();
		Assert.Contains("Source of b.txt not found", EditContext.ErrorLog.ToString());
		Assert.Equal("Errors! View error log!", ((StatusBar)Kit.Field(form, "statusBar")).Text);
		Assert.False(File.Exists(Path.Combine(dir, "demo.msi")));
		StatusMessage.Error = false;
		form.Close();
	}

	[Fact]
	public void CompileSplasherWritesSetupAssembly()
	{
		string dir = Kit.NewDir();
		MasterForm form = MainWindowTests.Start(Kit.Project(dir, "1.0.0"));
		Kit.Call(form, "compileSplasher");
		form.Close();
		// GetAssemblyName reads only metadata and throws unless demoSetup.exe is a managed
		// assembly.
		AssemblyName name = AssemblyName.GetAssemblyName(Path.Combine(dir, "demoSetup.exe"));
		Assert.Equal("demoSetup", name.Name);
	}
}
