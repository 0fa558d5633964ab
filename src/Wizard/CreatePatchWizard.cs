/*
 * A three-page wizard (welcome, patch targets, upgraded package and output) that collects .msi and
 * .msp paths and hands them to a CompilePatch dialog. The target paths live in LB_Targets, and the
 * other two paths live in the text boxes. WizardPageEnter records the current page in currentPage,
 * and NextClick reads it to stop the user leaving the target page while the list is empty. The
 * Finish button is enabled only on the last page. When clicked, it checks both text boxes, then
 * finish() copies every value into CompilePatch, shows that dialog modally, and closes the wizard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Viewer.Wizard
{
	using System.IO;
	using Installer;
	using Crownwood.Magic.Controls;
	using Crownwood.Magic.Collections;
	
	/// <summary>
	/// Zusammenfassung für CreatePatchWizard.
	/// </summary>
	public class CreatePatchWizard : System.Windows.Forms.Form
	{
		private Crownwood.Magic.Controls.WizardControl wizardControl1;
		private Crownwood.Magic.Controls.WizardPage wizardPage1;
		/// <summary>
		/// Holds full target paths as strings; finish() casts each item back to string, so only
		/// strings may be added.
		/// </summary>
		private System.Windows.Forms.ListBox LB_Targets;
		private System.Windows.Forms.Button BT_AddTarget;
		private System.Windows.Forms.Button BT_RemoveTarget;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private Crownwood.Magic.Controls.WizardPage wizardPage2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button BT_Upgraded;
		private System.Windows.Forms.TextBox TB_Upgraded;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button BT_Output;
		private System.Windows.Forms.TextBox TB_OutputFile;
		private Crownwood.Magic.Controls.WizardPage wizardPage0;
		private System.Windows.Forms.RichTextBox richTextBox1;

		InstallerRoot root;
		
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CreatePatchWizard(InstallerRoot root)
		{
			//
			// Erforderlich für die Unterstützung des Windows Forms-Designers
			//
			InitializeComponent();
	
			this.root = root;
		}			

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor bearbeitet werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.wizardControl1 = new Crownwood.Magic.Controls.WizardControl();
			this.wizardPage1 = new Crownwood.Magic.Controls.WizardPage();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.BT_RemoveTarget = new System.Windows.Forms.Button();
			this.BT_AddTarget = new System.Windows.Forms.Button();
			this.LB_Targets = new System.Windows.Forms.ListBox();
			this.wizardPage2 = new Crownwood.Magic.Controls.WizardPage();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.BT_Output = new System.Windows.Forms.Button();
			this.TB_OutputFile = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.BT_Upgraded = new System.Windows.Forms.Button();
			this.TB_Upgraded = new System.Windows.Forms.TextBox();
			this.wizardPage0 = new Crownwood.Magic.Controls.WizardPage();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.wizardPage1.SuspendLayout();
			this.wizardPage2.SuspendLayout();
			this.wizardPage0.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl1
			// 
			this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizardControl1.EnableFinishButton = Crownwood.Magic.Controls.WizardControl.Status.No;
			this.wizardControl1.Location = new System.Drawing.Point(0, 0);
			this.wizardControl1.Name = "wizardControl1";
			this.wizardControl1.SelectedIndex = 0;
			this.wizardControl1.Size = new System.Drawing.Size(450, 387);
			this.wizardControl1.TabIndex = 0;
			this.wizardControl1.Title = "Create Patch Wizard";
			this.wizardControl1.WizardPages.AddRange(new Crownwood.Magic.Controls.WizardPage[] {
																								   this.wizardPage0,
																								   this.wizardPage1,
																								   this.wizardPage2});
			this.wizardControl1.CancelClick += new System.EventHandler(this.wizardControl1_CancelClick);
			this.wizardControl1.Load += new System.EventHandler(this.wizardControl1_Load);
			this.wizardControl1.NextClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_NextClick);
			this.wizardControl1.FinishClick += new System.EventHandler(this.wizardControl1_FinishClick);
			this.wizardControl1.WizardPageEnter += new Crownwood.Magic.Controls.WizardControl.WizardPageHandler(this.wizardControl1_WizardPageEnter);
			// 
			// wizardPage1
			// 
			this.wizardPage1.CaptionTitle = "(Page Title)";
			this.wizardPage1.Controls.Add(this.label2);
			this.wizardPage1.Controls.Add(this.label1);
			this.wizardPage1.Controls.Add(this.BT_RemoveTarget);
			this.wizardPage1.Controls.Add(this.BT_AddTarget);
			this.wizardPage1.Controls.Add(this.LB_Targets);
			this.wizardPage1.FullPage = false;
			this.wizardPage1.Location = new System.Drawing.Point(0, 0);
			this.wizardPage1.Name = "wizardPage1";
			this.wizardPage1.Selected = false;
			this.wizardPage1.Size = new System.Drawing.Size(450, 258);
			this.wizardPage1.SubTitle = "Select the target .msi files, these are the old versions of the product, here.";
			this.wizardPage1.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.label2.Location = new System.Drawing.Point(56, 200);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(296, 48);
			this.label2.TabIndex = 6;
			this.label2.Text = "Select the target .msi files, these are the old versions of the product, here.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 24);
			this.label1.TabIndex = 5;
			this.label1.Text = "Patch targets:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// BT_RemoveTarget
			// 
			this.BT_RemoveTarget.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.BT_RemoveTarget.Enabled = false;
			this.BT_RemoveTarget.Location = new System.Drawing.Point(362, 72);
			this.BT_RemoveTarget.Name = "BT_RemoveTarget";
			this.BT_RemoveTarget.Size = new System.Drawing.Size(80, 24);
			this.BT_RemoveTarget.TabIndex = 2;
			this.BT_RemoveTarget.Text = "Remove";
			this.BT_RemoveTarget.Click += new System.EventHandler(this.BT_RemoveTarget_Click);
			// 
			// BT_AddTarget
			// 
			this.BT_AddTarget.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.BT_AddTarget.Location = new System.Drawing.Point(362, 40);
			this.BT_AddTarget.Name = "BT_AddTarget";
			this.BT_AddTarget.Size = new System.Drawing.Size(80, 24);
			this.BT_AddTarget.TabIndex = 1;
			this.BT_AddTarget.Text = "Add...";
			this.BT_AddTarget.Click += new System.EventHandler(this.BT_AddTarget_Click);
			// 
			// LB_Targets
			// 
			this.LB_Targets.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.LB_Targets.Location = new System.Drawing.Point(56, 40);
			this.LB_Targets.Name = "LB_Targets";
			this.LB_Targets.Size = new System.Drawing.Size(296, 147);
			this.LB_Targets.TabIndex = 0;
			this.LB_Targets.SelectedIndexChanged += new System.EventHandler(this.LB_Targets_SelectedIndexChanged);
			// 
			// wizardPage2
			// 
			this.wizardPage2.CaptionTitle = "(Page Title)";
			this.wizardPage2.Controls.Add(this.label5);
			this.wizardPage2.Controls.Add(this.label6);
			this.wizardPage2.Controls.Add(this.BT_Output);
			this.wizardPage2.Controls.Add(this.TB_OutputFile);
			this.wizardPage2.Controls.Add(this.label3);
			this.wizardPage2.Controls.Add(this.label4);
			this.wizardPage2.Controls.Add(this.BT_Upgraded);
			this.wizardPage2.Controls.Add(this.TB_Upgraded);
			this.wizardPage2.FullPage = false;
			this.wizardPage2.Location = new System.Drawing.Point(0, 0);
			this.wizardPage2.Name = "wizardPage2";
			this.wizardPage2.Selected = false;
			this.wizardPage2.Size = new System.Drawing.Size(450, 258);
			this.wizardPage2.SubTitle = "Please select the upgraded .msi and the output .msp file.";
			this.wizardPage2.TabIndex = 4;
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label5.Location = new System.Drawing.Point(56, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(296, 32);
			this.label5.TabIndex = 16;
			this.label5.Text = "Select path and name of the output .msp file, this is the file that will be creat" +
				"ed by this wizard.";
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label6.Location = new System.Drawing.Point(56, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(242, 24);
			this.label6.TabIndex = 15;
			this.label6.Text = "Output file:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// BT_Output
			// 
			this.BT_Output.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.BT_Output.Location = new System.Drawing.Point(360, 144);
			this.BT_Output.Name = "BT_Output";
			this.BT_Output.Size = new System.Drawing.Size(80, 24);
			this.BT_Output.TabIndex = 14;
			this.BT_Output.Text = "Browse...";
			this.BT_Output.Click += new System.EventHandler(this.BT_Output_Click);
			// 
			// TB_OutputFile
			// 
			this.TB_OutputFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.TB_OutputFile.Location = new System.Drawing.Point(56, 144);
			this.TB_OutputFile.Name = "TB_OutputFile";
			this.TB_OutputFile.Size = new System.Drawing.Size(296, 21);
			this.TB_OutputFile.TabIndex = 13;
			this.TB_OutputFile.Text = "";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Location = new System.Drawing.Point(56, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(296, 32);
			this.label3.TabIndex = 12;
			this.label3.Text = "Select the upgraded .msi file, this is the current version of the product, here." +
				"";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Location = new System.Drawing.Point(56, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(242, 24);
			this.label4.TabIndex = 11;
			this.label4.Text = "Upgraded Version:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// BT_Upgraded
			// 
			this.BT_Upgraded.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.BT_Upgraded.Location = new System.Drawing.Point(360, 48);
			this.BT_Upgraded.Name = "BT_Upgraded";
			this.BT_Upgraded.Size = new System.Drawing.Size(80, 24);
			this.BT_Upgraded.TabIndex = 10;
			this.BT_Upgraded.Text = "Browse...";
			this.BT_Upgraded.Click += new System.EventHandler(this.BT_Upgraded_Click);
			// 
			// TB_Upgraded
			// 
			this.TB_Upgraded.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.TB_Upgraded.Location = new System.Drawing.Point(56, 48);
			this.TB_Upgraded.Name = "TB_Upgraded";
			this.TB_Upgraded.Size = new System.Drawing.Size(296, 21);
			this.TB_Upgraded.TabIndex = 9;
			this.TB_Upgraded.Text = "";
			// 
			// wizardPage0
			// 
			this.wizardPage0.CaptionTitle = "(Page Title)";
			this.wizardPage0.Controls.Add(this.richTextBox1);
			this.wizardPage0.FullPage = false;
			this.wizardPage0.Location = new System.Drawing.Point(0, 0);
			this.wizardPage0.Name = "wizardPage0";
			this.wizardPage0.Size = new System.Drawing.Size(450, 258);
			this.wizardPage0.SubTitle = "Welcome to the Create Patch Wizard.";
			this.wizardPage0.TabIndex = 5;
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(450, 258);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			// 
			// CreatePatchWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(450, 387);
			this.Controls.Add(this.wizardControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "CreatePatchWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CreatePatchWizard";
			this.Click += new System.EventHandler(this.BT_Upgraded_Click);
			this.wizardPage1.ResumeLayout(false);
			this.wizardPage2.ResumeLayout(false);
			this.wizardPage0.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Counts upward from 1 and returns the first "prefix.N" under the temp path that is not an
		/// existing directory. For example, if "p.1" exists and "p.2" does not, it returns the path
		/// ending in p.2. It only checks for the directory and does not create it.
		/// </summary>
		public static string GetNewTempDir(string prefix)
		{
			string tempDir = Path.GetTempPath();
			string dirname = null;
			int seqNo = 0;
			do
				dirname = Path.Combine(tempDir, prefix + "." + (++seqNo));
			while (Directory.Exists(dirname));
			return dirname;
		}

		
		/// <summary>
		/// Copies the targets in list order, so Targets[0] is the first listed file. The dialog is
		/// disposed only after ShowDialog returns.
		/// </summary>
		private void finish() 
		{
			CompilePatch w = new CompilePatch();
			w.Targets = new String[LB_Targets.Items.Count];
			for(int i=0;i!=LB_Targets.Items.Count;i++) 
			{
				w.Targets[i] = (string)LB_Targets.Items[i];
			}
			w.Upgraded = TB_Upgraded.Text;
			w.OutputMsp = TB_OutputFile.Text;
			w.ShowDialog();
			w.Dispose();
		}


		/// <summary>
		/// The target list needs no check here, because NextClick already refused to leave the
		/// target page while it was empty. Returning early keeps the wizard open so the user can
		/// fill in the missing path.
		/// </summary>
		private void wizardControl1_FinishClick(object sender, System.EventArgs e)
		{
			if(TB_Upgraded.Text == null || TB_Upgraded.Text == "") 
			{
				MessageBox.Show(this,"You must select the upgraded .msi file.","Installer Creator",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			if(TB_OutputFile.Text == null || TB_OutputFile.Text == "") 
			{
				MessageBox.Show(this,"You must select the output .msp file.","Installer Creator",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			finish();
			Close();		
		}

		private void wizardControl1_CancelClick(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Opens the dialog at the folder and file name of the previous path. The returned path is
		/// absolute, or null if the user cancelled.
		/// </summary>
		string selectFile(string title, string ext, string filter, string oldfile) 
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.AddExtension = true;
			fd.CheckFileExists = true;
			fd.CheckPathExists = true;
			fd.DefaultExt = ext;
			fd.FileName = Path.GetFileName(oldfile);
			fd.Filter = filter;
			try 
			{
				// GetDirectoryName throws on a path it cannot parse. The catch falls back to an
				// empty initial directory, so a bad old value never stops the dialog from opening.
				fd.InitialDirectory = Path.GetDirectoryName(oldfile);
			} catch (Exception) 
			{
				fd.InitialDirectory = "";
			}
			fd.Multiselect = false;
			fd.RestoreDirectory = true;
			fd.Title = title;
			fd.ValidateNames = true;
			if(fd.ShowDialog() == DialogResult.OK) 
				return Path.GetFullPath(fd.FileName);
			else 
				return null;
		}

		/// <summary>
		/// Works like selectFile, except the file may be new, and an existing file triggers an
		/// overwrite prompt.
		/// </summary>
		string saveFile(string title, string ext, string filter, string oldfile) 
		{
			SaveFileDialog fd = new SaveFileDialog();
			fd.AddExtension = true;
			fd.CheckFileExists = false;
			fd.CheckPathExists = true;
			fd.DefaultExt = ext;
			fd.FileName = Path.GetFileName(oldfile);
			fd.Filter = filter;

			try 
			{
				fd.InitialDirectory = Path.GetDirectoryName(oldfile);
			} catch (Exception) 
			{
				fd.InitialDirectory = "";
			}
			fd.OverwritePrompt = true;
			fd.RestoreDirectory = true;
			fd.Title = title;
			fd.ValidateNames = true;
			if(fd.ShowDialog() == DialogResult.OK) 
				return Path.GetFullPath(fd.FileName);
			else 
				return null;
		}
		
		private void BT_AddTarget_Click(object sender, System.EventArgs e)
		{
			string oldfile = "";
			// Seeds the dialog from the first listed target, so further targets are browsed from
			// the same folder.
			if(LB_Targets.Items.Count != 0) 
				oldfile = (string) LB_Targets.Items[0];
			
			string file = selectFile("Select patch target...","msi","Microsoft Installer Files (*.msi)|*.msi|All Files (*.*)|*.*",oldfile);
			
			if(file != null) 
			{
				// check if already selected
				bool found = false;
				foreach(string s in LB_Targets.Items) 
				{
					// Both sides go through GetFullPath and compare without case, so two spellings of
					// the same path resolve to one entry and the file is not listed twice.
					if(String.Compare(Path.GetFullPath(s), Path.GetFullPath(file), true) == 0) 
					{
						// Stops at the first match. An existing entry keeps its original spelling,
						// and the new one is dropped.
						found = true;
						break;
					}
				}
				if(!found)
					LB_Targets.Items.Add(file);

			}
		}

		private void LB_Targets_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps Remove enabled only while a row is selected, including after a removal clears
			// the selection.
			BT_RemoveTarget.Enabled = LB_Targets.SelectedItem != null;
		
		}

		private void BT_RemoveTarget_Click(object sender, System.EventArgs e)
		{
			if( LB_Targets.SelectedItem != null)
				LB_Targets.Items.Remove(LB_Targets.SelectedItem);
		}

		private void BT_Upgraded_Click(object sender, System.EventArgs e)
		{
			string file = selectFile("Select upgraded installer package...","msi","Microsoft Installer Files (*.msi)|*.msi|All Files (*.*)|*.*",TB_Upgraded.Text);
			if(file != null) 
				TB_Upgraded.Text = file;
		}

		private void BT_Output_Click(object sender, System.EventArgs e)
		{
			string file = saveFile("Select output file...","msp","Microsoft Installer Patches (*.msp)|*.msp",TB_OutputFile.Text);
			if(file != null) 
				TB_OutputFile.Text = file;
		}

		/// <summary>
		/// Set on every page enter. NextClick uses it to know which page is being left.
		/// </summary>
		Crownwood.Magic.Controls.WizardPage currentPage = null;

		private void wizardControl1_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Compares by reference with the page field. Setting e.Cancel keeps the wizard on the
			// target page.
			if(Object.ReferenceEquals(currentPage,wizardPage1) && LB_Targets.Items.Count == 0) 
			{
				MessageBox.Show(this,"You must select at least one target .msi file.","Installer Creator",MessageBoxButtons.OK,MessageBoxIcon.Information);
				e.Cancel = true;
			}

		}


		private void wizardControl1_WizardPageEnter(WizardPage wp, WizardControl wc)
		{
			currentPage = wp;
			// Finish can only be pressed on the last page, so its path checks always run after the
			// target list has passed NextClick.
			if(Object.ReferenceEquals(wp,wizardPage2)) 
			{
				wizardControl1.EnableFinishButton = Crownwood.Magic.Controls.WizardControl.Status.Yes;
			}
			else 
			{
				wizardControl1.EnableFinishButton = Crownwood.Magic.Controls.WizardControl.Status.No;
			}
		}

		private void wizardControl1_Load(object sender, System.EventArgs e)
		{
			// Fills the read-only welcome page when the wizard control loads.
			richTextBox1.Rtf = CreatePatchResource.GetInfoRtf();
		}
	}
}
