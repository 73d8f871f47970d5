/*
 * Runs the wrapper's first page. The user picks a language in a combo box and one of four actions:
 * start the installation, open the setup folder, open a documentation folder, or launch a bundled
 * program. Activation shows or hides options by installation type, fills the combo box from the
 * wrapper's language lists and selects the current culture, which in silent mode can come from the
 * command line. Picking a language sets the thread UI culture, the installer language switch and
 * all wrapper texts, then updates the window caption and, except for the standalone explorer
 * variant, the registry install language. Leaving either moves on or, after launching something,
 * stays on this page.
 */
using System;
using _HelperDll;
using System.Diagnostics;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Zusammenfassung für PropertyDialogEntry.
	/// </summary>
    public class PropertyDialogEntry : PropertyPageEmpty
	{
        private System.Windows.Forms.Label labelWelcome;
        private System.Windows.Forms.RadioButton rbExploreCD;
        private System.Windows.Forms.RadioButton rbExploreDocu;
        private System.Windows.Forms.RadioButton rbInstallCS;
        private System.Windows.Forms.Label labelLanguage;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.Label labelWarning;

        private PropertySheet ps;
        private Wrapper w;
        private System.Windows.Forms.RadioButton rbCASEInteractive;

        /// <summary>
        /// Index shared by the combo box, LangShortNames and LangNativeNames, which are filled in
        /// parallel, so one index names the same language in all three.
        /// </summary>
        private int nSelectedComboLanguageIndex;

        /// <summary>
        /// Starts true so that SelectedIndexChanged events raised while the combo box is filled or
        /// re-selected by code do not switch the culture; the handler's caption and registry part
        /// still runs in that case.
        /// </summary>
        private bool ignoreComboSelectionChanging = true;

        #region Konstruktor

		public PropertyDialogEntry(string sName, Wrapper w)
		{
            InitializeComponent();
            // The second install option gets its text by taking the first option's localized text
            // and swapping the product name inside it; SetUICulture repeats this because
            // reapplying resources restores the original text.
            rbCASEInteractive.Text = rbInstallCS.Text.Replace("CASE Suite", "CASE Interactive");

            // The wrapper must already own its property sheet when this page is constructed,
            // because ps is taken from it here.
            ps = w.ps;
            this.w = w;


            m_sName = sName;
        }

        #endregion
        #region Komponenten-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogEntry));
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelLanguage = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.rbExploreCD = new System.Windows.Forms.RadioButton();
            this.rbExploreDocu = new System.Windows.Forms.RadioButton();
            this.rbInstallCS = new System.Windows.Forms.RadioButton();
            this.labelWelcome = new System.Windows.Forms.Label();
            this.rbCASEInteractive = new System.Windows.Forms.RadioButton();
            this.panelDialogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDialogs
            // 
            resources.ApplyResources(this.panelDialogs, "panelDialogs");
            this.panelDialogs.Controls.Add(this.rbCASEInteractive);
            this.panelDialogs.Controls.Add(this.labelWarning);
            this.panelDialogs.Controls.Add(this.labelLanguage);
            this.panelDialogs.Controls.Add(this.cbLanguage);
            this.panelDialogs.Controls.Add(this.rbExploreCD);
            this.panelDialogs.Controls.Add(this.rbExploreDocu);
            this.panelDialogs.Controls.Add(this.rbInstallCS);
            this.panelDialogs.Controls.Add(this.labelWelcome);
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // labelLanguage
            // 
            resources.ApplyResources(this.labelLanguage, "labelLanguage");
            this.labelLanguage.BackColor = System.Drawing.Color.Transparent;
            this.labelLanguage.Name = "labelLanguage";
            // 
            // cbLanguage
            // 
            this.cbLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.cbLanguage, "cbLanguage");
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.SelectedIndexChanged += new System.EventHandler(this.cbLanguage_SelectedIndexChanged);
            // 
            // rbExploreCD
            // 
            resources.ApplyResources(this.rbExploreCD, "rbExploreCD");
            this.rbExploreCD.BackColor = System.Drawing.Color.Transparent;
            this.rbExploreCD.Name = "rbExploreCD";
            this.rbExploreCD.UseVisualStyleBackColor = false;
            // 
            // rbExploreDocu
            // 
            resources.ApplyResources(this.rbExploreDocu, "rbExploreDocu");
            this.rbExploreDocu.BackColor = System.Drawing.Color.Transparent;
            this.rbExploreDocu.Name = "rbExploreDocu";
            this.rbExploreDocu.UseVisualStyleBackColor = false;
            // 
            // rbInstallCS
            // 
            resources.ApplyResources(this.rbInstallCS, "rbInstallCS");
            this.rbInstallCS.BackColor = System.Drawing.Color.Transparent;
            this.rbInstallCS.Checked = true;
            this.rbInstallCS.Name = "rbInstallCS";
            this.rbInstallCS.TabStop = true;
            this.rbInstallCS.UseVisualStyleBackColor = false;
            // 
            // labelWelcome
            // 
            resources.ApplyResources(this.labelWelcome, "labelWelcome");
            this.labelWelcome.BackColor = System.Drawing.Color.Transparent;
            this.labelWelcome.Name = "labelWelcome";
            // 
            // rbCASEInteractive
            // 
            resources.ApplyResources(this.rbCASEInteractive, "rbCASEInteractive");
            this.rbCASEInteractive.BackColor = System.Drawing.Color.Transparent;
            this.rbCASEInteractive.Name = "rbCASEInteractive";
            this.rbCASEInteractive.UseVisualStyleBackColor = false;
            // 
            // PropertyDialogEntry
            // 
            this.Name = "PropertyDialogEntry";
            resources.ApplyResources(this, "$this");
            this.panelDialogs.ResumeLayout(false);
            this.panelDialogs.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        #region Eigene Funktionen

        /// <summary>
        /// Reapplies localized resources after a culture switch. Reapplying resets the texts, so
        /// the welcome line, the second option's text and the title substitution are rebuilt after
        /// it.
        /// </summary>
        public override void SetUICulture()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogEntry));
            resources.ApplyResources(this.labelLanguage, "labelLanguage");
            resources.ApplyResources(this.labelWelcome, "labelWelcome");

            // The items are dropped here; OnPageActivate refills them from the wrapper's language
            // list.
            this.cbLanguage.Items.Clear();
            resources.ApplyResources(this.cbLanguage, "cbLanguage");

            // The StandaloneGuiOnly variant first hides all four options and later shows only the
            // install and explore-folder options.
            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.StandaloneGuiOnly)
            {
                this.rbInstallCS.Visible = false;
                this.rbCASEInteractive.Visible = false;
                this.rbExploreDocu.Visible = false;
                this.rbExploreCD.Visible = false;
            }

            
            resources.ApplyResources(this.rbInstallCS, "rbInstallCS");
            resources.ApplyResources(this.rbExploreCD, "rbExploreCD");
            resources.ApplyResources(this.rbExploreDocu, "rbExploreDocu");

            labelWelcome.Text = String.Format(WrapperTexts.IDS_LABEL_WELCOME, w.cfg.sInstallationTitle);

            this.rbCASEInteractive.Text = rbInstallCS.Text.Replace("CASE Suite", "CASE Interactive");

            // The standalone explorer variant shows the installation title in place of the fixed
            // product name; if the localized text lacks that name, Replace leaves it unchanged.
            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone &&
                w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.CASEExplorer)
            {
                rbInstallCS.Text = rbInstallCS.Text.Replace("CASE Suite", w.cfg.sInstallationTitle);
            }

            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.StandaloneGuiOnly)
            {
                this.rbInstallCS.Visible = true;
                this.rbCASEInteractive.Visible = false;
                this.rbExploreDocu.Visible = false;
                // rbExploreCD keeps its X position but takes the Y position of the hidden second
                // option, so no gap is left in the list.
                this.rbExploreCD.Location = new System.Drawing.Point(this.rbExploreCD.Location.X, this.rbCASEInteractive.Location.Y);
                this.rbExploreCD.Visible = true;
            }

        }

        /// <summary>
        /// On an earlier error condition, Next is disabled, Cancel is made to return OK and the
        /// wrapper aborts; the false return leaves the page inactive.
        /// </summary>
        public override bool OnPageActivate()
        {
            if (w.errorCondition != Wrapper.ErrorCondition.noError)
            {
                ps.buttonNext.Enabled = false;
                ps.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
                w.AbortProcedure();
                return false;
            }

            // Back is not offered because this is the entry page.
            ps.ShowButtons((int)PropertySheet.Buttons.btNEXT |
                (int)PropertySheet.Buttons.btCANCEL );

            ps.progressBar1.Visible = false;

            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone &&
                w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.CASEExplorer)
            {
                rbInstallCS.Text = rbInstallCS.Text.Replace("CASE Suite", w.cfg.sInstallationTitle);
            }

            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone &&
                w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.CASEExplorer)
            {
                labelLanguage.Visible = false;
                cbLanguage.Visible = false;
                rbCASEInteractive.Visible = false;
                rbExploreDocu.Visible = false;
                rbExploreCD.Location = new System.Drawing.Point(this.rbExploreCD.Location.X, this.rbCASEInteractive.Location.Y);
            }
            else
            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone)
            {
                rbInstallCS.Checked = true;
                rbInstallCS.Visible = false;
                rbExploreCD.Visible = false;
                rbExploreDocu.Visible = false;
                rbCASEInteractive.Visible = false;
                rbInstallCS.Visible = false;
            }
            else
            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.StandaloneGuiOnly)
            {
                rbCASEInteractive.Visible = false;
                rbExploreDocu.Visible = false;
                this.rbExploreCD.Location = new System.Drawing.Point(this.rbExploreCD.Location.X, this.rbCASEInteractive.Location.Y);
            }

            labelWelcome.Text = String.Format(WrapperTexts.IDS_LABEL_WELCOME, w.cfg.sInstallationTitle); 
            
            // The flag stays held while the items are rebuilt and the selection is set by code.
            ignoreComboSelectionChanging = true;
            cbLanguage.Items.Clear();
            foreach (string s in w.LangNativeNames)
            {
                cbLanguage.Items.Add(s);
            }

            // The "iv" marker is replaced by the installed language before the lookup below.
            if (w.sActualCulture == "iv")
            {
                w.sActualCulture = w.sInstalledLanguage;
            }
            string sLangAfterCommandLineProcessing = w.sActualCulture;

            // im silent installation kann die anforderung der sprache von der CommandLine genommen werden
            bool isLanguageFromCommandLine = false;
            // A command-line language is only taken in silent mode and only if it exactly matches
            // one of LangShortNames. Example: with "fr" listed and the current culture "de", the
            // culture becomes "fr" and the flag is set; if "fr" is already current, the flag stays
            // false.
            if (Parameters.Silent && Parameters.Language.Length > 0)
            {
                {
                    for (int i = 0; i < w.LangShortNames.Count; ++i)
                    {
                        if (Parameters.Language == w.LangShortNames[i])
                        {
                            if (w.sActualCulture != Parameters.Language)
                            {

                                sLangAfterCommandLineProcessing = w.sActualCulture = Parameters.Language;
                                isLanguageFromCommandLine = true;
                            }
                            break;
                        }
                    }
                }
            }


            // Example: with LangShortNames ["de","en","fr"] and culture "en", the index is 1; an
            // unlisted culture such as "es" falls back to index 0.
            int nSelectedNativeLanguageIndex = -1;
            for (int i = 0; i < w.LangShortNames.Count; ++i)
            {
                if (sLangAfterCommandLineProcessing == w.LangShortNames[i])
                {
                    nSelectedNativeLanguageIndex = i;
                    break;
                }
            }
            if (nSelectedNativeLanguageIndex == -1)
            {
                nSelectedNativeLanguageIndex = 0;
            }
            nSelectedComboLanguageIndex = nSelectedNativeLanguageIndex;

            // Releasing the flag for a command-line language lets the SelectedIndex assignment
            // below run the handler fully, applying culture, texts and installer code; otherwise
            // the selection is only shown.
            if (isLanguageFromCommandLine)
            {
                ignoreComboSelectionChanging = false;
            }
            else
            {
                ignoreComboSelectionChanging = true;
            }
            // With an empty list, index 0 fails this test, so no selection is attempted.
            if (nSelectedComboLanguageIndex < cbLanguage.Items.Count)
            {
                try
                {
                    cbLanguage.SelectedIndex = nSelectedComboLanguageIndex;
                }
                catch
                {
                }
            }
            // Without any languages the combo box is disabled and the culture reset to the "iv"
            // marker.
            if (cbLanguage.Items.Count == 0)
            {
                cbLanguage.Enabled = false;
                w.sActualCulture = "iv";
            }
            // From here on, user changes to the combo box go through the handler in full.
            ignoreComboSelectionChanging = false;

            return true;
        }

        public override bool OnPageLeave()
        {
            // The default is to stay on this page; only the install branch changes it to a
            // different page.
            ps.actualPage.m_sWantedPage = ps.pdSamePage;

            if (rbInstallCS.Checked)
            {
                // The standalone explorer variant skips the following pages and goes straight to
                // the confirmation page.
                if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone &&
                    w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.CASEExplorer)
                {
                    ps.actualPage.m_sWantedPage = w.pdConfirm;
                }
                else
                {
                    ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
                }
                return true;
            }
            else if (rbExploreDocu.Checked)
            {
                try
                {
                    System.Diagnostics.Process prc = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    // GetDirectoryName on "D:\Setup\" gives "D:\Setup", but on "D:\Setup" gives
                    // "D:\", so the result depends on the trailing backslash in sCaseSuiteFolder.
                    string s = System.IO.Path.GetDirectoryName(w.sCaseSuiteFolder);
                    s = System.IO.Path.Combine(s, "Additionals");
                    startInfo.FileName = s;
                    startInfo.Arguments = "";
                    // With shell execution, a folder path as FileName is opened by the shell
                    // rather than run as a program.
                    startInfo.UseShellExecute = true;
                    prc.StartInfo = startInfo;
                    prc.Start();
                    // Disposing only frees the Process object; the started window keeps running.
                    prc.Dispose();
                }
                catch (System.Exception)
                {
                    // Any failure to start, such as a missing folder, shows a message, and the
                    // page stays open either way.
                    Helper.Show(WrapperTexts.IDS_NO_DOC_PRESENT);

                }
                ps.actualPage.m_sWantedPage = ps.pdSamePage;
                return true;
            }
            else if (rbExploreCD.Checked)
            {
                try
                {
                    System.Diagnostics.Process prc = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    // nur Verzeichnis ohne letzten Backlash
                    string s = System.IO.Path.GetDirectoryName(w.sCaseSuiteFolder);
                    startInfo.FileName = s;
                    startInfo.Arguments = "";
                    startInfo.UseShellExecute = true;
                    prc.StartInfo = startInfo;
                    prc.Start();
                    prc.Dispose();
                }
                    catch (System.Exception)
                {
                    Helper.Show(WrapperTexts.IDS_NO_DOC_PRESENT);
                }
                ps.actualPage.m_sWantedPage = ps.pdSamePage;
                return true;
            }
            else if (rbCASEInteractive.Checked)
            {
                try
                {
                    System.Diagnostics.Process prc = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    string s = System.IO.Path.GetDirectoryName(w.sCaseSuiteFolder);
                    s = System.IO.Path.Combine(s, "CASE-Interactive");
                    // If the folder with the first spelling is missing, the second spelling is
                    // tried; a missing executable then ends in the catch below.
                    if (!System.IO.Directory.Exists(s))
                    {
                        s = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(w.sCaseSuiteFolder), "CASE-Interactiv");
                    }
                    startInfo.FileName = System.IO.Path.Combine(s, "CASE-Interactive.exe");
                    startInfo.Arguments = "";
                    startInfo.UseShellExecute = true;
                    prc.StartInfo = startInfo;
                    prc.Start();
                    prc.Dispose();
                }
                catch (System.Exception)
                {
                    Helper.Show(WrapperTexts.IDS_NO_CASE_INTERACTIVE_PRESENT);

                }
                ps.actualPage.m_sWantedPage = ps.pdSamePage;
                return true;
            }
            else
            {
                // With no option checked, the wanted page stays pdSamePage as set at the start.
                return true;
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Applies a user's language choice and always refreshes the window caption and, unless the
        /// standalone explorer variant is running, the registry language value.
        /// </summary>
        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ignoreComboSelectionChanging)
            {
                nSelectedComboLanguageIndex = cbLanguage.SelectedIndex;

                // An out-of-range index, including -1 when nothing is selected, falls back to the
                // "iv" marker and the default installer switch.
                if (nSelectedComboLanguageIndex < 0 || nSelectedComboLanguageIndex >= w.LangShortNames.Count)
                {
                    w.sActualCulture = "iv";
                    w.sInstallLanguageCode = "/L1033";
                }
                else
                {
                    w.sActualCulture = w.LangShortNames[nSelectedComboLanguageIndex];
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(w.sActualCulture);
                    // Setting the thread UI culture makes later resource lookups, including
                    // WrapperTexts, return this language.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

                    // A specific culture is reduced to its parent so the LCID matches the
                    // neutral-culture constants; for example "de-CH" is compared as "de".
                    if (!ci.IsNeutralCulture)
                        ci = ci.Parent;
                    int nCLCID = ci.LCID;

                    switch (nCLCID)
                    {
                        case WrapperConstants.CLCID_GERMAN:
                            w.sInstallLanguageCode = "/L1031";
                            break;

                        case WrapperConstants.CLCID_FRENCH: // 0x0c
                            w.sInstallLanguageCode = "/L1036";
                            break;

                        default:
                            w.sInstallLanguageCode = "/L1033";
                            break;
                    }

                    // After the texts are switched, SetComboLanguageInfo re-selects the stored
                    // index with the flag held, so that nested event does nothing.
                    w.SetAllTextsToSelectedLanguage(w.sActualCulture);
                    SetComboLanguageInfo();
                }
            }
            // This runs on every event, ignored ones included, using whatever resource culture is
            // current at that moment.
            w.m_sCaption = String.Format(WrapperTexts.IDS_INSTALLING_CASESUITE, w.cfg.sInstallationTitle);
            w.Text = w.m_sCaption;

            if (w.cfg.installationType != _ConfigFile.ConfigFileClass.InstallationType.standalone ||
                w.cfg.standaloneType != _ConfigFile.ConfigFileClass.StandaloneType.CASEExplorer)
            {
                
                    string sKey = "Software\\Talnodor\\CASE";
                    // A license culture equal to the "iv" marker is written as "en".
                    string sLic = (w.sLicenseCulture == "iv") ? "en" : w.sLicenseCulture;
                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallLanguage", sLic);
            }
        }


        /// <summary>
        /// Adds the native language names and selects the stored index. Because setting
        /// SelectedIndex raises SelectedIndexChanged again, the flag is held around it; if no
        /// languages exist, the combo box is disabled instead.
        /// </summary>
        private void SetComboLanguageInfo()
        {
            // alle Informationen zur Combobox zusammentragen.
            // Achtung! Das Setzen des Index der Combobox löst auch ein veränderung aus, 
            // deshalb globale Angabe, daß einfach ignoriert wird!
            ignoreComboSelectionChanging = true;
            if (w.LangNativeNames.Count > 0)
            {
                for (int i = 0; i < w.LangNativeNames.Count; ++i)
                {
                    cbLanguage.Items.Add(w.LangNativeNames[i]);
                }
                cbLanguage.SelectedIndex = nSelectedComboLanguageIndex;
            }
            else
            {
                cbLanguage.Enabled = false;
            }
            ignoreComboSelectionChanging = false;
        }

        /// <summary>
        /// Returns false if CultureInfo rejects the name. Otherwise it appends to LangShortNames,
        /// LangNativeNames and the combo box in the same step, which keeps the three indices
        /// aligned.
        /// </summary>
        private bool AddCultureInfo(string sShortName)
        {
            // Shortnamen und NativeNames einlesen
            System.Globalization.CultureInfo ci;
            string sTmpNativeName = "";
            try
            {
                ci = new System.Globalization.CultureInfo(sShortName);
            }
            catch (System.Exception)
            {
                return false;
            }
            sTmpNativeName = ci.DisplayName;
            w.LangShortNames.Add(sShortName);
            w.LangNativeNames.Add(sTmpNativeName);

            // Combobox mit Namen füllen
            cbLanguage.Items.Add(sTmpNativeName);
            return true;
        }
        #endregion
    }
}
