/*
 * Shows a dialog that builds a patch on a worker thread, started when the form loads, and reports
 * progress in a list box. Text from the worker goes through appendMessage into pendingText under a
 * lock. The Forms timer moves that text into the list on the dialog's thread, adds a dot whenever
 * the temp log file changes size, and relabels the button once the thread has ended. The button
 * aborts a running worker and closes the form. Targets, Upgraded and OutputMsp must be set before
 * the form loads, since the worker reads them.
 */
using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Resources;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using Viewer.Tool;
using Viewer.Data;
using Evsanex.Install;
using Evsanex.Install.Patcher;

namespace Viewer.Wizard {
	public class CompilePatch : System.Windows.Forms.Form {
		private System.Windows.Forms.Button BTClose;
		private System.ComponentModel.IContainer components;
		private Thread compileThread;
		private string[] targets;
		private string upgraded;
		private string outputmsp;
		private System.Windows.Forms.Timer timer1;
		private string logfilename = null;
		private long logfilelength = 0;
	    private int dots = 0;
		private string pendingText = "";
		private System.Windows.Forms.ListBox LB_MessageLog;
    
		public CompilePatch() {
			//
			// Fuer Windows Forms-Designer erforderlich.
			//
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public string[] Targets {
			get { return targets; }
			set { targets = value; }
		}

		public string Upgraded {
			get { return upgraded; }
			set { upgraded = value; }
		}

		public string OutputMsp {
			get { return outputmsp; }
			set { outputmsp = value; }
		}

		/// <summary>
		/// Returns the first path "&lt;temp&gt;/&lt;prefix&gt;.N" that does not exist, counting N
		/// from 1: if prefix.1 exists and prefix.2 does not, it returns prefix.2. The directory
		/// itself is not created.
		/// </summary>
		public static string GetNewTempDir(string prefix) {
			string tmp = System.IO.Path.GetTempPath();
			string newdir = null;
			int i = 0;
			do {
				newdir = System.IO.Path.Combine(tmp, prefix + "." + (++i));
			} while(Directory.Exists(newdir));

			return newdir;
		}

		private void compilePatch() {
			Patcher patcher = null;
			try {
				appendMessage("Please wait while patch is created:\n");

				// GetTempFileName creates an empty file, and the timer watches its length to draw
				// progress dots.
				logfilename = System.IO.Path.GetTempFileName();

			patcher = new Evsanex.Install.Patcher.Patcher(OutputMsp);
			patcher.DontRemoveTempFolderWhenFinished = false;
			patcher.LogFilename = logfilename;
			
			// The upgraded image is added first because the id it returns is passed with every
			// target.
			string uptempguid = patcher.AddUpgraded(Upgraded);
			foreach (string target in Targets) {
				patcher.AddTarget(target, uptempguid);
			}
			patcher.CloseDB();

			{
				string message = null;
				try {
					message = patcher.Compile();
					// A null or empty result leaves just the success line, since in C# null +=
					// string gives the string alone.
					if (message != null && message != "") {
						message += "\n";
					}
					message += "Patch successfully created!";
				} catch (PatchException pe) {
					message = "Error while creating patch:\n" + pe.Message;
				}
				appendMessage("\n");
				appendMessage(message);
			}
			} catch (ThreadAbortException) {
				// Raised when BTClose aborts this thread, and the patcher is aborted as well.
				if (patcher != null) patcher.Abort();
			} catch (Exception ex) {
				appendMessage("\nError while creating patch:\n" + ex.Message);
			} finally {
				// Whatever the outcome, the log file goes; once this thread has ended, the timer
				// turns the button into Close.
				if (logfilename != null) System.IO.File.Delete(logfilename);
			}
    }

		#region Windows Form Designer generated code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.BTClose = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.LB_MessageLog = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// BTClose
			// 
			this.BTClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.BTClose.Location = new System.Drawing.Point(136, 192);
			this.BTClose.Name = "BTClose";
			this.BTClose.Size = new System.Drawing.Size(80, 24);
			this.BTClose.TabIndex = 10;
			this.BTClose.Text = "Cancel";
			this.BTClose.Click += new System.EventHandler(this.BTClose_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// LB_MessageLog
			// 
			this.LB_MessageLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LB_MessageLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LB_MessageLog.ItemHeight = 14;
			this.LB_MessageLog.Location = new System.Drawing.Point(16, 16);
			this.LB_MessageLog.Name = "LB_MessageLog";
			this.LB_MessageLog.Size = new System.Drawing.Size(320, 158);
			this.LB_MessageLog.TabIndex = 0;
			// 
			// CompilePatch
			// 
			this.AcceptButton = this.BTClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 224);
			this.ControlBox = false;
			this.Controls.Add(this.LB_MessageLog);
			this.Controls.Add(this.BTClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CompilePatch";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EvsaNex Installer - Creating Patch...";
			this.Load += new System.EventHandler(this.CompilePatch_Load);
			this.Closed += new System.EventHandler(this.CompilePatch_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void CompilePatch_Load(object sender, System.EventArgs e) {
			compileThread = new System.Threading.Thread(new System.Threading.ThreadStart(compilePatch));
			compileThread.Start();
		}

		private void CompilePatch_Closed(object sender, System.EventArgs e) {
		}

		private void BTClose_Click(object sender, System.EventArgs e) {
			if (compileThread != null && compileThread.IsAlive) {
				// The abort raises ThreadAbortException inside compilePatch, whose finally block
				// still deletes the log file.
				compileThread.Abort();
			}
			Close();
		}

		/// <summary>
		/// Appends text to the last list line and starts a new line at each "\n", so "a\nb" extends
		/// the last line with "a" and adds a line "b". The worker thread's text waits for the
		/// timer, which shows it on the dialog's own thread.
		/// </summary>
		private void appendMessage(string str) {
			lock(this) {
				// The worker must not touch the list box, so its text is only buffered here.
				if (Thread.CurrentThread == compileThread) {
					pendingText += str;
					return;
				}
				// An empty str adds nothing, and a trailing "\n" leaves an empty last line for the
				// next text.
				int i = 0;
				bool last = false;
				do {
					last = false;
					int idx = str.IndexOf("\n", i);
					if(idx == -1) {
						idx = str.Length;
						last = true;
					}
					if(idx != i) {
						string substr = str.Substring(i, idx - i);
						if(LB_MessageLog.Items.Count == 0) {
							LB_MessageLog.Items.Add(substr);
						} else {
							String st = (String)LB_MessageLog.Items[LB_MessageLog.Items.Count - 1];
							LB_MessageLog.Items[LB_MessageLog.Items.Count-1] = st + substr;
							// Selecting the last line keeps it in view, but only when text joins
							// an existing line.
							LB_MessageLog.SelectedIndex = LB_MessageLog.Items.Count-1;
						}
					}
					i = idx + 1;
					if(!last) {
						LB_MessageLog.Items.Add("");
					}
				} while(!last);
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e) {
			// Read before the text: an ended thread has left all of its text.
			bool done = compileThread != null && !compileThread.IsAlive;
			string text;
			lock(this) {
				text = pendingText;
				pendingText = "";
			}
			// This runs on the dialog's thread, so appendMessage writes to the list instead of
			// buffering.
			appendMessage(text);
			if (done) BTClose.Text = "Close";
			if (logfilename != null && logfilename != "" && File.Exists(logfilename)) {
				FileInfo fi = new FileInfo(logfilename);
				if (logfilelength != fi.Length) {
					logfilelength = fi.Length;
					// Each size change adds one dot, and the 41st change starts a new line and
					// resets the count, so later dot lines hold 41 dots.
					if (++dots > 40) {
						dots = 0;
						appendMessage("\n.");
					} else {
						appendMessage(".");
					}
				}
			}
		}
}

}
