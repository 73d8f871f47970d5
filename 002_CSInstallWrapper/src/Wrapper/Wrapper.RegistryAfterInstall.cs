/*
 * Records in the local-machine registry where one installed program lives and which package
 * versions share its key. UpdateRegistryAfterInstallSuite first writes package-wide values (full
 * version, name, language, paths, role) to a per-package key and again to the suite root key. For
 * suite programs it then builds one program key from the registry name and a version key, taking a
 * tool path or a plain program path. Along the way it hands companion objects to
 * UpdateRegistryAfterInstall, calls DeleteKeyFromRegistry for entries of older versions and writes
 * fixed Package lists. It ends by merging a Package list from kept versions that share the
 * program's GUID and from newer entries already stored. All state comes from the form's cfg,
 * culture, install folders, role and actuallyKeptVersions.
 */
using _HelperDll;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace _CSInstallWrapper
{
	public partial class Wrapper : System.Windows.Forms.Form, ILogger
	{
		/// <summary>
		/// Returns false only when an exception is thrown inside the try block, and nothing here
		/// undoes writes made before that point, so a failure can leave some keys updated and
		/// others not. A program whose isCaseSuiteProgram is false gets only the package-wide
		/// values and true. Each oI field read on the branch taken (registry name, internal name,
		/// install path, executable name, GUID) must be non-null, or the exception that follows
		/// becomes false.
		/// </summary>
		public bool UpdateRegistryAfterInstallSuite(_ConfigFile.InstallableObject oI)
		{
			bool result;
			// sPath first holds the suite root for the delete below and is later reused as the
			// tools folder on disk, so its meaning depends on how far the method got.
			string sPath = "Software\\Talnodor\\CASE";
			// This delete runs before the try block, so an exception thrown by it is not turned
			// into false and reaches the caller instead.
			RegistryFunctions.DeleteSubKey(RegistryFunctions.Regkind.LocalMachine, sPath, "_Standalone");
			try
			{
				// sCaseKey never changes, while sKey is repointed many times below and reset from
				// sCaseKey before each new key is built.
				string sCaseKey = "Software\\Talnodor\\CASE";
				string sProgramKeyName = oI.sRegistryName;
				// The display name follows sActualCulture, so the Name values written for tools,
				// and the internal name derived from it for the extra port object, change with the
				// install language.
				string sDisplayName = oI.GetDisplayName(this.sActualCulture);
				// Registry paths are built with Path.Combine because registry subkeys and file
				// paths both use a backslash separator; with package version "5.2" this yields the
				// suite root, then the per-package subkey, then "5.2". Path.Combine would discard
				// the left part if the right part were rooted, and none of the literals here are.
				string sKey = System.IO.Path.Combine("Software\\Talnodor\\CASE\\_CASE-Package", this.cfg.sPackageVersion);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Version", this.cfg.sFullVersion);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Name", this.cfg.sVersionName);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallLanguage", this.sActualCulture);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", this.m_sInstallFolderPrograms);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "LibraryPath", this.m_sInstallFolderLibraries);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallRole", this.sInstallRole);
				// The same install paths, language and role are written again directly on the root
				// key, so the root reflects the latest install while each per-package key keeps
				// its own copy.
				sKey = sCaseKey;
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", this.m_sInstallFolderPrograms);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "LibraryPath", this.m_sInstallFolderLibraries);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallLanguage", this.sActualCulture);
				RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallRole", this.sInstallRole);
				// From here on every program key is built starting from the root.
				sKey = sCaseKey;
				// Programs outside the suite stop after the package-wide values; no program key
				// and no Package list are written for them.
				if (!oI.isCaseSuiteProgram)
				{
					result = true;
				}
				else
				{
					// sPackages starts empty and is only filled by a fixed-version override below
					// or by the kept-version merge at the end; if it is still empty there, no
					// Package value is written. sVersionKey names the version subkey and defaults
					// to the package version.
					string sPackages = "";
					string sVersionKey = this.cfg.sPackageVersion;
					// Tools are keyed as root\Tools\<registry name>\<version key> and point at
					// their executable; all other suite programs are keyed as root\<registry
					// name>\<version key> and point at a folder.
					if (oI.isTool)
					{
						// For any of these internal names the version subkey is pinned to "2.55"
						// instead of the package version, and sPackages is seeded with the package
						// version so the shared key lists which packages use it. Example: package
						// version 5.0 with one of these names writes to ...\Tools\<registry
						// name>\2.55 and the Package list starts with "5.0".
						if (oI.sInternalName == "HWC_2.5" || oI.sInternalName == "HWC_2.6" || oI.sInternalName == "HWC_3.0" || oI.sInternalName == "HWC_3.1" || oI.sInternalName == "HWC_3.2" || oI.sInternalName == "HWC_3.3" || oI.sInternalName == "HWC_3.4" || oI.sInternalName == "HWC_3.5" || oI.sInternalName == "HWC_3.6" || oI.sInternalName == "HWC_3.7" || oI.sInternalName == "HWC_3.8" || oI.sInternalName == "HWC_3.9" || oI.sInternalName == "HWC_3.10" || oI.sInternalName == "HWC_3.11" || oI.sInternalName == "HWC_4.0" || oI.sInternalName == "HWC_4.1" || oI.sInternalName == "HWC_5.0")
						{
							sVersionKey = "2.55";
							sPackages = this.cfg.sPackageVersion;
						}
						// Each of these ifs is separate, but the names compared are distinct, so
						// at most one override applies to a given oI.
						if (oI.sInternalName == "HWC_2.2")
						{
							sVersionKey = "2.55";
							sPackages = this.cfg.sPackageVersion;
						}
						if (oI.sInternalName == "HWC_2.1")
						{
							sVersionKey = "2.49";
							sPackages = this.cfg.sPackageVersion;
						}
						if (oI.sInternalName == "CASE-Corel_2.0")
						{
							// Only this one internal name triggers AddCaseCorelMacroHack, and it
							// runs before any tool key is written.
							this.AddCaseCorelMacroHack();
						}
						string sToolPath;
						// Tools whose internal name has this prefix also get a Name under a fixed
						// "3.9" version subkey, besides the normal tool key written next;
						// sToolPath is scratch here and is overwritten before it is used again.
						if (oI.sInternalName.StartsWith("MigrationToSVC_"))
						{
							sToolPath = System.IO.Path.Combine(sKey, "Tools");
							sToolPath = System.IO.Path.Combine(sToolPath, oI.sRegistryName);
							sToolPath = System.IO.Path.Combine(sToolPath, "3.9");
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sToolPath, "Name", sDisplayName);
						}
						// The tool key is root\Tools\<registry name>\<version key>; the
						// fixed-version overrides above show up only in this last segment.
						sKey = System.IO.Path.Combine(sKey, "Tools");
						sKey = System.IO.Path.Combine(sKey, oI.sRegistryName);
						sKey = System.IO.Path.Combine(sKey, sVersionKey);
						// The tools folder on disk is the programs folder plus a fixed subfolder;
						// Replace strips every "%root%" marker from the configured install path so
						// it can be appended as a relative path. Example: programs folder C:\P and
						// install path "%root%X\5.3" give C:\P\<tools subfolder>\X\5.3 as the
						// working directory.
						sPath = System.IO.Path.Combine(this.m_sInstallFolderPrograms, "CASE-Tools");
						sToolPath = System.IO.Path.Combine(sPath, oI.sInstallPath.Replace("%root%", ""));
						// The WorkingDirectory value is computed again from the same pieces, so it
						// equals sToolPath before the executable name is appended.
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "WorkingDirectory", System.IO.Path.Combine(sPath, oI.sInstallPath.Replace("%root%", "")));
						sToolPath = System.IO.Path.Combine(sToolPath, oI.sExecutableName);
						// For tools InstallPath is the full executable path, whereas the program
						// branch below stores only a folder.
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", sToolPath);
						// ProductCode is the GUID string exactly as configured; no formatting is
						// applied here.
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "ProductCode", oI.sGuid);
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Name", sDisplayName);
						// These five names are built with the current package version, so the
						// comparisons below match only the current package's edition of each tool.
						// With package version 5.3 the names end in "_5.3", and an edition ending
						// in "_5.2" falls through to the empty Parameter.
						string sExportBACnet = "CASE-Export_BACnet_" + this.cfg.sPackageVersion;
						string sExportNovaNet = "CASE-Export_novaNet_" + this.cfg.sPackageVersion;
						string sSun = "CASE-Sun_" + this.cfg.sPackageVersion;
						string sLicenceTransferTool = "LicenceTransferTool_" + this.cfg.sPackageVersion;
						string sNovaNetConfig = "novaNet292Konfig_" + this.cfg.sPackageVersion;
						// Any registry name with this prefix takes only this branch: the three
						// exact names each get their own Parameter, and any other name with the
						// prefix gets no Parameter written here.
						if (oI.sRegistryName.StartsWith("VirtualPort"))
						{
							if (oI.sRegistryName == "VirtualPort")
							{
								// The bracketed token is stored as literal text; nothing in this
								// method substitutes it.
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Parameter", "-mode channels -applicationLanguage [Language]");
								_ConfigFile.InstallableObject oExtra;
								Guid guid;
								// When HasVersionsBefore5 reports true, an extra object with its
								// own registry name is handed to UpdateRegistryAfterInstall; its
								// internal name is made by text replacement on the display name,
								// so it depends on the culture, and it shares oI's install path
								// and the package version.
								if (this.HasVersionsBefore5())
								{
									oExtra = new _ConfigFile.InstallableObject
									{
										sInternalName = sDisplayName.Replace("Virtual Port", "novaNet292"),
										sPackageVersion = this.cfg.sPackageVersion,
										isCaseSuiteProgram = true,
										isTool = true,
										sRegistryName = "VirtualPortnovaNet292",
										sExecutableName = "vpc.exe",
										sProcessName = "vpc",
										sInstallPath = oI.sInstallPath
									};
									// A new random GUID is made on every call, so repeated
									// installs give these synthetic objects different ProductCode
									// values. The same string goes into sGuid and
									// oInstalled.sMSGuid; oInstalled is not set in the
									// initializer, so this line relies on the constructor having
									// created it.
									guid = Guid.NewGuid();
									oExtra.sGuid = (oExtra.oInstalled.sMSGuid = guid.ToString());
									this.UpdateRegistryAfterInstall(oExtra);
								}
								// The monitor object is handed to UpdateRegistryAfterInstall on
								// every run of this branch, whatever HasVersionsBefore5 reports.
								oExtra = new _ConfigFile.InstallableObject
								{
									sInternalName = "Virtual Port Monitor",
									sPackageVersion = this.cfg.sPackageVersion,
									isCaseSuiteProgram = true,
									isTool = true,
									sRegistryName = "VirtualPortMonitor",
									sExecutableName = "vpm.exe",
									sProcessName = "vpm",
									sInstallPath = oI.sInstallPath
								};
								guid = Guid.NewGuid();
								oExtra.sGuid = (oExtra.oInstalled.sMSGuid = guid.ToString());
								this.UpdateRegistryAfterInstall(oExtra);
								// sToolsKey, root\Tools, is the parent key passed to every
								// DeleteKeyFromRegistry call in this branch.
								string sToolsKey = System.IO.Path.Combine(sCaseKey, "Tools");
								// HasVersionsBefore5 is asked again rather than cached. When it
								// reports false, the 5.0 to 5.3 entries of the extra registry name
								// are passed to DeleteKeyFromRegistry, which is the case in which
								// that object was not handed on above.
								if (!this.HasVersionsBefore5())
								{
									this.DeleteKeyFromRegistry("5.3", sToolsKey, "VirtualPortnovaNet292", "5.3", false);
									this.DeleteKeyFromRegistry("5.2", sToolsKey, "VirtualPortnovaNet292", "5.2", false);
									this.DeleteKeyFromRegistry("5.1", sToolsKey, "VirtualPortnovaNet292", "5.1", false);
									this.DeleteKeyFromRegistry("5.0", sToolsKey, "VirtualPortnovaNet292", "5.0", false);
								}
								// The two older registry names are passed for every version from
								// 4.1 down to 1.2, both names per version, newest first, always
								// with false as the last argument.
								this.DeleteKeyFromRegistry("4.1", sToolsKey, "novaNet292", "4.1", false);
								this.DeleteKeyFromRegistry("4.1", sToolsKey, "novaVPort", "4.1", false);
								this.DeleteKeyFromRegistry("4.0", sToolsKey, "novaNet292", "4.0", false);
								this.DeleteKeyFromRegistry("4.0", sToolsKey, "novaVPort", "4.0", false);
								this.DeleteKeyFromRegistry("3.11", sToolsKey, "novaNet292", "3.11", false);
								this.DeleteKeyFromRegistry("3.11", sToolsKey, "novaVPort", "3.11", false);
								this.DeleteKeyFromRegistry("3.10", sToolsKey, "novaNet292", "3.10", false);
								this.DeleteKeyFromRegistry("3.10", sToolsKey, "novaVPort", "3.10", false);
								this.DeleteKeyFromRegistry("3.9", sToolsKey, "novaNet292", "3.9", false);
								this.DeleteKeyFromRegistry("3.9", sToolsKey, "novaVPort", "3.9", false);
								this.DeleteKeyFromRegistry("3.8", sToolsKey, "novaNet292", "3.8", false);
								this.DeleteKeyFromRegistry("3.8", sToolsKey, "novaVPort", "3.8", false);
								this.DeleteKeyFromRegistry("3.7", sToolsKey, "novaNet292", "3.7", false);
								this.DeleteKeyFromRegistry("3.7", sToolsKey, "novaVPort", "3.7", false);
								this.DeleteKeyFromRegistry("3.6", sToolsKey, "novaNet292", "3.6", false);
								this.DeleteKeyFromRegistry("3.6", sToolsKey, "novaVPort", "3.6", false);
								this.DeleteKeyFromRegistry("3.5", sToolsKey, "novaNet292", "3.5", false);
								this.DeleteKeyFromRegistry("3.5", sToolsKey, "novaVPort", "3.5", false);
								this.DeleteKeyFromRegistry("3.4", sToolsKey, "novaNet292", "3.4", false);
								this.DeleteKeyFromRegistry("3.4", sToolsKey, "novaVPort", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sToolsKey, "novaNet292", "3.3", false);
								this.DeleteKeyFromRegistry("3.3", sToolsKey, "novaVPort", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sToolsKey, "novaNet292", "3.2", false);
								this.DeleteKeyFromRegistry("3.2", sToolsKey, "novaVPort", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sToolsKey, "novaNet292", "3.1", false);
								this.DeleteKeyFromRegistry("3.1", sToolsKey, "novaVPort", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sToolsKey, "novaNet292", "3.0", false);
								this.DeleteKeyFromRegistry("3.0", sToolsKey, "novaVPort", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sToolsKey, "novaNet292", "2.6", false);
								this.DeleteKeyFromRegistry("2.6", sToolsKey, "novaVPort", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sToolsKey, "novaNet292", "2.2", false);
								this.DeleteKeyFromRegistry("2.2", sToolsKey, "novaVPort", "2.2", false);
								this.DeleteKeyFromRegistry("2.1", sToolsKey, "novaNet292", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sToolsKey, "novaVPort", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sToolsKey, "novaNet292", "1.2", false);
								this.DeleteKeyFromRegistry("1.2", sToolsKey, "novaVPort", "1.2", false);
							}
							else if (oI.sRegistryName == "VirtualPortnovaNet292")
							{
								// These two branches apply when oI is itself the extra or the
								// monitor object, each with its own Parameter.
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Parameter", "-mode novaNet -applicationLanguage [Language]");
							}
							else if (oI.sRegistryName == "VirtualPortMonitor")
							{
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Parameter", "-applicationLanguage [Language]");
							}
						}
						else if (oI.sInternalName == sExportBACnet || oI.sInternalName == sExportNovaNet || oI.sInternalName == sSun || oI.sInternalName.StartsWith("CASEVision_") || oI.sInternalName == sNovaNetConfig || oI.sInternalName == "novaVPort" || oI.sInternalName == sLicenceTransferTool || oI.sInternalName.StartsWith("MigrationToSVC_"))
						{
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Parameter", "-applicationLanguage [Language]");
						}
						else
						{
							// Every other tool gets an empty Parameter value written to its key.
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Parameter", "");
						}
						// For each edition of the config tool a companion object is built with
						// fixed registry and executable names, a package version taken from the
						// edition suffix, and an install path under that edition's folder. Only
						// the block whose exact name matches runs. Example: the 5.1 edition gives
						// package version "5.1" and install path "%root%...\5.1", independent of
						// cfg.sPackageVersion.
						if (oI.sInternalName == "novaNet292Konfig_2.1")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "2.1";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\2.1";
							// As with the port objects, a fresh random GUID is assigned to both
							// sGuid and oInstalled.sMSGuid on every run.
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_2.2")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "2.2";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\2.2";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_2.5")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "2.5";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\2.5";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_2.6")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "2.6";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\2.6";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.0")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.0";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.0";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.1")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.1";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.1";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						// Same pattern; only the version in the package version and the install
						// path changes from block to block.
						if (oI.sInternalName == "novaNet292Konfig_3.2")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.2";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.2";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.3")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.3";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.3";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.4")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.4";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.4";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.5")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.5";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.5";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.6")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.6";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.6";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.7")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.7";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.7";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.8")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.8";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.8";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.9")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.9";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.9";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.10")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.10";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.10";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_3.11")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "3.11";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\3.11";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_4.0")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "4.0";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\4.0";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_4.1")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "4.1";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\4.1";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						// The 5.x editions follow the same pattern; the last matching block is the
						// only one that runs, because each compares the full internal name.
						if (oI.sInternalName == "novaNet292Konfig_5.0")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "5.0";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\5.0";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_5.1")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "5.1";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\5.1";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_5.2")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "5.2";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\5.2";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						if (oI.sInternalName == "novaNet292Konfig_5.3")
						{
							_ConfigFile.InstallableObject oVPort = new _ConfigFile.InstallableObject();
							oVPort.sInternalName = "novaVPort";
							oVPort.sPackageVersion = "5.3";
							oVPort.isCaseSuiteProgram = true;
							oVPort.isTool = true;
							oVPort.sRegistryName = "novaVPort";
							oVPort.sExecutableName = "novaVPort.exe";
							oVPort.sInstallPath = "%root%novaNet292\\5.3";
							Guid guid = Guid.NewGuid();
							string sNewGuid = guid.ToString();
							oVPort.sGuid = sNewGuid;
							oVPort.oInstalled.sMSGuid = sNewGuid;
							this.UpdateRegistryAfterInstall(oVPort);
						}
						// For service tools a Package list is written on root\Tools\<registry
						// name>\<edition>, listing the edition and every lower 5.x version down to
						// 5.0; any other edition gets no list here.
						if (oI.sInternalName.StartsWith("BACnetStackService"))
						{
							string sServiceKey = System.IO.Path.Combine(sCaseKey, "Tools", oI.sRegistryName);
							if (oI.sInternalName == "BACnetStackService_5.3")
							{
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sServiceKey, "5.3"), "Package", "5.3;5.2;5.1;5.0");
							}
							else if (oI.sInternalName == "BACnetStackService_5.2")
							{
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sServiceKey, "5.2"), "Package", "5.2;5.1;5.0");
							}
							else if (oI.sInternalName == "BACnetStackService_5.1")
							{
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sServiceKey, "5.1"), "Package", "5.1;5.0");
							}
						}
					}
					else
					{
						// Non-tool suite programs: an optional older-builder entry, an optional
						// version override, the program key, and then the suite and component
						// special cases.
						bool bBuilderFound = false;
						// Only this internal name together with this exact GUID text triggers the
						// block; the GUID comparison is an ordinal string match, so a different
						// letter case does not match.
						if (oI.sInternalName == "CASEBuilder_3.4" && oI.sGuid == "{738B43F9-D549-4461-817F-AC7915E77A4D}")
						{
							_ConfigFile.InstallableObject oBuilder = new _ConfigFile.InstallableObject();
							oBuilder.sInternalName = "CASEBuilder_3.3";
							oBuilder.sPackageVersion = "3.3";
							oBuilder.sNewPgmVersion = "3.3.0.0";
							oBuilder.isCaseSuiteProgram = true;
							oBuilder.isTool = false;
							oBuilder.sRegistryName = "CASE-Builder";
							oBuilder.sProcessName = "CASEBuilder";
							oBuilder.sExecutableName = "CASEBuilder.exe";
							oBuilder.sInstallPath = "%root%CASE-Builder\\3.3";
							// Unlike the random GUIDs used for tools, this companion gets a fixed
							// GUID, so repeated runs write the same ProductCode.
							string sNewGuid = "{EE5AAE3E-D9FB-410D-B1FB-74FAF73FDD5A}";
							oBuilder.sGuid = sNewGuid;
							oBuilder.oInstalled.sMSGuid = sNewGuid;
							// The older builder is recorded only when its folder exists on disk:
							// programs folder plus its install path with "%root%" stripped.
							if (System.IO.Directory.Exists(System.IO.Path.Combine(this.m_sInstallFolderPrograms, oBuilder.sInstallPath.Replace("%root%", ""))))
							{
								bBuilderFound = true;
								// The key uses oI's registry name, not oBuilder.sRegistryName,
								// with the older builder's version "3.3" as the last segment.
								string sBuilderKey = System.IO.Path.Combine(sCaseKey, sProgramKeyName);
								sBuilderKey = System.IO.Path.Combine(sBuilderKey, oBuilder.sPackageVersion);
								string sBuilderPath = System.IO.Path.Combine(this.m_sInstallFolderPrograms, oBuilder.sInstallPath.Replace("%root%", ""));
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sBuilderKey, "InstallPath", sBuilderPath);
								RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sBuilderKey, "ProductCode", oBuilder.sGuid);
							}
						}
						// For this name the version subkey is pinned to "1.4" and sPackages is
						// seeded with the package version, as in the tool overrides.
						string sTpcName = "TPC_" + this.cfg.sPackageVersion;
						if (oI.sInternalName == sTpcName)
						{
							sVersionKey = "1.4";
							sPackages = this.cfg.sPackageVersion;
						}
						// Program key: root\<registry name>\<version key>; with no override and
						// package version 5.2 this is root\<registry name>\5.2.
						sKey = System.IO.Path.Combine(sKey, sProgramKeyName);
						sKey = System.IO.Path.Combine(sKey, sVersionKey);
						// When the older builder was found, an empty Package value is written
						// first; the final Package write at the end replaces it only if sPackages
						// is non-empty by then.
						if (bBuilderFound)
						{
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Package", "");
						}
						// For programs InstallPath is a folder directly under the programs folder,
						// with no tools subfolder and no executable name.
						string sInstallPath = System.IO.Path.Combine(this.m_sInstallFolderPrograms, oI.sInstallPath.Replace("%root%", ""));
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", sInstallPath);
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "ProductCode", oI.sGuid);
						string sProgramKey = sKey;	// the Package list below belongs to this key, sKey goes on to others
						string sSuiteName = "CASESuite_" + this.cfg.sPackageVersion;
						// Only the suite entry itself copies its install path and GUID to two more
						// program keys for the current package version.
						if (oI.sInternalName == sSuiteName)
						{
							sKey = sCaseKey;
							sKey = System.IO.Path.Combine(sKey, "CASE-Library-Manager");
							sKey = System.IO.Path.Combine(sKey, this.cfg.sPackageVersion);
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", sInstallPath);
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "ProductCode", oI.sGuid);
							sKey = sCaseKey;
							sKey = System.IO.Path.Combine(sKey, "CASE-Library-Browser");
							sKey = System.IO.Path.Combine(sKey, this.cfg.sPackageVersion);
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPath", sInstallPath);
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "ProductCode", oI.sGuid);
							// The package list read by GetPackageVersionFromRegistry is passed to
							// SetPackagesToRegistry for both extra keys; a null or empty result
							// skips both calls.
							string packageVersionFromRegistry = this.GetPackageVersionFromRegistry();
							if (packageVersionFromRegistry != null && packageVersionFromRegistry.Length > 0)
							{
								string sRootKey = "Software\\Talnodor\\CASE";
								this.SetPackagesToRegistry(packageVersionFromRegistry, sRootKey, "CASE-Library-Manager");
								this.SetPackagesToRegistry(packageVersionFromRegistry, sRootKey, "CASE-Library-Browser");
							}
						}
						// sKey is reset to the root, so DeleteKeyFromRegistry gets the root as its
						// parent key here, whereas the tool branch passed root\Tools.
						if (oI.sInternalName.StartsWith("CASE-Components"))
						{
							sKey = sCaseKey;
							// Editions 3.1 to 3.7 each pass every older version of the two retired
							// program names; the list grows by one version per edition, and
							// "2.1.1" is paired with "2.1".
							if (oI.sInternalName == "CASE-Components_3.1")
							{
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							if (oI.sInternalName == "CASE-Components_3.2")
							{
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							if (oI.sInternalName == "CASE-Components_3.3")
							{
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-Sensors", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-VAV", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							if (oI.sInternalName == "CASE-Components_3.4")
							{
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-Sensors", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-Sensors", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-VAV", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-VAV", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							if (oI.sInternalName == "CASE-Components_3.5")
							{
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-Sensors", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-Sensors", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-Sensors", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-VAV", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-VAV", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-VAV", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							// Same pattern for 3.6, now covering 3.5 as well.
							if (oI.sInternalName == "CASE-Components_3.6")
							{
								this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Sensors", "3.5", false);
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-Sensors", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-Sensors", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-Sensors", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.5", sKey, "CASE-VAV", "3.5", false);
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-VAV", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-VAV", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-VAV", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							if (oI.sInternalName == "CASE-Components_3.7")
							{
								this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Sensors", "3.6", false);
								this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Sensors", "3.5", false);
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-Sensors", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-Sensors", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-Sensors", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-Sensors", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-Sensors", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-Sensors", "2.6", false);
								this.DeleteKeyFromRegistry("3.6", sKey, "CASE-VAV", "3.6", false);
								this.DeleteKeyFromRegistry("3.5", sKey, "CASE-VAV", "3.5", false);
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-VAV", "3.4", false);
								this.DeleteKeyFromRegistry("3.3", sKey, "CASE-VAV", "3.3", false);
								this.DeleteKeyFromRegistry("3.2", sKey, "CASE-VAV", "3.2", false);
								this.DeleteKeyFromRegistry("3.1", sKey, "CASE-VAV", "3.1", false);
								this.DeleteKeyFromRegistry("3.0", sKey, "CASE-VAV", "3.0", false);
								this.DeleteKeyFromRegistry("2.6", sKey, "CASE-VAV", "2.6", false);
								this.DeleteKeyFromRegistry("2.2", sKey, "CASE-VAV", "2.2", false);
								this.DeleteKeyFromRegistry("2.1.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("2.1", sKey, "CASE-VAV", "2.1", false);
								this.DeleteKeyFromRegistry("1.2", sKey, "CASE-VAV", "1.2", false);
							}
							// From edition 3.5 on, the 3.4 entry of this program and the 3.4 and
							// 3.5 entries of the drives tool under Tools are passed to
							// DeleteKeyFromRegistry, and each edition then writes a Package list
							// on root\<registry name>\<edition>.
							if (oI.sInternalName == "CASE-Components_3.5" || oI.sInternalName == "CASE-Components_3.6" || oI.sInternalName == "CASE-Components_3.7" || oI.sInternalName == "CASE-Components_3.8" || oI.sInternalName == "CASE-Components_3.9" || oI.sInternalName == "CASE-Components_3.10" || oI.sInternalName == "CASE-Components_3.11" || oI.sInternalName == "CASE-Components_4.0" || oI.sInternalName == "CASE-Components_4.1" || oI.sInternalName == "CASE-Components_5.0" || oI.sInternalName == "CASE-Components_5.1" || oI.sInternalName == "CASE-Components_5.2" || oI.sInternalName == "CASE-Components_5.3")
							{
								this.DeleteKeyFromRegistry("3.4", sKey, "CASE-Components", "3.4", false);
								// sSubKey first names the Tools parent for the two drives calls,
								// then is repointed to the program's own key for the Package
								// writes.
								string sSubKey = System.IO.Path.Combine(sKey, "Tools");
								this.DeleteKeyFromRegistry("3.4", sSubKey, "CASE-Drives", "3.4", false);
								this.DeleteKeyFromRegistry("3.5", sSubKey, "CASE-Drives", "3.5", false);
								sSubKey = System.IO.Path.Combine(sCaseKey, sProgramKeyName);
								if (oI.sInternalName == "CASE-Components_3.5")
								{
									// Package lists run from the edition down to 3.1, newest
									// first; for example edition 3.6 writes
									// "3.6;3.5;3.4;3.3;3.2;3.1".
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.5"), "Package", "3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.6")
								{
									// From 3.6 on, the entries from 3.5 up to one below the
									// edition are passed as well; from 4.0 on that range stays
									// fixed at 3.5 to 3.11.
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.6"), "Package", "3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.7")
								{
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.7"), "Package", "3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.8")
								{
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.8"), "Package", "3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.8"), "Package", "3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.9")
								{
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.9"), "Package", "3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.9"), "Package", "3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.10")
								{
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.10"), "Package", "3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.10"), "Package", "3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_3.11")
								{
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.11"), "Package", "3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "3.11"), "Package", "3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_4.0")
								{
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "4.0"), "Package", "4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "4.0"), "Package", "4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_4.1")
								{
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "4.1"), "Package", "4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "4.1"), "Package", "4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_5.0")
								{
									// 5.0 passes the same 3.5 to 3.11 entries and writes its list,
									// which also names 4.1 and 4.0 even though those entries are
									// not passed for deletion.
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									if (RegistryFunctions.ExistKey(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.1")))	// only where 5.1 is installed
										RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.1"), "Package", "5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								else if (oI.sInternalName == "CASE-Components_5.1")
								{
									// 5.1 writes both the 5.0 and the 5.1 lists without first
									// checking that the 5.0 key exists, unlike the 5.0 branch,
									// which checks for 5.1.
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.1"), "Package", "5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								// Separate if rather than else-if, but the names are distinct so
								// only one edition block runs; 5.2 rewrites the lists of 5.0 to
								// 5.2.
								if (oI.sInternalName == "CASE-Components_5.2")
								{
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.1"), "Package", "5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.2"), "Package", "5.2;5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
								// 5.3 rewrites the lists of 5.0 to 5.3. For components sPackages
								// stays empty unless kept versions exist, so the list written here
								// survives unless the final merge writes to the same key.
								if (oI.sInternalName == "CASE-Components_5.3")
								{
									this.DeleteKeyFromRegistry("3.11", sKey, "CASE-Components", "3.11", false);
									this.DeleteKeyFromRegistry("3.10", sKey, "CASE-Components", "3.10", false);
									this.DeleteKeyFromRegistry("3.9", sKey, "CASE-Components", "3.9", false);
									this.DeleteKeyFromRegistry("3.8", sKey, "CASE-Components", "3.8", false);
									this.DeleteKeyFromRegistry("3.7", sKey, "CASE-Components", "3.7", false);
									this.DeleteKeyFromRegistry("3.6", sKey, "CASE-Components", "3.6", false);
									this.DeleteKeyFromRegistry("3.5", sKey, "CASE-Components", "3.5", false);
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.0"), "Package", "5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.1"), "Package", "5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.2"), "Package", "5.2;5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
									RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, System.IO.Path.Combine(sSubKey, "5.3"), "Package", "5.3;5.2;5.1;5.0;4.1;4.0;3.11;3.10;3.9;3.8;3.7;3.6;3.5;3.4;3.3;3.2;3.1");
								}
							}
						}
						// Tools skip this restore because their sKey is never moved after the tool
						// key is built.
						sKey = sProgramKey;
					}
					// Kept versions are other configured programs with the same GUID as oI whose
					// package version is in actuallyKeptVersions; oI itself is excluded by
					// reference.
					List<_ConfigFile.InstallableObject> lstKept = this.cfg.installablePrograms.FindAll((_ConfigFile.InstallableObject o) => o.sGuid == oI.sGuid && o != oI && this.actuallyKeptVersions.Contains(o.sPackageVersion));
					if (lstKept.Count > 0)
					{
						// Without an override sPackages is seeded with the version key; with
						// package version 5.2 and no override this is "5.2".
						if (sPackages.Length <= 0)
						{
							sPackages = sVersionKey;
						}
						StringBuilder stringBuilder = new StringBuilder();
						// Each kept object's package version is passed to
						// GetActuallyInstalledPackagesFromFamily, and every package it returns is
						// appended followed by a ";".
						foreach (_ConfigFile.InstallableObject oKept in lstKept)
						{
							if (oKept != oI)
							{
								List<string> actuallyInstalledPackagesFromFamily = this.GetActuallyInstalledPackagesFromFamily(oKept.sPackageVersion);
								if (actuallyInstalledPackagesFromFamily.Count > 0)
								{
									foreach (string sPackage in actuallyInstalledPackagesFromFamily)
									{
										stringBuilder.Append(sPackage + ";");
									}
								}
							}
						}
						// The kept packages go before the existing text: kept packages "5.0" and
						// "5.1" with sPackages "5.2" give "5.0;5.1;5.2".
						sPackages = stringBuilder.ToString() + sPackages;
					}
					// With no override, no kept versions and no seed, nothing is merged and the
					// Package value of sKey is left as it is.
					if (!string.IsNullOrEmpty(sPackages))
					{
						List<string> lstPackages = new List<string>();
						string sExistingPackages = "";
						// A missing or empty stored value leaves lstPackages empty, so only
						// sPackages is written.
						RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Package", out sExistingPackages);
						if (sExistingPackages != null && sExistingPackages.Length > 0)
						{
							char[] separator = new char[]
							{
								';'
							};
							// A stored value without ";" is taken as one entry; otherwise leading
							// and trailing separators are trimmed, the rest is split, and
							// duplicates are dropped. An empty part between two separators stays
							// in the list as "".
							if (sExistingPackages.Contains(separator[0].ToString()))
							{
								foreach (string sPart in sExistingPackages.Trim(separator).Split(separator))
								{
									if (!lstPackages.Contains(sPart))
									{
										lstPackages.Add(sPart);
									}
								}
							}
							else
							{
								lstPackages.Add(sExistingPackages);
							}
						}
						if (lstPackages.Count > 0)
						{
							// Only stored entries newer than the current package version are
							// appended; older or equal ones are dropped unless sPackages already
							// holds them. Example: package 5.1, sPackages "5.1", stored
							// "5.0;5.2;5.3" give "5.1;5.2;5.3". Text that Version cannot parse,
							// including "" or a single number such as "5", throws, and the catch
							// returns false with earlier writes kept.
							Version version = new Version(this.cfg.sPackageVersion);
							foreach (string sExisting in lstPackages)
							{
								if (new Version(sExisting) > version)
								{
									sPackages = sPackages + ";" + sExisting;
								}
							}
						}
						// This overwrites the Package value of sKey, including an empty value
						// written earlier for the older builder.
						RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey, "Package", sPackages);
						// The 2.1 edition is not in this list, so its companion key is not given
						// the merged Package value here.
						if (oI.sInternalName == "novaNet292Konfig_2.2" || oI.sInternalName == "novaNet292Konfig_2.5" || oI.sInternalName == "novaNet292Konfig_2.6" || oI.sInternalName == "novaNet292Konfig_3.0" || oI.sInternalName == "novaNet292Konfig_3.1" || oI.sInternalName == "novaNet292Konfig_3.2" || oI.sInternalName == "novaNet292Konfig_3.3" || oI.sInternalName == "novaNet292Konfig_3.4" || oI.sInternalName == "novaNet292Konfig_3.5" || oI.sInternalName == "novaNet292Konfig_3.6" || oI.sInternalName == "novaNet292Konfig_3.7" || oI.sInternalName == "novaNet292Konfig_3.8" || oI.sInternalName == "novaNet292Konfig_3.9" || oI.sInternalName == "novaNet292Konfig_3.10" || oI.sInternalName == "novaNet292Konfig_3.11" || oI.sInternalName == "novaNet292Konfig_4.0" || oI.sInternalName == "novaNet292Konfig_4.1" || oI.sInternalName == "novaNet292Konfig_5.0" || oI.sInternalName == "novaNet292Konfig_5.1" || oI.sInternalName == "novaNet292Konfig_5.2" || oI.sInternalName == "novaNet292Konfig_5.3")
						{
							// The companion key is derived by replacing the registry name in the
							// tool key: ...\Tools\<registry name>\5.2 becomes ...\Tools\<companion
							// name>\5.2. Replace changes every occurrence, so a registry name that
							// also appears earlier in the path would be replaced there too.
							RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, sKey.Replace(oI.sRegistryName, "novaVPort"), "Package", sPackages);
						}
					}
					// Any suite program that reaches this point returns true, whichever branches
					// wrote values on the way.
					result = true;
				}
			}
			catch (Exception)
			{
				// Any exception from a registry call, from Version parsing or from a null field
				// ends the method here with false; values already written stay in place.
				result = false;
			}
			return result;
		}
	}
}
