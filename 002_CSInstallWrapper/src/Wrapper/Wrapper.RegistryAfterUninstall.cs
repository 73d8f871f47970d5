/*
 * Maintains the CASE registry entries and leftover folders that the installer wrapper writes or
 * removes around installing and uninstalling packages, all in the LocalMachine hive below
 * Software\Talnodor\CASE, with a Tools branch for objects flagged as tools. After install,
 * standalone licence transfer tools get a versioned key holding paths and a product code, and a
 * CorelDRAW macro key is written for package version 2.0. After uninstall,
 * UpdateRegistryAfterUninstall picks the standalone or suite path. The suite path walks the
 * version subkeys of each affected registry name through DeleteKeyFromRegistry, which either
 * deletes a subkey or strips one package version from its semicolon-separated Package value. The
 * cleanup region does the same stripping across every product key but spares subkeys listed as
 * kept, and several methods catch exceptions and turn them into a false return, a message box or
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using _ConfigFile;
using _HelperDll;
using _CommonInfo;
using Microsoft.Win32;

namespace _CSInstallWrapper
{
	public partial class Wrapper : System.Windows.Forms.Form, _HelperDll.ILogger
    {
        /// <summary>
        /// Writes the CASE-Corel key only when the configured package version is exactly the string
        /// "2.0" and CorelDRAW is reported installed; otherwise it does nothing. It stores the
        /// licence culture, two paths built under the Corel install path and the Corel macro
        /// version. There is no try block here, so any exception thrown by the writes is not caught
        /// in this method.
        /// </summary>
        private void AddCaseCorelMacroHack()
        {
            if (cfg.sPackageVersion == "2.0" && commonInfo.corelDrawInfoClass.isInstalledCorelDraw)
            {
                var caseRegPath = @"Software\Talnodor\CASE";
                // Path.Combine joins with a backslash, so the values land in
                // Software\Talnodor\CASE\CASE-Corel.
                string keyName = System.IO.Path.Combine(caseRegPath, "CASE-Corel");
                RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyName, "CaseCorelLanguage", sLicenseCulture);
                // Example: with sCorelInstallPath "<corel>\" this stores
                // "<corel>\Draw\GMS\CaseLibraryTranslations.xml". InstallPath below keeps the
                // trailing backslash of "Draw\GMS\".
                RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyName, "CaseCorelTranslationResourcePath", System.IO.Path.Combine(commonInfo.corelDrawInfoClass.sCorelInstallPath, @"Draw\GMS\CaseLibraryTranslations.xml"));
                RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyName, "InstallPath", System.IO.Path.Combine(commonInfo.corelDrawInfoClass.sCorelInstallPath, @"Draw\GMS\"));
                RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyName, "Version", commonInfo.corelDrawInfoClass.sCorelMacroVersion);
            }
        }


        /// <summary>
        /// Writes the registry key a standalone licence transfer tool needs after it is installed.
        /// Only objects whose internal name begins with LicenceTransferTool_ are touched, and every
        /// other object returns true without any write. It returns false only when an exception
        /// escapes the block, and values written before the failure stay in place.
        /// </summary>
        public bool UpdateRegistryAfterInstallStandalone(_ConfigFile.InstallableObject oI)
        {
            try
            {
                const string cszStandalonelicenseTransfer = "LicenceTransferTool_"; //Name of standalone transfer tools 

                #region LicenceTransferTool_X
                // The prefix test is case-sensitive, so a differently cased internal name is
                // skipped and still returns true.
                if (oI.sInternalName.StartsWith(cszStandalonelicenseTransfer))
                {
                    //add or update registry
                    string licenseversion = oI.sInternalName.Substring(cszStandalonelicenseTransfer.Length); //X in the name, example LicenceTransferTool_X (version number)

                    // The display name is taken in the wrapper's current culture (sActualCulture),
                    // so the stored Name follows the language the wrapper runs in.
                    string displayname = oI.GetDisplayName(sActualCulture); //Translated name of license transfer tool.

                    var caseRegPath = @"Software\Talnodor\CASE";
                    // Tools sit one level lower, under CASE\Tools, which is the same branch the
                    // uninstall code rebuilds from the same flag.
                    if (oI.isTool)
                        caseRegPath = System.IO.Path.Combine(caseRegPath, "Tools");

                    // Resulting key for a tool:
                    // Software\Talnodor\CASE\Tools\<sRegistryName>\<version>.
                    string keyname = System.IO.Path.Combine(caseRegPath, oI.sRegistryName);
                    keyname = System.IO.Path.Combine(keyname, licenseversion);

                    // The working directory is always under CASE-Tools inside the programs install
                    // folder, whether or not isTool is set. The %root% token is removed from the
                    // object's install path before that path is appended.
                    string working_directory = System.IO.Path.Combine(m_sInstallFolderPrograms, "CASE-Tools");
                    working_directory = System.IO.Path.Combine(working_directory, oI.sInstallPath.Replace("%root%", ""));

                    // InstallPath here points at the executable file itself, not at its folder.
                    string install_path = System.IO.Path.Combine(working_directory, oI.sExecutableName);

                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyname, "WorkingDirectory", working_directory);
                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyname, "InstallPath", install_path);

                    // ProductCode stores the object's GUID string as given.
                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyname, "ProductCode", oI.sGuid);

                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyname, "Name", displayname);
                    // The Parameter value is written literally, bracketed token included; nothing
                    // in this method substitutes it.
                    RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, keyname, "Parameter", "-applicationLanguage [Language]");
               }
                #endregion LicenceTransferTool_X
            }
            catch (Exception )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the RS485USB-Driver folder left inside the CASE-Sensors_ and CASE-VAV_ package
        /// folders after they are uninstalled. It always returns true. A missing folder is skipped,
        /// and any exception is swallowed, such as an IOException from a locked file during the
        /// recursive delete.
        /// </summary>
        public bool UpdateAfterUninstall(_ConfigFile.InstallableObject o)
        {
            //delete left overs of cp210 installation
            try
            {
                #region CASE-Sensors_X or CASE-VAV_X
                // Both are case-sensitive prefix tests, so any version suffix qualifies.
                if (o.sInternalName.StartsWith("CASE-Sensors_") || o.sInternalName.StartsWith("CASE-VAV_"))
                {
                    string folderName;
                    // Prefers the install location recorded for the installed product. A null
                    // installed record, a null location or an empty string falls through to a path
                    // rebuilt from configuration.
                    if (o.oInstalled != null && o.oInstalled.sMSInstallLocation != null && o.oInstalled.sMSInstallLocation.Length > 0)
                    {
                        folderName = o.oInstalled.sMSInstallLocation;
                    }
                    else
                    {
                        // Rebuilds the folder the way the install side does: tools under
                        // CASE-Tools, others directly in the programs folder, each followed by the
                        // install path with %root% stripped.
                        if (o.isTool)
                            folderName = System.IO.Path.Combine(m_sInstallFolderPrograms, "CASE-Tools");
                        else
                            folderName = m_sInstallFolderPrograms;

                        folderName = System.IO.Path.Combine(folderName, o.sInstallPath.Replace("%root%", ""));
                    }

                    // Example: location "<programs>\CASE-Sensors" yields
                    // "<programs>\CASE-Sensors\RS485USB-Driver", which is deleted with all its
                    // contents.
                    folderName = System.IO.Path.Combine(folderName, "RS485USB-Driver");
                    if (System.IO.Directory.Exists(folderName))
                        System.IO.Directory.Delete(folderName, true);
                }
                #endregion CASE-Sensors_X or CASE-VAV_X
            }
            catch
            { }

            return true;
        }


        /// <summary>
        /// Chooses the uninstall cleanup by the configured installation type. Standalone
        /// configurations go to UpdateRegistryAfterUninstallStandalone, and every other type goes
        /// to the suite variant, with doRegistryOnly passed through unchanged.
        /// </summary>
        public bool UpdateRegistryAfterUninstall(_ConfigFile.InstallableObject oI, bool doRegistryOnly)
        {
            if (cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone)
                return UpdateRegistryAfterUninstallStandalone(oI, doRegistryOnly);
            else
                return UpdateRegistryAfterUninstallSuite(oI, doRegistryOnly);
        }

        /// <summary>
        /// Removes the registry traces of an uninstalled suite object and returns true, or false
        /// when an exception reaches the outer catch. The steps run in a fixed order: remove the
        /// _Standalone subkey, clean the object's own registry name for each version of its package
        /// family, clean extra names or versions chosen by internal name, then remove the Tools
        /// subkey last. doRegistryOnly is forwarded to every DeleteKeyFromRegistry call, and it
        /// also stops the CASE-Sun deployment folders from being deleted.
        /// </summary>
        public bool UpdateRegistryAfterUninstallSuite(_ConfigFile.InstallableObject oI, bool doRegistryOnly)
        {
            //1. search for registry name, delete entry if package is the installed ones
            try
            {
                
                string sKeyName;

                //german transfer license tool is besides SensorManager the only one, which is "standalone" only installed (but within suite folder)
                //special case: uninstall should also uninstall the standalone too, see SDVD-359
                var caseRegPath = @"Software\Talnodor\CASE"; 
                // Runs for every object before anything specific to it, so the _Standalone subkey
                // goes whichever package is removed.
                RegistryFunctions.DeleteSubKey(RegistryFunctions.Regkind.LocalMachine, caseRegPath, "_Standalone");

                sKeyName = @"Software\Talnodor\CASE";
                // This base path is reused by every call below, including the explicit cases, so a
                // tool's extra registry names are also looked up under Tools.
                if (oI.isTool)
                    sKeyName = System.IO.Path.Combine(sKeyName, "Tools");
				// Each string from GetPackagesFromFamily is passed both as the Package value to
				// strip and as the version subkey name to match. A subkey is handled if it is
				// named after any family version or references that version in its Package value.
				foreach (string packageVersion in GetPackagesFromFamily(oI.sPackageVersion))
					DeleteKeyFromRegistry(packageVersion, sKeyName, oI.sRegistryName, packageVersion, doRegistryOnly);
                // These cases clean keys whose registry name or version subkey differs from the
                // object's own registry name and package version. In each call the object's own
                // package version is what gets stripped from Package values, and the literal is
                // the subkey name to match. Internal names not listed get no extra cleanup.
                switch (oI.sInternalName)
                {
                    // Each suite version cleans the Library Manager and Library Browser keys at
                    // the subkey named after that same version.
                    case "CASESuite_5.3":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "5.3", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "5.3", doRegistryOnly);
                        break;

                    case "CASESuite_5.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "5.2", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "5.2", doRegistryOnly);
                        break;

                    case "CASESuite_5.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "5.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "5.1", doRegistryOnly);
                        break;

                    case "CASESuite_5.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "5.0", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "5.0", doRegistryOnly);
                        break;

                    case "CASESuite_4.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "4.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "4.1", doRegistryOnly);
                        break;

                    case "CASESuite_4.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "4.0", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "4.0", doRegistryOnly);
                        break;

                    case "CASESuite_3.11":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.11", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.11", doRegistryOnly);
                        break;
                    case "CASESuite_3.10":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.10", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.10", doRegistryOnly);
                        break;
                    case "CASESuite_3.9":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.9", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.9", doRegistryOnly);
                        break;
                    case "CASESuite_3.8":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.8", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.8", doRegistryOnly);
                        break;

                    case "CASESuite_3.7":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.7", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.7", doRegistryOnly);
                        break;

                    case "CASESuite_3.6":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.6", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.6", doRegistryOnly);
                        break;

                    case "CASESuite_3.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.5", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.5", doRegistryOnly);
                        break;

                    case "CASESuite_3.4":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.4", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.4", doRegistryOnly);
                        break;

                    case "CASESuite_3.3":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.3", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.3", doRegistryOnly);
                        break;

                    case "CASESuite_3.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.2", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.2", doRegistryOnly);
                        break;

                    case "CASESuite_3.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.1", doRegistryOnly);
                        break;

                    case "CASESuite_3.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "3.0", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "3.0", doRegistryOnly);
                        break;

                    // 2.6 also removes the 2.5 subkeys of both tools, because subkeys are matched
                    // by exact name only.
                    case "CASESuite_2.6":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.6", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.6", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.5", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.5", doRegistryOnly);
                        break;

                    case "CASESuite_2.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.5", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.5", doRegistryOnly);
                        break;

                    case "CASESuite_2.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.2", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.2", doRegistryOnly);
                        break;

                    case "CASESuite_2.1.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.1.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.1.1", doRegistryOnly);
                        break;

                    case "CASESuite_2.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "2.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "2.1", doRegistryOnly);
                        break;

                    case "CASESuite_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Manager", "1.2", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Library-Browser", "1.2", doRegistryOnly);
                        break;

                    // All these TPC versions map to the single subkey 1.4 under the object's own
                    // registry name; 2.1 and 1.2 below use other subkey numbers.
                    case "TPC_5.3":
                    case "TPC_5.2":
                    case "TPC_5.1":
                    case "TPC_5.0":
                    case "TPC_4.1":
                    case "TPC_4.0":
                    case "TPC_3.11":
                    case "TPC_3.10":
                    case "TPC_3.9":
                    case "TPC_3.8":
                    case "TPC_3.7":
                    case "TPC_3.6":
                    case "TPC_3.5":
                    case "TPC_3.4":
                    case "TPC_3.3":
                    case "TPC_3.2":
                    case "TPC_3.1":
                    case "TPC_3.0":
                    case "TPC_2.6":
                    case "TPC_2.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "1.4", doRegistryOnly);
                        break;

                    case "TPC_2.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "1.4", doRegistryOnly);
                        break;

                    case "TPC_2.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "1.3.8", doRegistryOnly);
                        break;

                    case "TPC_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "1.3", doRegistryOnly);
                        break;


                    // Virtual port packages clean two separate registry names, each at the subkey
                    // named after the package version.
                    case "VirtualPort_5.3":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "5.3", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "5.3", doRegistryOnly);
                        break;

                    case "VirtualPort_5.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "5.2", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "5.2", doRegistryOnly);
                        break;

                    case "VirtualPort_5.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "5.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "5.1", doRegistryOnly);
                        break;

                    case "VirtualPort_5.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "5.0", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "5.0", doRegistryOnly);
                        break;

                    case "VirtualPort_4.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "4.1", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "4.1", doRegistryOnly);
                        break;

                    case "VirtualPort_4.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "4.0", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "4.0", doRegistryOnly);
                        break;

                    case "VirtualPort_3.11":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "3.11", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "3.11", doRegistryOnly);
                        break;
                    case "VirtualPort_3.10":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "3.10", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "3.10", doRegistryOnly);
                        break;
                    case "VirtualPort_3.9":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "3.9", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "3.9", doRegistryOnly);
                        break;
                    case "VirtualPort_3.8":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortnovaNet292", "3.8", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "VirtualPortMonitor", "3.8", doRegistryOnly);
                        break;

                    // Each configurator version cleans novaVPort at its own version. 2.6 also
                    // covers 2.5, and 2.1 uses subkey 2.1.1.
                    case "novaNet292Konfig_5.3":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "5.3", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_5.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "5.2", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_5.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "5.1", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_5.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "5.0", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_4.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "4.1", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_4.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "4.0", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.11":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.11", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.10":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.10", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.9":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.9", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.8":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.8", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_3.7":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.7", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_3.6":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.6", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_3.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.5", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_3.4":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.4", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.3":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.3", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.2", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.1", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_3.0":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "3.0", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_2.6":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "2.6", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "2.5", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_2.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "2.5", doRegistryOnly);
                        break;
                    case "novaNet292Konfig_2.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "2.2", doRegistryOnly);
                        break;

                    case "novaNet292Konfig_2.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "novaVPort", "2.1.1", doRegistryOnly);
                        break;

                    // These HWC versions try all four subkeys. A subkey that is absent never
                    // matches during the enumeration, so nothing is deleted for it.
                    case "HWC_5.3":
                    case "HWC_5.2":
                    case "HWC_5.1":
                    case "HWC_5.0":
                    case "HWC_4.1":
                    case "HWC_4.0":
                    case "HWC_3.11":
                    case "HWC_3.10":
                    case "HWC_3.9":
                    case "HWC_3.8":
                    case "HWC_3.7":
                    case "HWC_3.6":
                    case "HWC_3.5":
                    case "HWC_3.4":
                    case "HWC_3.3":
                    case "HWC_3.2":
                    case "HWC_3.1":
                    case "HWC_3.0":
                    case "HWC_2.6":
                    case "HWC_2.5":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.55", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.50", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.48", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.49", doRegistryOnly);
                        break;

                    case "HWC_2.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.55", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.50", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.48", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.49", doRegistryOnly);
                        break;

                    //Problem in EN, GER because Version 2.1 of license key tool was abandoned to have same version as the hardware configurator,
                    //but in IT it was delivered as a mistake, so check keys for uninstall of both
                    case "HWC_2.1":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.48", doRegistryOnly);
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.49", doRegistryOnly);
                        break;

                    // HWC_1.2 cleans only subkey 2.47.
                    case "HWC_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "2.47", doRegistryOnly);
                        break;

                    // The offer tool's subkey is always 1.0, whatever the package version.
                    case "CASEOffer_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, oI.sRegistryName, "1.0", doRegistryOnly);
                        break;

                    // The data server and web server packages both clean the same CASE-Monitor
                    // registry name at subkey 1.2.
                    case "CASEMonitorDataServer_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Monitor", "1.2", doRegistryOnly);
                        break;

                    case "CASEMonitorWebServer_1.2":
                        DeleteKeyFromRegistry(oI.sPackageVersion, sKeyName, "CASE-Monitor", "1.2", doRegistryOnly);
                        break;
                    case "CASE-Sun_3.7":
                    case "CASE-Sun_3.6":
                    case "CASE-Sun_3.5":
                    case "CASE-Sun_3.4":
                    case "CASE-Sun_3.3":
                    case "CASE-Sun_3.2":
                    case "CASE-Sun_3.1":
                    case "CASE-Sun_3.0":
                    case "CASE-Sun_2.6":
                    case "CASE-Sun_2.2":
                    case "CASE-Sun_2.1.1":
                        // These CASE-Sun versions touch no registry key here. Instead they remove
                        // a deployment folder, and that step is skipped entirely when
                        // doRegistryOnly is set.
                        try
                        {
                            if (!doRegistryOnly)
                            {
                                // Example: internal name "CASE-Sun_3.7" removes
                                // CASE-Suite-Deployment\3.7 under Talnodor in the common
                                // application data folder, with all its contents.
                                System.IO.Directory.Delete(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                                    "Talnodor", "CASE-Suite-Deployment", oI.sInternalName.Replace("CASE-Sun_", "")), true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is shown to the user in a message box and then swallowed.
                            // The method still goes on to remove the Tools subkey and return true.
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                        break;


                }

                //at last, delete "Tools" folder in case-registry
                sKeyName = @"Software\Talnodor\CASE";
                // Always issued at the CASE root, whether or not the object was a tool, and only
                // after every product key below it has been processed.
                RegistryFunctions.DeleteSubKey(RegistryFunctions.Regkind.LocalMachine, sKeyName, "Tools");

                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Cleans the version subkeys under sRegPath\sRegistryName for one package version. Each
        /// subkey is judged by its Package value, a semicolon-separated list of package versions.
        /// An exact match is deleted; a list containing the version loses that entry and is written
        /// back; a subkey without a Package value is deleted only when its name equals sSubKey.
        /// When doRegistryOnly is false, a subkey named sSubKey and a subkey whose list was just
        /// shortened are deleted too, and the registry-name key is passed to DeleteSubKey at the
        /// end.
        /// </summary>
        private void DeleteKeyFromRegistry(string sPackageVersion, string sRegPath, string sRegistryName, string sSubKey, bool doRegistryOnly)
        {
            // Example: sRegPath "Software\Talnodor\CASE\Tools" with sRegistryName "<name>" gives
            // the key whose children are the version subkeys.
            string sKeyName = System.IO.Path.Combine(sRegPath, sRegistryName);
            // Names are collected first, so no key is removed while the enumerated list is still
            // being walked.
            List<string> keysToDelete = new List<string>();

            List<string> sSubKeys = null;
            // A failed enumeration, a null list or an empty list skips straight to the final
            // deletions, which then have only the registry-name key to handle.
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sKeyName, ref sSubKeys) && sSubKeys != null && sSubKeys.Count > 0)
            {
                foreach (string s in sSubKeys)
                {
                    try
                    {
                        // Subkeys that cannot be opened are skipped. An exception for one subkey
                        // is swallowed, and the loop moves on to the next.
                        if ((RegistryFunctions.GetRegKey(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s))) != null)
                        {
                            string sPackageVersions;
                            // A missing, null or empty Package value sends the subkey to the
                            // name-only test below.
                            if ((RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s), "Package", out sPackageVersions)) && sPackageVersions != null && sPackageVersions.Length > 0)
                            {
                                //new version with package versions

                                //checken ob package versions steht
                                if (sPackageVersions == sPackageVersion)
                                    keysToDelete.Add(s);
                                else
                                {
                                    // Reached only when the Package value differs from the
                                    // requested version. Without doRegistryOnly, the subkey named
                                    // after the requested version goes regardless of any other
                                    // references it holds.
                                    if (s == sSubKey && !doRegistryOnly)
                                        keysToDelete.Add(s);
                                    else
                                    {
                                        char[] sep = { ';' };
                                        // Example: Package "5.2;5.3" with sPackageVersion "5.3"
                                        // gives refs ["5.2","5.3"]. List.Remove drops only the
                                        // first matching entry.
                                        List<string> refs = new List<string>(sPackageVersions.Split(sep));
                                        if (refs.Contains(sPackageVersion))
                                        {
                                            refs.Remove(sPackageVersion);
                                            if (refs.Count > 0)
                                            {
                                                // In that example the value is rewritten as "5.2".
                                                // Unless doRegistryOnly is true, the subkey is then
                                                // deleted as well, so the rewritten value remains
                                                // only in registry-only mode.
                                                RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s), "Package", String.Join(";", refs.ToArray()));
                                                if (!doRegistryOnly)
                                                    keysToDelete.Add(s);
                                            }
                                            else
                                                keysToDelete.Add(s);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //old version without package versions
                                if (s == sSubKey)
                                {
                                    // Subkeys written without a Package value are matched by name
                                    // alone, for example subkey "1.4" for a call with sSubKey
                                    // "1.4".
                                    keysToDelete.Add(s);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Each collected subkey is removed together with its whole tree.
            foreach (string s in keysToDelete)
                RegistryFunctions.DeleteSubKeyTree(RegistryFunctions.Regkind.LocalMachine, sKeyName, s);

            // Runs on every call, even when nothing was collected, so the registry-name key is
            // handed to DeleteSubKey after each pass over its version subkeys.
            RegistryFunctions.DeleteSubKey(RegistryFunctions.Regkind.LocalMachine, sRegPath, sRegistryName);
        }

        #region cleanup

        /// <summary>
        /// Strips one package version from every product key under CASE and under CASE\Tools.
        /// Subkeys that referenced only that version are deleted, except those whose names are in
        /// keptPackages. The package string also serves as the subkey name for keys without a
        /// Package value.
        /// </summary>
        private void DeletePackageReference(string packageToDelete, List<string> keptPackages)
        {
            string sKeyName = @"Software\Talnodor\CASE";
            List<string> sSubKeys = null;
            // Only direct children of CASE are enumerated. A failed or empty enumeration skips the
            // root pass, but the Tools pass below still runs.
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sKeyName, ref sSubKeys) && sSubKeys != null && sSubKeys.Count > 0)
            {
                foreach (string s in sSubKeys)
                {
                    // _CASE-Package and Tools are skipped at the root; Tools is walked as its own
                    // level in the second pass.
                    if (s != "_CASE-Package" && s != "Tools")
                        DeletePackageReferenceFromRegistry(packageToDelete, sKeyName, s, packageToDelete, keptPackages);
                }
            }

            // The second pass treats every child of CASE\Tools as a product key, with no
            // exclusions.
            sKeyName += @"\Tools";
            sSubKeys = null;
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sKeyName, ref sSubKeys) && sSubKeys != null && sSubKeys.Count > 0)
            {
                foreach (string s in sSubKeys)
                {
                    DeletePackageReferenceFromRegistry(packageToDelete, sKeyName, s, packageToDelete, keptPackages);
                }
            }
        }

        /// <summary>
        /// Works like DeleteKeyFromRegistry but has no doRegistryOnly variants. An exact Package
        /// match marks a subkey; a list that still holds other versions is written back and the
        /// subkey is kept; a subkey without Package is marked only when named sSubKey. Marked
        /// subkeys whose names appear in keptPackages survive.
        /// </summary>
        private void DeletePackageReferenceFromRegistry(string sPackageVersion, string sRegPath, string sRegistryName, string sSubKey, List<string> keptPackages)
        {
            string sKeyName = System.IO.Path.Combine(sRegPath, sRegistryName);
            List<string> tempKeys = new List<string>();
            List<string> sSubKeys = null;
            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sKeyName, ref sSubKeys) && sSubKeys != null && sSubKeys.Count > 0)
            {
                foreach (string s in sSubKeys)
                {
                    try
                    {
                        if ((RegistryFunctions.GetRegKey(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s))) != null)
                        {
                            string sPackageVersions;
                            // As in DeleteKeyFromRegistry, a missing, null or empty Package value
                            // falls through to the name-only test, and exceptions per subkey are
                            // swallowed.
                            if ((RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s), "Package", out sPackageVersions)) && sPackageVersions != null && sPackageVersions.Length > 0)
                            {
                                //new version with package versions

                                //checken ob package versions steht
                                if (sPackageVersions == sPackageVersion)
                                    tempKeys.Add(s);
                                else
                                {
                                    char[] sep = { ';' };
                                    List<string> refs = new List<string>(sPackageVersions.Split(sep));
                                    // Example: Package "4.1;5.0" with sPackageVersion "4.1" is
                                    // rewritten as "5.0", and the subkey stays.
                                    if (refs.Contains(sPackageVersion))
                                    {
                                        refs.Remove(sPackageVersion);
                                        if (refs.Count > 0)
                                        {
                                            RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sKeyName, s), "Package", String.Join(";", refs.ToArray()));
                                        }
                                        else
                                            tempKeys.Add(s);
                                    }
                                }
                            }
                            else
                            {
                                // Old-style subkeys are marked only when their name equals the
                                // package string, for example subkey "5.0" for package "5.0".
                                if (s == sSubKey)
                                    tempKeys.Add(s);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // keptPackages is compared against subkey names, so a marked subkey whose name is
                // listed there is left in place with its Package value unchanged.
                foreach (string s in tempKeys)
                {
                    if (!keptPackages.Contains(s))
                        RegistryFunctions.DeleteSubKeyTree(RegistryFunctions.Regkind.LocalMachine, sKeyName, s);
                }

                // This call sits inside the enumeration check. A registry name with no subkeys, or
                // one that could not be enumerated, is never passed to DeleteSubKey here.
                RegistryFunctions.DeleteSubKey(RegistryFunctions.Regkind.LocalMachine, sRegPath, sRegistryName);
            }
        }
        #endregion

    }

}
