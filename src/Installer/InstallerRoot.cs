/*
 * The root node of an installer project. It holds the product name, version, manufacturer and
 * upgrade code, plus the path of its .jwdi file, and its children are the install folder and
 * included projects. loadFromFile and readChildren turn the XML file into nodes; Save and
 * writeChildren turn them back. Compile writes a WiX source from the tree and runs wixl on it to
 * get an .msi, and CompileSplasher compiles a small launcher exe for that .msi. Errors in both
 * builds go to the error log and to a message box owned by MasterForm.
 */
namespace Installer
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using Microsoft.CSharp;
	using Viewer;
	using Viewer.Data;

	/// <summary>
	/// The root of an installer project: the product, its install folder and the included
	/// projects. It reads and writes the .jwdi file and builds the packages.
	/// </summary>
	[DisplayMenu("&Installer")]
	public class InstallerRoot : ContentNode
	{
		#region Member Variables
		public static InstallerRoot Instance = null;
		/// <summary>
		/// Owner of the message boxes that the project shows.
		/// </summary>
		public static Form MasterForm = null;

		private const string WIX_NAMESPACE = "http://schemas.microsoft.com/wix/2006/wi";
		/// <summary>
		/// A new project starts at version 1.0.0 with an empty manufacturer; loadFromFile
		/// overwrites these and the upgrade code with the file's values.
		/// </summary>
		private string version = "1.0.0";
		private string manufacturer = "";
		private string upgradeCode = null;
		private string fileName = null;
		/// <summary>
		/// Numbers the Directory ids D1, D2 and so on; writeWxs resets it, so ids restart with each
		/// build.
		/// </summary>
		private int directoryCount;
		#endregion

		public InstallerRoot() : base("New Product", false)
		{
		}

		#region Properties
		public override bool AllowNameEdit
		{
			get { return true; }
		}

		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		public string Manufacturer
		{
			get { return manufacturer; }
			set { manufacturer = value; }
		}

		/// <summary>
		/// Shown but not editable in the property grid; it is generated in init and kept through
		/// save and load.
		/// </summary>
		[ReadOnly(true)]
		public string UpgradeCode
		{
			get { return upgradeCode; }
			set { upgradeCode = value; }
		}

		[Browsable(false)]
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		[Browsable(false)]
		public string SaveDirectory
		{
			// Null until the project has a file name.
			get { return (fileName != null) ? Path.GetDirectoryName(fileName) : null; }
		}

		[Browsable(false)]
		public FolderNode InstallFolder
		{
			get
			{
				// Returns the first FolderNode child, skipping includes, or null if there is none.
				foreach (ContentNode c in Children)
				{
					if (c is FolderNode)
						return (FolderNode)c;
				}
				return null;
			}
		}
		#endregion

		public void init()
		{
			// Format B gives the GUID in braces; loadFromFile does not call init, so a loaded
			// project keeps the code read from its file.
			upgradeCode = Guid.NewGuid().ToString("B").ToUpper();
			Children.Add(new FolderNode(Name));
		}

		[Action("Add include...")]
		public void AddInclude()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "Installer files (*.jwdi)|*.jwdi|All files (*.*)|*.*";
			ofd.Title = "Add include...";
			if (ofd.ShowDialog(MasterForm) == DialogResult.OK)
			{
				// The include reads its project while being constructed, so an unreadable file is
				// logged before the action is recorded.
				IncludeNode include = new IncludeNode(Path.GetFullPath(ofd.FileName));
				EditContext.History.Execute(new MoveAction("Add include " + include.Name, include, null, this));
			}
		}

		#region Load/Save
		/// <summary>
		/// The project element of a .jwdi file; throws when the file is no installer project.
		/// </summary>
		internal static XmlElement readProject(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			if (doc.DocumentElement.Name != "Installer")
				throw new XmlException(fileName + " is no installer project.");
			return doc.DocumentElement;
		}

		internal static void readChildren(XmlElement element, ContentNode parent)
		{
			// Only Folder, File and Include elements become nodes; text, comments and other
			// elements are skipped. Folders recurse, which keeps the nesting.
			foreach (XmlNode n in element.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null)
					continue;
				if (e.Name == "Folder")
				{
					FolderNode folder = new FolderNode(e.GetAttribute("Name"));
					parent.Children.Add(folder);
					readChildren(e, folder);
				}
				else if (e.Name == "File")
					parent.Children.Add(new FileNode(e.GetAttribute("Name"), e.GetAttribute("Source")));
				else if (e.Name == "Include")
					parent.Children.Add(new IncludeNode(e.GetAttribute("Path")));
			}
		}

		public static InstallerRoot loadFromFile(string fileName)
		{
			XmlElement e = readProject(fileName);
			InstallerRoot ir = new InstallerRoot();
			// Setting Name marks the root changed, which is why Changed is reset after reading.
			ir.Name = e.GetAttribute("Name");
			ir.version = e.GetAttribute("Version");
			ir.manufacturer = e.GetAttribute("Manufacturer");
			ir.upgradeCode = e.GetAttribute("UpgradeCode");
			ir.fileName = fileName;
			readChildren(e, ir);
			ir.Changed = false;
			MyRegistry.AddLastFile(fileName);
			return ir;
		}

		private static void writeChildren(XmlElement element, ContentNode node)
		{
			foreach (ContentNode c in node.Children)
			{
				// The element name is the class name without "Node", so FolderNode, FileNode and
				// IncludeNode write Folder, File and Include, the names readChildren reads.
				XmlElement e = element.OwnerDocument.CreateElement(c.GetType().Name.Replace("Node", ""));
				element.AppendChild(e);
				if (c is IncludeNode)
				{
					// An include stores only its path; its content stays in its own file and is
					// read again on load.
					e.SetAttribute("Path", ((IncludeNode)c).Path);
					continue;
				}
				e.SetAttribute("Name", c.Name);
				if (c is FileNode)
					e.SetAttribute("Source", ((FileNode)c).SourcePath);
				else
					writeChildren(e, c);
			}
		}

		public override void Save(bool force)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement e = doc.CreateElement("Installer");
			doc.AppendChild(e);
			e.SetAttribute("Name", Name);
			e.SetAttribute("Version", version);
			e.SetAttribute("Manufacturer", manufacturer);
			e.SetAttribute("UpgradeCode", upgradeCode);
			writeChildren(e, this);
			doc.Save(fileName);
			MyRegistry.AddLastFile(fileName);
			// The changed flags of the whole tree are cleared only after the file was written, so
			// a failing write leaves them set.
			base.Save(force);
		}
		#endregion

		#region Compile
		private void reportError(string title, string text)
		{
			// Writing to the error log also turns on the status bar's error flag.
			EditContext.ErrorLog.WriteLine(text);
			MessageBox.Show(MasterForm, text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Writes the WiX source of the project into a file next to the project file.
		/// </summary>
		private void writeWxs(string wxs)
		{
			// The document is built in memory and written at the end, so a throw while writing
			// content leaves an existing .wxs file untouched.
			MemoryStream ms = new MemoryStream();
			XmlTextWriter w = new XmlTextWriter(ms, Encoding.UTF8);
			w.Formatting = Formatting.Indented;
			w.WriteStartDocument();
			w.WriteStartElement("Wix", WIX_NAMESPACE);
			w.WriteStartElement("Product");
			w.WriteAttributeString("Id", "*");
			w.WriteAttributeString("Name", DisplayName);
			w.WriteAttributeString("Version", version);
			w.WriteAttributeString("Manufacturer", manufacturer);
			w.WriteAttributeString("UpgradeCode", upgradeCode);
			w.WriteAttributeString("Language", "1033");
			w.WriteStartElement("Package");
			w.WriteAttributeString("InstallerVersion", "200");
			w.WriteAttributeString("Compressed", "yes");
			w.WriteEndElement();
			w.WriteStartElement("Media");
			w.WriteAttributeString("Id", "1");
			w.WriteAttributeString("Cabinet", "product.cab");
			w.WriteAttributeString("EmbedCab", "yes");
			w.WriteEndElement();
			// The install folder goes under the Program Files folder and takes the install folder
			// node's display name.
			startDirectory(w, "TARGETDIR", "SourceDir");
			startDirectory(w, "ProgramFilesFolder", null);
			startDirectory(w, "INSTALLDIR", InstallFolder.DisplayName);
			ArrayList components = new ArrayList();
			directoryCount = 0;
			writeContent(w, InstallFolder, components);
			// Included content is written into INSTALLDIR next to the install folder's own
			// content; an include that failed to load stops the build.
			foreach (ContentNode c in Children)
			{
				if (!(c is IncludeNode))
					continue;
				if (c.ShouldLoad)
					throw new Exception("Include " + ((IncludeNode)c).Path + " is not loaded.");
				writeContent(w, c, components);
			}
			// Closes INSTALLDIR, ProgramFilesFolder and TARGETDIR, in that order.
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteStartElement("Feature");
			w.WriteAttributeString("Id", "Complete");
			w.WriteAttributeString("Level", "1");
			foreach (string id in components)
			{
				w.WriteStartElement("ComponentRef");
				w.WriteAttributeString("Id", id);
				w.WriteEndElement();
			}
			// WriteEndDocument also closes the open Feature, Product and Wix elements.
			w.WriteEndDocument();
			w.Flush();
			File.WriteAllBytes(wxs, ms.ToArray());
		}

		private static void startDirectory(XmlTextWriter w, string id, string name)
		{
			w.WriteStartElement("Directory");
			w.WriteAttributeString("Id", id);
			if (name != null)
				w.WriteAttributeString("Name", name);
		}

		/// <summary>
		/// Writes a directory per folder and a component per file below node.
		/// </summary>
		private void writeContent(XmlTextWriter w, ContentNode node, ArrayList components)
		{
			foreach (ContentNode c in node.Children)
			{
				FileNode file = c as FileNode;
				if (file == null)
				{
					// Any child that is not a file is written as a directory. Ids run across the
					// whole build, so two folders with the same name still get distinct ids.
					startDirectory(w, "D" + (++directoryCount), c.DisplayName);
					writeContent(w, c, components);
					w.WriteEndElement();
					continue;
				}
				// A missing source stops the whole build instead of making a package without that
				// file.
				if (!File.Exists(file.SourcePath))
					throw new FileNotFoundException("Source of " + file.DisplayName + " not found: " + file.SourcePath);
				// Component and file ids share one count: the third file gets C3 and F3.
				string id = "C" + (components.Count + 1);
				components.Add(id);
				w.WriteStartElement("Component");
				w.WriteAttributeString("Id", id);
				w.WriteAttributeString("Guid", "*");
				w.WriteStartElement("File");
				w.WriteAttributeString("Id", "F" + components.Count);
				w.WriteAttributeString("Name", file.DisplayName);
				// wixl takes sources relative to the .wxs file only.
				Uri source = new Uri(SaveDirectory + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(file.SourcePath));
				// With the project in C:\p and a source C:\p\bin\my app.exe, the relative URI is
				// bin/my%20app.exe, and unescaping gives bin/my app.exe.
				w.WriteAttributeString("Source", Uri.UnescapeDataString(source.ToString()));
				w.WriteAttributeString("KeyPath", "yes");
				w.WriteEndElement();
				w.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes project.wxs next to the project and, unless toXml, builds project.msi from it
		/// with wixl. A failed build leaves no package behind.
		/// </summary>
		public void Compile(bool toXml)
		{
			// The message is popped in finally, so the status bar is restored whether or not the
			// build fails.
			StatusMessage.PushMessage("Compiling " + Path.GetFileName(fileName) + "...");
			// For the project C:\p\app.jwdi these are C:\p\app.wxs and C:\p\app.msi.
			string wxs = Path.ChangeExtension(fileName, ".wxs");
			string msi = Path.ChangeExtension(fileName, ".msi");
			try
			{
				// An older package must not stand for a build that fails.
				if (!toXml)
					File.Delete(msi);
				writeWxs(wxs);
				if (!toXml)
				{
					ProcessStartInfo psi = new ProcessStartInfo("wixl", "-o \"" + msi + "\" \"" + wxs + "\"");
					psi.UseShellExecute = false;
					psi.CreateNoWindow = true;
					psi.RedirectStandardError = true;
					Process p = Process.Start(psi);
					// Standard error is read to the end before waiting, so a full pipe cannot
					// leave wixl and this call each waiting on the other.
					string errors = p.StandardError.ReadToEnd();
					p.WaitForExit();
					if (p.ExitCode != 0)
					{
						// Removes whatever wixl left behind, so a failed build leaves no package.
						File.Delete(msi);
						throw new Exception("wixl failed on " + wxs + ":\n" + errors);
					}
				}
			}
			catch (Exception e)
			{
				// Catches every failure, including an unloaded include and a missing source, and
				// reports only the message.
				reportError("Compile", e.Message);
			}
			finally
			{
				StatusMessage.PopMessage();
			}
		}

		/// <summary>
		/// $NAME$ and $MSI$ are replaced before compiling. Both sit inside verbatim strings, where
		/// a quote must be written as two quotes.
		/// </summary>
		private const string SPLASHER_SOURCE = @"
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

class Splasher : Form
{
	[STAThread]
	static void Main()
	{
		Application.Run(new Splasher());
	}

	Splasher()
	{
		Label label = new Label();
		label.Text = @""$NAME$"";
		label.Dock = DockStyle.Fill;
		label.TextAlign = ContentAlignment.MiddleCenter;
		label.Font = new Font(FontFamily.GenericSansSerif, 16);
		Controls.Add(label);
		FormBorderStyle = FormBorderStyle.None;
		StartPosition = FormStartPosition.CenterScreen;
		Size = new Size(400, 150);
		Load += new EventHandler(start);
	}

	void start(object sender, EventArgs e)
	{
		string msi = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @""$MSI$"");
		Process p = Process.Start(""msiexec"", ""/i \"""" + msi + ""\"""");
		p.EnableRaisingEvents = true;
		p.Exited += new EventHandler(done);
	}

	void done(object sender, EventArgs e)
	{
		BeginInvoke(new MethodInvoker(Close));
	}
}
";

		/// <summary>
		/// Builds projectSetup.exe next to the project: a splash window with the product name
		/// that runs msiexec on project.msi from its own folder and closes when that ends.
		/// </summary>
		public void CompileSplasher()
		{
			StatusMessage.PushMessage("Compiling splasher...");
			try
			{
				string project = Path.GetFileNameWithoutExtension(fileName);
				// A product named Say "Hi" becomes Say ""Hi"", which the verbatim string reads
				// back as the original text.
				string source = SPLASHER_SOURCE.Replace("$NAME$", DisplayName.Replace("\"", "\"\""));
				source = source.Replace("$MSI$", (project + ".msi").Replace("\"", "\"\""));
				CompilerParameters cp = new CompilerParameters(new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" },
					Path.Combine(SaveDirectory, project + "Setup.exe"));
				cp.GenerateExecutable = true;
				// winexe builds a windowed program, so the launcher opens no console.
				cp.CompilerOptions = "/target:winexe";
				CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp, source);
				// All compiler messages, warnings included, go into the report when any of them is
				// an error.
				if (cr.Errors.HasErrors)
				{
					StringBuilder sb = new StringBuilder("Splasher not compiled:");
					foreach (CompilerError ce in cr.Errors)
						sb.Append("\n" + ce.ToString());
					throw new Exception(sb.ToString());
				}
			}
			catch (Exception e)
			{
				reportError("Compile Splasher", e.Message);
			}
			finally
			{
				StatusMessage.PopMessage();
			}
		}
		#endregion
	}
}
