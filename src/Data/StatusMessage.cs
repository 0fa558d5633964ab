/*
 * Holds a static stack of status-bar texts, of which Message gives only the top, and an error
 * flag. Pushing, popping or changing the flag raises the static Changed event with a null sender.
 */
namespace Viewer.Data
{
	using System;
	using System.Collections;

	/// <summary>
	/// The stack of progress messages that the status bar shows, and the error flag.
	/// </summary>
	public class StatusMessage
	{
		private static Stack messages = new Stack();
		private static bool error = false;

		public static event EventHandler Changed;

		public static string Message
		{
			get { return (messages.Count > 0) ? (string)messages.Peek() : null; }
		}

		public static bool Error
		{
			get { return error; }
			set
			{
				// Setting the flag to its current value raises no event.
				if (error == value)
					return;
				error = value;
				onChanged();
			}
		}

		public static void PushMessage(string message)
		{
			messages.Push(message);
			onChanged();
		}

		public static void PopMessage()
		{
			// Popping an empty stack is ignored but still raises Changed.
			if (messages.Count > 0)
				messages.Pop();
			onChanged();
		}

		private static void onChanged()
		{
			if (Changed != null)
				Changed(null, EventArgs.Empty);
		}
	}
}
