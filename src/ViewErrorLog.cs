/*
 * Copies the error log's text once, when the form is built, so later entries show only in a new
 * window. The read-only box grows with the form.
 */
namespace Viewer
{
	using System;
	using System.Windows.Forms;
	using Viewer.Data;

	/// <summary>
	/// Shows the text of the error log.
	/// </summary>
	public class ViewErrorLog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbLog;
		private System.Windows.Forms.Button btClose;

		public ViewErrorLog()
		{
			InitializeComponent();
			tbLog.Text = EditContext.ErrorLog.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.tbLog = new System.Windows.Forms.TextBox();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbLog
			// 
			this.tbLog.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbLog.Location = new System.Drawing.Point(8, 8);
			this.tbLog.Multiline = true;
			this.tbLog.Name = "tbLog";
			this.tbLog.ReadOnly = true;
			this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbLog.Size = new System.Drawing.Size(464, 280);
			this.tbLog.TabIndex = 0;
			this.tbLog.WordWrap = false;
			// 
			// btClose
			// 
			this.btClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btClose.Location = new System.Drawing.Point(392, 296);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(80, 24);
			this.btClose.TabIndex = 1;
			this.btClose.Text = "Close";
			// 
			// ViewErrorLog
			// 
			this.AcceptButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(480, 328);
			this.Controls.Add(this.tbLog);
			this.Controls.Add(this.btClose);
			this.Name = "ViewErrorLog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Error log";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
