/*
 * Shows one row for each entry of w.uninstallTasks. Right after the page appears, it removes them
 * one after another on the UI thread, colouring each row by its result and counting errors and
 * warnings on the Wrapper. DoUninstall runs the recorded uninstall string and pumps window
 * messages while it waits, so a Cancel click reaches AskCancel, which only raises a flag that the
 * loop checks once the current task is done.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using _HelperDll;
using _ConfigFile;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Uninstalls the programs of w.uninstallTasks and removes their registry entries.
	/// </summary>
	public class PropertyDialogUninstall : PropertyPageInfo
	{
		private Wrapper w;
		private System.Windows.Forms.ListView listViewUninstall;
		private System.Windows.Forms.ProgressBar progressBarTotal;
		private System.Windows.Forms.Label labelPleaseWait;

		public PropertySheet ps;

		bool bInterrupted = false;

		public PropertyDialogUninstall(string sName, Wrapper w)
		{
			this.w = w;
			this.ps = w.ps;
			this.m_sName = sName;

			InitializeComponent();
			this.BackColor = this.w.talnodorBlue;
		}

		public override void SetUICulture()
		{
			ClearControls(this.panelDialogs);
			InitializeComponent();
		}

		public override bool OnPageActivate()
		{
			ps.ShowButtons((int)PropertySheet.Buttons.btCANCEL);
			labelTitle1.Text = WrapperTexts.IDS_UNINSTALL;
			bInterrupted = false;
			labelPleaseWait.Visible = false;
			listViewUninstall.Items.Clear();
			foreach (InstallableObject oInstallable in w.uninstallTasks)
			{
				ListViewItem item = listViewUninstall.Items.Add(oInstallable.GetDisplayName(w.sActualCulture));
				item.UseItemStyleForSubItems = false;
				// Registry-only tasks show no version, and later they skip DoUninstall and count
				// as successful.
				item.SubItems.Add(oInstallable.doRegistryOnly ? "" : oInstallable.oInstalled.sMSDisplayVersion);
				item.SubItems.Add("");
			}
			// With no tasks the maximum is 1 and the bar stays empty.
			progressBarTotal.Maximum = Math.Max(1, w.uninstallTasks.Count);
			progressBarTotal.Value = 0;
			return true;
		}

		public override bool OnAfterActivation()
		{
			w.nErrorsUninstall = 0;
			w.nWarningsUninstall = 0;
			for (int i = 0; i < w.uninstallTasks.Count; i++)
			{
				InstallableObject oInstallable = w.uninstallTasks[i];
				ListViewItem item = listViewUninstall.Items[i];
				item.SubItems[1].BackColor = Color.LightBlue;
				item.EnsureVisible();
				string sError = oInstallable.doRegistryOnly ? "" : DoUninstall(oInstallable);
				// A failure counts as an error when ErrorLevel is 0 and as a warning otherwise.
				if (sError.Length == 0)
					item.SubItems[1].BackColor = Color.LightGreen;
				else if (oInstallable.ErrorLevel == 0)
				{
					item.SubItems[1].BackColor = Color.Red;
					item.SubItems[2].Text = WrapperTexts.IDS_ERROR + ": " + sError;
					w.nErrorsUninstall++;
				}
				else
				{
					item.SubItems[1].BackColor = Color.Yellow;
					item.SubItems[2].Text = WrapperTexts.IDS_WARNING + ": " + sError;
					w.nWarningsUninstall++;
				}
				// The registry and the wrapper's state are updated for every task, whether it
				// failed or not.
				w.UpdateRegistryAfterUninstall(oInstallable, oInstallable.doRegistryOnly);
				w.UpdateAfterUninstall(oInstallable);
				progressBarTotal.PerformStep();
				// AskCancel sets this flag during DoEvents in DoUninstall. If AbortProcedure
				// returns false, the remaining tasks go on.
				if (bInterrupted) // reaction to cancel from user
				{
					if (w.AbortProcedure())
					{
						ps.actualPage.m_sWantedPage = w.pdDone;
						break;
					}
					bInterrupted = false;
					labelPleaseWait.Visible = false;
				}
			}
			w.UpdateRegistryAfterUninstallSuiteAll();

			ps.ShowButtons((int)PropertySheet.Buttons.btNEXT);
			// The page moves on by itself only when there are no errors; warnings alone do not
			// stop it.
			if (w.nErrorsUninstall == 0)
				ps.PressButton(PropertySheet.Buttons.btNEXT);
			return true;
		}

		/// <summary>
		/// Runs the uninstall string of the program; the error text, empty on success.
		/// </summary>
		private string DoUninstall(InstallableObject oInstallable)
		{
			string sUninstall = oInstallable.oInstalled.sMSUninstallString.Trim();
			try
			{
				// "<program>" arguments, or <program> arguments
				int nEnd = sUninstall.StartsWith("\"") ? sUninstall.IndexOf('"', 1) + 1 : sUninstall.IndexOf(' ');
				if (nEnd <= 0)
					nEnd = sUninstall.Length;
				ProcessStartInfo psi = new ProcessStartInfo(sUninstall.Substring(0, nEnd).Trim('"'), sUninstall.Substring(nEnd).Trim());
				psi.UseShellExecute = false;
				w.Log("Uninstalling " + oInstallable.sInternalName + ": " + sUninstall);
				using (Process proc = Process.Start(psi))
				{
					// Polling every 500 ms with DoEvents keeps the form responsive while the
					// uninstaller runs.
					while (!proc.HasExited)
					{
						Thread.Sleep(500);
						Application.DoEvents();
					}
					w.Log("Uninstalled with exit code " + proc.ExitCode);
					return proc.ExitCode == 0 ? "" : w.GetInstallErrorText(proc.ExitCode);
				}
			}
			catch (Exception ex)
			{
				w.Log("Uninstall failed: " + ex.Message);
				return ex.Message;
			}
		}

		public override bool AskCancel()
		{
			labelPleaseWait.Visible = true;
			// Returning true keeps the sheet from aborting at once, and the uninstall loop decides
			// once the running task ends.
			bInterrupted = true;
			w.errorCondition = Wrapper.ErrorCondition.userDuringUninstall;
			return true;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogUninstall));
			this.listViewUninstall = new System.Windows.Forms.ListView();
			this.progressBarTotal = new System.Windows.Forms.ProgressBar();
			this.labelPleaseWait = new System.Windows.Forms.Label();
			this.panelHeader.SuspendLayout();
			this.panelDialogs.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDialogs
			// 
			this.panelDialogs.Controls.Add(this.listViewUninstall);
			this.panelDialogs.Controls.Add(this.progressBarTotal);
			this.panelDialogs.Controls.Add(this.labelPleaseWait);
			// 
			// listViewUninstall
			// 
			resources.ApplyResources(this.listViewUninstall, "listViewUninstall");
			this.listViewUninstall.Name = "listViewUninstall";
			this.listViewUninstall.View = System.Windows.Forms.View.Details;
			this.listViewUninstall.Columns.Add(WrapperTexts.IDS_UNINSTALL, 200);
			this.listViewUninstall.Columns.Add(WrapperTexts.IDS_VERSION, 80);
			this.listViewUninstall.Columns.Add("", 170);
			// 
			// progressBarTotal
			// 
			resources.ApplyResources(this.progressBarTotal, "progressBarTotal");
			this.progressBarTotal.Name = "progressBarTotal";
			this.progressBarTotal.Step = 1;
			// 
			// labelPleaseWait
			// 
			resources.ApplyResources(this.labelPleaseWait, "labelPleaseWait");
			this.labelPleaseWait.Name = "labelPleaseWait";
			// 
			// PropertyDialogUninstall
			// 
			this.Name = "PropertyDialogUninstall";
			this.panelHeader.ResumeLayout(false);
			this.panelDialogs.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
