// Stand-in for the Crownwood Magic Library's ConfirmDialog, which no package registry serves:
// a plain dialog with a button named after the action (OK) and Cancel.
namespace MagicLibrary.Forms.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ConfirmDialog
	{
		public static DialogResult Show(string text, string caption, string actionName)
		{
			Form form = new Form();
			Label label = new Label();
			Button btAction = new Button();
			Button btCancel = new Button();
			label.Bounds = new Rectangle(12, 12, 296, 64);
			label.Text = text;
			btAction.Bounds = new Rectangle(136, 84, 84, 24);
			btAction.Text = actionName;
			btAction.DialogResult = DialogResult.OK;
			btCancel.Bounds = new Rectangle(224, 84, 84, 24);
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			form.Controls.AddRange(new Control[] { label, btAction, btCancel });
			form.AcceptButton = btAction;
			form.CancelButton = btCancel;
			form.ClientSize = new Size(320, 120);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.StartPosition = FormStartPosition.CenterParent;
			form.Text = caption;
			DialogResult result = form.ShowDialog();
			form.Dispose();
			return result;
		}
	}
}
