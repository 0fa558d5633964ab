/*
 * Submit passes the typed text unchanged, even when it is empty, to AppMain.WriteReport and then
 * closes the form. Closing the form any other way writes nothing.
 */
namespace Viewer
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Takes the text of an issue and writes it as a report for the developers.
	/// </summary>
	public class SubmitIssue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbIssue;
		private System.Windows.Forms.Button btSubmit;

		public SubmitIssue()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tbIssue = new System.Windows.Forms.TextBox();
			this.btSubmit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Describe the issue:";
			// 
			// tbIssue
			// 
			this.tbIssue.Location = new System.Drawing.Point(8, 32);
			this.tbIssue.Multiline = true;
			this.tbIssue.Name = "tbIssue";
			this.tbIssue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbIssue.Size = new System.Drawing.Size(384, 200);
			this.tbIssue.TabIndex = 1;
			// 
			// btSubmit
			// 
			this.btSubmit.Location = new System.Drawing.Point(312, 240);
			this.btSubmit.Name = "btSubmit";
			this.btSubmit.Size = new System.Drawing.Size(80, 24);
			this.btSubmit.TabIndex = 2;
			this.btSubmit.Text = "Submit";
			this.btSubmit.Click += new System.EventHandler(this.btSubmit_Click);
			// 
			// SubmitIssue
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 272);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbIssue);
			this.Controls.Add(this.btSubmit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SubmitIssue";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Submit issue";
			this.ResumeLayout(false);
		}
		#endregion

		private void btSubmit_Click(object sender, System.EventArgs e)
		{
			AppMain.WriteReport(tbIssue.Text);
			Close();
		}
	}
}
