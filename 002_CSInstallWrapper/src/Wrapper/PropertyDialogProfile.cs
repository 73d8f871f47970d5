/*
 * Lists the config's profiles and preselects one. On Next it turns the chosen profile into the
 * isSelected flag of each installable program, then sends the wizard to the features page or the
 * extended options page. With no profiles the page is never shown and the sheet moves straight on
 * to pdFeatures.
 */
using System;
using System.Windows.Forms;

using _HelperDll;
using _ConfigFile;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Choice of a profile of the config: it selects the features to install.
	/// </summary>
	public class PropertyDialogProfile : PropertyPageInfo
	{
		private Wrapper w;
		private System.Windows.Forms.Label labelProfile;
		private System.Windows.Forms.ListBox listBoxProfiles;

		public PropertySheet ps;

		public PropertyDialogProfile(string sName, Wrapper w)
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
			if (w.cfg.profileList.Count == 0)
			{
				// nothing to choose
				ps.actualPage.m_sWantedPage = w.pdFeatures;
				// Returning false keeps the page hidden, and ShowPage then goes on to pdFeatures
				// because the wanted page is no longer pdFollowingPage.
				return false;
			}
			this.ps.ShowButtons((int)PropertySheet.Buttons.btBACK |
				(int)PropertySheet.Buttons.btNEXT |
				(int)PropertySheet.Buttons.btCANCEL);
			this.labelTitle1.Text = WrapperTexts.IDS_SELECT_FEATURES;

			listBoxProfiles.Items.Clear();
			int nSelected = 0;
			foreach (Profile oProfile in w.cfg.profileList)
			{
				int n = listBoxProfiles.Items.Add(oProfile.GetProfileName(w.sActualCulture));
				// A profile named on the command line wins over isPreselected. When several match,
				// the last one counts, and with no match the first profile is selected.
				if (Parameters.Profile.Length > 0 ? string.Equals(oProfile.sInternalName, Parameters.Profile, StringComparison.OrdinalIgnoreCase) : oProfile.isPreselected)
					nSelected = n;
			}
			listBoxProfiles.SelectedIndex = nSelected;
			return true;
		}

		/// <summary>
		/// The features of the chosen profile are selected, common programs are left to the Confirm page; with check boxes the user changes them on the features page.
		/// </summary>
		public override bool OnPageLeave()
		{
			// The list items were added in profileList order, so the selected index is also the
			// profile's index in profileList.
			Profile oProfile = w.cfg.profileList[listBoxProfiles.SelectedIndex];
			w.Log("Profile " + oProfile.sInternalName);
			foreach (InstallableObject oInstallable in w.cfg.installablePrograms)
			{
				// Common programs are always cleared here, and "#allFeatures" selects every other
				// program.
				oInstallable.isSelected = oInstallable.kindOfFeature != InstallableObject.KindOfFeature.commonProgram
					&& (oProfile.profileFeatureList.Contains("#allFeatures") || oProfile.profileFeatureList.Contains(oInstallable.sInternalName));
			}
			if (oProfile.sSelectionMode.StartsWith("#checkboxes"))
				ps.actualPage.m_sWantedPage = w.pdFeatures;
			else
				ps.actualPage.m_sWantedPage = w.pdExtendedOptions;
			return true;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogProfile));
			this.labelProfile = new System.Windows.Forms.Label();
			this.listBoxProfiles = new System.Windows.Forms.ListBox();
			this.panelHeader.SuspendLayout();
			this.panelDialogs.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDialogs
			// 
			this.panelDialogs.Controls.Add(this.labelProfile);
			this.panelDialogs.Controls.Add(this.listBoxProfiles);
			// 
			// labelProfile
			// 
			resources.ApplyResources(this.labelProfile, "labelProfile");
			this.labelProfile.Name = "labelProfile";
			// 
			// listBoxProfiles
			// 
			resources.ApplyResources(this.listBoxProfiles, "listBoxProfiles");
			this.listBoxProfiles.Name = "listBoxProfiles";
			// 
			// PropertyDialogProfile
			// 
			this.Name = "PropertyDialogProfile";
			this.panelHeader.ResumeLayout(false);
			this.panelDialogs.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
