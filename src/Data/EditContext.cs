namespace Viewer.Data
{
	using System;
	using System.IO;

	/// <summary>
	/// What all editors share: the undo history and the error log.
	/// </summary>
	public class EditContext
	{
		public static History History = new History();
		public static TextWriter ErrorLog = new errorLogWriter();

		/// <summary>
		/// Keeps the log's text; any write turns the status bar to its error message.
		/// </summary>
		private class errorLogWriter : StringWriter
		{
			public override void Write(char value)
			{
				base.Write(value);
				StatusMessage.Error = true;
			}

			public override void Write(string value)
			{
				base.Write(value);
				StatusMessage.Error = true;
			}

			public override void Write(char[] buffer, int index, int count)
			{
				base.Write(buffer, index, count);
				StatusMessage.Error = true;
			}
		}
	}
}
