/*
 * Builds and shows the confirmation step of a multi-page install wizard. Each time the page is
 * activated, it rebuilds the shared uninstall and install task lists on the Wrapper object. It
 * does this from the configuration, the Windows Installer products found on the machine, and
 * detection flags held in w.commonInfo. It then shows those lists in a ListView, uninstalls first,
 * each group under a grey header row. Activation also changes program state that other pages
 * share: it sets oInstalled, isSelected and doRegistryOnly on configuration entries. OnPageLeave
 * relies on the uninstall list built by the last activation to decide which page comes next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using _ConfigFile;
using _CommonInfo;
using _HelperDll;

namespace _CSInstallWrapper
{
    /// <summary>
    /// A wizard page hosted by a PropertySheet. Its only real work happens in OnPageActivate, which
    /// fills the task lists and the list view, and in OnPageLeave, which picks the next page.
    /// </summary>
    public class PropertyDialogConfirm : PropertyPageInfo
    {
        /// <summary>
        /// Shared wrapper whose configuration (cfg), detection results (commonInfo) and
        /// installTasks/uninstallTasks lists this page reads and rewrites on every activation.
        /// </summary>
        private Wrapper w;

        /// <summary>
        /// ps is copied from the wrapper before the designer code runs. The background colour is
        /// set only after InitializeComponent, so the resource settings applied there do not
        /// replace it.
        /// </summary>
        public PropertyDialogConfirm(string sName, Wrapper w)
        {
            this.w = w;
            ps = w.ps;
            m_sName = sName;
            InitializeComponent();
            BackColor = this.w.talnodorBlue;
        }

        /// <summary>
        /// Removes the controls from panelDialogs and runs the designer code again, so that
        /// resources for the new culture are applied. The list contents are lost, but
        /// OnPageActivate clears and refills the list each time the page is shown.
        /// </summary>
        public override void SetUICulture()
        {
            ClearControls(base.panelDialogs);
            InitializeComponent();
        }

        /// <summary>
        /// Works in stages. It resets and links installed-product data, queues removals from
        /// removeBeforeInstallList, and queues standalone or bundle programs. If anything is to be
        /// installed, it adds the needed shared components. Finally it renders both lists. Returns
        /// false only for the registry-only light standalone case, after pointing the sheet at the
        /// install page.
        /// </summary>
        public override bool OnPageActivate()
        {
            ps.ShowButtons((int)PropertySheet.Buttons.btBACK | (int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);
            labelTitle1.Text = WrapperTexts.IDS_CONFIRM;

            // Holds the group name of the last header row written, so that a new header is added
            // only when the group changes.
            string actPgmVersion = "";

            // Clear removes both the items and the columns, so the three columns below are added
            // again on every activation without piling up.
            listView1.Clear();
            listView1.View = View.Details;
            listView1.FullRowSelect = true;
            listView1.GridLines = true;
            listView1.Columns.Add(WrapperTexts.IDS_VERSION, 100, HorizontalAlignment.Left);
            listView1.Columns.Add(WrapperTexts.IDS_ACTION, 250, HorizontalAlignment.Left);
            // The third, untitled column takes the width left over after the 100 and 250 pixel
            // columns plus 15 pixels of margin. A 600-pixel-wide list gives it 235 pixels.
            listView1.Columns.Add("", listView1.Width - 365, HorizontalAlignment.Left);


            // selcted programms in 'PgmInformation'
            if (w.cfg.standaloneType == ConfigFileClass.StandaloneType.cd
                || w.cfg.standaloneType == ConfigFileClass.StandaloneType.singleFile
                || w.cfg.standaloneType == ConfigFileClass.StandaloneType.singleFileLight)
            {
                // do not overwrite uninstallTasks from Select Language
                w.uninstallTasks.Clear();
            }


            // Filled with every product that GetInstalledProgramsListMsi reports. It is used
            // twice: to build the lookup dictionary below, and to check removal candidates against
            // what is actually installed.
            List<InstalledObject> iopList = new List<InstalledObject>();
            iopList.Clear();
            CommonInfo.GetInstalledProgramsListMsi(iopList);

            // Maps each product code to its installed entry. The ContainsKey guard keeps the first
            // entry when a code is reported more than once, and prevents Add from throwing on a
            // duplicate key.
            Dictionary<string, InstalledObject> dict = new Dictionary<string, InstalledObject>();
            foreach (InstalledObject iop in iopList)
            {
                if (!dict.ContainsKey(iop.sMSGuid))
                {
                    dict.Add(iop.sMSGuid, iop);
                }
            }

            // Copies the detected installation onto common-program entries that have a non-empty
            // GUID, so that later version checks see installed data. Entries whose internal name
            // starts with "CASEBasis" are skipped, and their installed state is handled by
            // caseBasisInfoClass in the switch further down.
            foreach (InstallableObject pgm in w.cfg.installablePrograms)
            {
                if (pgm.sGuid != null && pgm.sGuid.Length > 0 && pgm.kindOfFeature == InstallableObject.KindOfFeature.commonProgram && !pgm.sInternalName.StartsWith("CASEBasis"))
                {
                    if (dict.ContainsKey(pgm.sGuid))
                    {
                        pgm.oInstalled = dict[pgm.sGuid];
                    }
                }
            }

            // programs to uninstall
            foreach (string guidToRemove in w.cfg.removeBeforeInstallList.Keys)
            {
                InstallableObject pgmToUninstall = w.cfg.GetInstallableObjectFromGuid(guidToRemove);
                if (pgmToUninstall == null)
                {
                    // The name comes from the removal list's own value for this GUID. If reading
                    // it throws, a fixed English description is used instead.
                    pgmToUninstall = new InstallableObject();
                    try
                    {
                        pgmToUninstall.sInternalName = w.cfg.removeBeforeInstallList[guidToRemove];
                    }
                    catch
                    {
                        pgmToUninstall.sInternalName = "No more used version of an old program";
                    }
                    pgmToUninstall.sGuid = guidToRemove;
                    pgmToUninstall.oInstalled.sMSGuid = guidToRemove;
                    pgmToUninstall.oInstalled.sMSUninstallString = "msiexec.exe /x " + guidToRemove;
                }
                // Cleared so the entry is always drawn in the list, because the rendering loops
                // skip objects with doRegistryOnly set.
                pgmToUninstall.doRegistryOnly = false;

                // For the 64-bit engine names, the entry is queued only if IsNotPatched is true
                // and the detection refreshed by GetAccessDatabaseEngineInfo(false) reports a
                // 64-bit installation. Being listed in the Windows Installer product list does not
                // count here.
                if (pgmToUninstall.sInternalName.StartsWith("AccessDatabaseEngine_x64") || pgmToUninstall.sInternalName.StartsWith("Access Database Engine 2010 Redistributable 64 Bit"))
                {
                    CommonInfo.AccessDatabaseEngine2010Class accessDatabaseEngine2010Class = new CommonInfo.AccessDatabaseEngine2010Class();

                    if (accessDatabaseEngine2010Class.IsNotPatched())
                    {
                        accessDatabaseEngine2010Class.GetAccessDatabaseEngineInfo(false);
                        if (accessDatabaseEngine2010Class.isInstalled64)
                        {
                            w.uninstallTasks.Add(pgmToUninstall);
                        }
                    }
                }
                else
                if (pgmToUninstall.sInternalName.StartsWith("AccessDatabaseEngine_x86") || pgmToUninstall.sInternalName.StartsWith("Access Database Engine 2010 Redistributable 32 Bit"))
                {
                    // The same check for the 32-bit names, using isInstalled32 from a fresh
                    // detection object.
                    CommonInfo.AccessDatabaseEngine2010Class accessDatabaseEngine2010Class = new CommonInfo.AccessDatabaseEngine2010Class();

                    if (accessDatabaseEngine2010Class.IsNotPatched())
                    {
                        accessDatabaseEngine2010Class.GetAccessDatabaseEngineInfo(false);
                        if (accessDatabaseEngine2010Class.isInstalled32)
                        {
                            w.uninstallTasks.Add(pgmToUninstall);
                        }
                    }
                }
                else
                {
                    //	Check on Windows Installer and add to uninstallTasks
                    List<string> uninstallGuidList = new List<string>();
                    // Queues the entry once if its GUID appears among the installed products.
                    // uninstallGuidList is created anew for each removal GUID, so it only stops a
                    // product that iopList reports twice from being queued twice.
                    foreach (InstalledObject iop in iopList)
                    {
                        if (guidToRemove == iop.sMSGuid)
                        {
                            if (!uninstallGuidList.Contains(guidToRemove))
                            {
                                w.uninstallTasks.Add(pgmToUninstall);
                                uninstallGuidList.Add(guidToRemove);
                            }
                        }
                    }
                }
            }

            // Standalone
            if (w.cfg.standaloneType == ConfigFileClass.StandaloneType.cd
                || w.cfg.standaloneType == ConfigFileClass.StandaloneType.singleFile
                || w.cfg.standaloneType == ConfigFileClass.StandaloneType.singleFileLight)
            {
                // In standalone modes the install list starts empty, and every preselected program
                // is queued. The uninstall list was already cleared at the start of this method,
                // before the removal entries were added.
                w.installTasks.Clear();
                foreach (InstallableObject pgm in w.cfg.installablePrograms)
                {
                    if (pgm.isPreselected)
                    {
                        // A negative CompareVersions result means the packaged version is older
                        // than the installed one. For example, new 2.0 against installed 2.1 shows
                        // the overwrite notice, and the program is still queued right after.
                        if (w.CompareVersions(pgm.sNewPgmVersion, pgm.oInstalled.sCSPgmVersion) < 0)
                        {
                            string sPrgName = pgm.GetDisplayName(w.sActualCulture);

                            Helper.Show(string.Format(WrapperTexts.IDS_INSTALL_OVERWRITE, sPrgName + " " + pgm.oInstalled.sCSPgmVersion, pgm.sNewPgmVersion),
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }

                        // Programs that are already installed are also queued for uninstall, so
                        // they are removed before being reinstalled.
                        w.installTasks.Add(pgm);
                        if (w.IsAlreadyInstalled(pgm))
                        {
                            w.uninstallTasks.Add(pgm);
                        }
                    }
                }
            }

            // selected programs in 'Select'
            for (int i = 0; i < w.cfg.installablePrograms.Count; i++)
            {
                // Expands each selected non-common bundle into the programs named in its pgmList.
                // Each one found is marked selected and queued, and also queued for uninstall if
                // present; names not found in the configuration are skipped. The same program may
                // be queued by several bundles, and the rendering loop lists each GUID only once.
                InstallableObject pgm = w.cfg.installablePrograms[i];

                if (pgm.kindOfFeature != InstallableObject.KindOfFeature.commonProgram
                    && pgm.pgmList != null
                    && pgm.isSelected)
                {
                    for (int j = 0; j < pgm.pgmList.Count; j++)
                    {
                        string sPgmInternalName = pgm.pgmList[j];
                        InstallableObject pgmInPgmList = w.cfg.GetInstallableObjectFromInternalName(sPgmInternalName);

                        if (pgmInPgmList != null)
                        {
                            pgmInPgmList.isSelected = true;

                            w.installTasks.Add(pgmInPgmList);
                            if (w.IsAlreadyInstalled(pgmInPgmList))
                            {
                                w.uninstallTasks.Add(pgmInPgmList);
                            }
                        }
                    }
                }
            }

            // Pogram Families Common Programs
            if (w.installTasks.Count > 0)
            {
                // Runs only when something is to be installed. This first pass marks every common
                // program that a selected bundle's commonPgmList refers to as selected. The
                // following switch then decides which of them are actually queued.
                for (int i = 0; i < w.cfg.installablePrograms.Count; i++)
                {
                    InstallableObject pgm = w.cfg.installablePrograms[i];

                    if (pgm.kindOfFeature != InstallableObject.KindOfFeature.commonProgram
                        && pgm.isSelected
                        && pgm.commonPgmList != null)
                    {
                        for (int j = 0; j < pgm.commonPgmList.Count; j++)
                        {
                            string sCommonPgm = pgm.commonPgmList[j];
                            InstallableObject commonPgm = null;

                            // This name has a sibling entry with a " (64 Bit)" suffix. On a 64-bit
                            // OS the plain entry is deselected and the suffixed one chosen; on a
                            // 32-bit OS it is the other way round. The switch cases for both names
                            // check blSkipBonjour again before queuing anything.
                            if (sCommonPgm == "Bonjour 2.0.2.0")
                            {
                                if (RegistryFunctions.Is64Bit())
                                {
                                    commonPgm = w.cfg.GetInstallableObjectFromInternalName(sCommonPgm);
                                    if (commonPgm != null)
                                    {
                                        commonPgm.isSelected = false;
                                    }

                                    commonPgm = w.cfg.GetInstallableObjectFromInternalName(sCommonPgm + " (64 Bit)");
                                }
                                else
                                {
                                    commonPgm = w.cfg.GetInstallableObjectFromInternalName(sCommonPgm + " (64 Bit)");
                                    if (commonPgm != null)
                                    {
                                        commonPgm.isSelected = false;
                                    }

                                    commonPgm = w.cfg.GetInstallableObjectFromInternalName(sCommonPgm);
                                }

                                if (w.blSkipBonjour == true && commonPgm != null)
                                {
                                    commonPgm.isSelected = false;
                                }
                            }
                            else
                            {
                                commonPgm = w.cfg.GetInstallableObjectFromInternalName(sCommonPgm);
                            }

                            // Whichever entry was picked ends up selected, including the entry
                            // chosen in the branch above.
                            if (commonPgm != null)
                            {
                                commonPgm.isSelected = true;
                            }
                        }
                    }
                }

                // Common programs are inserted at the front of installTasks in configuration
                // order, so they install before the bundle programs. Their uninstalls go to index
                // 0, which reverses their order. For common programs A then B, installTasks starts
                // [A, B, ...] and uninstallTasks starts [B, A, ...].
                int nInsertIndex = 0;
                // Set when the AccessRuntime case queues an install. The two 2010 engine cases
                // then reinstall an engine that is already present. This works only if the runtime
                // comes before those engine entries in installablePrograms.
                bool blAccessEngine = false;
                // Set when OPCLDServer_1_03 is queued, so that a later OPCLDServer_1_02 entry is
                // not installed alongside it. This also depends on configuration order.
                bool blOPCLDServer = false;

                foreach (InstallableObject pgm in w.cfg.installablePrograms)
                {
                    if (pgm.kindOfFeature == InstallableObject.KindOfFeature.commonProgram
                        && pgm.isSelected)
                    {
                        // Each selected common program is decided by its exact internal name.
                        // Names with no matching case reach default, which only shows a message
                        // and queues nothing.
                        switch (pgm.sInternalName)
                        {
                            // do not install with bundle of programFamilies: Before Package Manager Version 5.2 it was done in every program
                            case "JavaRuntime":
                                // These four names, along with Mdac28, VC2008Redist and
                                // MSChartDotNet35, are never queued from this loop, even when
                                // selected.
                                break;

                            case "Mdac28":
                                break;

                            case "VC2008Redist":
                                break;

                            case "MSChartDotNet35":
                                break;

                            case "com0com":
                                // An installed copy reporting Version 0, or one flagged
                                // isToInstall, is uninstalled and reinstalled. Any other installed
                                // copy is left alone. A missing one is just installed.
                                if (w.commonInfo.com0comClass.isInstalled)
                                {
                                    if (w.commonInfo.com0comClass.Version == 0)
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                    else if (w.commonInfo.com0comClass.isToInstall)
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                else
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }

                                break;

                            case "HaspDriver":
                                // Queued only when the driver is not detected; nothing is ever
                                // queued for uninstall here.
                                if (w.commonInfo.haspDriverInfoClass.isInstalled == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "AdobeReader":
                                // Queued only when the detected major version is below 7 and the
                                // DocumentCloud edition is not present. A major version above 0
                                // means an older copy exists, which is removed first. For example,
                                // 5 gives uninstall plus install, 0 gives install only, and 9
                                // gives nothing.
                                if (w.commonInfo.adobeReaderInfoClass.majorVersion < 7 && w.commonInfo.adobeReaderInfoClass.IsDocumentCloud == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                    if (w.commonInfo.adobeReaderInfoClass.majorVersion > 0)
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                    }
                                }
                                break;

                            case "AccessRuntime":
                                // Queued when no installation is detected. It also raises
                                // blAccessEngine, which forces the engine reinstall further down.
                                if (w.commonInfo.accessInfoClass.isInstalledAccess == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                    blAccessEngine = true;
                                }
                                break;

                            case "AccessRuntime365":
                                // The decision is taken entirely from the flag that commonInfo
                                // computed beforehand.
                                if (w.commonInfo.accessInfoClass.isToInstallAccessRuntime365)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "AccessRuntime2016":
                                if (w.commonInfo.accessInfoClass.isToInstallAccessRuntime2016)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "BACnetStackService":
                                // BACnetStackServiceClass.IsToInstall makes the decision from the
                                // entry itself.
                                if (CommonInfo.BACnetStackServiceClass.IsToInstall(pgm))
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "OPCLDServer_1_03":
                                // Checked by this entry's own product code; queuing it suppresses
                                // the 1_02 case.
                                if (CommonInfo.OPCLDServerClass.IsInstalled(pgm.sGuid) == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                    blOPCLDServer = true;
                                }
                                break;

                            case "OPCLDServer_1_02":
                                // {7A4A8B23-8023-45B4-9857-3E95A74C5243}
                                if (CommonInfo.OPCLDServerClass.IsInstalled(pgm.sGuid) == false
                                    && CommonInfo.OPCLDServerClass.IsInstalled("{7A4A8B23-8023-45B4-9857-3E95A74C5243}") == false
                                    && blOPCLDServer == false
                                    )
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2019Redist_x64":
                                // Each redistributable case installs only when its own detection
                                // flag reports it missing. None of them is ever uninstalled here.
                                if (w.commonInfo.vcRedistClass.isInstalledVC2019Redist_x64 == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2015Redist_x64":
                                if (w.commonInfo.vcRedistClass.isInstalledVC2015Redist_x64 == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2015Redist":
                                if (w.commonInfo.vcRedistClass.isInstalledVC2015Redist == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2013Redist":
                                if (w.commonInfo.vcRedistClass.isInstalledVC2013Redist == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2012Redist":
                                if (w.commonInfo.vcRedistClass.isInstalledVC2012Redist == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "VC2010Redist":
                                if (w.commonInfo.vcRedistClass.isInstalledVC2010Redist == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "SQLServerCompact":
                                // The 32-bit 3.x build is checked on any OS; the 64-bit builds are
                                // only considered on a 64-bit OS.
                                if (w.commonInfo.sqlServerCompactClass.isInstalled32 == false)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "SQLServerCompact64":
                                if (RegistryFunctions.Is64Bit())
                                {
                                    if (w.commonInfo.sqlServerCompactClass.isInstalled64 == false)
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "SQLServerCompact_40":
                                // The 32-bit 4.0 build is only considered on a 32-bit OS, so on
                                // 64-bit systems only the 64-bit 4.0 entry can be queued.
                                if (!RegistryFunctions.Is64Bit())
                                {
                                    if (w.commonInfo.sqlServerCompactClass.isInstalled32_40 == false)
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "SQLServerCompact64_40":
                                if (RegistryFunctions.Is64Bit())
                                {
                                    if (w.commonInfo.sqlServerCompactClass.isInstalled64_40 == false)
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "AccessDatabaseEngine_x86":
                                // Used only on a 32-bit OS. A missing engine is installed. A
                                // present one is removed and reinstalled only when the runtime was
                                // queued earlier in this loop.
                                if (!RegistryFunctions.Is64Bit())
                                {
                                    if (w.commonInfo.accessDatabaseEngine2010Class.isInstalled32 == false)
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                    else if (blAccessEngine)
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "AccessDatabaseEngine_x64":
                                // The 64-bit counterpart: considered only on a 64-bit OS, with the
                                // same install or reinstall rule.
                                if (RegistryFunctions.Is64Bit())
                                {
                                    if (w.commonInfo.accessDatabaseEngine2010Class.isInstalled64 == false)
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                    else if (blAccessEngine)
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "AccessDatabaseEngine2016_x86":
                                if (w.commonInfo.accessInfoClass.isToInstallDatabaseEngine2016)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "AccessDatabaseEngine2016_x64":
                                // The 64-bit 2016 engine also requires a 64-bit OS, while the x86
                                // case above relies on the flag alone.
                                if (RegistryFunctions.Is64Bit() && w.commonInfo.accessInfoClass.isToInstallDatabaseEngine2016)
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "CASEBasis_2.0":
                            case "CASEBasis_3.0":
                            case "CASEBasis_4.0":
                            case "CASEBasis_5.0":
                            case "CASEBasis_2.1":
                            case "CASEBasis_3.1":
                            case "CASEBasis_4.1":
                            case "CASEBasis_5.1":
                            case "CASEBasis_2.2":
                            case "CASEBasis_3.2":
                            case "CASEBasis_5.2":
                            case "CASEBasis_2.5":
                            case "CASEBasis_3.5":
                            case "CASEBasis_2.6":
                            case "CASEBasis_3.6":
                            case "CASEBasis_3.3":
                            case "CASEBasis_5.3":
                            case "CASEBasis_3.4":
                            case "CASEBasis_3.7":
                            case "CASEBasis_3.8":
                            case "CASEBasis_3.9":
                            case "CASEBasis_3.10":
                            case "CASEBasis_3.11":
                                // If the base component is installed with a known interface DLL
                                // version, it is reinstalled only when CompareVersions finds the
                                // packaged version higher. If the version is unknown (empty), it
                                // is always reinstalled. If it is not installed, it is just
                                // installed.
                                if (w.commonInfo.caseBasisInfoClass.isInstalledCaseBasis)
                                {
                                    if (w.commonInfo.caseBasisInfoClass.caseSuiteInterfaceDllVersion.Length > 0)
                                    {
                                        int nCheckVers = w.CompareVersions(pgm.sNewPgmVersion, w.commonInfo.caseBasisInfoClass.caseSuiteInterfaceDllVersion);
                                        if (nCheckVers > 0)
                                        {
                                            w.uninstallTasks.Insert(0, pgm);
                                            w.installTasks.Insert(nInsertIndex++, pgm);
                                        }
                                    }
                                    else
                                    {
                                        w.uninstallTasks.Insert(0, pgm);
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                else
                                {
                                    w.installTasks.Insert(nInsertIndex++, pgm);
                                }
                                break;

                            case "Bonjour 2.0.2.0":
                                // Skipped entirely when blSkipBonjour is set. An installed copy
                                // older than the package causes the configuration entry "Bonjour
                                // 1.0.06" to be queued for uninstall, if that entry exists, before
                                // the new one is installed. An installed copy that is the same or
                                // newer is left alone.
                                if (w.blSkipBonjour == false)
                                {
                                    if (w.commonInfo.bonjourInfoClass.isInstalled)
                                    {
                                        int nCheckVers = w.CompareVersions(pgm.sNewPgmVersion, w.commonInfo.bonjourInfoClass.sVersion);
                                        if (nCheckVers > 0)
                                        {
                                            InstallableObject bonjour32Uninstall = w.cfg.GetInstallableObjectFromInternalName("Bonjour 1.0.06");
                                            if (bonjour32Uninstall != null)
                                            {
                                                w.uninstallTasks.Insert(0, bonjour32Uninstall);
                                            }

                                            w.installTasks.Insert(nInsertIndex++, pgm);
                                        }
                                    }
                                    else
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;

                            case "Bonjour 2.0.2.0 (64 Bit)":
                                // The 64-bit variant follows the same rule, using the 64-bit
                                // detection fields and the entry with the " (64 Bit)" suffix for
                                // removal.
                                if (w.blSkipBonjour == false)
                                {
                                    if (w.commonInfo.bonjourInfoClass.isInstalled64)
                                    {
                                        int nCheckVers = w.CompareVersions(pgm.sNewPgmVersion, w.commonInfo.bonjourInfoClass.sVersion64);
                                        if (nCheckVers > 0)
                                        {
                                            InstallableObject bonjour64Uninstall = w.cfg.GetInstallableObjectFromInternalName("Bonjour 1.0.06 (64 Bit)");
                                            if (bonjour64Uninstall != null)
                                            {
                                                w.uninstallTasks.Insert(0, bonjour64Uninstall);
                                            }

                                            w.installTasks.Insert(nInsertIndex++, pgm);
                                        }
                                    }
                                    else
                                    {
                                        w.installTasks.Insert(nInsertIndex++, pgm);
                                    }
                                }
                                break;
                            default:
                                // Unknown names are only reported in a message box, showing the
                                // internal name; they are neither queued nor deselected.
                                Helper.Show("Common Program selection: " + pgm.sInternalName);
                                break;
                        }
                    }
                }
            }

            // fill listView
            bool blFirst = true;
            // Uninstall rows are drawn first. A grey header naming the package is added whenever
            // the package name changes between consecutive tasks. For package names P1, P1, P2
            // this gives header P1, two rows, header P2, one row. blFirst forces the first header
            // regardless of the starting value.
            foreach (InstallableObject pgm in w.uninstallTasks)
            {
                if (pgm != null)
                {
                    if (pgm.doRegistryOnly == false)
                    {
                        // The entry's package version is resolved against the versions available
                        // now, and then turned into a display name by w.GetPackageName.
                        string szVersion = GetDisplayVersion(pgm.sPackageVersion, pgm.sNewPgmVersion);
                        szVersion = w.GetPackageName(szVersion);

                        if (actPgmVersion != szVersion || blFirst)
                        {
                            blFirst = false;
                            actPgmVersion = szVersion;

                            ListViewItem versionItem = new ListViewItem(actPgmVersion, 0);
                            // Must be false for the per-subitem LightGray backgrounds set just
                            // below to take effect.
                            versionItem.UseItemStyleForSubItems = false;
                            versionItem.SubItems.Add(WrapperTexts.IDS_UNINSTALL);
                            versionItem.SubItems[0].BackColor = Color.LightGray;
                            versionItem.SubItems[1].BackColor = Color.LightGray;
                            listView1.Items.Add(versionItem);
                        }

                        // Program rows leave the first column empty, so they sit visually under
                        // their header row.
                        ListViewItem item = new ListViewItem("", 0);
                        item.UseItemStyleForSubItems = false;
                        item.SubItems.Add(pgm.GetDisplayName(w.sActualCulture.ToLower()));
                        listView1.Items.Add(item);
                    }
                }
            }

            // The install section uses a single header naming cfg.sVersionName, written before the
            // first program row that is shown.
            actPgmVersion = "";
            int  nRelatedPackageCounter = 0;
            // Programs without a GUID are never deduplicated, so they can appear more than once if
            // they were queued more than once.
            List<string> guidList = new List<string>();   // prevent that a program is written twice in the confirm page
            foreach (InstallableObject pgm in w.installTasks)
            {
                if (pgm != null)
                {
                    if (pgm.doRegistryOnly == false)
                    {
                        if (pgm.sGuid != null && pgm.sGuid.Length > 0)
                        {
                            if (guidList.Contains(pgm.sGuid))
                            {
                                continue;
                            }

                            guidList.Add(pgm.sGuid);
                        }
                        
                        string szVersion = GetDisplayVersion(pgm.sPackageVersion, pgm.sNewPgmVersion);

                        if (actPgmVersion != w.cfg.sVersionName)
                        {
                            actPgmVersion = w.cfg.sVersionName;

                            ListViewItem versionItem = new ListViewItem(actPgmVersion, 0);
                            versionItem.UseItemStyleForSubItems = false;
                            versionItem.SubItems.Add(WrapperTexts.IDS_INSTALL);
                            versionItem.SubItems[0].BackColor = Color.LightGray;
                            versionItem.SubItems[1].BackColor = Color.LightGray;
                            listView1.Items.Add(versionItem);
                        }

                        ListViewItem item = new ListViewItem("", 0);
                        item.UseItemStyleForSubItems = false;
                        item.SubItems.Add(pgm.GetDisplayName(w.sActualCulture.ToLower()));
                        nRelatedPackageCounter++;

                        listView1.Items.Add(item);
                    }
                }
            }

            // In registry-only light standalone mode the wanted page is set to w.pdInstall, and
            // false is returned instead of true.
            if (w.cfg.installationType == ConfigFileClass.InstallationType.REGISTRY_ONLY && w.cfg.standaloneType ==  ConfigFileClass.StandaloneType.singleFileLight)
            {
                ps.actualPage.m_sWantedPage = w.pdInstall;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Chooses the version label for an entry. If the entry has no package version, or the
        /// installation is registry-only, the entry's own version is used. If no versions are
        /// available, the configuration's package version is used. If the package version itself is
        /// available, it is used. Otherwise the first available member of a family containing it is
        /// used.
        /// </summary>
        private string GetDisplayVersion(string sPackageVersion, string sVersion)
        {
            string sRetVal = "";
            if (String.IsNullOrEmpty(sPackageVersion))
            {
                return sVersion;  // original package
            }

            if (w.cfg.installationType == ConfigFileClass.InstallationType.REGISTRY_ONLY)
            {
                return sVersion;
            }

            // An empty availability list returns cfg.sPackageVersion, whatever version the entry
            // itself carries.
            if (CommonInfo.actuallyAvailableVersions.Count == 0)
            {
                return w.cfg.sPackageVersion;
            }

            if (CommonInfo.actuallyAvailableVersions.Contains(sPackageVersion))
            {
                return sPackageVersion;
            }

            // Families are scanned in order, and the first family that contains the version and
            // has an available member wins. With family ["5.0", "5.1"] and only "5.1" available,
            // "5.0" resolves to "5.1". If nothing matches, the empty string is returned.
            foreach (List<string> family in w.cfg.families)
            {
                if (family.Contains(sPackageVersion))
                {
                    foreach (string s in family)
                    {
                        if (CommonInfo.actuallyAvailableVersions.Contains(s))
                        {
                            sRetVal = s;
                            break;
                        }
                    }

                    if (!String.IsNullOrEmpty(sRetVal))
                    {
                        break;
                    }
                }
            }

            return sRetVal;
        }


        /// <summary>
        /// Decides where the wizard goes next. Registry-only light standalone mode, or an empty
        /// uninstall list from the last activation, goes straight to the install page; otherwise
        /// ps.pdFollowingPage is next.
        /// </summary>
        public override bool OnPageLeave()
        {
            if (w.cfg.installationType == ConfigFileClass.InstallationType.REGISTRY_ONLY && w.cfg.standaloneType == ConfigFileClass.StandaloneType.singleFileLight)
            {
                ps.actualPage.m_sWantedPage = w.pdInstall;
            }
            else if (w.uninstallTasks.Count == 0)
            {
                ps.actualPage.m_sWantedPage = w.pdInstall;
            }
            else
            {
                ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
            }
            return true;
        }

        /// <summary>
        /// Set in the constructor from w.ps; used to choose the visible buttons and to direct
        /// navigation through actualPage.m_sWantedPage.
        /// </summary>
        public PropertySheet ps;

        #region Vom Formulardesigner generierter Code
        private Label label1;
        /// <summary>
        /// Created by the designer code, but its columns, view settings and rows are all rebuilt in
        /// OnPageActivate.
        /// </summary>
        private ListView listView1;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogConfirm));
            listView1 = new System.Windows.Forms.ListView();
            label1 = new System.Windows.Forms.Label();
            panelHeader.SuspendLayout();
            panelDialogs.SuspendLayout();
            SuspendLayout();
            // 
            // panelHeader
            // 
            resources.ApplyResources(panelHeader, "panelHeader");
            // 
            // panelDialogs
            // 
            panelDialogs.Controls.Add(label1);
            panelDialogs.Controls.Add(listView1);
            resources.ApplyResources(panelDialogs, "panelDialogs");
            // 
            // listView1
            // 
            resources.ApplyResources(listView1, "listView1");
            listView1.Name = "listView1";
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = System.Windows.Forms.View.Details;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // PropertyDialogConfirm
            // 
            Name = "PropertyDialogConfirm";
            resources.ApplyResources(this, "$this");
            panelHeader.ResumeLayout(false);
            panelHeader.PerformLayout();
            panelDialogs.ResumeLayout(false);
            panelDialogs.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
