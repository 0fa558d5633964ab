/*
 * A fixed dialog that shows the product name and the version given to its constructor; its one OK
 * button answers both Enter and Escape.
 */
namespace Viewer
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the tool's name and version.
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.Label lbVersion;
		private System.Windows.Forms.Button btOK;

		public AboutBox(Version version)
		{
			InitializeComponent();
			lbVersion.Text = "Version " + version.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lbName = new System.Windows.Forms.Label();
			this.lbVersion = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbName
			// 
			this.lbName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lbName.Location = new System.Drawing.Point(16, 16);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(232, 24);
			this.lbName.TabIndex = 0;
			this.lbName.Text = "EvsaNex Installer";
			// 
			// lbVersion
			// 
			this.lbVersion.Location = new System.Drawing.Point(16, 48);
			this.lbVersion.Name = "lbVersion";
			this.lbVersion.Size = new System.Drawing.Size(232, 20);
			this.lbVersion.TabIndex = 1;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(92, 80);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(80, 24);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(264, 116);
			this.Controls.Add(this.lbName);
			this.Controls.Add(this.lbVersion);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About EvsaNex Installer";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
