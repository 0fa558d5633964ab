// Stand-in for the Crownwood Magic Library's WizardControl, WizardPage and WizardPageCollection,
// which no package registry serves: a header with the title and the page's subtitle, the page
// area, and Back, Next, Finish and Cancel buttons that really page.
namespace Crownwood.Magic.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Crownwood.Magic.Collections;

	public class WizardControl : UserControl
	{
		public enum Status
		{
			Default,
			Yes,
			No
		}

		public delegate void WizardPageHandler(WizardPage wp, WizardControl wc);

		public event CancelEventHandler NextClick;
		public event EventHandler FinishClick;
		public event EventHandler CancelClick;
		public event WizardPageHandler WizardPageEnter;

		private WizardPageCollection wizardPages = new WizardPageCollection();
		private int selectedIndex = 0;
		private bool loaded = false;
		private Status enableFinishButton = Status.Default;
		private Label lbTitle = new Label();
		private Label lbSubTitle = new Label();
		private Panel pageArea = new Panel();
		private Button btBack = new Button();
		private Button btNext = new Button();
		private Button btFinish = new Button();
		private Button btCancel = new Button();

		public WizardControl()
		{
			// Sized and laid out before the buttons anchor to the right edge.
			Size = new Size(450, 300);
			Panel header = new Panel();
			header.BackColor = Color.White;
			header.Dock = DockStyle.Top;
			header.Height = 56;
			lbTitle.Font = new Font(Font, FontStyle.Bold);
			lbTitle.Bounds = new Rectangle(12, 8, 420, 18);
			lbSubTitle.Bounds = new Rectangle(24, 28, 408, 26);
			header.Controls.AddRange(new Control[] { lbTitle, lbSubTitle });
			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 40;
			Button[] all = new Button[] { btBack, btNext, btFinish, btCancel };
			string[] texts = new string[] { "< Back", "Next >", "Finish", "Cancel" };
			for (int i = 0; i < all.Length; i++)
			{
				all[i].Text = texts[i];
				all[i].Bounds = new Rectangle(106 + i * 84, 8, 80, 24);
				all[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
				all[i].Click += new EventHandler(button_Click);
			}
			pageArea.Dock = DockStyle.Fill;
			Controls.Add(pageArea);
			Controls.Add(header);
			Controls.Add(buttons);
			buttons.Controls.AddRange(all);
		}

		public WizardPageCollection WizardPages
		{
			get { return wizardPages; }
		}

		public string Title
		{
			get { return lbTitle.Text; }
			set { lbTitle.Text = value; }
		}

		public Status EnableFinishButton
		{
			get { return enableFinishButton; }
			set
			{
				enableFinishButton = value;
				updateButtons();
			}
		}

		/// <summary>
		/// Shows the page with this index once the control is loaded.
		/// </summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = value;
				if (loaded)
					showPage();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			loaded = true;
			showPage();
		}

		private void showPage()
		{
			if (selectedIndex < 0 || selectedIndex >= wizardPages.Count)
				return;
			WizardPage page = wizardPages[selectedIndex];
			pageArea.Controls.Clear();
			page.Dock = DockStyle.Fill;
			pageArea.Controls.Add(page);
			lbSubTitle.Text = page.SubTitle;
			updateButtons();
			if (WizardPageEnter != null)
				WizardPageEnter(page, this);
		}

		private void updateButtons()
		{
			bool last = (selectedIndex == wizardPages.Count - 1);
			btBack.Enabled = (selectedIndex > 0);
			btNext.Enabled = !last;
			btFinish.Enabled = (enableFinishButton == Status.Yes) || (enableFinishButton == Status.Default && last);
		}

		private void button_Click(object sender, EventArgs e)
		{
			if (sender == btBack)
				SelectedIndex = selectedIndex - 1;
			else if (sender == btNext)
			{
				// Raised while the page being left is still the current one.
				CancelEventArgs ce = new CancelEventArgs();
				if (NextClick != null)
					NextClick(this, ce);
				if (!ce.Cancel)
					SelectedIndex = selectedIndex + 1;
			}
			else if (sender == btFinish)
			{
				if (FinishClick != null)
					FinishClick(this, EventArgs.Empty);
			}
			else if (CancelClick != null)
				CancelClick(this, EventArgs.Empty);
		}
	}

	public class WizardPage : Panel
	{
		private string captionTitle = "";
		private string subTitle = "";
		private bool fullPage = false;
		private bool selected = false;

		public string CaptionTitle
		{
			get { return captionTitle; }
			set { captionTitle = value; }
		}

		public string SubTitle
		{
			get { return subTitle; }
			set { subTitle = value; }
		}

		/// <summary>
		/// showPage never reads this flag, so in this stub every page shows under the header; in
		/// the Magic Library, a full page hides the header and fills the control.
		/// </summary>
		public bool FullPage
		{
			get { return fullPage; }
			set { fullPage = value; }
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}
	}
}

namespace Crownwood.Magic.Collections
{
	using System;
	using System.Collections;
	using Crownwood.Magic.Controls;

	public class WizardPageCollection : CollectionBase
	{
		public WizardPage this[int index]
		{
			get { return (WizardPage)List[index]; }
		}

		public void AddRange(WizardPage[] pages)
		{
			foreach (WizardPage page in pages)
				List.Add(page);
		}
	}
}
