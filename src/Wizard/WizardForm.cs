/*
 * Fills the given project root from two wizard pages and a folder on disk. WizardPageEnter records
 * the page being shown, so NextClick can refuse to leave the first page while the name is blank.
 * FinishClick checks the folder, writes the product data into root, adds the folder's tree as
 * nodes under the install folder and closes with OK. Cancel closes without changing root.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Viewer.Wizard
{
	using Installer;
	using Crownwood.Magic.Controls;

	/// <summary>
	/// The new-project wizard: product data, then a source folder whose files and subfolders go
	/// into the install folder. Cancel leaves the empty project.
	/// </summary>
	public class WizardForm : System.Windows.Forms.Form
	{
		private Crownwood.Magic.Controls.WizardControl wizardControl1;
		private Crownwood.Magic.Controls.WizardPage wizardPage1;
		private Crownwood.Magic.Controls.WizardPage wizardPage2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox TB_Name;
		private System.Windows.Forms.TextBox TB_Manufacturer;
		private System.Windows.Forms.TextBox TB_Version;
		private System.Windows.Forms.TextBox TB_Source;
		private System.Windows.Forms.Button BT_Source;

		InstallerRoot root;
		/// <summary>
		/// This is null until the first page is shown. NextClick compares it by reference to find
		/// out which page is being left.
		/// </summary>
		WizardPage currentPage = null;

		public WizardForm(InstallerRoot root)
		{
			InitializeComponent();
			this.root = root;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.wizardControl1 = new Crownwood.Magic.Controls.WizardControl();
			this.wizardPage1 = new Crownwood.Magic.Controls.WizardPage();
			this.wizardPage2 = new Crownwood.Magic.Controls.WizardPage();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.TB_Name = new System.Windows.Forms.TextBox();
			this.TB_Manufacturer = new System.Windows.Forms.TextBox();
			this.TB_Version = new System.Windows.Forms.TextBox();
			this.TB_Source = new System.Windows.Forms.TextBox();
			this.BT_Source = new System.Windows.Forms.Button();
			this.wizardPage1.SuspendLayout();
			this.wizardPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl1
			// 
			this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizardControl1.Name = "wizardControl1";
			this.wizardControl1.SelectedIndex = 0;
			this.wizardControl1.TabIndex = 0;
			this.wizardControl1.Title = "New Project Wizard";
			this.wizardControl1.WizardPages.AddRange(new Crownwood.Magic.Controls.WizardPage[] {
																								   this.wizardPage1,
																								   this.wizardPage2});
			this.wizardControl1.CancelClick += new System.EventHandler(this.wizardControl1_CancelClick);
			this.wizardControl1.NextClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_NextClick);
			this.wizardControl1.FinishClick += new System.EventHandler(this.wizardControl1_FinishClick);
			this.wizardControl1.WizardPageEnter += new Crownwood.Magic.Controls.WizardControl.WizardPageHandler(this.wizardControl1_WizardPageEnter);
			// 
			// wizardPage1
			// 
			this.wizardPage1.Controls.Add(this.label1);
			this.wizardPage1.Controls.Add(this.TB_Name);
			this.wizardPage1.Controls.Add(this.label2);
			this.wizardPage1.Controls.Add(this.TB_Manufacturer);
			this.wizardPage1.Controls.Add(this.label3);
			this.wizardPage1.Controls.Add(this.TB_Version);
			this.wizardPage1.Name = "wizardPage1";
			this.wizardPage1.SubTitle = "Enter the product's name, manufacturer and version.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 21);
			this.label1.Text = "Product name:";
			// 
			// TB_Name
			// 
			this.TB_Name.Location = new System.Drawing.Point(176, 24);
			this.TB_Name.Name = "TB_Name";
			this.TB_Name.Size = new System.Drawing.Size(200, 21);
			this.TB_Name.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(56, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 21);
			this.label2.Text = "Manufacturer:";
			// 
			// TB_Manufacturer
			// 
			this.TB_Manufacturer.Location = new System.Drawing.Point(176, 56);
			this.TB_Manufacturer.Name = "TB_Manufacturer";
			this.TB_Manufacturer.Size = new System.Drawing.Size(200, 21);
			this.TB_Manufacturer.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(56, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 21);
			this.label3.Text = "Version:";
			// 
			// TB_Version
			// 
			this.TB_Version.Location = new System.Drawing.Point(176, 88);
			this.TB_Version.Name = "TB_Version";
			this.TB_Version.Size = new System.Drawing.Size(200, 21);
			this.TB_Version.TabIndex = 2;
			this.TB_Version.Text = "1.0.0";
			// 
			// wizardPage2
			// 
			this.wizardPage2.Controls.Add(this.label4);
			this.wizardPage2.Controls.Add(this.TB_Source);
			this.wizardPage2.Controls.Add(this.BT_Source);
			this.wizardPage2.Name = "wizardPage2";
			this.wizardPage2.SubTitle = "Select the folder whose files and subfolders the product installs.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(56, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(240, 21);
			this.label4.Text = "Source folder:";
			// 
			// TB_Source
			// 
			this.TB_Source.Location = new System.Drawing.Point(56, 48);
			this.TB_Source.Name = "TB_Source";
			this.TB_Source.Size = new System.Drawing.Size(296, 21);
			this.TB_Source.TabIndex = 0;
			// 
			// BT_Source
			// 
			this.BT_Source.Location = new System.Drawing.Point(360, 48);
			this.BT_Source.Name = "BT_Source";
			this.BT_Source.Size = new System.Drawing.Size(80, 24);
			this.BT_Source.TabIndex = 1;
			this.BT_Source.Text = "Browse...";
			this.BT_Source.Click += new System.EventHandler(this.BT_Source_Click);
			// 
			// WizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(450, 300);
			this.Controls.Add(this.wizardControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "WizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Project Wizard";
			this.wizardPage1.ResumeLayout(false);
			this.wizardPage2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
		{
			currentPage = wp;
		}

		private void wizardControl1_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (Object.ReferenceEquals(currentPage, wizardPage1) && TB_Name.Text.Trim() == "")
			{
				MessageBox.Show(this, "You must enter a product name.", "New Project Wizard", MessageBoxButtons.OK, MessageBoxIcon.Information);
				e.Cancel = true;
			}
		}

		private void BT_Source_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = TB_Source.Text;
			if (fbd.ShowDialog(this) == DialogResult.OK)
				TB_Source.Text = fbd.SelectedPath;
		}

		private void wizardControl1_FinishClick(object sender, System.EventArgs e)
		{
			// An empty source is allowed and adds no files. A path that does not exist keeps the
			// wizard open, with nothing written to root.
			string source = TB_Source.Text.Trim();
			if (source != "" && !Directory.Exists(source))
			{
				MessageBox.Show(this, "The source folder does not exist.", "New Project Wizard", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// Only the name is trimmed: " Demo " becomes "Demo" for both the product and its
			// install folder.
			root.Name = TB_Name.Text.Trim();
			root.Manufacturer = TB_Manufacturer.Text;
			root.Version = TB_Version.Text;
			root.InstallFolder.Name = root.Name;
			if (source != "")
				addFolder(source, root.InstallFolder);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Adds the files and subfolders of dir below folder.
		/// </summary>
		private static void addFolder(string dir, FolderNode folder)
		{
			// Works depth first, so each subfolder's FolderNode is filled before this folder's
			// files are added. Example: src holding bin\a.dll and readme.txt gives bin (holding
			// a.dll) and then readme.txt; each FileNode keeps the file name and the full path.
			foreach (string sub in Directory.GetDirectories(dir))
			{
				FolderNode node = new FolderNode(Path.GetFileName(sub));
				folder.Children.Add(node);
				addFolder(sub, node);
			}
			foreach (string file in Directory.GetFiles(dir))
				folder.Children.Add(new FileNode(Path.GetFileName(file), Path.GetFullPath(file)));
		}

		private void wizardControl1_CancelClick(object sender, System.EventArgs e)
		{
			// DialogResult is still None here, so closing the modal form makes ShowDialog return
			// Cancel.
			Close();
		}
	}
}
