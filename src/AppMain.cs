namespace Viewer
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Starts EvsaNex Installer and writes the reports for its developers.
	/// </summary>
	public class AppMain
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new MasterForm(args));
		}

		/// <summary>
		/// Writes a report into ErrorReports under the user's application data and tells the
		/// user which file to send.
		/// </summary>
		public static void WriteReport(string text)
		{
			string dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvsaNex Installer"), "ErrorReports");
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "Report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
			File.WriteAllText(file, "Date: " + DateTime.Now.ToString("u") + "\r\nVersion: " +
				Assembly.GetExecutingAssembly().GetName().Version + "\r\n\r\n" + text);
			MessageBox.Show("The report was written to\n" + file + "\n\nPlease send this file to the developers.",
				"EvsaNex Installer", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void SendErrorReport(Exception e)
		{
			WriteReport(e.ToString());
		}
	}
}
