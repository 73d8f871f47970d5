/*
 * Checks and updates the local-machine registry around an install, and places one embedded config
 * file after a specific patch. PrepareSuitePatchInstallation and PrepareStandAloneInstallation run
 * before installing. They read the per-version subkeys under the package key, and when the machine
 * does not fit they show an error, set errorCondition and call AbortProcedure.
 * CheckRegistryBeforeInstall records in _blCleanOfficeRegistry whether a 64-bit mso.dll value was
 * missing, so that CleanOfficeRegistry can later delete it. After each installable object,
 * UpdateRegistryAfterInstall sends the object to the standalone, suite or higher-package registry
 * update, and AdjustConfigAfterInstall may write a config file into the install folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;

using _CommonInfo;
using _ConfigFile;
using _HelperDll;

namespace _CSInstallWrapper
{
    /// <summary>
    /// Main class of CSInstallWrapper
    /// </summary>
    public partial class Wrapper : System.Windows.Forms.Form, _HelperDll.ILogger
    {
        /// <summary>
        /// Entry gate for patch installs. It returns true when installing may go on, and false only
        /// after the abort has already been started. Every installation type other than
        /// programPatch passes at once without touching the registry.
        /// </summary>
        public bool PrepareSuitePatchInstallation()
        {
            if (cfg.installationType != ConfigFileClass.InstallationType.programPatch)
            {
                return true;
            }

            // Under this local-machine key there is one subkey per installed package version. The
            // same path is built again, with the configured version appended, for the second check
            // further down.
            string sBaseRegKey = "Software\\Talnodor\\Case\\_Case-Package";

            string[] subkeys = null;
            string sTmp;
            // This flag is set only inside the loop. If the base key cannot be enumerated or has
            // no subkeys, it stays false and the method aborts.
            bool blCorrespondingPackageVersionFound = false;
            // Because of the short-circuit, subkeys.Length is read only after EnumSubKeys reports
            // success.
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sBaseRegKey, out subkeys) && (subkeys.Length != 0))
            {
                foreach (string subkey in subkeys)
                {
                    // Only the subkey that equals the configured package version is examined. The
                    // one exception is a 2.1.1 patch, which also accepts a 2.1 subkey. Example:
                    // sPackageVersion "2.1.1" with subkey "2.1" enters here, and case "2.1" then
                    // decides by its Name value.
                    if (subkey == cfg.sPackageVersion || (cfg.sPackageVersion == "2.1.1" && subkey == "2.1"))
                    {
                        // Each case reads the Name value of its subkey and accepts the patch only
                        // if that value is one of the listed release names. The continue at the
                        // end of every case skips the plain name match after the switch, so for
                        // these versions the Name test is the only way to succeed.
                        switch (subkey)
                        {
                            case "5.3":
                                // If the Name value cannot be read, the flag is left unchanged and
                                // the loop moves on to the next subkey.
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "5.3"), "Name", out sTmp))
                                {
                                    if ((sTmp == "5.3") ||
                                        (sTmp == "5.3 Patch 1") ||
                                        (sTmp == "5.3 SR1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            // The names are compared exactly and case-sensitively. Example: subkey
                            // "5.2" with Name "5.2 SR4" is rejected even though the subkey itself
                            // matches.
                            case "5.2":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "5.2"), "Name", out sTmp))
                                {
                                    if ((sTmp == "5.2 SR5") ||
                                        (sTmp == "5.2 SR5 Patch 1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "5.1":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "5.1"), "Name", out sTmp))
                                {
                                    if ((sTmp == "5.1") ||
                                        (sTmp == "5.1 SR1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "5.0":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "5.0"), "Name", out sTmp))
                                {
                                    if ((sTmp == "5.0") ||
                                        (sTmp == "5.0 SR1") ||
                                        (sTmp == "5.0 SR2") ||
                                        (sTmp == "5.0 SR2 Patch 1") ||
                                        (sTmp == "5.0 SR3") ||
                                        (sTmp == "5.0 SR3 Patch 1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "4.1":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "4.1"), "Name", out sTmp))
                                {
                                    if ((sTmp == "4.1 SR2") ||
                                        (sTmp == "4.1 SR2 Patch 1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "4.0":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "4.0"), "Name", out sTmp))
                                {
                                    if ((sTmp == "4.0") ||
                                        (sTmp == "4.0 SR1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.11":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.11"), "Name", out sTmp))
                                {
                                    if (sTmp == "3.11")
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.10":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.10"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.10") ||
                                        (sTmp == "3.10 SR1") ||
                                        (sTmp == "3.10 SR1 Patch 1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.9":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.9"), "Name", out sTmp))
                                {
                                    if (sTmp == "3.9")
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.8":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.8"), "Name", out sTmp))
                                {
                                    if (sTmp == "3.8")
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.7":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.7"), "Name", out sTmp))
                                {
                                    if (sTmp == "3.7")
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.6":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.6"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.6") ||
                                        (sTmp == "3.6 SR1") ||
                                        (sTmp == "3.6 SR1 Patch 1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            // Version 3.5 differs from the other cases: it first reads the Version
                            // value and may rewrite Name before the Name test runs.
                            case "3.5":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.5"), "Version", out sTmp))
                                {
                                    if ((sTmp == "3.5.0.2") || (sTmp == "3.5.0.1"))
                                    {
                                        RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.5"), "Name", "3.5 SR1");
                                    }
                                }
                                if (cfg.sFullVersion == "3.5.0.3") // install 3.5 Patch 1
                                {
                                    if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.5"), "Name", out sTmp))
                                    {
                                        if ((sTmp == "3.5") ||
                                            (sTmp == "3.5 Patch 1"))
                                        {
                                            blCorrespondingPackageVersionFound = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other 3.5 patch accepts a wider set, including "3.5 SR1"
                                    // and the second spelling of Patch 01.
                                    if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.5"), "Name", out sTmp))
                                    {
                                        if ((sTmp == "3.5") ||
                                            (sTmp == "3.5 Patch 1") ||
                                            (sTmp == "3.5 Patch 01") || // there are two versions of 'Patch 01'
                                            (sTmp == "3.5 SR1"))
                                        {
                                            blCorrespondingPackageVersionFound = true;
                                        }
                                    }
                                }
                                continue;
                            case "3.4":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.4"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.4") ||
                                        (sTmp == "3.4 Patch 05/2015") ||
                                        (sTmp == "3.4 Patch 01") ||
                                        (sTmp == "3.4 SR1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.3":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.3"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.3") ||
                                        (sTmp == "3.3 SR1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.2":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.2"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.2") ||
                                        (sTmp == "3.2 Patch 07/2014") ||
                                        (sTmp == "3.2 Patch 09/2014"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.1":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.1"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.1") ||
                                        (sTmp == "3.1 Patch 05/2013") ||
                                        (sTmp == "3.1 Patch 07/2013") ||
                                        (sTmp == "3.1 SR1") ||
                                        (sTmp == "3.1 Patch 10/2013") ||
                                        (sTmp == "3.1 SR2"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "3.0":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "3.0"), "Name", out sTmp))
                                {
                                    if ((sTmp == "3.0") ||
                                        (sTmp == "3.0 Patch 08/2012") ||
                                        (sTmp == "3.0 Patch 10/2012") ||
                                        (sTmp == "3.0 SR1") ||
                                        (sTmp == "3.0 SR1 Patch 01/2013") ||
                                        (sTmp == "3.0 SR1 Patch 02/2013") ||
                                        (sTmp == "3.0 SR1 Patch 03/2013"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "2.6":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "2.6"), "Name", out sTmp))
                                {
                                    if ((sTmp == "2.6") ||
                                        (sTmp == "2.6 SR1") ||
                                        (sTmp == "2.6 SR1 Patch 04/2012") ||
                                        (sTmp == "2.6 SR1 Patch 05/2012"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "2.5":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "2.5"), "Name", out sTmp))
                                {
                                    if ((sTmp == "2.5") ||
                                        (sTmp == "2.5 Patch 04/2011") ||
                                        (sTmp == "2.5 Patch 05/2011"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "2.2":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "2.2"), "Name", out sTmp))
                                {
                                    if ((sTmp == "2.2") ||
                                        (sTmp == "2.2 SR2") ||
                                        (sTmp == "2.2 SR2 Patch 08/2010") ||
                                        (sTmp == "2.2 SR2 Patch 09/2010"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "2.1":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "2.1"), "Name", out sTmp))
                                {
                                    if ((sTmp == "2.1 SR2") ||
                                        (sTmp == "2.1 SR1") ||
                                        (sTmp == "2.1"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                            case "2.0":
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sBaseRegKey, "2.0"), "Name", out sTmp))
                                {
                                    if ((sTmp == "2.0 SR1") ||
                                        (sTmp == "2.0"))
                                    {
                                        blCorrespondingPackageVersionFound = true;
                                    }
                                }
                                continue;
                        }

                        // This is reached only for a matching subkey that has no case above.
                        // Example: subkey "6.0" with sPackageVersion "6.0" is accepted on its name
                        // alone, without reading any value.
                        if (subkey == cfg.sPackageVersion)
                        {
                            blCorrespondingPackageVersionFound = true;
                        }
                    }
                }
            }

            // When no suitable installed version was found, the message lists every configured
            // target version in parentheses.
            if (!blCorrespondingPackageVersionFound)
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                text.Append(WrapperTexts.IDS_NO_CORRESPONDING_PACKAGEVERSION);
                text.Append(" (");
                foreach (string sTmpVersion in cfg.targetVersions)
                {
                    text.Append(sTmpVersion);
                    text.Append("; ");
                }
                // This drops the "; " left after the last entry. Example: targets "5.2" and "5.3"
                // give "(5.2; 5.3)".
                text.Remove(text.Length - 2, 2);
                text.Append(")");
                string title = WrapperTexts.IDS_INSTALL_NOT_POSSIBLE;
                Helper.Show(text.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The abort state is set before AbortProcedure runs. Returning false tells the
                // caller not to continue the installation.
                this.errorCondition = ErrorCondition.abortImmediately;
                this.AbortProcedure();
                return false;
            }

            // The second check reads Version from the subkey named by cfg.sPackageVersion, not
            // from the subkey that matched in the loop.
            sBaseRegKey = System.IO.Path.Combine("Software\\Talnodor\\Case\\_Case-Package", cfg.sPackageVersion);
            RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sBaseRegKey, "Version", out sTmp);
            // A negative result from CompareVersions is treated as a newer version already being
            // installed, and the install is refused. A zero or positive result lets the patch
            // proceed.
            if (commonInfo.CompareVersions(cfg.sFullVersion, sTmp) < 0)
            {
                string text = WrapperTexts.IDS_NEWER_VERSION_INSTALLED + "(" + cfg.sVersionName + ")";
                string title = WrapperTexts.IDS_INSTALL_NOT_POSSIBLE;
                Helper.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.errorCondition = ErrorCondition.abortImmediately;
                this.AbortProcedure();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entry gate for standalone installs. Like the suite check, it returns false only after
        /// the abort has been started.
        /// </summary>
        public bool PrepareStandAloneInstallation()
        {
            // Independent installs, and single-file installs whose target is free, skip both the
            // package check and the registry write below.
            if ((cfg.standaloneType == ConfigFileClass.StandaloneType.independent) ||
                ((cfg.standaloneType == ConfigFileClass.StandaloneType.singleFile) &&
                 cfg.IsTargetFree))
            {
                return true;
            }

            string sBaseRegKey = "Software\\Talnodor\\Case\\_Case-Package";

            string[] subkeys;
            // Any existing package subkey blocks this kind of standalone install, whatever version
            // it names.
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sBaseRegKey, out subkeys) && (subkeys.Length != 0))
            {
                string text = WrapperTexts.IDS_NO_STANDALONE_INSTALL;
                string title = WrapperTexts.IDS_INSTALL_NOT_POSSIBLE;
                Helper.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.errorCondition = ErrorCondition.abortImmediately;
                this.AbortProcedure();
                return false;
            }

            // A null folder is stored as an empty string, so the InstallPath value is always
            // written.
            if (m_sInstallFolderPrograms == null)
            {
                m_sInstallFolderPrograms = "";
            }
            // The chosen program folder is recorded under a separate _Standalone key, outside the
            // package key that was checked above.
            RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, "Software\\Talnodor\\Case\\_Standalone", "InstallPath", m_sInstallFolderPrograms);

            return true;
        }


        /// <summary>
        /// Must be called before the installation so that it captures the state the machine had
        /// beforehand. It only ever sets _blCleanOfficeRegistry to true and never clears it.
        /// </summary>
        public void CheckRegistryBeforeInstall()
        {
            string sValName;
            string sTmp;
            string sRegKey;
            bool blSuccess;

            try
            {
                // On 32-bit systems nothing is checked, and the flag keeps its previous value.
                if (RegistryFunctions.Is64Bit())
                {
                    //old registry key that is created when installing sth like "Access Database Engine"
                    sRegKey = @"SOFTWARE\Microsoft\Office\14.0\Common\FilesPaths";
                    sValName = "mso.dll";
                    sTmp = "";
                    // A failed read means the value did not exist before the install, so it is
                    // marked as one this install may create and that may be removed afterwards. A
                    // value that was already present is left alone.
                    blSuccess = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegKey, sValName, out sTmp);
                    if (!blSuccess)
                        _blCleanOfficeRegistry = true;
                }
            }
            catch
            {
                //ignore any exceptions
            }
        }

        /// <summary>
        /// Deletes the mso.dll value only when CheckRegistryBeforeInstall set the flag, and only on
        /// 64-bit systems, mirroring the condition under which it was checked.
        /// </summary>
        void CleanOfficeRegistry()
        {
            //the registry key "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\14.0\Common\FilesPaths" is deleted if the installation was successful
            if (_blCleanOfficeRegistry)
            {
                if (RegistryFunctions.Is64Bit())
                {
                    //old registry key that is created when installing sth like "Access Database Engine"
                    var sRegKey = @"SOFTWARE\Microsoft\Office\14.0\Common\FilesPaths";
                    var sValName = "mso.dll";
                    RegistryFunctions.DeleteRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegKey, sValName);
                }
            }
        }

        /// <summary>
        /// Loads a whole manifest resource of the executing assembly into memory.
        /// </summary>
        protected byte[] GetEmbeddedResource(String name)
        {
            Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
            // Resource names carry the assembly's namespace prefix. Example: name "x.config" is
            // looked up as "_CSInstallWrapper.x.config".
            String sResourceName = "_CSInstallWrapper." + name;
            using (Stream s = a.GetManifestResourceStream(sResourceName))
            {
                byte[] buffer = new byte[s.Length];

                // The resource is read with a single Read call. A short count throws, so callers
                // never receive a partially filled buffer.
                var c = s.Read(buffer, 0, buffer.Length);
                if (c != s.Length)
                    throw (new Exception(String.Format("Resource length mismatch for {0}: expected {1} found {2}.", name, s.Length, c)));
                return buffer;
            }
        }

        /// <summary>
        /// Post-install hook that replaces one executable's config file with the embedded copy, but
        /// only for one patch version name and one family of objects.
        /// </summary>
        public void AdjustConfigAfterInstall(InstallableObject oI)
        {
            //special configuration requirement: 4.1 Patch 1/2 for Vision
            try
            {
                // All three conditions must hold: the install is a program patch, the version name
                // matches exactly, and the object's internal name has the checked prefix.
                if ((cfg.installationType == ConfigFileClass.InstallationType.programPatch) &&
                    (cfg.sVersionName == "4.1 SR2 Patch 1") &&
                    oI.sInternalName.StartsWith("CASEVision"))
                {
                    var execonfig = GetEmbeddedResource("CASE-Vision.exe.config");
                    // The file is written only when the resource returned some bytes.
                    if (execonfig != null && execonfig.Length != 0)
                    {
                        var sPath = oI.sInstallPath;
                        string sDstDir;
                        // The "%root%" marker is six characters long, which is why Substring(6) is
                        // used. The rest of the path is placed under the program folder, with
                        // CASE-Tools inserted in between for tool objects.
                        if (sPath.StartsWith("%root%"))
                        {
                            sDstDir = m_sInstallFolderPrograms;
                            if (oI.isTool)
                                sDstDir = Path.Combine(sDstDir, "CASE-Tools");
                            sDstDir = Path.Combine(sDstDir, sPath.Substring(6));
                        }
                        else
                        {
                            // Install paths without the marker go to a fixed subfolder of the
                            // program folder.
                            sDstDir = Path.Combine(m_sInstallFolderPrograms, @"CASE-Vision\4.1");
                        }
                        string sDstFile = Path.Combine(sDstDir, "CASE-Vision.exe.config");
                        if (File.Exists(sDstFile))
                        {
                            // An existing config is not overwritten. It is renamed with a suffix
                            // of "_orig_" plus the current time as yyyyMMddHHmmss, so each run
                            // keeps the earlier copy.
                            File.Move(sDstFile, sDstFile + "_orig_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                        }
                        File.WriteAllBytes(sDstFile, execonfig);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box and swallowed, so the caller continues the
                // installation regardless.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called once per installed object. It returns the result of the registry step chosen for
        /// that object.
        /// </summary>
        public bool UpdateRegistryAfterInstall(InstallableObject oI)
        {
            bool blRet;

            // For registry-only objects, a standalone install records nothing and succeeds. A
            // suite install adds the object to a higher package only when it is installed there;
            // otherwise it succeeds without writing.
            if (oI.doRegistryOnly)
            {
                if (cfg.installationType == ConfigFileClass.InstallationType.standalone)
                {
                    blRet = true;
                }
                else
                {
                    if (IsInstalledInHigherPackage(oI))
                    {
                        blRet = AddToHigherPackage(oI);
                    }
                    else
                    {
                        blRet = true;
                    }
                }
            }
            else
            {
                // Objects that were actually installed get the full registry update for the
                // current installation type.
                if (cfg.installationType == ConfigFileClass.InstallationType.standalone)
                {
                    blRet = UpdateRegistryAfterInstallStandalone(oI);
                }
                else
                {
                    blRet = UpdateRegistryAfterInstallSuite(oI);
                }
                // The mso.dll cleanup is tied to this one internal name. It runs after that
                // object's registry update, whatever blRet is.
                if (oI.sInternalName == "AccessDatabaseEngine_x64")
                {
                    this.CleanOfficeRegistry();
                }

            }
            return blRet;
        }

        /// <summary>
        /// Reports whether any actually available version starts with the digit 1, 2, 3 or 4. Only
        /// the first character of each string is checked, and an empty list gives false.
        /// </summary>
        bool HasVersionsBefore5()
        {
            foreach (string sTmpVersion in CommonInfo.actuallyAvailableVersions)
            {
                if (sTmpVersion.StartsWith("4") ||
                    sTmpVersion.StartsWith("3") ||
                    sTmpVersion.StartsWith("2") ||
                    sTmpVersion.StartsWith("1"))
                {
                    return true;
                }
            }
            return false;
        }


    }
}
