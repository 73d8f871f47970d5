/*
 * Checks the installer's configured launch conditions against facts about the machine, and
 * installs bundled .NET Framework redistributables when a required one is missing. It also
 * switches the UI language, finds the language folders shipped beside the wrapper, and provides
 * helpers for copying folders, comparing versions, turning msiexec exit codes into text and
 * resolving package display names. The helpers share the form's state: cfg supplies the
 * conditions, programs and families, commonInfo supplies the detected OS, runtime and permission
 * facts, and bDebugging lets several failed checks warn without stopping. Each failed check shows
 * a message box and returns false, so callers can cancel the installation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using _ConfigFile;
using _CommonInfo;
using _HelperDll;

namespace _CSInstallWrapper
{
    public partial class Wrapper : Form, _HelperDll.ILogger 
    {
        /// <summary>
        /// Walks cfg.knownLaunchConditions in list order and evaluates only the selected entries.
        /// The first failed mandatory check, or a "No" answer on a Yes/No prompt, returns false
        /// right away, so later conditions are never evaluated. The "NoWin8" entry only sets a
        /// flag, and that flag is checked after the loop. The dongle-standalone program checks then
        /// run, and only after all of these does the method return true. blInstallCASESun affects
        /// only the "IIS6" condition.
        /// </summary>
        public bool CheckLaunchConditions(bool blCheckAllConditions, bool blInstallCASESun = false)
        {
            // Stays true unless a selected "NoWin8" entry is met; it is read after the loop so
            // that condition can reject the machine.
            bool blWin8Possible = true;
            for (int i = 0; i < cfg.knownLaunchConditions.Count; i++)
            {
                LaunchCondition oLaunch = cfg.knownLaunchConditions[i];
                if (oLaunch.isSelected == false)
                {
                    continue;
                }
                // In the reduced mode only the five names listed below are checked. Every other
                // selected condition, including unknown names, is skipped, so an unknown name
                // cannot reach the abort branch in this mode.
                if (blCheckAllConditions == false)
                {
                    switch (oLaunch.sInternalName)
                    {
                        case "dotNetFramework40":
                        case "dotNetFramework472":
                        case "AdminRights":
                        case "XP+":
                        case "XPSP3+":
                            break;

                        default:
                            continue;
                    }
                }
                // Every case either breaks to the next condition or returns false after telling
                // the user; in debug mode some cases break even when they fail.
                switch (oLaunch.sInternalName)
                {
                    case "dotNetFramework11":
                        if (commonInfo.dotNetInfoClass.b_1_1_installed == false)
                        {
                            Helper.Show(WrapperTexts.IDS_DOTNET_FRAMEWORK_11_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "dotNetFramework20":
                        if (commonInfo.dotNetInfoClass.b_2_0_installed == false)
                        {
                            Helper.Show(WrapperTexts.IDS_DOTNET_FRAMEWORK_20_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "dotNetFramework35_SP1":
                        if (commonInfo.dotNetInfoClass.b_3_5_SP1_installed == false)
                        {
                            // A missing runtime does not fail at once: the bundled installer is
                            // run first, and the check fails only when that install returns false.
                            if (InstallDotNetFramework35SP1() == false)
                            {
                                Helper.Show(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                        break;
                    case "dotNetFramework40":
                        if (commonInfo.dotNetInfoClass.b_4_0_installed == false)
                        {
                            if (InstallDotNetFramework40() == false)
                            {
                                // Reuses the 3.5 text by swapping "3.5" for "4.0" and removing
                                // "SP1"; a translation that lacks these exact substrings is shown
                                // unchanged.
                                Helper.Show(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED.Replace("3.5","4.0").Replace("SP1","") + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                        break;

                    case "dotNetFramework472":
                        if (commonInfo.dotNetInfoClass.b_4_7_2_installed == false)
                        {
                            if (InstallDotNetFramework472() == false)
                            {
                                Helper.Show(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED.Replace("3.5", "4.7.2").Replace("SP1", "") + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                        break;
                    case "AdminRights":
                        if (commonInfo.permissionsInfoClass.isAdministrator == false)
                        {
                            Helper.Show(WrapperTexts.IDS_ADMINRIGHTS_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            // In debug mode the missing-admin message is still shown, but the
                            // check passes so the rest of the flow can be tried.
                            if (bDebugging == false)
                            {
                                return false;
                            }
                        }
                        break;
                    case "CorelDraw12+":
                        // Skipped entirely in debug mode or when no versions were detected (null).
                        // If versions were detected, at least one must have a major number of 12
                        // or more, or the user must accept the warning.
                        if (bDebugging == false && commonInfo.corelDrawInfoClass.sCorelVersions != null)
                        {
                            bool blOK = false;
                            foreach (string sV in commonInfo.corelDrawInfoClass.sCorelVersions)
                            {
                                try
                                {
                                    string s = sV;
                                    // Keeps only the part before the first '.' or ','. For
                                    // example, "13.0" splits into "13" and "0", 13 >= 12, so the
                                    // version counts.
                                    if (s.Contains(".") != false || s.Contains(",") != false)
                                    {
                                        char[] cSep = { '.', ',' };
                                        string[] arrTemps = s.Split(cSep);
                                        if (arrTemps.Length > 0)
                                        {
                                            s = arrTemps[0];
                                        }
                                    }
                                    // int.Parse throws on a non-numeric major part, which sends
                                    // control to the catch below instead of failing the whole
                                    // check.
                                    if (int.Parse(s) >= 12)
                                    {
                                        blOK = true;
                                    }
                                    continue;
                                }
                                catch
                                {
                                    // Fallback for strings whose first part does not parse: only
                                    // these four exact values are accepted, so any other
                                    // unparsable string leaves blOK unchanged.
                                    if (sV == "12.0" || sV == "13.0" || sV == "14.0" || sV == "15.0")
                                    {
                                        blOK = true;
                                    }
                                }
                            }
                            if (blOK == false)
                            {
                                // Only a "No" answer stops the installation; "Yes" continues with
                                // the remaining conditions.
                                if (Helper.Show(WrapperTexts.IDS_COREL_WARNING, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case "IE6+":
                        if (commonInfo.ieInfoClass.majorVersion < 6)
                        {
                            Helper.Show(WrapperTexts.IDS_IE6_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "W2K+":
                        if (commonInfo.osInfo.isW2KPlus == false)
                        {
                            Helper.Show(WrapperTexts.IDS_W2KSP4_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "W2KSP4+":
                        // Passes when the OS is SP4 or later, or when it is detected as the server
                        // edition, whatever its service pack.
                        if (commonInfo.osInfo.isW2KSP4Plus == false && commonInfo.osInfo.isW2KServer == false)
                        {
                            Helper.Show(WrapperTexts.IDS_W2KSP4_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "XP+":
                        if (commonInfo.osInfo.isXPPlus == false)
                        {
                            Helper.Show(WrapperTexts.IDS_XPPLUS_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            if (bDebugging == false)
                            {
                                return false;
                            }
                        }
                        break;
                    case "XPPro":
                        // Applies only when the machine is an XP system; any other OS passes this
                        // check.
                        if (commonInfo.osInfo.isXP && commonInfo.osInfo.isXPPro == false)
                        {
                            string sMessage = WrapperTexts.IDS_XPPRO_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED;
                            // Unlike the neighbouring cases, debug mode here also suppresses the
                            // message, not just the return.
                            if (bDebugging == false)
                            {
                                Helper.Show(sMessage, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                        break;
                    case "XPSP2":
                        if (commonInfo.osInfo.isXP && commonInfo.osInfo.isXPSP2 == false)
                        {
                            Helper.Show(WrapperTexts.IDS_XPSP2_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            if (bDebugging == false)
                            {
                                return false;
                            }
                        }
                        break;
                    case "XPSP2+":
                        if (commonInfo.osInfo.isXP && commonInfo.osInfo.isXPSP2Plus == false)
                        {
                            Helper.Show(WrapperTexts.IDS_XPSP2_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            if (bDebugging == false)
                            {
                                return false;
                            }
                        }
                        break;
                    case "XPSP3+":
                        if (commonInfo.osInfo.isXP && commonInfo.osInfo.isXPSP3Plus == false)
                        {
                            // Builds the SP3 text from the SP2 text by replacing "SP2", so the
                            // wording must contain that substring.
                            Helper.Show(WrapperTexts.IDS_XPSP2_REQUIRED.Replace("SP2","SP3") + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            if (bDebugging == false)
                            {
                                return false;
                            }
                        }
                        break;
                    case "IIS6":
                        // Not required for a standalone installation unless blInstallCASESun is
                        // true. Otherwise a missing IIS prompts the user instead of failing
                        // outright.
                        if (commonInfo.iisInfoClass.iisInstalled == false && !(cfg.installationType == ConfigFileClass.InstallationType.standalone && blInstallCASESun == false))
                        {
                            DialogResult result = Helper.Show(WrapperTexts.IDS_IIS_REQUIRED.Replace("CASE Engine","CASE Sun"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            // Any answer other than Yes or OK cancels; with YesNo buttons that
                            // means only No.
                            if (result != DialogResult.Yes && result != DialogResult.OK)
                            {
                                return false;
                            }
                        }
                        break;
                    case "Not_Vista":
                        if (commonInfo.osInfo.isVista)
                        {
                            Helper.Show(WrapperTexts.IDS_NOT_VISTA, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "Not_XP64":
                        if (commonInfo.osInfo.isXP64)
                        {
                            Helper.Show(WrapperTexts.IDS_NOT_XP64, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "VistaBusinessPlus":
                        if (commonInfo.osInfo.isVista && commonInfo.osInfo.isVistaBusinessPlus == false)
                        {
                            Helper.Show(WrapperTexts.IDS_VISTA_BUSINESSPLUS, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "Not_Server2008":
                        if (commonInfo.osInfo.isServer2008)
                        {
                            Helper.Show(WrapperTexts.IDS_NOT_SERVER2008, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "Win7ProPlus":
                        if (commonInfo.osInfo.isWin7Home)
                        {
                            Helper.Show(WrapperTexts.IDS_WIN7_PROPLUS, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "NoWin8":
                        // Deferred: the Windows 8 rejection happens only after all other selected
                        // conditions have passed.
                        blWin8Possible = false;
                        break;
                    case "Server2008R2":
                        if (commonInfo.osInfo.isServer2008)
                        {
                            Helper.Show(WrapperTexts.IDS_SERVER2008_R2, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    case "Server2003SP2+":
                        if (commonInfo.osInfo.isServer2003 && commonInfo.osInfo.isServer2003SP2Plus == false)
                        {
                            Helper.Show(WrapperTexts.IDS_SERVER2003_SP2, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return false;
                        }
                        break;
                    // An unrecognised name in full-check mode counts as a configuration error: it
                    // sets errorCondition and calls AbortProcedure before returning false.
                    default:
                        Helper.Show(WrapperTexts.IDS_UNKNOWN_LAUNCH_CONDITION + ": " + oLaunch.sInternalName);
                        errorCondition = ErrorCondition.launchCondition;
                        AbortProcedure();
                        return false;
                }
            }
            if (blWin8Possible == false)
            {
                if (commonInfo.osInfo.isWin8 == true)
                {
                    Helper.Show(WrapperTexts.IDS_NO_WIN8, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }
            // The program checks run only for a standalone installation of dongle type; other
            // installation types finish here with true.
            if (cfg.installationType == ConfigFileClass.InstallationType.standalone && cfg.standaloneType == ConfigFileClass.StandaloneType.dongle)
            {
                // Check that no programs are to be installed that are dependent on other installable programs that are not to be installed
                // e.g. CASE Basis on SQL 2005 Compact etc.
                // If something is found, report that the required program(s) must be installed
                foreach (InstallableObject oInstall in cfg.installablePrograms)
                {
                    // Considers only common programs that are not yet installed; the rest never
                    // block the launch.
                    if (oInstall.kindOfFeature == InstallableObject.KindOfFeature.commonProgram && oInstall.isAlreadyInstalled == false)
                    {
                        string sNameInstall = oInstall.GetDisplayName(sActualCulture);
                        // Architecture-specific entries that don't match the running OS are
                        // skipped. For example, on a 32-bit system the 64-bit SQL Compact and
                        // Access engine entries are ignored, and on a 64-bit system their x86
                        // versions are ignored.
                        if (oInstall.sInternalName == "SQLServerCompact64" || oInstall.sInternalName == "SQLServerCompact64_40")
                        {
                            if (RegistryFunctions.Is64Bit() == false)
                            {
                                continue;
                            }
                        }
                        else if (oInstall.sInternalName == "SQLServerCompact" || oInstall.sInternalName == "SQLServerCompact_40")
                        {
                            if (RegistryFunctions.Is64Bit())
                            {
                                continue;
                            }
                        }
                        else if (oInstall.sInternalName == "AccessDatabaseEngine_x86")
                        {
                            if (RegistryFunctions.Is64Bit())
                            {
                                continue;
                            }
                        }
                        else if (oInstall.sInternalName == "AccessDatabaseEngine_x64")
                        {
                            if (RegistryFunctions.Is64Bit() == false)
                            {
                                continue;
                            }
                        }
                        else if (oInstall.sInternalName == "AccessDatabaseEngine2016_x64")
                        {
                            if (RegistryFunctions.Is64Bit() == false)
                            {
                                continue;
                            }
                        }
                        // The one entry named "AdobeReader" never blocks here; the second loop
                        // handles it with an informational hint instead.
                        if (oInstall.sInternalName != "AdobeReader")
                        {
                            // Entries whose names start with "CASEBasis_" or "HaspDriver" are
                            // allowed to be missing. Any other missing common program cancels the
                            // installation and names the program and its new version.
                            if (oInstall.sInternalName.StartsWith("CASEBasis_") == false && oInstall.sInternalName.StartsWith("HaspDriver") == false)
                            {
                                // String.Format puts the display name and version into the text's
                                // placeholder, then the cancel and install-separately texts are
                                // appended.
                                Helper.Show(String.Format(WrapperTexts.IDS_IS_REQUIRED_FOR_THIS_PROGRAM, sNameInstall + " " + oInstall.sNewPgmVersion) + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED + ". " + WrapperTexts.IDS_INSTALL_SEPARATELY, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return false;
                            }
                        }
                    }
                }
                // now show a hint for programs that have to be installed separately
                foreach (InstallableObject oInstall in cfg.installablePrograms)
                {
                    // Runs only when the first loop found nothing blocking; it shows hints but
                    // never changes the result.
                    if (oInstall.kindOfFeature == InstallableObject.KindOfFeature.commonProgram && oInstall.isAlreadyInstalled == false)
                    {
                        string sNameInstall = oInstall.GetDisplayName(sActualCulture);
                        if (oInstall.sInternalName == "AdobeReader")
                        {
                            Helper.Show(String.Format(WrapperTexts.IDS_IS_REQUIRED_FOR_THIS_PROGRAM, sNameInstall) + " " + WrapperTexts.IDS_INSTALL_SEPARATELY, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Shows a start notice, then runs the bundled 4.7.2 redistributable and waits for it to
        /// finish. Returns true only when the installer exits with 0 or 3010. A start failure, a
        /// null process or any exception returns false. Its two sibling methods below follow the
        /// same steps and differ only in the file and the message.
        /// </summary>
        public bool InstallDotNetFramework472()
        {
            Helper.Show(WrapperTexts.IDS_START_FRAMEWORK_35_INSTALL.Replace("3.5", "4.7.2").Replace("SP1", ""), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            try {
                // Start the child process.
                ProcessStartInfo pInfo = new ProcessStartInfo();
                // The installer is expected under a "dotNetFramework" subfolder of
                // sCaseSuiteFolder; if it is missing, Process.Start throws and the catch returns
                // false.
                pInfo.FileName = Path.Combine(sCaseSuiteFolder, "dotNetFramework\\NDP472-KB4054530-x86-x64-AllOS-ENU.exe");
                pInfo.Arguments = "";
                // Starting through the shell lets Windows show its own elevation prompt. The
                // installer runs with its normal interactive UI because no arguments are passed.
                pInfo.UseShellExecute = true;
                Application.DoEvents();
                // The using statement covers the whole if/else, so the process handle is released
                // after the exit code has been read.
                using (Process p = Process.Start(pInfo))
                if (p != null) {
                    // Polls every 500 ms and pumps window messages between polls so the wrapper
                    // window keeps repainting while the installer runs on the same UI thread.
                    while (!p.HasExited) {
                        Thread.Sleep(500);
                        Application.DoEvents();
                    }
                    if (p.ExitCode != 0 && p.ExitCode != 3010) {    // 3010: installed, needs a reboot
                        return false;
                    }
                }
                else {
                    return false;
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as the 4.7.2 install, but with the 4.0 full redistributable; the notice text
        /// is derived by replacing "3.5" and "SP1".
        /// </summary>
        public bool InstallDotNetFramework40()
        {
            Helper.Show(WrapperTexts.IDS_START_FRAMEWORK_35_INSTALL.Replace("3.5","4.0").Replace("SP1",""), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            try {
                // Start the child process.
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.FileName = Path.Combine(sCaseSuiteFolder, "dotNetFramework\\dotNetFx40_Full_x86_x64.exe");
                pInfo.Arguments = "";
                pInfo.UseShellExecute = true;
                Application.DoEvents();
                using (Process p = Process.Start(pInfo))
                if (p != null) {
                    while (!p.HasExited) {
                        Thread.Sleep(500);
                        Application.DoEvents();
                    }
                    if (p.ExitCode != 0 && p.ExitCode != 3010) {    // 3010: installed, needs a reboot
                        return false;
                    }
                }
                else {
                    return false;
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps for the 3.5 SP1 redistributable, using the notice text unchanged.
        /// </summary>
        public bool InstallDotNetFramework35SP1()
        {
            Helper.Show(WrapperTexts.IDS_START_FRAMEWORK_35_INSTALL, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            try {
                // Start the child process.
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.FileName = Path.Combine(sCaseSuiteFolder, "dotNetFramework\\dotnetfx35.exe");
                pInfo.Arguments = "";
                pInfo.UseShellExecute = true;
                Application.DoEvents();
                using (Process p = Process.Start(pInfo))
                if (p != null) {
                    while (!p.HasExited) {
                        Thread.Sleep(500);
                        Application.DoEvents();
                    }
                    if (p.ExitCode != 0 && p.ExitCode != 3010) {    // 3010: installed, needs a reboot
                        return false;
                    }
                }
                else {
                    return false;
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the current thread's UI culture and then reassigns the page buttons, the close
        /// and cancel-question texts and the window title. Any exception, such as an unknown
        /// culture name, is swallowed, so a failure leaves the remaining texts as they were.
        /// </summary>
        public void SetAllTextsToSelectedLanguage(string sLang)
        {
            try {
                // A null or empty name and the "iv" marker both end up as English.
                if (string.IsNullOrEmpty(sLang)) {
                    sLang = "iv"; // invariant
                }
                if (sLang == "iv") {
                    sLang = "en";
                }
                // The culture is set before any WrapperTexts value is read below, so those reads
                // come after the switch.
                CultureInfo culInfo = new CultureInfo(sLang);
                Thread.CurrentThread.CurrentUICulture = culInfo;

                // ps is the page host whose buttons and texts are shared by all pages.
                ps.buttonNext.Text = WrapperTexts.IDS_BUTTON_NEXT;
                ps.buttonBack.Text = WrapperTexts.IDS_BUTTON_BACK;
                ps.buttonCancel.Text = WrapperTexts.IDS_BUTTON_CANCEL;
                ps.buttonHelp.Text = WrapperTexts.IDS_BUTTON_HELP;
                ps.sTextClose = WrapperTexts.IDS_CLOSE;
                ps.sTextAskCancel = WrapperTexts.IDS_ASK_CANCEL_INSTALLATION;
                string sTitle = WrapperTexts.IDS_INSTALLING_CASESUITE;
                // Without a loaded configuration the title can't be formatted, so the method stops
                // here; the button texts have already been updated.
                if (cfg == null) return; // in case of an error
                // The title text is used as a format string with the installation title from the
                // configuration as its argument.
                this.Text = string.Format(sTitle, cfg.sInstallationTitle);
                ps.ForceInitializeComponent();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the parallel lists LangShortNames, LangDisplayNames and LangNativeNames, one entry
        /// at the same index in each, for every subfolder of the wrapper folder that is a valid
        /// culture name. It also sets sInstalledLanguage from the current UI culture.
        /// </summary>
        private void GetLanguageSubDirs()
        {
            // If the wrapper folder has a "bin" subfolder, the language folders are read from
            // bin\debug instead, the layout found when running from a build tree.
            string[] arrDirs = Directory.GetDirectories(sWrapperFolder);
            for (int i = 0; i < arrDirs.GetLength(0); i++)
            {
                if (Path.GetFileName(arrDirs[i].ToLower()) == "bin")
                {
                    arrDirs = Directory.GetDirectories(sWrapperFolder + "\\bin\\debug");
                    break;
                }
            }
            // Uses the parent (neutral) culture, so for example a "de-DE" UI culture gives
            // sInstalledLanguage "de".
            CultureInfo culInfo = CultureInfo.CurrentUICulture;
            if (culInfo.Parent != null)
            {
                culInfo = culInfo.Parent;
            }
            sInstalledLanguage = culInfo.Name.ToLower();
            for (int i = 0; i < arrDirs.GetLength(0); i++)
            {
                string sDir = arrDirs[i];
                sDir = Path.GetFileName(sDir).ToLower();
                // The "data" and "obj" folders are never language folders and are skipped
                // silently.
                switch (sDir)
                {
                    case "data":
                    case "obj":
                        continue;
                }
                string sDisplayName = "";
                try
                {
                    // The folder name itself must be a culture name such as "fr"; any other name
                    // causes a notice and that folder is left out of all three lists.
                    culInfo = new CultureInfo(sDir);
                }
                catch (Exception)
                {
                    Helper.Show(sDir + " " + WrapperTexts.IDS_NOT_A_KNOWN_LANGUAGE);
                    continue;
                }
                sDisplayName = culInfo.DisplayName;
                // All three lists are appended together only after the culture is known, which
                // keeps their indexes aligned.
                LangShortNames.Add(sDir);
                LangDisplayNames.Add(sDisplayName);
                string sNativeName = culInfo.NativeName;
                // Only this one native name is capitalised; all other native names are used as the
                // framework returns them.
                if (sNativeName == "français")
                {
                    sNativeName = "Français";
                }
                LangNativeNames.Add(sNativeName);
            }
        }

        /// <summary>
        /// Copies a directory src from a source to a destination and overwrites dest if it exists.
        /// </summary>
        public bool CopyDirectory(InstallableObject oInstallable, string sSource, string sDestination, bool deleteIfExists)
        {
            // Copies recursively, subfolders first as they are met, and overwrites existing files.
            // The first failure anywhere in the tree returns false all the way up, so files copied
            // before it stay in place. With deleteIfExists the destination is removed first, and
            // the flag is also passed to every nested call.
            try
            {
                // delete folder if exists!
                if (deleteIfExists && Directory.Exists(sDestination))
                {
                    Directory.Delete(sDestination, true);
                }
                // Ensures a trailing separator, because destination paths below are built by plain
                // concatenation. Without it, "C:\dst" plus "a.txt" would give "C:\dsta.txt". An
                // empty destination throws here and ends in the catch.
                if (sDestination[sDestination.Length - 1] != Path.DirectorySeparatorChar)
                {
                    sDestination += Path.DirectorySeparatorChar;
                }
                if (!Directory.Exists(sDestination))
                {
                    Directory.CreateDirectory(sDestination);
                }
                // Returns both files and folders; Directory.Exists tells the two apart for each
                // entry.
                string[] fileSystemEntries = Directory.GetFileSystemEntries(sSource);
                foreach (string item in fileSystemEntries)
                {
                    if (Directory.Exists(item))
                    {
                        if (!CopyDirectory(oInstallable, item, sDestination + Path.GetFileName(item), deleteIfExists))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Files ending in ".~" are skipped, so they never reach the destination.
                        if (Path.GetExtension(item) == ".~")
                        {
                            // We do not copy the temporary files!
                        }
                        else
                        {
                            File.Copy(item, sDestination + Path.GetFileName(item), true);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The user sees the error and the installable records it only when an installable
                // is passed; the log entry is written in every case.
                if (oInstallable != null)
                {
                    Helper.Show(ex.Message);
                    oInstallable.sInstallError = ex.Message;
                }
                Log("Cannot copy directory " + sSource + " to " + sDestination + ". " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the file property to normal
        /// </summary>
        public bool MakeFileWritable(string sPath)
        {
            // Returns false both for a missing file and for any exception while setting the
            // attributes.
            try
            {
                if (File.Exists(sPath) == false)
                {
                    return false;
                }
                System.IO.FileAttributes attributes = File.GetAttributes(sPath);
                // The value read above is replaced, so all attributes are cleared, not just
                // read-only. Hidden, system and archive flags are removed as well.
                attributes = FileAttributes.Normal;
                File.SetAttributes(sPath, attributes);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void ReRegisterDotNet()
        {
        }

        /// <summary>
        /// Compares numeric segments from left to right and returns at the first difference. A null
        /// or empty version is the lowest value, and two null or empty versions are equal.
        /// </summary>
        public int CompareVersions(string sV1, string sV2)
        {
            // 0 equal
            // 1 v1 > v2
            // -1 v1 < v2
            try
            {
                if (sV1 == null || sV1.Length <= 0)
                {
                    if (sV2 == null || sV2.Length <= 0)
                    {
                        return 0;
                    }
                    return -1;
                }
                else if (sV2 == null || sV2.Length <= 0)
                {
                    return 1;
                }
                // Dots, commas and underscores all separate segments, so "1,2_3" and "1.2.3"
                // compare as equal.
                char[] cSep = { '.', ',', '_' };
                string[] arrT1 = sV1.Split(cSep);
                string[] arrT2 = sV2.Split(cSep);
                // The shorter version is padded with zeros. For example, "1.2" against "1.2.0"
                // compares 1=1, 2=2, 0=0 and returns 0, while "1.2.10" against "1.2.9" returns 1
                // at the third segment.
                int iSize = Math.Max(arrT1.Length, arrT2.Length);
                for (int i = 0; i < iSize; i++)
                {
                    // A segment that fails to parse on either side is skipped as if equal. For
                    // example, "1.2a" against "1.2b" returns 0.
                    try
                    {
                        int iT1 = i >= arrT1.Length ? 0 : int.Parse(arrT1[i].Trim());
                        int iT2 = i >= arrT2.Length ? 0 : int.Parse(arrT2[i].Trim());
                        if (iT1 != iT2)
                        {
                            if (iT1 > iT2)
                            {
                                return 1;
                            }
                            return -1;
                        }
                    }
                    catch
                    {
                    }
                }
                return 0; // equal
            }
            catch
            {
            }
            return 0; // equal
        }

        /// <summary>
        /// Maps an msiexec exit code to a localized message. An empty result means success, both
        /// for 0 and for 3010. Unlisted codes get the default text with the number appended, for
        /// example "(1620)".
        /// </summary>
        public string GetInstallErrorText(int errorNumber)
        {
            // These are msiexec messages and not msi error codes !
            string sText = "";
            switch (errorNumber)
            {
                case -1:
                    sText = WrapperTexts.IDS_GENERAL_ERROR;
                    break;
                case 0:
                    sText = "";
                    break;
                case 112:
                    sText = WrapperTexts.IDS_ERROR_DECOMPRESS;
                    break;
                case 1203:
                    sText = WrapperTexts.IDS_ERROR_CMD_LINE;
                    break;
                case 1602:
                    sText = WrapperTexts.IDS_ERROR_CANCELLED;
                    break;
                case 1603:
                    sText = WrapperTexts.IDS_FATAL_ERROR;
                    break;
                case 1604:
                    sText = WrapperTexts.IDS_ERROR_INSTALLATION_STOPPED;
                    break;
                case 1609:
                    sText = WrapperTexts.IDS_ERROR_INVALID_STATE;
                    break;
                case 1614:
                    sText = WrapperTexts.IDS_DEINSTALLED;
                    break;
                case 1618:
                    sText = WrapperTexts.IDS_ANOTHER_INSTALLATION_RUNNING;
                    break;
                case 1619:
                    sText = WrapperTexts.IDS_ERROR_NOT_OPENED;
                    break;
                case 1622:
                    sText = WrapperTexts.IDS_ERROR_MSI_LOGFILE;
                    break;
                case 1638:
                    sText = WrapperTexts.IDS_ERROR_ALREADY_INSTALLED;
                    break;
                // Returns empty text like success, but first sets needsDelayedReboot so the caller
                // can plan a restart; that flag is the only way to tell 3010 apart from 0.
                case 3010:
                    // no error
                    // needs reboot
                    needsDelayedReboot = true;
                    break;
                default:
                    sText = WrapperTexts.IDS_ERROR_DEFAULT + " (" + errorNumber + ")";
                    break;
            }
            return sText;
        }

        /// <summary>
        /// Resolves a package name to the display name stored in the registry under HKLM. Null or
        /// empty input is returned unchanged, and when no name is found the (possibly substituted)
        /// package name is returned.
        /// </summary>
        public string GetPackageName(string strPackage)
        {
            if (strPackage != null && strPackage.Length > 0)
            {
                // If this exact package is not among the ones found in the registry, a family
                // member that is installed is used instead.
                if (!packageVersionsFromRegistry.Contains(strPackage))
                {
                    // Get equivalent package
                    string strFoundEquivalent = "";
                    // Families are searched in configuration order, and within a family the first
                    // member present in the registry wins. For example, if the package is in a
                    // family [A, B, C] and only C is installed, C is looked up.
                    foreach (List<string> sFamily in cfg.families)
                    {
                        if (sFamily.Contains(strPackage))
                        {
                            foreach (string sPackage in sFamily)
                            {
                                if (packageVersionsFromRegistry.Contains(sPackage))
                                {
                                    strFoundEquivalent = sPackage;
                                    break;
                                }
                            }
                            // Stops at the first family that supplied a substitute; later families
                            // that also contain the package are ignored.
                            if (!string.IsNullOrEmpty(strFoundEquivalent)) break;
                        }
                    }
                    if (!string.IsNullOrEmpty(strFoundEquivalent))
                    {
                        strPackage = strFoundEquivalent;
                    }
                }

                try
                {
                    string strRes = "";
                    // Path.Combine joins the package name with a backslash, which also works as a
                    // registry key separator.
                    string strRegPath = Path.Combine(@"Software\Talnodor\Case\_Case-Package", strPackage);
                    bool blRes = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, strRegPath, "Name", out strRes);
                    if (blRes && strRes != null && strRes.Length > 0)
                    {
                        return strRes;
                    }
                }
                catch
                {
                }
            }
            // Reached when the registry has no non-empty "Name" value or the read throws.
            return strPackage;
        }

        /// <summary>
        /// Runs before a suite installation and removes a leftover shared start menu folder. It
        /// always returns true, so a failed delete only shows the exception message and does not
        /// stop the installation.
        /// </summary>
        public bool PrepareSuiteInstallation()
        {
            // check if the Tools directory is already installed and cleanup the start menu
            // this was caused by an old bug in the wrapper which started the uninstallation program (msiexec /X) with full option
            // msiexec then listed all existing msi packages, crawling through the registry 
            // with maybe dozend of packages this crawling process was running until it came to a
            // cleanup process for the start menu (and other components) which cleaned up the whole start menu
            // with the wrong project and suite names :-(
            // we need to clean up this by removing the start menu folder
            string sStartMenu = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
            // The folder sits under the all-users start menu, so deleting it needs rights that
            // allow writing there.
            sStartMenu = Path.Combine(sStartMenu, @"Programs\CASE Tools");
            try
            {
                if (Directory.Exists(sStartMenu))
                {
                    Directory.Delete(sStartMenu, true);
                }
            }
            catch (Exception ex)
            {
                Helper.Show(ex.Message);
            }
            return true;
        }

    }
}
