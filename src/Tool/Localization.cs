namespace Viewer.Tool
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;

	/// <summary>
	/// The texts of the localization database that MyRegistry.LocalizationDB names: a UTF-8 text
	/// file with one "ID=text" a line.
	/// </summary>
	public class Localization
	{
		private static string loadedPath = null;
		private static Hashtable texts = new Hashtable();

		/// <summary>
		/// The text for id, or null; the database is read again when its path changes.
		/// </summary>
		public static string Lookup(string id)
		{
			string path = MyRegistry.LocalizationDB;
			if (path != loadedPath)
			{
				texts = new Hashtable();
				loadedPath = path;
				if (path != null && File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						int eq = line.IndexOf('=');
						if (eq > 0)
							texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
					}
				}
			}
			if (id == null)
				return null;
			return (string)texts[id];
		}
	}
}
