/*
 * Runs the install-folder page of the setup wizard. On activation it resolves a programs folder
 * and, for non-standalone installs, a library folder, creating each. On leaving, it first waits
 * until none of the watched programs is running, then normalises and creates the chosen folders
 * and writes them to HKLM. It also builds the library tree with a repository database and picks
 * the next page by installation type. In silent mode, failures set an error condition and abort
 * the procedure; interactively, the user stays on this page to retry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using _HelperDll;
using _ConfigFile;

namespace _CSInstallWrapper
{
	public class PropertyDialogPath : PropertyPageInfo
	{
		Wrapper w;
		private System.Windows.Forms.Button buttonBrowse;
		public PropertySheet ps;
		private System.Windows.Forms.TextBox textEditorPath;
		public System.Windows.Forms.Label labelPath;
		public System.Windows.Forms.Label labelPathLib;
		private System.Windows.Forms.Button buttonBrowseLib;
		private System.Windows.Forms.TextBox textBoxPathLib;
		private System.Windows.Forms.CheckBox checkBoxInstallSBALib;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;

		public PropertyDialogPath(string sName, Wrapper w)
		{
			this.w = w;
			ps=w.ps;
            m_sName = sName; 
			textEditorPath = new System.Windows.Forms.TextBox();
			InitializeComponent();
			this.BackColor = w.talnodorBlue;
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogPath));
            this.textEditorPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelPath = new System.Windows.Forms.Label();
            this.labelPathLib = new System.Windows.Forms.Label();
            this.buttonBrowseLib = new System.Windows.Forms.Button();
            this.textBoxPathLib = new System.Windows.Forms.TextBox();
            this.checkBoxInstallSBALib = new System.Windows.Forms.CheckBox();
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
            this.panelDialogs.Controls.Add(this.checkBoxInstallSBALib);
            this.panelDialogs.Controls.Add(this.labelPathLib);
            this.panelDialogs.Controls.Add(this.buttonBrowseLib);
            this.panelDialogs.Controls.Add(this.textBoxPathLib);
            this.panelDialogs.Controls.Add(this.labelPath);
            this.panelDialogs.Controls.Add(this.buttonBrowse);
            this.panelDialogs.Controls.Add(this.textEditorPath);
            resources.ApplyResources(this.panelDialogs, "panelDialogs");
            // 
            // textEditorPath
            // 
            resources.ApplyResources(this.textEditorPath, "textEditorPath");
            this.textEditorPath.Name = "textEditorPath";
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelPath
            // 
            resources.ApplyResources(this.labelPath, "labelPath");
            this.labelPath.Name = "labelPath";
            // 
            // labelPathLib
            // 
            resources.ApplyResources(this.labelPathLib, "labelPathLib");
            this.labelPathLib.Name = "labelPathLib";
            // 
            // buttonBrowseLib
            // 
            resources.ApplyResources(this.buttonBrowseLib, "buttonBrowseLib");
            this.buttonBrowseLib.Name = "buttonBrowseLib";
            this.buttonBrowseLib.UseVisualStyleBackColor = true;
            this.buttonBrowseLib.Click += new System.EventHandler(this.buttonBrowseLib_Click);
            // 
            // textBoxPathLib
            // 
            resources.ApplyResources(this.textBoxPathLib, "textBoxPathLib");
            this.textBoxPathLib.Name = "textBoxPathLib";
            // 
            // checkBoxInstallSBALib
            // 
            resources.ApplyResources(this.checkBoxInstallSBALib, "checkBoxInstallSBALib");
            this.checkBoxInstallSBALib.Name = "checkBoxInstallSBALib";
            this.checkBoxInstallSBALib.UseVisualStyleBackColor = true;
            // 
            // PropertyDialogPath
            // 
            this.Name = "PropertyDialogPath";
            resources.ApplyResources(this, "$this");
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelDialogs.ResumeLayout(false);
            this.panelDialogs.PerformLayout();
            this.ResumeLayout(false);
		}

		public override void SetUICulture()
		{
			ClearControls(panelDialogs);
			InitializeComponent();
		}

		public override bool OnPageActivate()
		{
			ps.ShowButtons((int)PropertySheet.Buttons.btBACK | (int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);
			labelTitle1.Text = WrapperTexts.IDS_GET_INSTALLFOLDER;
			ps.progressBar1.Visible = false;

			// Standalone installs have no library folder, so all four library controls are hidden
			// and the fixed product name in the label is replaced by the configured installation
			// title.
			if(w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone)
			{
				labelPath.Text = labelPath.Text.Replace("CASE Suite",w.cfg.sInstallationTitle);
				labelPathLib.Visible = false;
				textBoxPathLib.Visible = false;
				checkBoxInstallSBALib.Visible = false;
				buttonBrowseLib.Visible = false;
			}
			// A database update keeps the programs folder fixed. The library controls are usable
			// only when the config preselects libraries, and are hidden otherwise.
			if(w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.databaseupdate)
			{
				textEditorPath.Enabled = false;
				buttonBrowse.Enabled = false;
				checkBoxInstallSBALib.Enabled = w.cfg.m_bPreselectLibraries;
				textBoxPathLib.Enabled = w.cfg.m_bPreselectLibraries;
				buttonBrowseLib.Enabled = w.cfg.m_bPreselectLibraries;
				if(!w.cfg.m_bPreselectLibraries)
				{
					labelPathLib.Visible = false;
					textBoxPathLib.Visible = false;
					checkBoxInstallSBALib.Visible = false;
					buttonBrowseLib.Visible = false;
				}

			}
			// This is resolved on every activation, so a path typed earlier is replaced when the
			// page is shown again.
			w.m_sInstallFolderPrograms = GetProgramsRootFolder();

			// With no dialog to correct it, an empty result in silent mode is fatal.
			// GetProgramsRootFolder returns empty only when even its last fallback could not be
			// created.
			if(Parameters.Silent && !Parameters.ShowFolderSelection)
			{
				if(w.m_sInstallFolderPrograms == null || w.m_sInstallFolderPrograms.Length <= 0)
				{
					w.Log("Programs destination folder is not found.");
					w.errorCondition = Wrapper.ErrorCondition.cannotFallbackProgramsDestinationFolder;
					w.AbortProcedure();
					return false;
				}
			}


			textEditorPath.Text = w.m_sInstallFolderPrograms;
			textEditorPath.Focus();
			if(w.cfg.installationType != _ConfigFile.ConfigFileClass.InstallationType.standalone)
			{
				w.m_sInstallFolderLibraries = GetLibraryRootFolder();
				textBoxPathLib.Text = w.m_sInstallFolderLibraries;

				checkBoxInstallSBALib.Checked = w.cfg.m_bPreselectLibraries;

				if(Parameters.Silent && !Parameters.ShowFolderSelection)
				{
					if(w.m_sInstallFolderLibraries == null || w.m_sInstallFolderLibraries.Length <= 0)
					{
						w.Log("Libraries destination folder is not found.");
						w.errorCondition = Wrapper.ErrorCondition.cannotFallbackLibraryDestinationFolder;
						w.AbortProcedure();
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Pairs a lowercase process name with the text shown to the user; process is set only for
		/// entries found running.
		/// </summary>
		class RunningProcess
		{
			public System.Diagnostics.Process process;
			public string processName;
			public string displayName;
			public RunningProcess()
			{
			}
		}
		/// <summary>
		/// Returns true once no watched process is running. It loops: take a snapshot of the
		/// processes, match it against the watched names, then act on Parameters.RunConflict. With
		/// "ask", Retry rescans (after killing the checked entries if requested) and any other
		/// answer returns false. With "kill", everything matched is killed and the list rescanned.
		/// Any other value gives up.
		/// </summary>
		private bool CheckRunningCSPrograms()
		{
			System.Collections.Generic.List<RunningProcess> runningPgms = new System.Collections.Generic.List<RunningProcess>();
			foreach(_ConfigFile.InstallableObject i in w.cfg.installablePrograms)
			{
				// Names are lowercased so they compare with the lowercased process names below;
				// programs without a process name are not watched.
				if(!String.IsNullOrEmpty(i.sProcessName))
				{
					RunningProcess runningPgm;
					runningPgm = new RunningProcess();
					runningPgm.processName = i.sProcessName.ToLower();
					runningPgm.displayName = i.GetDisplayName(w.sActualCulture);
					runningPgms.Add(runningPgm);
				}

				{
					RunningProcess runningPgm;
					runningPgm = new RunningProcess();
					runningPgm.processName = "msaccess";
					runningPgm.displayName = "MS Access";
					runningPgms.Add(runningPgm);
				}
			}
			int iTimeout = 0;

			while(true)
			{
				System.Collections.Generic.List<RunningProcess> activeProcesses = new  System.Collections.Generic.List<RunningProcess>();
				// get list of running processes	
				System.Collections.Generic.List<Process> processList = new  System.Collections.Generic.List<Process>();
				foreach(Process p in System.Diagnostics.Process.GetProcesses())
				{
					try
					{
					// Processes with this name are kept only if their main window title contains
					// the given marker; all other processes are kept for matching.
					if(p.ProcessName == "ntvdm")
					{
						if(p.MainWindowTitle.ToLower().Contains("case_hwc"))
						{
							processList.Add(p);
						}
					}
					else
						processList.Add(p);
					}
					catch(Exception){}  // Mono reads the name only now: the process may have ended
				}
				activeProcesses.Clear();
                foreach (Process p in processList)
                {
                    // A process whose name starts with this prefix is never reported, even if a
                    // watched name would match it.
                    if (p.ProcessName.ToLower().StartsWith("talnodor.bacnet.sc.wcf.workspaceservice"))
                        continue;
                    // This process is always reported under a fixed display name, whether or not
                    // it is among the configured programs.
                    if (p.ProcessName.ToLower() == "novavport")
                    {
                        RunningProcess runningPgm;
                        runningPgm = new RunningProcess();
                        runningPgm.process = p;
                        runningPgm.processName = p.ProcessName.ToLower();
                        runningPgm.displayName = "novaVPort";
                        activeProcesses.Add(runningPgm);
                        continue;
                    }

                    foreach (RunningProcess r in runningPgms)
                    {
                        if (r.processName == p.ProcessName.ToLower())
                        {
                            RunningProcess runningPgm = new RunningProcess();    // one entry for each running instance
                            runningPgm.process = p;
                            runningPgm.processName = r.processName;
                            runningPgm.displayName = r.displayName;
                            activeProcesses.Add(runningPgm);
                            break;
                        }
                    }
                }
				if(activeProcesses.Count > 0)
				{
					// An empty RunConflict behaves like "ask".
					if(Parameters.RunConflict.Length <= 0 || Parameters.RunConflict == "ask")
					{
						using(DlgRunningCSPgms dlg = new DlgRunningCSPgms())
						{
							dlg.sCaption = "CASE Suite "+w.cfg.sPackageVersion;
							if(activeProcesses.Count == 1)
							{
								dlg.sText1 = WrapperTexts.IDS_RUNNING_PROGRAM;
								dlg.sText2 = WrapperTexts.IDS_CLOSE_PROGRAM;
							}
							else
							{
								dlg.sText1 = WrapperTexts.IDS_RUNNING_PROGRAMS;
								dlg.sText2 = WrapperTexts.IDS_CLOSE_PROGRAMS;
							}
							dlg.ClearText();

							// Rows are added in activeProcesses order, and the kill loop below
							// uses each checked row's index into activeProcesses, so the two must
							// stay aligned.
							for(int a=0;a<activeProcesses.Count;a++)
								dlg.AddText(activeProcesses[a].displayName);

							// Any result other than Retry returns false without setting an error
							// condition; Retry goes round the loop and rescans.
							if(dlg.ShowDialog() != DialogResult.Retry)
								return false;
							if(dlg.checkBoxKill.Checked)
							{
								for(int a=0;a<dlg.checkedListBox1.Items.Count ;a++)
								{
									if(dlg.checkedListBox1.GetItemChecked(a))
									{
										try
										{
											activeProcesses[a].process.Kill();
										}
										catch(Exception)
										{}
									}
								}
								// Gives killed processes a second to exit before the next scan.
								System.Threading.Thread.Sleep(1000);
							}
						}
					}
					else if(Parameters.RunConflict == "kill")
					{
						// Counts kill rounds. If a process survives every kill, rounds 1 to 11
						// each kill and sleep for a second, and the 12th scan still finding it
						// returns false.
						iTimeout++;
						if(iTimeout > 11)
						{
							w.Log("Failed to stop CASE-Suite processes.");
							w.errorCondition = Wrapper.ErrorCondition.cannotStopCSProcesses;
							return false;
						}

						for(int a=0;a<activeProcesses.Count;a++)
						{
							try
							{
								activeProcesses[a].process.Kill();
							}
							catch(Exception)
							{
							}
						}
						System.Threading.Thread.Sleep(1000);
					}
					else	// abort, or a value that names none of the three
						break;
				}
				else
				{
					return true;
				}
			}
			// Reached only through the break taken for "abort" or an unrecognised RunConflict
			// value.
			w.Log("CASE-Suite processes are running. Abort the installation.");
			w.errorCondition = Wrapper.ErrorCondition.cannotStopCSProcesses;
			return false;
		}

		/// <summary>
		/// The running-program check comes first, so a failed check leaves folders and registry
		/// untouched. Each path is re-read from its text box and loses one trailing backslash
		/// (C:\X\ becomes C:\X). An empty path asks the user again, and a missing folder is
		/// created.
		/// </summary>
		public override bool OnPageLeave()
		{
			string sKey="";
			string sKeyName="";

			string sEmptyMdb;

			// In silent mode a failed check aborts the procedure; interactively the page stays and
			// false is returned.
			if(!CheckRunningCSPrograms())
			{
				if(Parameters.Silent)
					w.AbortProcedure();
				
				ps.actualPage.m_sWantedPage = ps.pdSamePage;
				return false;
			}


			ps.actualPage.m_sWantedPage = ps.pdFollowingPage;

			w.m_sInstallFolderPrograms = "";
			w.m_sInstallFolderLibraries="";
			try
			{
				w.m_sInstallFolderPrograms = textEditorPath.Text;

				if(w.m_sInstallFolderPrograms.EndsWith("\\"))
					w.m_sInstallFolderPrograms = w.m_sInstallFolderPrograms.Substring(0,w.m_sInstallFolderPrograms.Length - 1);
				if(w.m_sInstallFolderPrograms.Length == 0)
				{
					// An empty path keeps this page as the target while still returning true.
					Helper.Show(WrapperTexts.IDS_ASK_FOR_INSTALLPATH);
					textEditorPath.Focus();
					ps.actualPage.m_sWantedPage = ps.pdSamePage;
					return true;
				}

                if (!Directory.Exists(w.m_sInstallFolderPrograms))
					Directory.CreateDirectory(w.m_sInstallFolderPrograms);

			}
			catch(Exception e)
			{
				if(Parameters.Silent)
				{
					w.Log(string.Format("The install path '{0}' cannot be created: {1}",w.m_sInstallFolderPrograms,e.Message));
					w.errorCondition = Wrapper.ErrorCondition.cannotFallbackProgramsDestinationFolder;
					w.AbortProcedure();
					ps.actualPage.m_sWantedPage = ps.pdSamePage;
					return false;
				}
				Helper.Show("The install path cannot be created: "+e.Message);
				ps.actualPage.m_sWantedPage = ps.pdSamePage;
				return true; //to give another try for folder
			}

			sKey = "Software\\Talnodor\\CASE";
			sKeyName = "InstallPath";
			// The programs path is stored for every installation type; standalone installs also
			// get a separate value below.
			RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine,sKey,sKeyName,w.m_sInstallFolderPrograms); 
	
			if(w.cfg.installationType != _ConfigFile.ConfigFileClass.InstallationType.standalone)
			{
				w.m_sInstallFolderLibraries = textBoxPathLib.Text;
				if(w.m_sInstallFolderLibraries.EndsWith("\\"))
					w.m_sInstallFolderLibraries = w.m_sInstallFolderLibraries.Substring(0,w.m_sInstallFolderLibraries.Length - 1);
				if(w.m_sInstallFolderLibraries.Length == 0)
				{
					Helper.Show(WrapperTexts.IDS_ASK_FOR_LIBRARYPATH);
 					textBoxPathLib.Focus();
					ps.actualPage.m_sWantedPage = ps.pdSamePage;
					return true; //to give another try for folder
				}

				if(!string.IsNullOrEmpty(w.m_sInstallFolderLibraries))
				{
					try
					{
						if (!Directory.Exists(w.m_sInstallFolderLibraries))
							Directory.CreateDirectory(w.m_sInstallFolderLibraries);
					}
					catch (Exception e)
					{
						if (Parameters.Silent)
						{
							w.Log(string.Format("The library path '{0}' cannot be created: {1}", w.m_sInstallFolderLibraries, e.Message));
							w.errorCondition = Wrapper.ErrorCondition.cannotFallbackLibraryDestinationFolder;
							w.AbortProcedure();
							ps.actualPage.m_sWantedPage = ps.pdSamePage;
							return false;
						}
						Helper.Show("Library path cannot be created: " + e.Message);
						ps.actualPage.m_sWantedPage = ps.pdSamePage;
						return true; //to give another try for folder
					}
				
					// creates the library directories
					string sDir;
					string sSubDir;
					// Builds Components, then Packages with LibraryExport and LibraryImport, then
					// Repository. sDir is reused, so it ends as the Repository folder used for the
					// database path.
					sDir = Path.Combine(w.m_sInstallFolderLibraries, "Components");
					if(!Directory.Exists(sDir))
						Directory.CreateDirectory(sDir);
					sDir = Path.Combine(w.m_sInstallFolderLibraries, "Packages");
					if(!Directory.Exists(sDir))
						Directory.CreateDirectory(sDir);
					sSubDir = Path.Combine(sDir, "LibraryExport");
					if(!Directory.Exists(sSubDir))
						Directory.CreateDirectory(sSubDir);
					sSubDir = Path.Combine(sDir, "LibraryImport");
					if(!Directory.Exists(sSubDir))
						Directory.CreateDirectory(sSubDir);
					sDir = Path.Combine(w.m_sInstallFolderLibraries, "Repository");
					if(!Directory.Exists(sDir))
						Directory.CreateDirectory(sDir);
				
					string sMdb;
					sMdb = Path.Combine(sDir, "Repository.mdb");
					// The checkbox choice is recorded only on this non-standalone path.
					w.bInstallSBALibrary = checkBoxInstallSBALib.Checked;

					// An existing repository database is never overwritten. A missing one is
					// copied from the empty template in the data folder next to the config file;
					// if the template is also missing, nothing is copied.
					if(!File.Exists(sMdb))
					{
						sEmptyMdb = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(w.sConfigFilePath),"data\\EmptyRepository.mdb");
						if(File.Exists(sEmptyMdb))
							File.Copy(sEmptyMdb,sMdb,true);
					}

					sKey = "Software\\Talnodor\\CASE";
					sKeyName = "LibraryPath";
					RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine,sKey,sKeyName,w.m_sInstallFolderLibraries); 
				}
			}
			if(w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone)
			{
				// When IsTargetFree is set, the standalone registry value is not written.
				if(!w.cfg.IsTargetFree && w.m_sInstallFolderPrograms != null && w.m_sInstallFolderPrograms.Length > 0)
					RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine,"Software\\Talnodor\\Case\\_Standalone","InstallPath",w.m_sInstallFolderPrograms); 

				// Routing: full standalone goes to features, other standalone to confirm, database
				// update to version management, and all others to the sheet's following page.
				if(w.cfg.standaloneType == _ConfigFile.ConfigFileClass.StandaloneType.full)
				{
					ps.actualPage.m_sWantedPage = w.pdFeatures;
					return true;
				}
				ps.actualPage.m_sWantedPage = w.pdConfirm;
				return true;
			}
			else if(w.cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.databaseupdate)
			{
				ps.actualPage.m_sWantedPage = w.pdVersionManagement;
				return true;
			}
			
			ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
			return true;
		}

		private void OnPathChanged(object sender, System.EventArgs e)
		{
			w.m_sInstallFolderPrograms = textEditorPath.Text;
		}
		/// <summary>
		/// Resolution order: the DestinationRootFolder parameter, then the InstallPath registry
		/// value, then a folder under Program Files. A parameter folder that cannot be created is
		/// logged and skipped. fallbackOnInstallFolder is set only when a parameter was given but a
		/// later source was used. An empty registry value is ignored. Returns empty if the final
		/// folder cannot be created.
		/// </summary>
		private string GetProgramsRootFolder()
		{
			string sInstallFolder="";

			if (Parameters.DestinationRootFolder.Length > 0)
			{
				sInstallFolder = Parameters.DestinationRootFolder;
			}
			if (sInstallFolder.Length > 0)
			{
				try
				{
					if (sInstallFolder.EndsWith("\\"))
						sInstallFolder = sInstallFolder.Substring(0, sInstallFolder.Length - 1);

					if (!Directory.Exists(sInstallFolder))
						Directory.CreateDirectory(sInstallFolder);
					return sInstallFolder;

				}
				catch (Exception e)
				{
					w.Log(string.Format("Destination path '{0}' cannot be created: {1}", sInstallFolder, e.Message));
					sInstallFolder = "";
				}
			}
			if (sInstallFolder.Length <= 0)
			{
				try
				{
					string sKey = "Software\\Talnodor\\CASE";
					string sValue;
					string sKeyName = "InstallPath";
					if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, sKeyName, out sValue))
					{
						if(sValue.Length > 0)
							sInstallFolder = sValue;
					}
				}
				catch
				{
					sInstallFolder = "";
				}
			}
			if (sInstallFolder == "")
			{
				sInstallFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Talnodor";
			}
			try
			{
				if (sInstallFolder.EndsWith("\\"))
					sInstallFolder = sInstallFolder.Substring(0, sInstallFolder.Length - 1);

				if (!Directory.Exists(sInstallFolder))
					Directory.CreateDirectory(sInstallFolder);
				if (Parameters.DestinationRootFolder.Length > 0)
					w.fallbackCondition = Wrapper.FallbackCondition.fallbackOnInstallFolder;

			}
			catch (Exception e)
			{
				w.Log(string.Format("Destination path fallback '{0}' cannot be created: {1}", sInstallFolder, e.Message));
				sInstallFolder = "";
			}
			return sInstallFolder;
		}
		/// <summary>
		/// Uses the LibraryDestinationRootFolder parameter, or the defaults below when it is empty,
		/// and creates the folder. If that fails on the parameter's own folder, it retries with the
		/// parameter ignored and sets fallbackOnLibraryFolder. Any other failure returns empty.
		/// </summary>
		private string GetLibraryRootFolder()
		{
			string sLibFolder;
			sLibFolder = Parameters.LibraryDestinationRootFolder;
			sLibFolder = GetLibraryRootFolderIntern(sLibFolder);
			try
			{
				if (!Directory.Exists(sLibFolder))
					Directory.CreateDirectory(sLibFolder);
				return sLibFolder;
			}
			catch (Exception e)
			{
				w.Log("Library path cannot be created: " + e.Message);
			}
			if (sLibFolder == Parameters.LibraryDestinationRootFolder)
			{
				sLibFolder = GetLibraryRootFolderIntern("");
				try
				{
					if (!Directory.Exists(sLibFolder))
						Directory.CreateDirectory(sLibFolder);
					w.fallbackCondition = Wrapper.FallbackCondition.fallbackOnLibraryFolder;
					return sLibFolder;
				}
				catch (Exception e)
				{
					w.Log("Fallback library path cannot be created: " + e.Message);
				}
			}
			return "";
		}
		/// <summary>
		/// Order: the given value, then the LibraryPath registry value, then the config default,
		/// then a fixed folder on D: if the system info lists a D:\ drive, else on C:. A registry
		/// read error counts as no value.
		/// </summary>
		private string GetLibraryRootFolderIntern(string s = "")
		{
			if (string.IsNullOrEmpty(s))
			{
				string sKey = "Software\\Talnodor\\CASE";
				string sValue;
				string sKeyName = "LibraryPath";

				try
				{
					if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, sKeyName, out sValue))
					{
						s = sValue;
					}
				}
				catch (Exception)
				{
					s = "";
				}
			}
			if(string.IsNullOrEmpty(s))
			{
				s =  w.cfg.m_sDefaultLibPath;
				if(string.IsNullOrEmpty(s))
				{
					if(w.commonInfo.systemInfoClass.allDriveInfo.Contains("D:\\"))
						s = "D:\\CASE-Suite-Libraries";
					else
						s = "C:\\CASE-Suite-Libraries";
				}
			}
			return s;
		}
		/// <summary>
		/// Creates a new dialog on each click. The chosen path updates the shared wrapper field at
		/// once, but OnPageLeave re-reads the text box anyway.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			if(DialogResult.OK == folderBrowserDialog1.ShowDialog())
			{
				w.m_sInstallFolderPrograms = folderBrowserDialog1.SelectedPath;
				textEditorPath.Text = w.m_sInstallFolderPrograms;
			}
		}

		private void buttonBrowseLib_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			if(DialogResult.OK == folderBrowserDialog1.ShowDialog())
			{
				w.m_sInstallFolderLibraries = folderBrowserDialog1.SelectedPath;
				textBoxPathLib.Text = w.m_sInstallFolderLibraries;
			}
		}
	}
}
