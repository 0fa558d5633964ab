/*
 * Stores nothing and reports the chosen start only through DialogResult, which each button sets.
 * Escape and the window's close box both give Cancel, the same result as New empty project.
 */
namespace Viewer
{
	using System;
	using System.Windows.Forms;
	using Installer;

	/// <summary>
	/// Asks at start how to begin: Yes is the wizard, No opens a project, Cancel makes an empty
	/// project and Abort exits.
	/// </summary>
	public class StartScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btWizard;
		private System.Windows.Forms.Button btOpen;
		private System.Windows.Forms.Button btEmpty;
		private System.Windows.Forms.Button btExit;

		public StartScreen(InstallerRoot root)
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btWizard = new System.Windows.Forms.Button();
			this.btOpen = new System.Windows.Forms.Button();
			this.btEmpty = new System.Windows.Forms.Button();
			this.btExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Welcome to EvsaNex Installer.";
			// 
			// btWizard
			// 
			this.btWizard.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btWizard.Location = new System.Drawing.Point(16, 48);
			this.btWizard.Name = "btWizard";
			this.btWizard.Size = new System.Drawing.Size(224, 28);
			this.btWizard.TabIndex = 1;
			this.btWizard.Text = "New project (wizard)";
			// 
			// btOpen
			// 
			this.btOpen.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btOpen.Location = new System.Drawing.Point(16, 84);
			this.btOpen.Name = "btOpen";
			this.btOpen.Size = new System.Drawing.Size(224, 28);
			this.btOpen.TabIndex = 2;
			this.btOpen.Text = "Open project...";
			// 
			// btEmpty
			// 
			this.btEmpty.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btEmpty.Location = new System.Drawing.Point(16, 120);
			this.btEmpty.Name = "btEmpty";
			this.btEmpty.Size = new System.Drawing.Size(224, 28);
			this.btEmpty.TabIndex = 3;
			this.btEmpty.Text = "New empty project";
			// 
			// btExit
			// 
			this.btExit.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btExit.Location = new System.Drawing.Point(16, 156);
			this.btExit.Name = "btExit";
			this.btExit.Size = new System.Drawing.Size(224, 28);
			this.btExit.TabIndex = 4;
			this.btExit.Text = "Exit";
			// 
			// StartScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btEmpty;
			this.ClientSize = new System.Drawing.Size(256, 200);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btWizard);
			this.Controls.Add(this.btOpen);
			this.Controls.Add(this.btEmpty);
			this.Controls.Add(this.btExit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EvsaNex Installer";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
