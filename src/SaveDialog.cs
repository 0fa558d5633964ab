/*
 * Lists the display names of the given changed nodes, and each of the three buttons closes the
 * form with its DialogResult. Enter gives Yes and Escape gives Cancel. The list only shows names;
 * its selection is never read.
 */
namespace Viewer
{
	using System;
	using System.Windows.Forms;
	using Viewer.Data;

	/// <summary>
	/// Lists the changed nodes and asks whether to save them: Yes, No or Cancel.
	/// </summary>
	public class SaveDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lbChanged;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;
		private System.Windows.Forms.Button btCancel;

		public SaveDialog(NodeCollection changedNodes)
		{
			InitializeComponent();
			foreach (ContentNode cn in changedNodes)
				lbChanged.Items.Add(cn.DisplayName);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lbChanged = new System.Windows.Forms.ListBox();
			this.btYes = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(272, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Save changes to:";
			// 
			// lbChanged
			// 
			this.lbChanged.Location = new System.Drawing.Point(8, 32);
			this.lbChanged.Name = "lbChanged";
			this.lbChanged.Size = new System.Drawing.Size(272, 120);
			this.lbChanged.TabIndex = 1;
			// 
			// btYes
			// 
			this.btYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btYes.Location = new System.Drawing.Point(24, 164);
			this.btYes.Name = "btYes";
			this.btYes.Size = new System.Drawing.Size(75, 24);
			this.btYes.TabIndex = 2;
			this.btYes.Text = "&Yes";
			// 
			// btNo
			// 
			this.btNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btNo.Location = new System.Drawing.Point(107, 164);
			this.btNo.Name = "btNo";
			this.btNo.Size = new System.Drawing.Size(75, 24);
			this.btNo.TabIndex = 3;
			this.btNo.Text = "&No";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(190, 164);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			// 
			// SaveDialog
			// 
			this.AcceptButton = this.btYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(288, 200);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbChanged);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save changes?";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
