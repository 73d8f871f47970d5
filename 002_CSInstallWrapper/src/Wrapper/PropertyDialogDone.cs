/*
 * Finishes an installation run as the last wizard page: on activation it reports the outcome, and
 * after activation it does the post-install setup for each queued install task. That setup grants
 * access rights on folders, files and registry keys, adds firewall rules through netsh, restarts
 * IIS, registers ASP.NET, writes trusted-location registry keys, copies driver and licence files,
 * and imports libraries by reflection from an external assembly. All steps read and update the
 * shared Wrapper object (configuration, task lists, error condition, reboot flags) and drive the
 * buttons of the shared PropertySheet. The sheet is expected to call OnPageActivate, then
 * OnAfterActivation, then OnPageLeave. Next is disabled while the post-install work runs and is
 * enabled again at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using _ConfigFile;
using _HelperDll;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Wizard page whose controls sit inside the inherited panelDialogs; most of its work runs in
	/// OnAfterActivation, and its reboot checkbox is read back in OnPageLeave.
	/// </summary>
	public class PropertyDialogDone : PropertyPageEmpty {
		/// <summary>
		/// Set once in the constructor; the page reads configuration, task lists and flags from it,
		/// writes its messages through its Log method and sets its errorCondition when library
		/// import fails.
		/// </summary>
		private Wrapper w;
		/// <summary>
		/// Copied from w.ps at construction, so the wrapper's sheet must exist before this page is
		/// created; a later change to w.ps is not seen here.
		/// </summary>
		public PropertySheet ps;
        private Label labelSuccess;
        private CheckBox checkBoxNoRestart;
        private Label labelReboot;
        private Label labelThanks;

		/// <summary>
		/// Name and wrapper are stored before InitializeComponent, which only builds the controls
		/// and does not touch either of them.
		/// </summary>
		public PropertyDialogDone(string sName,Wrapper w) {
			this.w = w;
			m_sName = sName;
			ps = w.ps;

			InitializeComponent();
		}

        /// <summary>
        /// Designer layout code: every text, position and size comes from the resource file through
        /// ApplyResources, so each run resets the labels to their resource texts in the current UI
        /// culture.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogDone));
            this.labelSuccess = new System.Windows.Forms.Label();
            this.labelThanks = new System.Windows.Forms.Label();
            this.labelReboot = new System.Windows.Forms.Label();
            this.checkBoxNoRestart = new System.Windows.Forms.CheckBox();
            this.panelDialogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDialogs
            // 
            resources.ApplyResources(this.panelDialogs, "panelDialogs");
            this.panelDialogs.Controls.Add(this.checkBoxNoRestart);
            this.panelDialogs.Controls.Add(this.labelReboot);
            this.panelDialogs.Controls.Add(this.labelThanks);
            this.panelDialogs.Controls.Add(this.labelSuccess);
            // 
            // labelSuccess
            // 
            this.labelSuccess.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelSuccess, "labelSuccess");
            this.labelSuccess.Name = "labelSuccess";
            // 
            // labelThanks
            // 
            this.labelThanks.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelThanks, "labelThanks");
            this.labelThanks.Name = "labelThanks";
            // 
            // labelReboot
            // 
            this.labelReboot.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelReboot, "labelReboot");
            this.labelReboot.Name = "labelReboot";
            // 
            // checkBoxNoRestart
            // 
            resources.ApplyResources(this.checkBoxNoRestart, "checkBoxNoRestart");
            this.checkBoxNoRestart.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxNoRestart.Name = "checkBoxNoRestart";
            this.checkBoxNoRestart.UseVisualStyleBackColor = false;
            // 
            // PropertyDialogDone
            // 
            this.Name = "PropertyDialogDone";
            resources.ApplyResources(this, "$this");
            this.panelDialogs.ResumeLayout(false);
            this.panelDialogs.PerformLayout();
            this.ResumeLayout(false);

        }
		#region Language change support

		/// <summary>
		/// Rebuilds the page for a new UI culture: the panel is cleared and the designer code runs
		/// again, which also resets the label texts set by OnPageActivate, so the page must be
		/// activated again to show its result texts.
		/// </summary>
		public override void SetUICulture() {
			ClearControls(panelDialogs);
			InitializeComponent();

			// set background image
			string sPath="";

			// The banner is taken from a data folder beside the configuration file; for a
			// configuration at D:\setup\setup.cfg and a banner named b.jpg the path becomes
			// D:\setup\data\b.jpg.
			sPath = Path.GetDirectoryName(w.sConfigFilePath);
			sPath = Path.Combine(sPath,"data");
			sPath = Path.Combine(sPath,w.cfg.sBanner);

			panelDialogs.BackgroundImageLayout = ImageLayout.Stretch;
			// The previous image is disposed before it is replaced, because an image loaded with
			// Image.FromFile keeps its file open until it is disposed.
			if (panelDialogs.BackgroundImage != null)
				panelDialogs.BackgroundImage.Dispose();
			// Image.FromFile throws if the banner file is missing or unreadable; nothing in this
			// method catches that.
			panelDialogs.BackgroundImage = System.Drawing.Image.FromFile(sPath);
		}
		#endregion


		/// <summary>
		/// Sets the result texts each time the page is shown: a cancel text for the three
		/// cancel-like error conditions, otherwise an error summary when install errors were
		/// counted, then always the thanks text and, if needed, the reboot controls.
		/// </summary>
		public override bool OnPageActivate() {
			// Only the finish button is shown, and the Next button is retitled so that it acts as
			// the close button.
			ps.ShowButtons(PropertySheet.PSWIZB_FINISH);
			ps.buttonNext.Text = WrapperTexts.IDS_TEXT_CLOSE;

			// These three error conditions are treated as a cancelled run; the same three
			// conditions stop the post-install work early in OnAfterActivation.
			if(w.errorCondition==Wrapper.ErrorCondition.changeCD || w.errorCondition==Wrapper.ErrorCondition.userDuringInstall  || w.errorCondition==Wrapper.ErrorCondition.launchCondition ) {
				labelSuccess.Text = WrapperTexts.IDS_CANCEL_DEFINITIVE;
            } else {
                // The error text needs about three lines, so the success label grows and the
                // thanks label moves down. For a label height of 20, nAddHeight is 40, the new
                // height is 3*20+10 = 70, and the thanks label moves down 40 pixels.
                if (w.nErrorsInstall > 0) {
                    labelSuccess.Top -= 4;
                    // The log folder inserted into the error text is a fixed path.
                    string s = string.Format(WrapperTexts.IDS_INSTALL_ERRORS_DETECTED, @"c:\Temp\instlogs");

                    // When both the installation type and the standalone type are SQLInstance,
                    // only the first sentence is kept. For "Errors found. See the logs" nPos is 12
                    // and the text becomes "Errors found."; with no ". " or a ". " at index 0 the
                    // text stays as it is.
                    if (w.cfg.installationType == ConfigFileClass.InstallationType.SQLInstance && w.cfg.standaloneType == ConfigFileClass.StandaloneType.SQLInstance) {
                        int nPos = s.IndexOf(". ");
                        if (nPos > 0) {
                            s = s.Substring(0, nPos+1);
                        }
                    }

                    labelSuccess.Text = s;

                    int nAddHeight = 2 * labelSuccess.Height;

                    labelSuccess.Height = 3 * labelSuccess.Height + 10;

                    labelThanks.Location = new System.Drawing.Point(labelThanks.Location.X, labelThanks.Location.Y + nAddHeight);
                }
            }

			// The installation title from the configuration goes into the thanks text.
			labelThanks.Text = string.Format(WrapperTexts.IDS_LABEL_THANKS, w.cfg.sInstallationTitle);

			// The reboot label and checkbox stay hidden unless a delayed reboot is needed;
			// OnPageLeave reads the checkbox only in that same case.
			if(w.needsDelayedReboot) {
				labelReboot.Visible = true;
				checkBoxNoRestart.Visible = true;
			}
			return true;
		}

        /// <summary>
        /// Adds an inbound TCP rule for one fixed local port. The command first asks netsh to show
        /// a rule of that name and adds it only when the show fails (errorlevel 1), so running the
        /// installer again does not create a second rule of the same name.
        /// </summary>
        private void AddBootStrappEYRT30FirewallRules() {
            try {

                // The same rule name is used by the show and the add command, which is what makes
                // the existence check match the added rule.
                string sEscapedRuleName = "BootStrappEYRT30";

                string sCommand = string.Format("netsh advfirewall firewall show rule name=\"{0}\" dir=in > nul & if errorlevel 1 (netsh advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=TCP localport=47808)", sEscapedRuleName);

                Process p = new Process();

                p.StartInfo.FileName = "cmd.exe";
                // "/c" makes cmd run the combined command and then exit, so WaitForExit below
                // returns once netsh has finished.
                p.StartInfo.Arguments = "/c " + sCommand;
                // Without shell execute and with CreateNoWindow, the console window of cmd and
                // netsh stays hidden.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;

                try {
                    // Major version 6 and above covers the releases named in the comment and their
                    // successors; the verb is only set there.
                    if (Environment.OSVersion.Version.Major >= 6) {
                        p.StartInfo.Verb = "runas"; // Vista, Windows7 etc.
                    }
                } catch (Exception e) {
                    if (e != null) {
                        w.Log("Runas exception " + ((e.Message == null) ? "" : e.Message));
                    }
                }


                // A false return means no new process was started; the rule is then not added and
                // only a log entry is left.
                if (!p.Start()) {
                    w.Log("Cannot add BootStrapp EYRT30 firewall in rules: error starting netsh process.");
                    return;
                }

                // Blocks until cmd exits, so the firewall steps run one after another; the exit
                // code is not read.
                p.WaitForExit();
                p.Dispose();

                w.Log(string.Format("Processed firewall rule: {0}", sCommand));


            } catch (Exception e) {
                // Any failure is logged and swallowed, so the install-task loop in
                // OnAfterActivation goes on with its other steps.
                w.Log("Cannot add BootStrapp EYRT30 firewall rules: " + e.Message);
            }
        }
        /// <summary>
        /// Adds inbound and outbound program rules for a service executable. The executable is
        /// found under the install path stored in a per-version registry key, else at one fixed
        /// fallback path; if neither file exists, the method returns without a rule or a log entry.
        /// </summary>
        private void AddBACnetStackServiceFirewallRules() {
            try {

                string sPath = "";

                // The using statement's body is the if below, so the key is closed after the
                // lookup; OpenSubKey returns null when the key is missing, which leaves sPath
                // empty.
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE-Tools\BACnetSC-ICT\" + w.cfg.sPackageVersion))

                if (rk != null) {
                    object objValue = rk.GetValue("InstallPath");
                    if (objValue != null) {
                        string sBaseFolder = objValue.ToString();
                        if (sBaseFolder != null && sBaseFolder.Length > 0) {

                            // For an InstallPath of D:\Tools the program path becomes
                            // D:\Tools\Service\Daemons\bacnet_server.exe; it is kept only if that
                            // file exists.
                            sPath = Path.Combine(sBaseFolder, @"Service\Daemons\bacnet_server.exe");
                            if (!File.Exists(sPath)) {
                                sPath = "";
                            }
                        }
                    }
                }


                // The fixed fallback path is checked only when the registry gave no existing file.
                if (sPath.Length <= 0) {

                    sPath = @"C:\Program Files (x86)\Sauter\CASE-Tools\BACnetSC-ICT\5.3\Service\Daemons\bacnet_server.exe";
                    if (!File.Exists(sPath)) {
                        sPath = "";
                    }

                }

                // With no executable found, no rule is written at all.
                if (sPath.Length <= 0) {
                    return;
                }

                // the path is pasted into the command line, so it must not break out of its quotes
                if (sPath.IndexOfAny(new char[] { '"', '%' }) >= 0) {
                    // A percent sign in the path could also be expanded by cmd as an environment
                    // variable, so it is rejected along with the quote.
                    w.Log("Cannot add BACnet stack service firewall rules: invalid program path " + sPath);
                    return;
                }

                string sEscapedRuleName = "bacnet_server";

                // The program path goes into {1} inside quotes, so paths with spaces stay one
                // argument to netsh.
                string sCommand = string.Format("netsh advfirewall firewall show rule name=\"{0}\" dir=in > nul & if errorlevel 1 (netsh advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes)", sEscapedRuleName, sPath);

                Process p = new Process();

                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.Arguments = "/c " + sCommand;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;

                try {
                    if (Environment.OSVersion.Version.Major >= 6) {
                        p.StartInfo.Verb = "runas"; // Vista, Windows7 etc.
                    }
                } catch (Exception e) {
                    if (e != null) {
                        w.Log("Runas exception " + ((e.Message == null) ? "" : e.Message));
                    }
                }


                if (!p.Start()) {
                    w.Log("Cannot add BACnet stack service firewall in rules: error starting netsh process.");
                    return;
                }

                p.WaitForExit();
                p.Dispose();

                w.Log(string.Format("Processed firewall rule: {0}", sCommand));


                // Same check-then-add command for the outbound direction, run in a new process
                // object because the first one has been disposed.
                sCommand = string.Format("netsh advfirewall firewall show rule name=\"{0}\" dir=out > nul & if errorlevel 1 (netsh advfirewall firewall add rule name=\"{0}\" dir=out action=allow program=\"{1}\" enable=yes)", sEscapedRuleName, sPath);

                p = new Process();

                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.Arguments = "/c " + sCommand;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;

                try {
                    if (Environment.OSVersion.Version.Major >= 6) {
                        p.StartInfo.Verb = "runas"; // Vista, Windows7 etc.
                    }
                } catch (Exception e) {
                    if (e != null) {
                        w.Log("Runas exception " + ((e.Message == null) ? "" : e.Message));
                    }
                }


                // If this start fails, the inbound rule from above is already in place and only
                // the outbound rule is missing.
                if (!p.Start()) {
                    w.Log("Cannot add BACnet stack service firewall out rules: error starting netsh process.");
                    return;
                }

                p.WaitForExit();
                p.Dispose();

                w.Log(string.Format("Processed firewall rule: {0}", sCommand));


            } catch (Exception e) {
                w.Log("Cannot add BACnet stack service firewall rules: " + e.Message);
            }
        }


		/// <summary>
		/// Launches IISReset with /RESTART and returns once the process has started, without
		/// waiting for it; true means started, not finished, and OnAfterActivation ignores the
		/// result.
		/// </summary>
		private bool RestartIIS() {
			try {
				Process pro = new Process();
				pro.StartInfo.CreateNoWindow = true;
				pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

				pro.StartInfo.FileName = "IISReset";
				pro.StartInfo.Arguments = "/RESTART";

				// Changes the current directory of the whole process, which stays in effect for
				// every later relative path until it is set again.
				System.Environment.CurrentDirectory = Application.StartupPath;

				try {
                    if (Environment.OSVersion.Version.Major >= 6) {
                        pro.StartInfo.Verb = "runas"; // Vista, Windows7 etc.
                    }
                }  catch (Exception e) {
                    if (e != null) {
                        w.Log("IISReset exception " + ((e.Message == null) ? "" : e.Message));
                    }
				}

                // The arguments and the program name are logged before the start, so the log shows
                // what was tried even if Start throws.
                w.Log("Command line: " + pro.StartInfo.Arguments);
				w.Log("Starting process: " + pro.StartInfo.FileName);

                if (!pro.Start()) {
                    w.Log("Process not started.");
                    return false;
				}
				
                w.Log("Process started.");
                // Dispose only releases the process handle; IISReset keeps running after this
                // method returns.
                pro.Dispose();
                return true;

			}  catch (Exception e) {
				w.Log("Cannot restart IIS "+ e.Message);
				return false;
			}
		}
		/// <summary>
		/// Grants full control to the built-in users group and then to authenticated users. Both
		/// calls run before the &amp;&amp; is evaluated, so a failure of the first grant does not
		/// skip the second; the result is true only when both succeed.
		/// </summary>
		private bool SetFolderRights(string sFolder) {

			w.Log("Setting folder rights for " + sFolder);

			bool BusersOK = AddFullControlRightsToFolder(sFolder);

			bool AuthenticatedUsersOK = AddFullControlRightsToFolderForAuthenticatedUsers(sFolder);

			w.Log("Setting folder rights finished.");

			return BusersOK && AuthenticatedUsersOK;

		}
		/// <summary>
		/// Starts a program hidden, waits for it to exit and returns true; any exception, including
		/// a missing working folder, is logged and gives false.
		/// </summary>
		private bool StartProgram(string sFile, string sFolder, string sCmdLine) {

			try {
				Process pro = new Process();
				pro.StartInfo.CreateNoWindow = true;
				pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

				// parms
				pro.StartInfo.FileName = sFile;
				pro.StartInfo.Arguments = sCmdLine;

				// This sets the working folder of the whole process and leaves it there; setting a
				// missing folder throws and ends in the catch below with false.
				System.Environment.CurrentDirectory = sFolder;

				try {
                    if (Environment.OSVersion.Version.Major >= 6) {
                        pro.StartInfo.Verb = "runas"; // Vista, Windows7 etc.
                    }
                }  catch (Exception e) {
                    if (e != null) {
                        w.Log("Runas exception " + ((e.Message == null) ? "" : e.Message));
                    }
				}

				w.Log("Starting process: " + sFile);
                w.Log("Command line: " + pro.StartInfo.Arguments);

				if(!pro.Start()) {
					w.Log("Process NOT started.");
					return false;
				}
				w.Log("Process started, wait for exit.");
				pro.WaitForExit();
				pro.Dispose();
				w.Log("Process finished.");
				return true;
			}  catch (Exception e) {
				w.Log("Cannot start program " + sFile + " " + e.Message);
				return false;
			}
		}
		/// <summary>
		/// Runs the post-install work while the page is shown. In order: common data folder rights,
		/// registry key rights, ASP.NET registration, per-task setup, then, only if there were
		/// install tasks, translations, licence copy, library import and the final wrapper checks.
		/// Every step logs and swallows its own failure.
		/// </summary>
		public override bool OnAfterActivation() {
			// during here NO activation of any other page!
			try {
				// Next is disabled so the user cannot leave while the work below is running; it is
				// enabled again before each return.
				ps.buttonNext.Enabled = false;
			}  catch {
			}

			try {
				// set access rights for the company folder
				// set write access for user group
				try {
                    // Only a standalone installation gets the common application data subfolder,
                    // which is created if missing before the rights are set.
                    if (w.cfg.installationType == ConfigFileClass.InstallationType.standalone) {
                        string sFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        // A null, empty or missing common application data folder skips this step
                        // without a log entry.
                        if (sFolder != null && sFolder.Length > 0 && Directory.Exists(sFolder)) {
                            sFolder = Path.Combine(sFolder, "Talnodor");

                            if (!Directory.Exists(sFolder)) {
                                Directory.CreateDirectory(sFolder);
                            }

                            // The folder is checked again after CreateDirectory, so a failed
                            // creation is logged instead of being passed to SetFolderRights.
                            if (Directory.Exists(sFolder)) {
                                if (!SetFolderRights(sFolder)) {
                                    w.Log("Cannot set access rights to  common application data directory " + sFolder);
                                }
                            } else {
                                w.Log("Cannot create common application data directory " + sFolder);
                            }
                        }

                    }
                } catch (Exception e) {
                    w.Log("Cannot set access rights to common application data directory. " + e.Message);
                }

                try {
                    // OpenSubKey returns null when the key does not exist, so a missing key
                    // surfaces here as an exception and is logged.
                    AddFullRightsToCASERegistryKey();
                } catch (Exception e) {
                    w.Log(@"Cannot set access rights to Software\Talnodor\CASE registry key. " + e.Message);
                }

                // ASP.NET 4 registration if necessary
                try {
                    if (w.cfg.installationType == ConfigFileClass.InstallationType.standalone) {
                        // Trace for a 32-bit process:
                        // C:\Windows\Microsoft.NET\Framework\v2.0.50727\ is trimmed, its parent
                        // C:\Windows\Microsoft.NET\Framework ends with FRAMEWORK, and "64" gives
                        // Framework64\v4.0.30319. In a 64-bit process the parent already ends in
                        // Framework64, so nothing is run.
                        string sFrameworkFolder = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
                        char[] charsToTrim = { '\\', '/' };
                        // The trailing separator must go first, because Path.GetDirectoryName of a
                        // path ending in a separator returns that same folder instead of its
                        // parent.
                        sFrameworkFolder = sFrameworkFolder.TrimEnd(charsToTrim);
                        w.Log("Checking .NET Framework registration " + sFrameworkFolder);

                        sFrameworkFolder = Path.GetDirectoryName(sFrameworkFolder);

                        // only for 64 bit OS
                        if (sFrameworkFolder.ToUpper().EndsWith("FRAMEWORK")) {
                            sFrameworkFolder += "64";

                            string sFolder = Path.Combine(sFrameworkFolder, "v4.0.30319");

                            if (Directory.Exists(sFolder)) {

                                string sFile = Path.Combine(sFolder, "aspnet_regiis.exe");

                                // The tool is run from its own folder and waited for; its result
                                // is not checked.
                                StartProgram(sFile, sFolder, "/iru");

                            }

                        }

                        w.Log("Finish checking .NET Framework registration");
                    }
                }  catch (Exception e) {
                    w.Log("Cannot register .NET Framework 4 " + e.Message);
				}

                // Counted here and used after the loop: the later steps run only when at least one
                // install task exists.
                int nInstallables = 0;
                int nUninstallables = 0;

                // Each task has its own try block, so an exception in one task is logged and the
                // loop goes on with the next task.
                foreach (InstallableObject io in w.installTasks) {
                    if (io != null) {
                        nInstallables++;

                        try {
                            // A prefix match on the internal name comes before the registry-name
                            // switch; such a task gets only the firewall rules, and continue skips
                            // the switch.
                            if (io.sInternalName.StartsWith("BACnetStackService")) {
                                AddBACnetStackServiceFirewallRules();

                                AddBootStrappEYRT30FirewallRules();
                                continue;
                            }

                            // Tasks are dispatched by registry name; names not listed below get no
                            // extra setup.
                            switch (io.sRegistryName) {
                                case "CASE-Sun":
                                    RestartIIS();
                                    break;
                                case "CASE-HWC":
                                case "CASE-Suite":
                                case "CASE-Offer":
                                case "novaNet292":
                                case "CASE-Builder": {
                                        string sFolder = "";

                                        // Tool packages live in a subfolder of the programs root,
                                        // all others directly in the programs root.
                                        if (io.isTool) {
                                            sFolder = Path.Combine(w.m_sInstallFolderPrograms, "CASE-Tools");
                                        } else {
                                            sFolder = w.m_sInstallFolderPrograms;
                                        }

                                        // The %root% marker is removed before combining, so an
                                        // install path of %root%X points to X under the folder
                                        // chosen above.
                                        sFolder = Path.Combine(sFolder, io.sInstallPath.Replace("%root%", ""));

                                        if (Directory.Exists(sFolder)) {
                                            SetFolderRights(sFolder);
                                        }

                                        // This entry also needs read rights on the VBA folder, the
                                        // security setting and trusted-location keys; each step
                                        // has its own try, so one failure does not skip the
                                        // others.
                                        if (io.sRegistryName == "CASE-Builder") {
                                            try {
                                                w.Log("Setting read rights to VBE6 folder.");
                                                AddReadRightsToVBE6Folder();
                                                w.Log("Setting read rights to VBE6 folder finished.");
                                            } catch (Exception e) {
                                                w.Log("Cannot set access rights to VB6 dll file. " + e.Message);
                                            }

                                            try {
                                                w.Log("Adjusting MS Office access security.");
                                                AdjustMSOfficeAccessSecurity();
                                                w.Log("Adjusting MS Office access security finished.");
                                            } catch (Exception e) {
                                                w.Log("Cannot adjust MS Office access security. " + e.Message);
                                            }
                                            
                                            try {
                                                string skey = @"Software\Microsoft\Office\14.0\Access\Security\Trusted Locations";
                                                // The subkey name ends with the last segment of the
                                                // install path, so a path ending in \X gives
                                                // CASEBuilderLocationX.
                                                string sSubKey = "CASEBuilderLocation" + Path.GetFileName(io.sInstallPath);
                                                

                                                string keyname = skey + @"\" + sSubKey;


                                                // The parent key must already exist; the child key
                                                // is created only when the parent was found and the
                                                // child was not.
                                                using (Microsoft.Win32.RegistryKey rkParent = _HelperDll.RegistryFunctions.GetRegKey(_HelperDll.RegistryFunctions.Regkind.LocalMachine, skey, true))
                                                if (rkParent != null) {
                                                    using (Microsoft.Win32.RegistryKey rk = _HelperDll.RegistryFunctions.GetRegKey(_HelperDll.RegistryFunctions.Regkind.LocalMachine, keyname, true))
                                                    if (rk == null) {
                                                        // CreateSubKey returns the new key; it is closed at
                                                        // once because only its existence is needed before
                                                        // the value is written.
                                                        rkParent.CreateSubKey(sSubKey).Close();
                                                    }
                                                }
                                                // The trusted path written here is the install
                                                // folder worked out above for this task.
                                                _HelperDll.RegistryFunctions.SetRegVal(_HelperDll.RegistryFunctions.Regkind.LocalMachine, keyname, "Path", sFolder);
                                            } catch (Exception e) {
                                                w.Log("Cannot add CASE-Builder path to trusted locations for Office 14.0. " + e.Message);
                                            }

                                            // The same trusted-location entry is written under the
                                            // 16.0 key, independently of whether the 14.0 step
                                            // worked.
                                            try {
                                                string skey = @"Software\Microsoft\Office\16.0\Access\Security\Trusted Locations";
                                                string sSubKey = "CASEBuilderLocation" + Path.GetFileName(io.sInstallPath);


                                                string keyname = skey + @"\" + sSubKey;


                                                using (Microsoft.Win32.RegistryKey rkParent = _HelperDll.RegistryFunctions.GetRegKey(_HelperDll.RegistryFunctions.Regkind.LocalMachine, skey, true))
                                                if (rkParent != null) {
                                                    using (Microsoft.Win32.RegistryKey rk = _HelperDll.RegistryFunctions.GetRegKey(_HelperDll.RegistryFunctions.Regkind.LocalMachine, keyname, true))
                                                    if (rk == null) {
                                                        rkParent.CreateSubKey(sSubKey).Close();
                                                    }
                                                }
                                                _HelperDll.RegistryFunctions.SetRegVal(_HelperDll.RegistryFunctions.Regkind.LocalMachine, keyname, "Path", sFolder);
                                            } catch (Exception e) {
                                                w.Log("Cannot add CASE-Builder path to trusted locations for Office 16.0. " + e.Message);
                                            }
                                        }

                                        // This entry needs extra rights on a type library registry
                                        // key.
                                        if (io.sRegistryName == "CASE-Offer") {

                                            try {
                                                AddFullRightsToRegistryKey();
                                            } catch (Exception e) {
                                                w.Log("Cannot set access rights to  Access Object Library registry key. " + e.Message);
                                            }
                                        }

                                        // This entry also needs rights on a License folder under
                                        // the programs root and on an SUpdate folder and its Log
                                        // subfolder.
                                        if (io.sRegistryName == "CASE-Suite") {
                                            // License folder must have access rights
                                            try {
                                                // sFolder is reused here; the install folder from
                                                // above is not needed any more in this case.
                                                sFolder = Path.Combine(w.m_sInstallFolderPrograms, "License");
                                                if (!Directory.Exists(sFolder)) {
                                                    Directory.CreateDirectory(sFolder);
                                                }

                                                SetFolderRights(sFolder);

                                                // SUpdate log folder should have write rights
                                                sFolder = w.m_sInstallFolderPrograms;
                                                sFolder = Path.Combine(sFolder, io.sInstallPath.Replace("%root%", ""));

                                                sFolder = Path.Combine(sFolder, "SUpdate");

                                                // The Log subfolder is created and granted rights
                                                // only when the SUpdate folder exists.
                                                if (Directory.Exists(sFolder)) {
                                                    SetFolderRights(sFolder);

                                                    sFolder = Path.Combine(sFolder, "Log");

                                                    if (!Directory.Exists(sFolder)) {
                                                        Directory.CreateDirectory(sFolder);
                                                    }


                                                    SetFolderRights(sFolder);
                                                }
                                            } catch (Exception e) {
                                                w.Log("Cannot set folder rights for CASE Suite. " + e.Message);
                                            }


                                        }

                                        break;
                                    }
                                // These entries get folder rights, a copy of the driver folder
                                // and, for one of them, rights on its program data tree.
                                case "CASE-VAV":
                                case "CASE-Sensors":
                                case "CASE-Components": {
                                        string sFolder = "";

                                        if (io.isTool) {
                                            sFolder = Path.Combine(w.m_sInstallFolderPrograms, "CASE-Tools");
                                        } else {
                                            sFolder = w.m_sInstallFolderPrograms;
                                        }

                                        sFolder = Path.Combine(sFolder, io.sInstallPath.Replace("%root%", ""));

                                        if (Directory.Exists(sFolder)) {
                                            SetFolderRights(sFolder);
                                        }

                                        // copy RS485USB-Driver manually
                                        string sOrigPath = "";
                                        string sDestPath = "";
                                        try {
                                            if (io.isTool) {
                                                sFolder = Path.Combine(w.m_sInstallFolderPrograms, "CASE-Tools");
                                            } else {
                                                sFolder = w.m_sInstallFolderPrograms;
                                            }

                                            sFolder = Path.Combine(sFolder, io.sInstallPath.Replace("%root%", ""));
                                            if (Directory.Exists(sFolder)) {

                                                // The driver folder is copied only when it exists in
                                                // the source folder held by the wrapper and the
                                                // task's install folder exists; the destination is
                                                // created first.
                                                sOrigPath = Path.Combine(w.sCaseSuiteFolder, "RS485USB-Driver");

                                                if (Directory.Exists(sOrigPath)) {
                                                    sDestPath = Path.Combine(sFolder, "RS485USB-Driver");

                                                    if (!Directory.Exists(sDestPath)) {
                                                        Directory.CreateDirectory(sDestPath);
                                                    }

                                                    w.CopyDirectory(null, sOrigPath, sDestPath, true);

                                                }
                                            }

                                        } catch (Exception e) {
                                            w.Log("Cannot copy  RS485USB-Driver from " + sOrigPath + " into " + sDestPath + ". " + e.Message);
                                        }

                                        // for CASE Components, the ProgramData directory should have access rights
                                        if (io.sRegistryName == "CASE-Components") {
                                            try {
                                                sFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                                                sFolder = Path.Combine(sFolder, "Talnodor");
                                                if (!Directory.Exists(sFolder)) {
                                                    continue;
                                                }

                                                AddFullControlRightsToFolder(sFolder);


                                                sFolder = Path.Combine(sFolder, "CASE-Components");
                                                if (!Directory.Exists(sFolder)) {
                                                    continue;
                                                }

                                                AddFullControlRightsToFolder(sFolder);


                                                // deduce the installable package path
                                                int nFind = io.sInstallPath.LastIndexOf(@"\");
                                                if (nFind > 0) {
                                                    sFolder = Path.Combine(sFolder, io.sInstallPath.Substring(nFind + 1));
                                                    if (!Directory.Exists(sFolder)) {
                                                        continue;
                                                    }

                                                    AddFullControlRightsToFolder(sFolder);


                                                    sFolder = Path.Combine(sFolder, "database");
                                                    if (!Directory.Exists(sFolder)) {
                                                        continue;
                                                    }

                                                    AddFullControlRightsToFolder(sFolder);


                                                    sFolder = Path.Combine(sFolder, "CaseDB.sdf");
                                                    if (!File.Exists(sFolder)) {
                                                        continue;
                                                    }

                                                    // The database file gets its own file rule in
                                                    // addition to the rights on its folder.
                                                    AddFullControlRightsToFile(sFolder);
                                                }


                                            } catch (Exception e) {
                                                w.Log("Cannot set access rights to CASE-Components data directory. " + e.Message);
                                            }
                                        }


                                        break;
                                    }
                                // The macro folder comes from the wrapper's common info; a null,
                                // empty or missing folder is skipped.
                                case "CASE-Corel": {

                                        string sFolder = w.commonInfo.corelDrawInfoClass.sMacroDir;
                                        if (sFolder != null && sFolder.Length > 0 && Directory.Exists(sFolder)) {
                                            SetFolderRights(sFolder);
                                        }

                                        break;
                                    }
                            }
                        }  catch (Exception e) {
                            // The log entry names the task whose setup failed; the loop then goes
                            // on.
                            w.Log("Cannot finish the setup of " + io.sInternalName + ". " + e.Message);
						}
					}
				}

				// Uninstall tasks are only counted here.
				foreach(InstallableObject io in w.uninstallTasks) {
					if(io!=null) {
						nUninstallables++;
					}
				}

				// Without any install task, everything below is skipped and the page goes straight
				// to enabling Next again.
				if(nInstallables>0) {

					w.ApplyCS52Patch1();


					// For the three cancel-like conditions the remaining steps are skipped; Next
					// is enabled here because the common code at the end of the method is not
					// reached on this return.
					if(w.errorCondition==Wrapper.ErrorCondition.changeCD || w.errorCondition==Wrapper.ErrorCondition.userDuringInstall  || w.errorCondition==Wrapper.ErrorCondition.launchCondition ) {
						try {
							ps.buttonNext.Enabled = true;
						} catch {
						}
						return true;
					}

					// An SQLInstance installation also stops here, with Next enabled, before
					// translations, licences and library import.
					if(w.cfg.installationType==ConfigFileClass.InstallationType.SQLInstance) {
						try {
							ps.buttonNext.Enabled = true;
						} catch {
						}
						return true;
					}

#region CopyNationalTranslations

					w.CopyNationalTranslations();
#endregion


					// Copy CASE-Suite Licences to CASE-Suite4 
					try {
						// Copies the top-level files of the old data folder into the new one;
						// files that already exist in the new folder are kept, not overwritten.
						string sFolder = Path.Combine(w.m_sInstallFolderPrograms, "CASE-Suite\\Data");
				
						if (Directory.Exists(sFolder)) {
							string[] sFiles = Directory.GetFiles(sFolder);

							if (sFiles != null && sFiles.Length > 0) {
								string sSuite4Folder = Path.Combine(w.m_sInstallFolderPrograms, "CASE-Suite4\\Data");

								if (Directory.Exists(sSuite4Folder)) {


									foreach (string sFile in sFiles) {
										string sFileName = Path.GetFileName(sFile);
										string s = Path.Combine(sSuite4Folder, sFileName);
										if (!File.Exists(s)) {
											File.Copy(sFile,s);
										}
									}
								}
							}

						}

					}  catch(Exception e) {
						w.Log(e.Message);
					}

					#region ImportLibraries
					// ImportLibraries
					if (w.bInstallSBALibrary) {

						if(!Parameters.Silent || Parameters.InstallLibraries) {
							w.Log("ImportLibrary selected by the user.");
							// start SLibSynControls.dll to import the shared libraries
							try {
								// The importer assembly is looked for in the first program folder
								// and then in the second.
								string strLibraryImporterAssemblyPath = Path.Combine(w.m_sInstallFolderPrograms, @"CASE-Suite/SLibSynControls.dll");
								if (!File.Exists(strLibraryImporterAssemblyPath)) {
									strLibraryImporterAssemblyPath = Path.Combine(w.m_sInstallFolderPrograms, @"CASE-Suite4/SLibSynControls.dll");
								}

								if (File.Exists(strLibraryImporterAssemblyPath)) {
									w.Log("ImportLibrary dll exists: " + strLibraryImporterAssemblyPath);
									// Defaults: import into the library folder from the standard
									// source folder and show the importer's dialog; the silent
									// parameters below can narrow this to single files.
									string aLibraryTree = w.m_sInstallFolderLibraries;
									bool showLibraryDialog = true;
									string LibSrcPath = Path.Combine(w.sLibraryPath, "CASE-Suite-Libraries");

									List<string> iLibraries = new List<string>();

									if (Parameters.Silent) {
										/*
										 * If 
										 * /Silent /InstallLibraries=[0|1] /LibraryByLanguage=[0|1]  /ShowErrors=[0|1]   /LibrarySource="E:\SBA-DEV-LIB\CASE-Suite-Libraries" /LibraryZipFile="E:\SBA-DEV-LIB\CASE-Suite-Libraries\CASE_GB_2052_3.5.4.1.zip" 
										 * is given, parameters are adjusted as follows
											 * InstallLibraries=0	=> no library imported
											 * InstallLibraries=1	
										 *			LibraryByLanguage=0
										 *				ShowErrors=1
										 *					LibraryZipFile="E:\SBA-DEV-LIB\CASE-Suite-Libraries\CASE_GB_2052_3.5.4.1.zip"  		=> only this file imported
										 *				ShowErrors=0
										 *					LibraryZipFile="E:\SBA-DEV-LIB\CASE-Suite-Libraries\CASE_GB_2052_3.5.4.1.zip" 			=> only this file imported, errors led to rollback
										 *			LibraryByLanguage=1
										 *				ShowErrors=1
										 *					LibrarySource="E:\SBA-DEV-LIB\CASE-Suite-Libraries"					=> only the found file imported or error if files are not found
										 *				ShowErrors=0
										 *					LibrarySource="E:\SBA-DEV-LIB\CASE-Suite-Libraries"					=> only the found file is imported or not, errors led to rollback
										 *
										 * Extention:
										 * the parameter LibrarySource can also accept multiple entries separated by semicolon or comma.	LibraryByLanguage will then not be considered. If no data files are found InstallLibraries=0 will be used.
										 */


										// LibraryZipFile specifies which library library file should be used

										try {
											// An existing LibraryZipFile is used as given and
											// turns the dialog off.
											if (!string.IsNullOrEmpty(Parameters.LibraryZipFile) && File.Exists(Parameters.LibraryZipFile)) {
												iLibraries.Add(Parameters.LibraryZipFile);
												showLibraryDialog = false;
											}
										}  catch {
										}

										if (!string.IsNullOrEmpty(Parameters.LibrarySource)) {
											// single file or 
											// files in LibrarySource must be taken
											bool bSourceFound = false;

											try {
												if (Directory.Exists(Parameters.LibrarySource)) {
													// A folder only replaces the source folder and
													// leaves the dialog flag as it is; unless a later
													// step picks a file, the importer is called with
													// this folder and its dialog.
													LibSrcPath = Parameters.LibrarySource;
													bSourceFound = true;
												}  else {
													if (File.Exists(Parameters.LibrarySource)) {
														iLibraries.Add(Parameters.LibrarySource);
														showLibraryDialog = false;
														bSourceFound = true;
													}  else {
														// maybe a relative path
														string sTestPath = Path.Combine(LibSrcPath, Parameters.LibrarySource.TrimStart('\\'));

														if (File.Exists(sTestPath)) {
															iLibraries.Add(sTestPath);
															showLibraryDialog = false;
															bSourceFound = true;
														}
													}
												}
											}  catch {
											}

											// test LibrarySource for multiple entries
											if (!bSourceFound) {
												// For "a.zip;b.zip" each part is tried as an
												// existing path; only if that fails is it tried
												// under the source folder, and continue stops the
												// same part being added twice.
												try {
													char[] delimiterChars = {',',';'};
													string[] ss = Parameters.LibrarySource.Split(delimiterChars);
													if (ss != null && ss.Length > 0) {
														foreach (string s in ss) {
															try {
																if (File.Exists(s)) {
																	iLibraries.Add(s);
																	showLibraryDialog = false;
																	continue;
																}

															} catch{
															}


															try {
																if (File.Exists(Path.Combine(LibSrcPath, s))) {
																	iLibraries.Add( Path.Combine(LibSrcPath, s) );
																	showLibraryDialog = false;
																}
															} catch{
															}
														}
													}

												}  catch {
												}
											}
										}

										// The language search runs only when no file was chosen
										// yet and InstallLibraries is set.
										if (iLibraries.Count <= 0 && Parameters.InstallLibraries) {
											if (Parameters.LibraryByLanguage) {
												// test if the  language library  exists   *_<culture>_*.zip
												w.Log("Take the LibraryZipFile from the language.");

												try {
													string[] sZips = Directory.GetFiles(LibSrcPath,"*.zip");
													if (sZips!=null && sZips.Length > 0) {
														foreach(string sZip in sZips) {
															string sZipName = Path.GetFileName(sZip);

															// A culture of 2052 matches a name such as
															// CASE_GB_2052_3.5.4.1.zip; only the first matching
															// zip is taken.
															if (sZipName.Contains("_"+w.sActualCulture+"_")) {
																iLibraries.Add(sZip);
																showLibraryDialog = false;
																break;
															}
														}
													}
												}  catch(Exception e) {
													w.Log(e.Message);
												}
											}
										}
									}


									// With the dialog off, each chosen file is imported on its
									// own; otherwise one import call gets the source folder and
									// shows the importer's dialog.
									if(!showLibraryDialog) {
										if (iLibraries.Count > 0) {
											// a specific library is chosen, minimal UI is done
											w.Log("ImportLibrary silent.");

											foreach (string sLibrary in iLibraries) {
												CallLibraryImport(strLibraryImporterAssemblyPath,showLibraryDialog,aLibraryTree,sLibrary);
											}
										}  else {
											w.Log("No import library files found.");
										}
									} else {
										CallLibraryImport(strLibraryImporterAssemblyPath,showLibraryDialog,aLibraryTree,LibSrcPath);
									}
								}  else {
									// A missing importer assembly is recorded in the error
									// condition and the log only; no message box is shown.
									w.errorCondition = Wrapper.ErrorCondition.cannotImportLibraries;
									w.Log("ImportLibrary dll not found: " + strLibraryImporterAssemblyPath);
								}

								// import finished

							} catch (Exception errorException) {

								// Any exception from the import, including reflection failures
								// inside CallLibraryImport, marks the import as failed; a message
								// box appears only in an interactive run.
								w.errorCondition = Wrapper.ErrorCondition.cannotImportLibraries;

								if (!_HelperDll.Parameters.Silent) {
									Helper.Show(errorException.Message);
								}
								
								w.Log(errorException.Message);


							}
						} else {
							w.Log("ImportLibrary skipped by the user.");
						}
					} else {
						w.Log("ImportLibrary skipped by the user.");
					}
					#endregion



					// These final wrapper steps run in this order only after a run that reached
					// this point.
					w.CheckRegistryConsistency();

					w.ReRegisterDotNet();

					w.CheckSUpdate();

				}

            }  catch (Exception e) {
				// Any failure not caught by an inner step is shown to the user and logged, and the
				// method still enables Next and returns true.
				_HelperDll.Helper.Show(e.Message);
				w.Log(e.Message);
			}
			
            try {
                ps.buttonNext.Enabled = true;
            }  catch {
			}

            // The finish button is restored, since the page stays the last one of the wizard.
            ps.ShowButtons(PropertySheet.PSWIZB_FINISH);

			return true;
		}

		/// <summary>
		/// Loads the importer assembly, creates the PoetIfc type and picks an ImportLibrary
		/// overload by its parameter types: two strings when the dialog is shown, five values
		/// otherwise. The call must return an int; 0 and -2 count as no error, and any other result
		/// triggers a GetLastErrorText call.
		/// </summary>
		private void CallLibraryImport(string strLibraryImporterAssemblyPath, bool showLibraryDialog, string aLibraryTree, string LibSrcPath) {

			System.Reflection.Assembly importerAssembly = Assembly.LoadFrom(strLibraryImporterAssemblyPath);
			// CreateInstance returns null if the type is not found; GetType on the next line then
			// throws, and the caller's catch records the import as failed.
			object libImporterApp = importerAssembly.CreateInstance("Talnodor.LibSynchronizer.SLibSynControls.PoetIfc");

			Type libImporterType = libImporterApp.GetType();


			Type[] parameters=null;
			object[] parms = null;


			if(showLibraryDialog) {
				w.Log("Show ImportLibrary dialog.");
				w.Log("Call Library Import: " + aLibraryTree + " " + LibSrcPath + " false");

				parms = new object[]{ aLibraryTree, LibSrcPath	};
				parameters = new Type[2] {typeof(string), typeof(string) };
			}  else {
				// The silent overload gets the file split in two: E:\Lib\x.zip gives E:\Lib and
				// x.zip, together with true and the ShowErrors parameter.
				w.Log("Call Library Import: " + aLibraryTree + " " + Path.GetDirectoryName(LibSrcPath) + " true " +Path.GetFileName(LibSrcPath) + " " +  Parameters.ShowErrors);

				parms = new object[]{ aLibraryTree, Path.GetDirectoryName(LibSrcPath), true, Path.GetFileName(LibSrcPath), Parameters.ShowErrors	};
				parameters = new Type[5] {typeof(string), typeof(string), typeof(bool),typeof(string), typeof(bool)  };
			}

			// GetMethod returns null when no overload has exactly these parameter types; that case
			// is only logged.
			MethodInfo method = libImporterType.GetMethod("ImportLibrary", parameters);
			if(method!=null) {
				// The unboxing cast requires the method to return an int; any other return type
				// throws to the caller.
				int result= (int)method.Invoke(libImporterApp, parms);

				w.Log("ImportLibrary ResultCode " + result.ToString());
									
				// call GetLastErrorText if necessary

				if(result!=0 && result!=-2) {

					// Results other than 0 and -2 ask the importer for its error text; the error
					// condition is set only when that text is not empty, or when the lookup itself
					// throws.
					try {
						string sErrMsg = (string)libImporterType.GetMethod("GetLastErrorText").Invoke(libImporterApp, null);
						if(!string.IsNullOrEmpty(sErrMsg)) {
							w.errorCondition = Wrapper.ErrorCondition.cannotImportLibraries;
							if(Parameters.Silent) {
								w.Log(sErrMsg);
							}  else {
								Helper.Show(sErrMsg);
							}
						}

					} catch (Exception errMsg) {
						w.errorCondition = Wrapper.ErrorCondition.cannotImportLibraries;
						if(Parameters.Silent) {
							w.Log(errMsg.Message);
						} else {
							Helper.Show(errMsg.Message);
						}

					}

				}
			}  else {
				w.Log("ImportLibrary method not found in "+ strLibraryImporterAssemblyPath);
			}
		}



		/// <summary>
		/// Leaves to the sheet's following page and decides the reboot: a delayed reboot is set
		/// only when one is needed and the user did not tick the checkbox; otherwise
		/// doDelayedReboot is left as it was.
		/// </summary>
		public override bool OnPageLeave() {
			ps.actualPage.m_sWantedPage = ps.pdFollowingPage;


			if(w.needsDelayedReboot && !checkBoxNoRestart.Checked) {
				w.doDelayedReboot = true;
			}


			return true;
		}

        /// <summary>
        /// The DLL is looked up in a fixed VBA6 folder under the common program files folder.
        /// </summary>
        private static string GetVBE6DLLPath() {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Microsoft Shared\VBA\VBA6"), "VBE6.dll");
        }
        /// <summary>
        /// The two registry writes have separate tries, so a missing 14.0 key does not stop the
        /// 16.0 write.
        /// </summary>
        private void AdjustMSOfficeAccessSecurity() {
            try {
                _HelperDll.RegistryFunctions.SetRegVal(_HelperDll.RegistryFunctions.Regkind.LocalMachine, @"Software\Microsoft\Office\14.0\Access\Security", "VBAWarnings", 2);   // macros with notification, the builder's folder is trusted
            }  catch (Exception e) {

                w.Log("AdjustMSOfficeAccessSecurity Office 14.0 error " + e.Message);
            }

            try {
                _HelperDll.RegistryFunctions.SetRegVal(_HelperDll.RegistryFunctions.Regkind.LocalMachine, @"Software\Microsoft\Office\16.0\Access\Security", "VBAWarnings", 2);
            } catch (Exception e) {
                w.Log("AdjustMSOfficeAccessSecurity Office 16.0 error " + e.Message);
            }
        }

		/// <summary>
		/// Grants the built-in users group read and execute on the VBA6 folder and on the DLL
		/// inside it. The folder rule has no inheritance flags, so it covers the folder itself;
		/// exceptions reach the caller, whose catch logs them.
		/// </summary>
		private static void AddReadRightsToVBE6Folder() {
			SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

			DirectoryInfo di = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Microsoft Shared\VBA\VBA6"));
			DirectorySecurity directorySecurity = di.GetAccessControl();
            directorySecurity.AddAccessRule(new FileSystemAccessRule(si,
                FileSystemRights.ReadAndExecute,
                AccessControlType.Allow));

			di.SetAccessControl(directorySecurity);

			FileInfo fi = new FileInfo(GetVBE6DLLPath());
			FileSecurity fileSecurity = fi.GetAccessControl();
			fileSecurity.AddAccessRule(new FileSystemAccessRule(si, 
				FileSystemRights.ReadAndExecute,
                AccessControlType.Allow));
			fi.SetAccessControl(fileSecurity);
		}
		/// <summary>
		/// Adds three full-control rules for the built-in users group: one for the folder itself,
		/// one inherited only by subfolders and one inherited only by files. Items below that
		/// inherit permissions therefore get full control too. Errors are logged and return false.
		/// </summary>
		private bool AddFullControlRightsToFolder(string strPath) {
			try {
				SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

				DirectoryInfo directoryInfo = new DirectoryInfo(strPath);
				DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

				directorySecurity.AddAccessRule(new FileSystemAccessRule(si,
					FileSystemRights.FullControl,
					AccessControlType.Allow));

				directorySecurity.AddAccessRule(new FileSystemAccessRule(si, 
					FileSystemRights.FullControl, 
					InheritanceFlags.ContainerInherit, 
					PropagationFlags.InheritOnly, 
					AccessControlType.Allow));

				directorySecurity.AddAccessRule(new FileSystemAccessRule(si, 
					FileSystemRights.FullControl, 
					InheritanceFlags.ObjectInherit, 
					PropagationFlags.InheritOnly, 
					AccessControlType.Allow));

				directoryInfo.SetAccessControl(directorySecurity);

				return true;
			}  catch (Exception e) {
				w.Log("AddFullControlRightsToFolder error " + strPath + " " +e.Message);
				return false;
			}
		}
		/// <summary>
		/// Authenticated users get full control on the folder itself only; no inheritance flags are
		/// set, so nothing below is changed by this rule.
		/// </summary>
		private bool AddFullControlRightsToFolderForAuthenticatedUsers(string strPath) {
			try {
				SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

				DirectoryInfo directoryInfo = new DirectoryInfo(strPath);
				DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

				directorySecurity.AddAccessRule(new FileSystemAccessRule(si,
					FileSystemRights.FullControl,
					AccessControlType.Allow));

				directoryInfo.SetAccessControl(directorySecurity);

				return true;
			}  catch (Exception e) {
				w.Log("AddFullControlRightsToFolderAuthenticatedUser error " + strPath + " " +e.Message);
				return false;
			}
		}
		/// <summary>
		/// Adds a full-control rule for the built-in users group on one file; errors are logged and
		/// not reported to the caller.
		/// </summary>
		private void AddFullControlRightsToFile(string strPath) {
			try {
				SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

				FileInfo fileInfo = new FileInfo(strPath);
				FileSecurity fileSecurity = fileInfo.GetAccessControl();

				fileSecurity.AddAccessRule(new FileSystemAccessRule(si,
					FileSystemRights.FullControl,
					AccessControlType.Allow));

				fileInfo.SetAccessControl(fileSecurity);
			}  catch (Exception e) {
				w.Log("AddFullControlRightsToFile error " + strPath + " " + e.Message);
			}
		}


		/// <summary>
		/// Opens the fixed type library key for writing. A missing key returns null and the
		/// following call throws to the caller. The folder-only rule is applied first, then the
		/// inherit-only rule for subkeys, and each one is written with its own SetAccessControl.
		/// </summary>
		private static void AddFullRightsToRegistryKey() {
			Microsoft.Win32.RegistryKey MyRegistryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"TypeLib\{4AFFC9A0-5F99-101B-AF4E-00AA003F0F07}\9.0", true);
			
			RegistrySecurity registrySecurity = MyRegistryKey.GetAccessControl(AccessControlSections.All);
			
			SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

			// for all subkeys
			registrySecurity.AddAccessRule(new RegistryAccessRule(si,RegistryRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
			MyRegistryKey.SetAccessControl(registrySecurity);
			registrySecurity.AddAccessRule(new RegistryAccessRule(si, RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
			MyRegistryKey.SetAccessControl(registrySecurity);
		}
        /// <summary>
        /// Same two-step grant as above, on the product key under HKLM; a missing key throws to the
        /// caller, which logs it.
        /// </summary>
        private static void AddFullRightsToCASERegistryKey() {
            Microsoft.Win32.RegistryKey MyRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE", true);

            RegistrySecurity registrySecurity = MyRegistryKey.GetAccessControl(AccessControlSections.All);

            SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

            // for all subkeys
            registrySecurity.AddAccessRule(new RegistryAccessRule(si, RegistryRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
            MyRegistryKey.SetAccessControl(registrySecurity);
            registrySecurity.AddAccessRule(new RegistryAccessRule(si, RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
            MyRegistryKey.SetAccessControl(registrySecurity);
        }
	}
}
