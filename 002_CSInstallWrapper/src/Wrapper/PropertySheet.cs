using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	/// <summary>
	/// The wizard frame: the pages in the order they were added, the buttons Back/Next/Cancel
	/// and the navigation between the pages.
	/// </summary>
	public class PropertySheet : UserControl
	{
		public enum Buttons { btBACK = 2, btNEXT = 4, btCANCEL = 8 }
		public const int PSWIZB_FINISH = 16;                     // Next is the button that closes the wizard

		public Button buttonBack;
		public Button buttonNext;
		public Button buttonCancel;
		public Button buttonHelp;
		public ProgressBar progressBar1;
		public string sTextClose = "";
		public string sTextAskCancel = "";

		public PropertyPageEmpty actualPage;
		public PropertyPageEmpty pdSamePage = new PropertyPageEmpty();         // stay on the actual page
		public PropertyPageEmpty pdFollowingPage = new PropertyPageEmpty();    // the next page in the order of AddPage

		private List<PropertyPageEmpty> pages = new List<PropertyPageEmpty>();
		private Stack<PropertyPageEmpty> history = new Stack<PropertyPageEmpty>();
		private Panel panelPages;
		private Wrapper w;

		public PropertySheet(Wrapper w)
		{
			this.w = w;
			panelPages = new Panel();
			panelPages.Location = new Point(0, 0);
			panelPages.Size = new Size(500, 310);
			progressBar1 = new ProgressBar();
			progressBar1.Location = new Point(10, 322);
			progressBar1.Size = new Size(190, 20);
			buttonHelp = NewButton(0);
			buttonHelp.Visible = false;
			buttonBack = NewButton(215);
			buttonBack.Click += new EventHandler(buttonBack_Click);
			buttonNext = NewButton(305);
			buttonNext.Click += new EventHandler(buttonNext_Click);
			buttonCancel = NewButton(405);
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			Controls.AddRange(new Control[] { panelPages, progressBar1, buttonHelp, buttonBack, buttonNext, buttonCancel });
			Dock = DockStyle.Fill;
			w.Controls.Add(this);
		}

		private Button NewButton(int nLeft)
		{
			Button button = new Button();
			button.Location = new Point(nLeft, 320);
			button.Size = new Size(85, 25);
			return button;
		}

		public void AddPage(PropertyPageEmpty page)
		{
			page.Visible = false;
			page.Location = new Point(0, 0);
			pages.Add(page);
			panelPages.Controls.Add(page);
		}

		public void ShowPage(string sName)
		{
			ShowPage(pages.Find(p => p.m_sName == sName));
		}

		public void ShowPage(PropertyPageEmpty page)
		{
			if (actualPage != null)
				actualPage.Visible = false;
			actualPage = page;
			page.m_sWantedPage = pdFollowingPage;
			bool blShow = page.OnPageActivate();
			if (actualPage != page)
				return;                                            // the page went on to another one (abort)
			page.Visible = blShow;
			page.Refresh();
			page.OnAfterActivation();
			// The page decided itself where to go without Next being pressed
			if (actualPage == page && page.m_sWantedPage != pdFollowingPage && page.m_sWantedPage != pdSamePage)
				ShowPage(page.m_sWantedPage);
		}

		public void ShowButtons(int nButtons)
		{
			buttonBack.Visible = buttonBack.Enabled = (nButtons & (int)Buttons.btBACK) != 0;
			buttonNext.Visible = buttonNext.Enabled = (nButtons & ((int)Buttons.btNEXT | PSWIZB_FINISH)) != 0;
			buttonCancel.Visible = buttonCancel.Enabled = (nButtons & (int)Buttons.btCANCEL) != 0;
		}

		public void PressButton(Buttons button)
		{
			if (button == Buttons.btBACK)
				buttonBack_Click(this, EventArgs.Empty);
			else if (button == Buttons.btNEXT)
				buttonNext_Click(this, EventArgs.Empty);
			else
				buttonCancel_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Silent mode: Next on every page until the wizard is closed. A page that keeps itself
		/// or disables Next would wait for the user: the installation ends as cancelled before installing.
		/// </summary>
		public void GoThroughPages()
		{
			PropertyPageEmpty page = null;
			while (actualPage != page && buttonNext.Enabled && !w.HasToExit())
			{
				page = actualPage;
				buttonNext_Click(this, EventArgs.Empty);
			}
			if (!w.HasToExit())
			{
				w.Log("Silent installation stopped on " + actualPage.m_sName);
				w.errorCondition = Wrapper.ErrorCondition.userBeforeInstall;
			}
			w.DoClose();
		}

		/// <summary>
		/// The pages take the texts of the language now selected.
		/// </summary>
		public void ForceInitializeComponent()
		{
			foreach (PropertyPageEmpty page in pages)
			{
				try
				{
					page.SetUICulture();
				}
				catch (Exception ex)
				{
					w.Log("SetUICulture " + page.m_sName + ": " + ex.Message);
				}
			}
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			PropertyPageEmpty page = actualPage;
			if (!page.OnPageLeave() || actualPage != page || page.m_sWantedPage == pdSamePage)
				return;
			PropertyPageEmpty wanted = page.m_sWantedPage;
			if (wanted == pdFollowingPage)
			{
				int nIndex = pages.IndexOf(page) + 1;
				if (nIndex >= pages.Count)
				{
					Finish();
					return;
				}
				wanted = pages[nIndex];
			}
			history.Push(page);
			ShowPage(wanted);
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			if (history.Count > 0)
				ShowPage(history.Pop());
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (!actualPage.AskCancel())
			{
				w.errorCondition = Wrapper.ErrorCondition.userBeforeInstall;
				w.AbortProcedure();
			}
		}

		private void Finish()
		{
			if (!w.HasToExit())
				w.errorCondition = Wrapper.ErrorCondition.finishSuccess;
			w.DoClose();
		}
	}
}
