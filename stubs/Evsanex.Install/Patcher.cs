// Stand-in for the maker's Evsanex.Install patch library. A real .msp needs Windows' patch tools,
// which no package registry serves; this one reads each package with msitools' msiinfo and writes,
// for each target, the upgraded package's table rows that the target lacks or holds otherwise.
namespace Evsanex.Install
{
	using System;

	public class PatchException : Exception
	{
		public PatchException(string message) : base(message)
		{
		}
	}
}

namespace Evsanex.Install.Patcher
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	public class Patcher
	{
		private string outputMsp;
		private string logFilename = null;
		private bool dontRemoveTempFolderWhenFinished = false;
		private string upgraded = null;
		private ArrayList targets = new ArrayList();
		private Process running = null;

		public Patcher(string outputMsp)
		{
			this.outputMsp = outputMsp;
		}

		public string LogFilename
		{
			get { return logFilename; }
			set { logFilename = value; }
		}

		/// <summary>
		/// Kept for the callers; this stand-in reads the packages without a temp folder.
		/// </summary>
		public bool DontRemoveTempFolderWhenFinished
		{
			get { return dontRemoveTempFolderWhenFinished; }
			set { dontRemoveTempFolderWhenFinished = value; }
		}

		public string AddUpgraded(string path)
		{
			upgraded = path;
			log("Upgraded package: " + path);
			return Guid.NewGuid().ToString("B").ToUpper();
		}

		public void AddTarget(string path, string upgradedGuid)
		{
			targets.Add(path);
			log("Target package: " + path + " for " + upgradedGuid);
		}

		public void CloseDB()
		{
			log("Packages added.");
		}

		/// <summary>
		/// Writes the patch and returns a message on it; throws PatchException on any failure.
		/// </summary>
		public string Compile()
		{
			try
			{
				Hashtable upgradedTables = readPackage(upgraded);
				StringBuilder patch = new StringBuilder();
				int rows = 0;
				foreach (string target in targets)
				{
					Hashtable targetTables = readPackage(target);
					patch.Append("[Target] " + target + "\n");
					foreach (string table in upgradedTables.Keys)
					{
						string[] lines = (string[])upgradedTables[table];
						Hashtable held = new Hashtable();
						if (targetTables.ContainsKey(table))
							foreach (string line in (string[])targetTables[table])
								held[line] = true;
						string changed = "";
						// The first three lines of an exported table are its column header.
						for (int i = 3; i < lines.Length; i++)
						{
							if (lines[i] != "" && !held.ContainsKey(lines[i]))
							{
								changed += lines[i] + "\n";
								rows++;
							}
						}
						if (changed != "")
							patch.Append("[Table] " + table + "\n" + lines[0] + "\n" + changed);
					}
					log("Compared " + target);
				}
				File.WriteAllText(outputMsp, patch.ToString());
				log("Patch written: " + outputMsp);
				return rows + " changed rows for " + targets.Count + " target(s).";
			}
			catch (PatchException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new PatchException(e.Message);
			}
		}

		public void Abort()
		{
			Process p = running;
			if (p != null && !p.HasExited)
				p.Kill();
		}

		/// <summary>
		/// The exported lines of each table of a package, by table name.
		/// </summary>
		private Hashtable readPackage(string path)
		{
			if (path == null || !File.Exists(path))
				throw new PatchException("File not found: " + path);
			log("Reading " + path);
			Hashtable tables = new Hashtable();
			foreach (string table in msiinfo("tables \"" + path + "\"", path))
			{
				if (table != "")
					tables[table] = msiinfo("export \"" + path + "\" " + table, path);
			}
			return tables;
		}

		private string[] msiinfo(string arguments, string path)
		{
			ProcessStartInfo psi = new ProcessStartInfo("msiinfo", arguments);
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			running = Process.Start(psi);
			string output = running.StandardOutput.ReadToEnd();
			string errors = running.StandardError.ReadToEnd();
			running.WaitForExit();
			if (running.ExitCode != 0)
				throw new PatchException(path + " is not a Windows Installer package: " + errors.Trim());
			return output.Replace("\r", "").Split('\n');
		}

		private void log(string line)
		{
			if (logFilename != null)
				File.AppendAllText(logFilename, line + "\n");
		}
	}
}
