/*
 * Keeps settings as values under one HKEY_CURRENT_USER key and opens and closes the key on each
 * read and write, so none stays open between calls. The recent-files list is stored as a string
 * array, newest first.
 */
namespace Viewer
{
	using System;
	using System.Collections;
	using Microsoft.Win32;

	/// <summary>
	/// The user's settings, kept under HKCU\Software\EvsaNex\Installer.
	/// </summary>
	public class MyRegistry
	{
		private const string KEY = @"Software\EvsaNex\Installer";
		private const int MAX_LAST_FILES = 8;

		private static object read(string name)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY);
			if (key == null)
				return null;
			object value = key.GetValue(name);
			key.Close();
			return value;
		}

		private static void write(string name, object value)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY);
			// A null value deletes the setting, and false means a value that is already missing
			// causes no error.
			if (value == null)
				key.DeleteValue(name, false);
			else
				key.SetValue(name, value);
			key.Close();
		}

		public static string LocalizationDB
		{
			get { return (string)read("LocalizationDB"); }
			set { write("LocalizationDB", value); }
		}

		/// <summary>
		/// The recently used project files, newest first.
		/// </summary>
		public static string[] LastFiles
		{
			get
			{
				string[] files = read("LastFiles") as string[];
				return (files != null) ? files : new string[0];
			}
		}

		public static void AddLastFile(string fileName)
		{
			ArrayList files = new ArrayList();
			files.Add(fileName);
			// Example: with [a, b, c] stored, AddLastFile("b") stores [b, a, c]; the new name goes
			// first, older copies of it are dropped and the list stops at MAX_LAST_FILES.
			foreach (string s in LastFiles)
				if (s != fileName && files.Count < MAX_LAST_FILES)
					files.Add(s);
			write("LastFiles", files.ToArray(typeof(string)));
		}
	}
}
