using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installer;

/// <summary>
/// Helpers for driving the program's windows under Xvfb without waiting on a dialog.
/// </summary>
internal class Kit
{
	private static DialogResult answer;
	private static Timer dismisser = null;

	public static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "evsanex-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// Saves dir/demo.jwdi: product Demo with a.txt in the install folder and b.txt in its
	/// subfolder sub.
	/// </summary>
	public static string Project(string dir, string version)
	{
		Directory.CreateDirectory(Path.Combine(dir, "sub"));
		File.WriteAllText(Path.Combine(dir, "a.txt"), "a " + version);
		File.WriteAllText(Path.Combine(dir, "sub/b.txt"), "b");
		InstallerRoot root = new InstallerRoot();
		root.init();
		root.Name = "Demo";
		root.InstallFolder.Name = "Demo";
		root.Version = version;
		root.Manufacturer = "ACME";
		root.InstallFolder.Children.Add(new FileNode("a.txt", Path.Combine(dir, "a.txt")));
		FolderNode sub = new FolderNode("sub");
		root.InstallFolder.Children.Add(sub);
		sub.Children.Add(new FileNode("b.txt", Path.Combine(dir, "sub/b.txt")));
		root.FileName = Path.Combine(dir, "demo.jwdi");
		root.Save(false);
		return root.FileName;
	}

	/// <summary>
	/// From now on answers every modal dialog with result, until Stop.
	/// </summary>
	public static void Answer(DialogResult result)
	{
		answer = result;
		if (dismisser == null)
		{
			dismisser = new Timer();
			dismisser.Interval = 100;
			dismisser.Tick += new EventHandler(dismiss);
		}
		dismisser.Start();
	}

	public static void Stop()
	{
		dismisser.Stop();
	}

	private static void dismiss(object sender, EventArgs e)
	{
		foreach (Form f in new ArrayList(Application.OpenForms))
		{
			if (f.Modal)
				f.DialogResult = answer;
		}
	}

	public static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	public static object Call(object o, string name, params object[] args)
	{
		return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}

	/// <summary>
	/// Runs the message loop until the control's text is text, for at most a minute.
	/// </summary>
	public static void WaitForText(Control c, string text)
	{
		DateTime end = DateTime.Now.AddMinutes(1);
		while (c.Text != text && DateTime.Now < end)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(20);
		}
	}

	public static void Click(Control parent, string text)
	{
		foreach (Control c in parent.Controls)
		{
			if (c is Button && c.Text == text)
				((Button)c).PerformClick();
			else
				Click(c, text);
		}
	}

	/// <summary>
	/// The tree below node as text: each node's text, its children sorted in brackets.
	/// </summary>
	public static string Dump(TreeNode node)
	{
		string s = node.Text;
		if (node.Nodes.Count > 0)
		{
			ArrayList parts = new ArrayList();
			foreach (TreeNode c in node.Nodes)
				parts.Add(Dump(c));
			parts.Sort();
			s += "[" + String.Join(",", (string[])parts.ToArray(typeof(string))) + "]";
		}
		return s;
	}
}
