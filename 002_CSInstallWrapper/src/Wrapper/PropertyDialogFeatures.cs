/*
 * Builds one checkbox for each configured installable program that is not an automatic feature and
 * is shown in the tree, remembers each box's checked state across page visits, and enables Next
 * while any box is checked. On leaving, checked programs become install tasks. For a components
 * package, earlier versions named in the configuration's remove-before-install list that are found
 * installed become uninstall tasks. For the standalone basic variant, launch conditions are then
 * checked, and failure aborts the procedure.
 */
using System;
using _HelperDll;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Summary description for PropertyDialogFeatures.
	/// </summary>
	/// 

    public class PropertyDialogFeatures : PropertyPageInfo
    {
        /// <summary>
        /// Static, so it outlives the page and is shared by every instance; it is keyed by checkbox
        /// text, so the same program under another language's text gets its own entry.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, bool> dictChecked = new System.Collections.Generic.Dictionary<string, bool>();

        private Wrapper w;
        public PropertySheet ps;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelFeatures;

        /// <summary>
        /// The checkboxes currently shown, in display order; both CheckNextButton and OnPageLeave
        /// walk this list.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Forms.CheckBox> features = new System.Collections.Generic.List<System.Windows.Forms.CheckBox>();

        public PropertyDialogFeatures(string sName, Wrapper w)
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
            this.ps.ShowButtons((int)PropertySheet.Buttons.btBACK |
                (int)PropertySheet.Buttons.btNEXT |
                (int)PropertySheet.Buttons.btCANCEL);
            this.labelTitle1.Text = WrapperTexts.IDS_SELECT_FEATURES;
            try
            {
                // The list is emptied and the panel cleared on each activation, so returning to
                // the page rebuilds the boxes from the configuration.
                features.Clear();
                ClearControls(panelFeatures);
                int n = 0;
                foreach (_ConfigFile.InstallableObject oInstallableProgram in w.cfg.installablePrograms)
                {
                    if (oInstallableProgram.kindOfFeature != _ConfigFile.InstallableObject.KindOfFeature.csAutomaticFeature 
                        && oInstallableProgram.showInTree)
                    {
                        System.Windows.Forms.CheckBox cb = new System.Windows.Forms.CheckBox();
                        cb.Parent = panelFeatures;
                        cb.Left = 15;
                        // n counts only shown entries, so boxes stack without gaps: the third
                        // shown box has n = 2 and Top = 42.
                        cb.Top = n * 21;
                        try
                        {
                            // Example: with a panel 300 wide, a box between 1 and 264 wide is
                            // widened to 265, leaving a 35-pixel margin.
                            if (panelFeatures.Width > 35 )
                            {
                                if (cb.Width > 0 && cb.Width < panelFeatures.Width - 35)
                                {
                                    cb.Width = panelFeatures.Width - 35;
                                }
                            }
                        }
                        catch { }
                        // The text depends on the current culture, and it is also the key into
                        // dictChecked.
                        cb.Text = oInstallableProgram.GetLanguageSpecificInfo(w.sActualCulture, w.cfg.sTypeInstallableObject);
                        cb.Tag = oInstallableProgram;
                        // The listed base packages are forced checked and disabled. Because
                        // dictChecked is read afterwards, a remembered state for the same text
                        // replaces this forced value.
                        if (    oInstallableProgram.sInternalName == "CASEBasis_2.0" ||
                                oInstallableProgram.sInternalName == "CASEBasis_2.1" ||
                                oInstallableProgram.sInternalName == "CASEBasis_2.2" ||
                                oInstallableProgram.sInternalName == "CASEBasis_2.5" ||
                                oInstallableProgram.sInternalName == "CASEBasis_2.6" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.0" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.1" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.2" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.3" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.4" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.5" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.6" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.7" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.8" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.9" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.10" ||
                                oInstallableProgram.sInternalName == "CASEBasis_3.11" ||
                                oInstallableProgram.sInternalName == "CASEBasis_4.0" ||
                                oInstallableProgram.sInternalName == "CASEBasis_4.1" ||
                                oInstallableProgram.sInternalName == "CASEBasis_5.0" ||
                                oInstallableProgram.sInternalName == "CASEBasis_5.1" ||
                                oInstallableProgram.sInternalName == "CASEBasis_5.2" ||
                                oInstallableProgram.sInternalName == "CASEBasis_5.3")
                        {
                            cb.Checked = true;
                            cb.Enabled = false;
                        }
                        // The first time a text appears, its current state is recorded; later
                        // visits restore what was stored.
                        if (dictChecked.ContainsKey(cb.Text))
                        {
                            cb.Checked = dictChecked[cb.Text];
                        }
                        else
                        {
                            dictChecked.Add(cb.Text, cb.Checked);
                        }
                        // The handler is attached only after Checked is set, so building the boxes
                        // does not call CheckNextButton; that happens once after the loop.
                        cb.CheckedChanged += new System.EventHandler(cb_CheckedChanged);
                        features.Add(cb);
                        ++n;
                    }
                }
            }
            catch 
            { 
            }

            // This also runs if building stopped partway; with no boxes created, Next ends up
            // disabled.
            CheckNextButton();
            return true;
        }

        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckNextButton();
        }

        /// <summary>
        /// Enables Next only if any box is checked, and writes every box's state into dictChecked
        /// so a later activation can restore it.
        /// </summary>
        private void CheckNextButton()
        {
            bool bNextEnabled = false;
            foreach (System.Windows.Forms.CheckBox cb in features)
            {
                if (cb.Checked)
                {
                    bNextEnabled = true;
                }
                if (dictChecked.ContainsKey(cb.Text))
                {
                    dictChecked[cb.Text] = cb.Checked;
                }
                else
                {
                    dictChecked.Add(cb.Text, cb.Checked);
                }
            }
            this.w.ps.buttonNext.Enabled = bNextEnabled;
        }

        public override bool OnPageLeave()
        {
            // Bit vorher: Liste der zu installierenden Programme abhand der Checkboxen herausfiltern:
            w.installTasks.Clear();
            w.uninstallTasks.Clear();
            foreach (System.Windows.Forms.CheckBox cb in features)
            {
                _ConfigFile.InstallableObject ioCrnt = (_ConfigFile.InstallableObject) cb.Tag;
                if (cb.Checked)
                {
                    ioCrnt.isSelected = true;

                    // A selected program that is also in the list of uninstallable programs is
                    // queued for uninstall as well as install.
                    if (_CommonInfo.CommonInfo.actuallyUninstallablePrograms.Contains(ioCrnt))
                    {
                        w.uninstallTasks.Add(ioCrnt);
                    }

                    try
                    {
                        
                        if (ioCrnt.sInternalName.StartsWith("CASE-Components"))
                        {
                            System.Collections.Generic.List<_ConfigFile.InstalledObject> lsObsolete =
                                new System.Collections.Generic.List<_ConfigFile.InstalledObject>();

                            lsObsolete.Clear();
                            // alle installierten MSI-Programme eintragen
                            _CommonInfo.CommonInfo.GetInstalledProgramsListMsi(lsObsolete);
                            foreach (string sGuid in w.cfg.removeBeforeInstallList.Keys)
                            {
                                _ConfigFile.InstallableObject oIo = w.cfg.GetInstallableObjectFromGuid(sGuid);
                                // A GUID with no configured object gets a stand-alone entry whose
                                // uninstall command is msiexec /x with that GUID; its name comes
                                // from the list value, or a fixed text if that lookup throws.
                                if (oIo == null)
                                {
                                    oIo = new _ConfigFile.InstallableObject();
                                    try
                                    {
                                        oIo.sInternalName = w.cfg.removeBeforeInstallList[sGuid];
                                    }
                                    catch
                                    {
                                        oIo.sInternalName = "No more used version of an old program";
                                    }
                                    oIo.sGuid = sGuid;
                                    oIo.oInstalled.sMSGuid = sGuid;
                                    oIo.oInstalled.sMSUninstallString = "msiexec.exe /x " + sGuid;
                                }

                                // Database engine entries are not matched by GUID. They are queued
                                // only if IsNotPatched is true and the engine reports the matching
                                // bitness as installed.
                                if (oIo.sInternalName.StartsWith("AccessDatabaseEngine_x64") ||
                                    oIo.sInternalName.StartsWith("Access Database Engine 2010 Redistributable 64 Bit"))
                                {
                                    _CommonInfo.CommonInfo.AccessDatabaseEngine2010Class adeObj = new _CommonInfo.CommonInfo.AccessDatabaseEngine2010Class();
                                    if (adeObj.IsNotPatched())
                                    {
                                        adeObj.GetAccessDatabaseEngineInfo(false);
                                        if (adeObj.isInstalled64)
                                        {
                                            w.uninstallTasks.Add(oIo);
                                        }
                                    }
                                }
                                else
                                if (oIo.sInternalName.StartsWith("AccessDatabaseEngine_x86") ||
                                    oIo.sInternalName.StartsWith("Access Database Engine 2010 Redistributable 32 Bit"))
                                {
                                    _CommonInfo.CommonInfo.AccessDatabaseEngine2010Class adeObj = new _CommonInfo.CommonInfo.AccessDatabaseEngine2010Class();
                                    if (adeObj.IsNotPatched())
                                    {
                                        adeObj.GetAccessDatabaseEngineInfo(false);
                                        if (adeObj.isInstalled32)
                                        {
                                            w.uninstallTasks.Add(oIo);
                                        }
                                    }
                                }
                                else
                                foreach (_ConfigFile.InstalledObject oi in lsObsolete)
                                {
                                    if (sGuid == oi.sMSGuid)
                                    {
                                        w.uninstallTasks.Add(oIo);
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    catch
                    {
                    }
                    // The install task is added even when the removal scan above threw.
                    w.installTasks.Add(ioCrnt);
                }
                else
                {
                    ioCrnt.isSelected = false;
                }
            }


            if (w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone &&
                w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.CASEBasic)
            {
                // blCheckAllConditions turns true as soon as any selected task has a registry name
                // outside the four component names. Example: only "CASE-VAV" and "CASE-Drives"
                // selected gives false. The second flag marks whether the package tested next is
                // selected.
                bool blCheckAllConditions = false;
                bool blInstallCASESun = false;
                foreach (_ConfigFile.InstallableObject obj in w.installTasks)
                {
                    if (obj.sRegistryName != "CASE-Components" &&
                                obj.sRegistryName != "CASE-VAV" &&
                                obj.sRegistryName != "CASE-Sensors" &&
                                obj.sRegistryName != "CASE-Drives"
                        )
                    {
                        blCheckAllConditions = true;
                    }
                    if (obj.sRegistryName == "CASE-Sun")
                    {
                        blInstallCASESun = true;
                    }
                }
                // On failure, the launch-condition error is recorded, the wrapper aborts, and
                // false is returned without setting a wanted page.
                if (!w.CheckLaunchConditions(blCheckAllConditions, blInstallCASESun))
                {
                    w.errorCondition = Wrapper.ErrorCondition.launchCondition;
                    w.AbortProcedure();
                    return false;
                }
            }

            // The following pages are skipped; the confirmation page comes next.
            ps.actualPage.m_sWantedPage = w.pdConfirm;
            return true;
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogFeatures));
            this.label1 = new System.Windows.Forms.Label();
            this.panelFeatures = new System.Windows.Forms.Panel();
            this.panelHeader.SuspendLayout();
            this.panelDialogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDialogs
            // 
            this.panelDialogs.Controls.Add(this.panelFeatures);
            this.panelDialogs.Controls.Add(this.label1);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panelFeatures
            // 
            resources.ApplyResources(this.panelFeatures, "panelFeatures");
            this.panelFeatures.Name = "panelFeatures";
            // 
            // PropertyDialogFeatures
            // 
            this.Name = "PropertyDialogFeatures";
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelDialogs.ResumeLayout(false);
            this.panelDialogs.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
