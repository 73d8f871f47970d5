/*
 * Runs the license page of the setup wizard. On activation it loads a license RTF for the current
 * culture into a read-only box, and Next is enabled only while the accept button is checked. On
 * leaving with acceptance, it checks launch conditions (except for a full standalone install) and
 * routes to the path page; otherwise the wizard stays here.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

using _HelperDll;

namespace _CSInstallWrapper
{
	public class PropertyDialogLicense : PropertyPageInfo
	{
		private bool licenseAccepted;
		private System.Windows.Forms.RichTextBox rtbLicense;
		private System.Windows.Forms.RadioButton rbAccept;
		private System.Windows.Forms.RadioButton rbDiscard;

		PropertySheet ps;
		Wrapper w;
		public PropertyDialogLicense(string sName, Wrapper w)
		{
			this.w = w;
			ps=w.ps;
			m_sName = sName; 
			InitializeComponent();
			this.BackColor = w.talnodorBlue;
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogLicense));
            this.rtbLicense = new System.Windows.Forms.RichTextBox();
            this.rbAccept = new System.Windows.Forms.RadioButton();
            this.rbDiscard = new System.Windows.Forms.RadioButton();
            this.panelHeader.SuspendLayout();
            this.panelDialogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            resources.ApplyResources(this.panelHeader, "panelHeader");
            // 
            // panelDialogs
            // 
            this.panelDialogs.Controls.Add(this.rbAccept);
            this.panelDialogs.Controls.Add(this.rbDiscard);
            this.panelDialogs.Controls.Add(this.rtbLicense);
            resources.ApplyResources(this.panelDialogs, "panelDialogs");
            // 
            // rtbLicense
            // 
            resources.ApplyResources(this.rtbLicense, "rtbLicense");
            this.rtbLicense.Name = "rtbLicense";
            this.rtbLicense.ReadOnly = true;
            // 
            // rbAccept
            // 
            resources.ApplyResources(this.rbAccept, "rbAccept");
            this.rbAccept.Name = "rbAccept";
            this.rbAccept.UseVisualStyleBackColor = true;
            this.rbAccept.CheckedChanged += new System.EventHandler(this.rbAccept_CheckedChanged);
            // 
            // rbDiscard
            // 
            resources.ApplyResources(this.rbDiscard, "rbDiscard");
            this.rbDiscard.Checked = true;
            this.rbDiscard.Name = "rbDiscard";
            this.rbDiscard.TabStop = true;
            this.rbDiscard.UseVisualStyleBackColor = true;
            // 
            // PropertyDialogLicense
            // 
            this.Name = "PropertyDialogLicense";
            resources.ApplyResources(this, "$this");
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelDialogs.ResumeLayout(false);
            this.panelDialogs.PerformLayout();
            this.ResumeLayout(false);

		}

		/// <summary>
		/// rbDiscard starts checked, so Next stays disabled until the user accepts.
		/// </summary>
		private void rbAccept_CheckedChanged(object sender, EventArgs e)
		{
			if (rbAccept.Checked)
				ps.buttonNext.Enabled = true;
			else
				ps.buttonNext.Enabled = false;
		}

		public override void SetUICulture()
		{
			// New controls are built for the new culture, so any license text loaded earlier is
			// gone from the box.
			ClearControls(panelDialogs);
			InitializeComponent();
		}

		public override bool OnPageActivate()
		{
			if(Parameters.Silent)
				ps.ShowButtons((int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);
			else
				ps.ShowButtons((int)PropertySheet.Buttons.btBACK | (int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);

			if(Parameters.Silent)
			{
				if(!Parameters.ShowLicenseAgreement)
					licenseAccepted = true;
			}


			labelTitle1.Text = WrapperTexts.IDS_LICENSEAGREEMENT;
			string sPath = Path.GetDirectoryName(Application.ExecutablePath);
			try
			{
				// Only de and fr have their own license folder; any other culture uses en. For
				// example, "it" loads en\eula.rtf beside the executable.
				if(w.sActualCulture == "de")
					w.sLicenseCulture = "de";
				else if(w.sActualCulture == "fr")
					w.sLicenseCulture = "fr";
				else
					w.sLicenseCulture = "en";
				string sLicense;
				sLicense = Path.Combine(sPath,Path.Combine(w.sLicenseCulture,"eula.rtf"));
				if(File.Exists(sLicense))
					rtbLicense.LoadFile(sLicense);
				else
				{
					// The fallback is the English license in the data folder next to the config
					// file. If neither file exists, the box stays empty, and load errors are
					// swallowed.
					sPath = Path.GetDirectoryName(w.sConfigFilePath);
					sLicense = Path.Combine(sPath,"data\\eula_en.rtf");
					if(File.Exists(sLicense))
						rtbLicense.LoadFile(sLicense);
				}
			}
			catch(Exception){}

			ps.progressBar1.Visible = false;
			// Debugging, or a silent run without ShowLicenseAgreement, pre-accepts so Next is
			// enabled.
			if(w.bDebugging || licenseAccepted)
				rbAccept.Checked = true;
			ps.buttonNext.Enabled = rbAccept.Checked;
			return true;
		}

		public override bool OnPageLeave()
		{
			if(rbAccept.Checked)
			{
				licenseAccepted = true;
				if(w.cfg.installationType != _ConfigFile.ConfigFileClass.InstallationType.standalone ||
					w.cfg.standaloneType != _ConfigFile.ConfigFileClass.StandaloneType.full)
				{
					if(false ==  w.CheckLaunchConditions(true,false))
					{
						w.errorCondition = Wrapper.ErrorCondition.launchCondition;
						w.AbortProcedure();
						return false;
					}
				}
				ps.actualPage.m_sWantedPage = w.pdPath;
				return true;
			}
			// Not accepted: the wanted page is this page, so the wizard does not advance.
			ps.actualPage.m_sWantedPage = ps.pdSamePage;
			return true;
		}

	}
}
