/*
 * Runs one wizard page that lists the package versions in CommonInfo.actuallyAvailableVersions,
 * one row per version with Keep, Remove and Install choices, and turns those choices into
 * w.installTasks and w.uninstallTasks. OnPageActivate builds the rows once, with the highest
 * version at the top and that top row as the only one offered for installation; the layout is
 * rebuilt only after SetUICulture resets layoutDone. rb_CheckedChanged stops a duplicated top
 * version from holding choices in two rows at once. OnPageLeave checks that every row has a choice
 * and builds Task entries per version. It expands those tasks into InstallableObject lists through
 * FillInstallTaskList and FillUninstallTaskList, then decides per program GUID which entries
 * really install or uninstall and which only set doRegistryOnly. State is shared through the
 * static CommonInfo lists, w's task and kept-version lists, and the static blCheckedChanging flag
 * that mutes the radio-button handler during programmatic changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using _ConfigFile;
using _CommonInfo;
using _HelperDll;

namespace _CSInstallWrapper
{
	public class PropertyDialogVersionManagement : PropertyPageInfo
	{
		private Wrapper w;

		/// <summary>
		/// Shows the singular or plural heading once the rows are built, chosen by how many rows
		/// were created.
		/// </summary>
		private Label labelTitle;

		/// <summary>
		/// One planned step for a whole package version: an install when isInstallation is true,
		/// otherwise an uninstall. FillInstallTaskList and FillUninstallTaskList later expand it
		/// into the matching selected programs.
		/// </summary>
		private class Task
		{
			public bool isInstallation;
			public string sVersion;

			public Task()
			{
				isInstallation = false;
				sVersion = "";
			}
		}

		/// <summary>
		/// Container for the per-version row panels; it is emptied and refilled each time the
		/// layout is rebuilt.
		/// </summary>
		private Panel panelVersions;
		/// <summary>
		/// Row panels ordered top to bottom, highest version first, so index 0 is the row offered
		/// for installation. Each panel's Tag holds its version string. Its Controls are, by
		/// insertion order, [0] label, [1] Keep, [2] Remove and [3] Install, and the handler,
		/// OnPageLeave and the downgrade setup all index them that way.
		/// </summary>
		private List<Panel> versionList = new List<Panel>();

		/// <summary>
		/// Scratch reference to the row panel currently being built; only the last row remains
		/// referenced after the loop.
		/// </summary>
		private Panel panelSelection;

		private PropertySheet ps;

		/// <summary>
		/// False until OnPageActivate has built the rows; while true, returning to the page keeps
		/// the existing rows and their selections.
		/// </summary>
		private bool layoutDone;
		private static bool blCheckedChanging; // wenn der Wert gerade programmseitig geändert wird, dann darf CheckedChaged nicht ausgeführt werden

		/// <summary>
		/// The designer controls are created here, and layoutDone starts false, so the first
		/// OnPageActivate builds the version rows.
		/// </summary>
		public PropertyDialogVersionManagement(string sName, Wrapper w)
		{
			this.w = w;
			ps = w.ps;
			m_sName = sName;
			InitializeComponent();
			this.BackColor = w.talnodorBlue;
			layoutDone = false;
		}

		/// <summary>
		/// Discards the current controls and recreates them from the resources of the current UI
		/// culture. Resetting layoutDone forces the next activation to rebuild the rows with
		/// localized texts, which also drops earlier selections.
		/// </summary>
		public override void SetUICulture()
		{
			ClearControls(this.panelDialogs);
			layoutDone = false;
			InitializeComponent();
		}

		/// <summary>
		/// True only when some uninstallable program carries this package version and
		/// w.packageVersionsFromRegistry also lists it; a version present only in the program list
		/// is treated as not installed.
		/// </summary>
		bool IsPackageInstalled(string sVer)
		{
			bool found = false;
			foreach (InstallableObject o in CommonInfo.actuallyUninstallablePrograms)
			{
				if (o.sPackageVersion == sVer)
				{
					found = true;
					break;
				}
			}
			if (found && !w.packageVersionsFromRegistry.Contains(sVer))
			{
				// wir sind gerade dabei diese Version zu installieren
				found = false;
			}
		
			return found ;
		}

		/// <summary>
		/// Compares numerically with System.Version, so both strings must parse as two to four
		/// numeric parts. Example: "3.10.0" against "3.4.0" gives a positive result, although a
		/// plain string comparison would order them the other way.
		/// </summary>
		private static int CompareVersions(string x, string y)
		{
		    Version v1 = new Version(x);
		    Version v2 = new Version(y);
		    return v1.CompareTo(v2); // -1 wenn v1 kleiner, 0 wenn v1 = v2, +1 wenn v1 größer
		}

		/// <summary>
		/// Builds the version rows on first activation and always returns true. The guard flag is
		/// raised while radio buttons are set in code, so rb_CheckedChanged ignores those changes.
		/// </summary>
		public override bool OnPageActivate()
		{
			if (!layoutDone)
			{


				RadioButton rbKeep = null;
				RadioButton rbRemove = null;
				RadioButton rbInstall = null;
				string sVer, sVersionName;
                Label label = new Label();
                SizeF size;
				int iLeft = 100;
                int iCount;
				bool blChangeName = false;

                ps.ShowButtons((int)PropertySheet.Buttons.btBACK | (int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);

				labelTitle1.Text = WrapperTexts.IDS_ASK_UNINSTALL_OLDER_VERSIONS;

				ps.Visible = true;
				this.Visible = true;
                versionList.Clear();
				
                ClearControls(panelVersions);

                // Einträge anzeigen, typ CASE-Suite 3.3.5, mit 3 RadioButtons dahinter.

                int iTop = 20;
				
                iCount = 0;

                // Makes sure the configured package version always gets a row, even when it is not
                // yet installed.
                if (!CommonInfo.actuallyAvailableVersions.Contains(w.cfg.sPackageVersion))
                {
                    CommonInfo.actuallyAvailableVersions.Add(w.cfg.sPackageVersion);
                }
                else
                {
                    // check, if the software version is installed but the name hast changed
                    sVer = w.cfg.sPackageVersion;
                    // Reads the display name stored for this version under the package key, for
                    // example "..._CASE-Package\3.3.5"; an empty or missing value falls back to
                    // the version string.
                    string sRegRoot = System.IO.Path.Combine("Software\\Talnodor\\CASE\\_CASE-Package", sVer);
                    sVersionName = sVer;
                    RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegRoot, "Name", out sVersionName);
                    if (sVersionName == null || sVersionName.Length <= 0)
                        sVersionName = sVer;
                    
                    // When the stored name differs from the configured name, the version is added
                    // a second time. After sorting, the list then holds two equal entries, which
                    // become the two rows that rb_CheckedChanged and OnPageLeave handle specially.
                    if (sVersionName != w.cfg.sVersionName) // wenn der Name geändert wurde (also gerade eine Uninstallation/Installation ausgeführt wurde), dann wollen wir den aktuellen Namen verwenden.
                    {
                        // die Version wird ja gleich neu installiert, macht also nichts aus
                        blChangeName = true;
                        CommonInfo.actuallyAvailableVersions.Add(w.cfg.sPackageVersion);
                    }
                }

                // sorting in ascending order
                CommonInfo.actuallyAvailableVersions.Sort(delegate(string x, string y)
                {
                    return CompareVersions(x, y);
                });
                    
                int iVersionListCount = CommonInfo.actuallyAvailableVersions.Count;

                // first preparatory loop to calculate the size of the textboxes
                try
                {
                    // Measures each row's label text with the reused label to find the widest one;
                    // any exception ends the measuring and keeps the widest width found so far.
                    for (int i = iVersionListCount - 1; i >= 0; i--)
                    {
                        sVer = CommonInfo.actuallyAvailableVersions[i];

                        label.Left = 10;
                        label.Top = 5;
                        string sRegRoot = System.IO.Path.Combine("Software\\Talnodor\\CASE\\_CASE-Package", sVer);
                        sVersionName = sVer;
                        RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegRoot, "Name", out sVersionName);
                        if (sVersionName == null || sVersionName.Length <= 0)
                            sVersionName = sVer;

                        // The top row shows the configured name instead of the registry name when
                        // that name changed or the version is not installed yet.
                        if (i == iVersionListCount - 1)
                        {
                            if (blChangeName || !IsPackageInstalled(sVer))
                                sVersionName = w.cfg.sVersionName;
                        }
                        label.Visible = true;
                        label.AutoSize = true;
                        label.Text = "CASE-Suite " + sVersionName;
                        using (Graphics graphics = label.CreateGraphics())
                            size = graphics.MeasureString(label.Text, label.Font);
                        iLeft = Math.Max(iLeft, Convert.ToInt32(size.Width));
                    }
                }
                catch
                {
                }

                // Rounds the widest label into a column start so the radio buttons line up. iLeft
                // starts at 100 and only grows, so a width of 100 to 149 gives 150 and anything
                // wider gives 200. With 150, the buttons sit at 190, 320 and 440.
                if (iLeft < 100)
                    iLeft = 100;
                else if (iLeft < 150)
                    iLeft = 150;
                else
                    iLeft = 200;

                // second loop to place the contents
                blCheckedChanging = true;
                // Same walk and the same name rules as the measuring loop, highest version first,
                // this time creating the row panels.
                for (int i = iVersionListCount - 1; i >= 0; i--)
				{
                    sVer = CommonInfo.actuallyAvailableVersions[i];


					panelSelection = new Panel();
                    panelSelection.Tag = sVer;
					panelSelection.Left = 0;
					// Rows start at Top 15 and step 25 pixels each, so the third row sits at 65.
					panelSelection.Top = iTop - 5;
					panelSelection.Width = panelVersions.Width - 10;
					panelSelection.Height = 20;
					panelSelection.Visible = true;
					versionList.Add(panelSelection);
					panelVersions.Controls.Add(panelSelection);


					label = new Label();
					label.Left = 10;
					label.Top = 5;
                    string sRegRoot = System.IO.Path.Combine("Software\\Talnodor\\CASE\\_CASE-Package", sVer);
                    sVersionName = sVer;
                    RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegRoot, "Name", out sVersionName);
                    if (sVersionName == null || sVersionName.Length <= 0)
                        sVersionName = sVer;

                    if (i == iVersionListCount - 1)
                    {
                        if (blChangeName || !IsPackageInstalled(sVer))
                            sVersionName = w.cfg.sVersionName;
                    }
					label.Visible = true;
					label.AutoSize = true;
					label.Text = "CASE-Suite " + sVersionName;
					panelSelection.Controls.Add(label);

					// The radio buttons must be added after the label and in the order Keep,
					// Remove, Install, because other code reaches them by Controls index 1, 2 and
					// 3. Each row is its own panel, so only the three buttons of one row exclude
					// each other.
					rbKeep = new RadioButton();
					rbKeep.Left = iLeft+40;
					rbKeep.Top = 0;
					rbKeep.Text = WrapperTexts.IDS_KEEP;
					rbKeep.Visible = true;
                    rbKeep.CheckedChanged += new EventHandler(this.rb_CheckedChanged);
					panelSelection.Controls.Add(rbKeep);

					rbRemove = new RadioButton();
					rbRemove.Left = iLeft+170;
					rbRemove.Top = 0;
					rbRemove.Text = WrapperTexts.IDS_REMOVE;
					rbRemove.Visible = true;
                    rbRemove.CheckedChanged += new EventHandler(this.rb_CheckedChanged);
					panelSelection.Controls.Add(rbRemove);

					rbInstall = new RadioButton();
					rbInstall.Left = iLeft+290;
					rbInstall.Top = 0;
					rbInstall.Text = WrapperTexts.IDS_INSTALL;
					rbInstall.Visible = true;
                    rbInstall.CheckedChanged += new EventHandler(this.rb_CheckedChanged);
					panelSelection.Controls.Add(rbInstall);

					// Lower rows can only be kept or removed and default to Keep. The second row
					// of a duplicated top version is left with nothing checked.
					if (i < iVersionListCount - 1) // alle versionen unter der neuen installierten Version
					{
						rbInstall.Visible = false;
                        if (!blChangeName || i != iVersionListCount - 2)
						    rbKeep.Checked = true;
					}
					else  // die Versionen die gerade installiert werden sollen
					{
                        // Keep and Remove are disabled on the top row when its name changed or its
                        // version is not installed, which leaves Install as the only choice there.
                        if (i == iVersionListCount - 1 && blChangeName)
                        {
                            rbKeep.Enabled = false;
                            rbRemove.Enabled = false;
                        }
                        else if (!IsPackageInstalled(sVer))
                        {
                            rbKeep.Enabled = false;
                            rbRemove.Enabled = false;
                        }
						if (rbInstall.Visible)
							rbInstall.Checked = true;
					}


					iCount++;
					iTop += 25;
				}


                // iCount equals the number of rows built.
                if (iCount == 1)
				    labelTitle.Text = WrapperTexts.IDS_OLDER_VERSION;
                else
                    labelTitle.Text = WrapperTexts.IDS_OLDER_VERSIONS;

                // For a forced downgrade every row is set to Keep and locked. On the top row,
                // checking Install afterwards unchecks Keep, and the label shows
                // sInstallationTitle; a failing cast is ignored.
                if (w.cfg.installationType == ConfigFileClass.InstallationType.FORCE_DOWNGRADE)
                {
                    int iListCount = versionList.Count;
                    RadioButton rbKeepThis, rbRemoveThis, rbInstallThis;
                    Panel panelThis;
                    for (int i = 0; i < iListCount; i++)
                    {
                        panelThis = versionList[i];
                        // Indexes 1 to 3 rely on the control order set up when the rows were
                        // built.
                        rbKeepThis = (RadioButton)panelThis.Controls[1];
                        rbRemoveThis = (RadioButton)panelThis.Controls[2];
                        rbInstallThis = (RadioButton)panelThis.Controls[3];
                        rbKeepThis.Checked = true;
                        if (i == 0)
                        {
                            rbInstallThis.Checked = true;
                            // we need a label that states in this case explicitly why we do a downgrade. This title shall be sent via parameter.
                            try { ((Label)panelThis.Controls[0]).Text = w.cfg.sInstallationTitle; }catch{}
                        }
                        rbKeepThis.Enabled = false;
                        rbRemoveThis.Enabled = false;
                        rbKeepThis.Enabled = false;
                    }
                }

                // The guard is lowered only after every programmatic change, so user clicks reach
                // rb_CheckedChanged from here on.
                blCheckedChanging = false;
                layoutDone = true;
            }
			return (true);
		}



        /// <summary>
        /// Acts only on user clicks in the first two rows when both carry the same version Tag,
        /// meaning the duplicated top version. It then clears every radio button of the other row,
        /// so the choice lives in a single row. With fewer than two rows it does nothing, and
        /// exceptions are swallowed.
        /// </summary>
        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            if (blCheckedChanging)
                return;
            try
            {
                if (versionList == null || versionList.Count <= 1)
                    return;

                RadioButton rbChanged = sender as RadioButton;
                if (rbChanged != null)
                {
                    System.Windows.Forms.Panel panel = rbChanged.Parent as System.Windows.Forms.Panel;
                    if (panel != null)
                    {
                        if (panel == versionList[0] || panel == versionList[1])
                        {
                            if ((string)versionList[0].Tag == (string)versionList[1].Tag)
                            {
                                // bei gleicher Version die Auswahl in der anderen Zeile aufheben
                                blCheckedChanging = true;
                                try
                                {
                                    // The guard is raised first because clearing Checked here
                                    // fires this handler again.
                                    for (int i = 0; i < 2; i++)
                                    {
                                        System.Windows.Forms.Panel panelThis = versionList[i];
                                        if (panelThis != panel)
                                        {
                                            // Indexes 1 to 3 are Keep, Remove and Install; index 0
                                            // is the label.
                                            for (int r = 1; r < 4; r++)
                                            {
                                                RadioButton rbThis = (RadioButton)panelThis.Controls[r];
                                                if (rbThis != rbChanged)
                                                    rbThis.Checked = false;
                                            }
                                        }
                                    }
                                }
                                catch { }
                                blCheckedChanging = false;
                            }
                        }
                    }
                }
            }
            catch { }
        }



        /// <summary>
        /// Validates the selections first, then builds tasks and adjusts registry-only flags. It
        /// returns true in both cases; whether the wizard stays on this page or moves on is set
        /// through m_sWantedPage.
        /// </summary>
        public override bool OnPageLeave()
        {
            // creates tasks to (a) uninstall all installed versions not for keeping, (b) install all current packages not kept and (c) change the configuration
            List<Task> taskListAll = new List<Task>();
            int iListCount = versionList.Count;
            RadioButton rbKeepThis, rbRemoveThis, rbInstallThis;
            Panel panelThis;

            bool blErrorNoCheck = false;
            for (int i = 0; i < iListCount; i++)
            {
                panelThis = versionList[i];
                rbKeepThis = (RadioButton)panelThis.Controls[1];
                rbRemoveThis = (RadioButton)panelThis.Controls[2];
                rbInstallThis = (RadioButton)panelThis.Controls[3];
                // In silent mode the top row is forced to Install and the other rows to Keep,
                // except the second row of a duplicated top version. These assignments are not
                // guarded, so rb_CheckedChanged runs and, for a duplicated pair, clears the second
                // row.
                if (Parameters.Silent)
                {
                    if (i == 0)
                    {
                        rbInstallThis.Checked = true;
                        rbKeepThis.Checked = rbRemoveThis.Checked = false;
                    }
                    else if (!(i == 1 && (string)versionList[0].Tag == (string)versionList[1].Tag))
                    {
                        rbKeepThis.Checked = true;
                        rbInstallThis.Checked = rbRemoveThis.Checked = false;
                    }
                }

                if (!rbKeepThis.Checked && !rbRemoveThis.Checked && !rbInstallThis.Checked)
                {
                    // A row without a choice is an error unless it belongs to the duplicated pair
                    // in rows 0 and 1. With a single row, an empty choice is always an error.
                    if (iListCount < 2 || !((i == 0 || i == 1) && (string)versionList[0].Tag == (string)versionList[1].Tag))
                        blErrorNoCheck = true;
                }
            }

            if (!blErrorNoCheck)
            {

                // fist clear all the lists
                w.uninstallTasks.Clear();
                // Both target lists are rebuilt from scratch on every successful leave, so going
                // back and forth does not accumulate entries.
                w.installTasks.Clear();
                taskListAll.Clear();

                if (iListCount > 0)
                {
                    string sVersion;
                    List<string> versionsDone = new List<string>();
                    // Walks from the lowest version up to the top row. With a duplicated top
                    // version, row 1 is therefore handled first, and row 0 is skipped unless a
                    // forced downgrade still has no task for that version.
                    for (int i = iListCount - 1; i >= 0; i--)
                    {
                        panelThis = versionList[i];
                        sVersion = (string)panelThis.Tag;
                        if (versionsDone.Contains(sVersion)) // for the downgrade the old version for all packages having the new version as a prerequisite must be uninstalled and the new version installed
                        {
                            if (w.cfg.installationType != ConfigFileClass.InstallationType.FORCE_DOWNGRADE)
                                continue;
                            if (taskListAll.FindAll(delegate(Task t) { return t.sVersion == sVersion; }).Count > 0)
                                continue;
                        }
                        versionsDone.Add(sVersion);
                        rbKeepThis = (RadioButton)panelThis.Controls[1];
                        rbRemoveThis = (RadioButton)panelThis.Controls[2];
                        rbInstallThis = (RadioButton)panelThis.Controls[3];

                        // A configured-version row with neither Keep nor Remove checked falls into
                        // the last branch and yields an uninstall task followed by an install
                        // task. OnPageActivate adds this version to actuallyAvailableVersions, so
                        // the uninstall half is normally present.
                        if (sVersion == w.cfg.sPackageVersion)
                        {
                            if (rbKeepThis.Checked)
                            {
                                // version should be kept -> nothing to do
                            }
                            else if (rbRemoveThis.Checked)
                            {
                                Task t;
                                t = new Task();
                                t.sVersion = sVersion;
                                t.isInstallation = false;
                                taskListAll.Add(t);
                            }
                            else // rbInstall
                            {
                                Task t;
                                if (CommonInfo.actuallyAvailableVersions.Contains(sVersion))
                                {
                                    t = new Task();
                                    t.sVersion = sVersion;
                                    t.isInstallation = false;
                                    taskListAll.Add(t);
                                }

                                t = new Task();
                                t.sVersion = sVersion;
                                t.isInstallation = true;
                                taskListAll.Add(t);
                            }
                        }
                        else
                        {
                            // For any other version, both Remove and a checked Install lead to an
                            // uninstall, although Install is hidden on those rows.
                            if (rbKeepThis.Checked)
                            {
                                // version should be kept -> nothing to do
                            }
                            else // remove or install -> uninstall
                            {
                                Task t;
                                t = new Task();
                                t.sVersion = sVersion;
                                t.isInstallation = false;
                                taskListAll.Add(t);
                            }
                        }
                    }
                }
                else
                {
                    // no packages installed and so nothing to do (just a new installation without any other changes)
                    Task t;
                    // Without any rows, the only task is to install the configured version.
                    t = new Task();
                    t.sVersion = w.cfg.sPackageVersion;
                    t.isInstallation = true;
                    taskListAll.Add(t);
                }
            }

            if (blErrorNoCheck)
            {
                // Hinweis anzeigen das bei allen Versionen irgendwas ausgewählt werden muss.
                Helper.Show(WrapperTexts.IDS_DECISION_FOR_EVERY_VERSION);
                ps.actualPage.m_sWantedPage = ps.pdSamePage; // auf dieser "Seite" weitermachen
                return (true);
            }
            else
            {
                // filter all the tasks
                List<Task> taskListInstall = taskListAll.FindAll(delegate(Task t) { return t.isInstallation; });
                // Splitting the tasks keeps every uninstall ahead of the installs when the target
                // lists are filled below.
                List<Task> taskListUninstall = taskListAll.FindAll(delegate(Task t) { return !t.isInstallation; });


                // A version counts as kept when no uninstall task names it. Duplicate entries in
                // the available list stay duplicated here.
                w.actuallyKeptVersions = CommonInfo.actuallyAvailableVersions.FindAll(
                        delegate(string sVersion) { return taskListUninstall.FindIndex(delegate(Task t) { return t.sVersion == sVersion; }) < 0; });

                w.uninstallTasks.Clear();
                foreach (Task t in taskListUninstall)
                {
                    FillUninstallTaskList(t);
                }

                w.installTasks.Clear();
                foreach (Task t in taskListInstall)
                {
                    FillInstallTaskList(t);
                }

                // Collects each distinct GUID from all install tasks and from the selected
                // installed programs, resetting doRegistryOnly on every entry that has a GUID, so
                // the per-GUID pass below starts from full actions.
                List<string> lAllGuids = new List<string>();

                w.installTasks.ForEach(delegate(InstallableObject oI)
                {
                    if (oI.sGuid == null || oI.sGuid.Length <= 0)
                        return;
                    oI.doRegistryOnly = false;
                    if (!lAllGuids.Contains(oI.sGuid))
                        lAllGuids.Add(oI.sGuid);

                });

                CommonInfo.actuallyUninstallablePrograms.ForEach(delegate(InstallableObject oI)
                {

                    if (oI.sGuid == null || oI.sGuid.Length <= 0)
                        return;
                    oI.doRegistryOnly = false;
                    if (oI.isSelected && !lAllGuids.Contains(oI.sGuid))
                        lAllGuids.Add(oI.sGuid);
                });

                foreach (string sGuid in lAllGuids)
                {
                    if (sGuid == null || sGuid.Length <= 0)
                        continue;

                    // For one program GUID, taskList holds its planned installs and installedList
                    // its installed copies across package versions.
                    List<InstallableObject> taskList = w.installTasks.FindAll(delegate(InstallableObject oI) { return oI.sGuid == sGuid; });
                    List<InstallableObject> installedList = CommonInfo.actuallyUninstallablePrograms.FindAll(delegate(InstallableObject oI) { return oI.sGuid == sGuid; });
                    // The suite flag comes from the first install task, or otherwise from the
                    // first installed copy, by comparing sRegistryName with the suite's registry
                    // name.
                    bool blIsCSSuite;
                    if (taskList.Count > 0)
                        blIsCSSuite = taskList[0].sRegistryName == "CASE-Suite";
                    else if (installedList.Count > 0)
                        blIsCSSuite = installedList[0].sRegistryName == "CASE-Suite";
                    else
                        blIsCSSuite = false;
                    // we need the highest installed version and we need the lowest version which should be newly installed
                    string sHighestInstalledVersion = "";
                    string sHighestInstalledPackageVersion = "";
                    InstallableObject oIUninstall = null;
                    // Finds the installed copy with the highest program version; with equal
                    // program versions, the one whose package version compares greater wins, for
                    // example pkg 3.4.0 over 3.3.5 when both have the same program version. Each
                    // new leader also decides oIUninstall.
                    foreach (InstallableObject oThis in installedList)
                    {
                        string sThisVersion = oThis.oInstalled.sCSPgmVersion;
                        if (sHighestInstalledVersion.Length <= 0
                            || w.CompareVersions(sThisVersion, sHighestInstalledVersion) > 0
                            || (w.CompareVersions(sThisVersion, sHighestInstalledVersion) == 0 && w.CompareVersions(oThis.sPackageVersion, sHighestInstalledPackageVersion) > 0))
                        {
                            sHighestInstalledVersion = sThisVersion;
                            sHighestInstalledPackageVersion = oThis.sPackageVersion;
                            // the package version has to be taken into account, too, not only the highest program version
                            List<InstallableObject> installableList = installedList.FindAll(delegate(InstallableObject o) { return o.oInstalled.sCSPgmVersion == sHighestInstalledVersion; });
                            // With versions available, oIUninstall is the leader if its package
                            // still has installed packages from its family, otherwise the first
                            // copy of the same program version that has such packages, or null
                            // when none does.
                            if (CommonInfo.actuallyAvailableVersions.Count <= 0)
                                oIUninstall = oThis;
                            else
                            {
                                {
                                    // check if the package is installed in its own dir
                                    List<string> packages = new List<string>();
                                    installableList.ForEach(delegate(InstallableObject o)
                                    {
                                        if (w.GetActuallyInstalledPackagesFromFamily(o.sPackageVersion).Count > 0)
                                            packages.Add(o.sPackageVersion);
                                    });
                                    if (packages.Contains(oThis.sPackageVersion))
                                        oIUninstall = oThis;
                                    else
                                        oIUninstall = installableList.Find(delegate(InstallableObject o) { return packages.Contains(o.sPackageVersion); });
                                }
                            }
                        }
                    }
                    string sHighestOldestVersionToBeInstalled = "";
                    InstallableObject oIInstall = null;
                    // oIInstall is the install task with the greatest sNewPgmVersion; on ties the
                    // first one found is kept.
                    foreach (InstallableObject o in taskList)
                    {
                        if (sHighestOldestVersionToBeInstalled.Length <= 0 || w.CompareVersions(o.sNewPgmVersion, sHighestOldestVersionToBeInstalled) > 0)
                        {
                            sHighestOldestVersionToBeInstalled = o.sNewPgmVersion;
                            oIInstall = o;
                        }
                    }

                    // it might be that the installed version is higher than the version we know. in this case we do not need to change the registry.
                    foreach (InstalledObject o in w.commonInfo.uninstallableInfoClass.installedProgramsListMsi)
                    {
                        // MSI-registered copies of the same GUID, matched case-insensitively, can
                        // raise the highest installed version but never change oIUninstall.
                        if (o.sMSGuid.ToLower() == sGuid.ToLower())
                        {
                            if (sHighestInstalledVersion.Length <= 0 || w.CompareVersions(o.sCSPgmVersion, sHighestInstalledVersion) > 0)
                            {
                                sHighestInstalledVersion = o.sCSPgmVersion;
                            }
                        }
                    }
                    // Runs only when this GUID has a planned install.
                    if (oIInstall != null) // this will NOT be done for CASE-Suite uninstallation
                    {
                        if (blIsCSSuite)
                        {// the registry changes should be done in any case
                            // For the suite, a new version equal to or above the installed one
                            // lets oIInstall do the full install while its siblings only write the
                            // registry. Otherwise all installs and uninstalls for this GUID are
                            // dropped and oIUninstall is cleared.
                            if (sHighestInstalledVersion.Length <= 0 || w.CompareVersions(sHighestOldestVersionToBeInstalled, sHighestInstalledVersion) >= 0)
                            {
                                taskList.ForEach(delegate(InstallableObject o) { o.doRegistryOnly = true; }); // do nothing instead of registry install
                                oIInstall.doRegistryOnly = false;
                                // and no unistall at all, because registry changes are done
                            }
                            else
                            {
                                taskList.ForEach(delegate(InstallableObject o) { w.installTasks.Remove(o); }); // remove the install task
                                installedList.ForEach(delegate(InstallableObject o) { w.uninstallTasks.Remove(o); }); // remove the uninstall task
                                oIUninstall = null;
                                // but do installation
                            }
                        }
                        else
                        {
                            // registry should be changet only, if our version is the highest
                            bool blNoRegistryChanges = false;
                            // For other programs, the full install happens only when the new
                            // version is higher, or equal and not already installed in a higher
                            // package. In every other case all installs for this GUID become
                            // registry-only and its uninstalls are removed.
                            if (sHighestInstalledVersion.Length <= 0 || w.CompareVersions(sHighestOldestVersionToBeInstalled, sHighestInstalledVersion) > 0)
                            {
                                taskList.ForEach(delegate(InstallableObject o) { o.doRegistryOnly = true; }); // do nothing instead of registry install
                                oIInstall.doRegistryOnly = false;
                            }
                            else if (w.CompareVersions(sHighestOldestVersionToBeInstalled, sHighestInstalledVersion) == 0)
                            {
                                if (w.IsInstalledInHigherPackage(oIInstall))
                                {
                                    blNoRegistryChanges = true;
                                }
                                else
                                {
                                    taskList.ForEach(delegate(InstallableObject o) { o.doRegistryOnly = true; }); // do nothing instead of registry install
                                    oIInstall.doRegistryOnly = false;
                                }
                            }
                            else
                                blNoRegistryChanges = true;
                            if (blNoRegistryChanges)
                            {
                                taskList.ForEach(delegate(InstallableObject o) { o.doRegistryOnly = true; }); // do nothing instead of registry install
                                installedList.ForEach(delegate(InstallableObject o) { w.uninstallTasks.Remove(o); }); // remove the uninstall task
                                oIUninstall = null;
                            }
                        }
                    }
                    // oIUninstall does the real uninstall while the other installed copies of this
                    // GUID only restore the registry.
                    if (oIUninstall != null)
                    {
                        installedList.ForEach(delegate(InstallableObject o) { o.doRegistryOnly = true; }); // just leave the registry into the original state (instead of uninstallation)
                        oIUninstall.doRegistryOnly = false;

                        // When no install remains for this GUID, the uninstall may still become
                        // registry-only, for example when kept versions exist or another kept copy
                        // of the program is installed; otherwise it stays a full uninstall.
                        if (w.installTasks.FindIndex(delegate(InstallableObject o) { return o.sGuid == oIUninstall.sGuid; }) < 0) // only if no install process is already expected
                        {
                            if (blIsCSSuite)
                            {
                                oIUninstall.doRegistryOnly = w.actuallyKeptVersions.Count > 0; // do uninstall, if no keepable package is installed (if not only the registry value exists)
                            }
                            else
                            {
                                if (CommonInfo.actuallyUninstallablePrograms.FindAll(delegate(InstallableObject o) { return o.sGuid == oIUninstall.sGuid && o != oIUninstall && w.actuallyKeptVersions.Contains(o.sPackageVersion); }).Count > 0) // a keepable installation of the same program is installed
                                    oIUninstall.doRegistryOnly = true;
                                else if (w.IsInstalledInOtherPackage(oIUninstall, false))
                                    oIUninstall.doRegistryOnly = w.actuallyKeptVersions.Count > 0; // do uninstall, if no keepable package is installed (if not only the registry value exists)
                            }
                        }
                        // When an install is planned, every installed copy is queued for
                        // uninstall, most of them flagged registry-only above, without adding
                        // duplicates.
                        if (oIInstall != null)
                        {
                            foreach (InstallableObject ioI in installedList)
                            {
                                if (!w.uninstallTasks.Contains(ioI))
                                    w.uninstallTasks.Add(ioI);
                            }
                        }

                    }
                }
            }
            // do not go to page 3 now (for version management), but straight to the task list
            ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
			// Reached only after a valid selection; the error path returned earlier.
			return (true);
		}


		/// <summary>
		/// Adds every selected program from the configuration whose package version matches the
		/// task; two tasks with the same version add the same programs twice.
		/// </summary>
		void FillInstallTaskList(Task t)
		{
			foreach(InstallableObject o in w.cfg.installablePrograms)
			{
				if (o.isSelected && o.sPackageVersion == t.sVersion)
					w.installTasks.Add(o);
			}
		}

		/// <summary>
		/// Same matching as FillInstallTaskList, but over the installed programs, so only copies
		/// that are present and selected get uninstalled.
		/// </summary>
		void FillUninstallTaskList(Task t)
		{
			foreach(InstallableObject o in CommonInfo.actuallyUninstallablePrograms)
			{
				if (o.isSelected && o.sPackageVersion == t.sVersion)
					w.uninstallTasks.Add(o);
			}
		}

		/// <summary>
		/// Creates labelTitle and panelVersions inside the inherited panelDialogs and applies the
		/// localized resources for the current UI culture. Layout is suspended while doing so, and
		/// SetUICulture calls this again to relocalize the page.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogVersionManagement));
			this.labelTitle = new System.Windows.Forms.Label();
			this.panelVersions = new System.Windows.Forms.Panel();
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
			this.panelDialogs.Controls.Add(this.panelVersions);
			this.panelDialogs.Controls.Add(this.labelTitle);
			resources.ApplyResources(this.panelDialogs, "panelDialogs");
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			// 
			// panelVersions
			// 
			resources.ApplyResources(this.panelVersions, "panelVersions");
			this.panelVersions.BackColor = System.Drawing.SystemColors.Control;
			this.panelVersions.Name = "panelVersions";
			// 
			// PropertyDialogVersionManagement
			// 
			this.Name = "PropertyDialogVersionManagement";
			resources.ApplyResources(this, "$this");
			this.panelHeader.ResumeLayout(false);
			this.panelHeader.PerformLayout();
			this.panelDialogs.ResumeLayout(false);
			this.ResumeLayout(false);

		}

	}
}
