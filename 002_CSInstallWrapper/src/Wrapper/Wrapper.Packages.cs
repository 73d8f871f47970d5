/*
 * Keeps the suite's package and program bookkeeping in the local-machine registry consistent, and
 * also handles the install log and the copying of translation files. Package versions are subkeys
 * of a package key under the vendor root. Each program has one subkey per version, under the root
 * or its Tools subkey. A version subkey can hold a ProductCode and a semicolon-separated Package
 * value naming the package versions that share it. GetPackageVersionFromRegistry refills the
 * shared packageVersionsFromRegistry list, and IsInstalledInOtherPackage and AddToHigherPackage
 * read that list as last refreshed. CheckRegistryConsistency migrates a legacy layout, prunes
 * entries whose files are gone, logs missing MSI registrations and finally rewrites Package
 * values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace _CSInstallWrapper
{
	public partial class Wrapper : System.Windows.Forms.Form, _HelperDll.ILogger
	{		
		/// <summary>
		/// Refreshes the uninstallable-program info, then removes the package version subkeys that
		/// are not kept and not newer than the configured version. For example, with a configured
		/// 2.0, subkeys 1.2, 2.0 and 3.0, and 1.2 kept, only 2.0 is deleted: 1.2 is kept and 3.0 is
		/// newer. An equal version is deleted because the &lt; test is false for it. A subkey name
		/// that System.Version cannot parse makes the constructor throw, and nothing here catches
		/// it.
		/// </summary>
		public void UpdateRegistryAfterUninstallSuiteAll()
        {
			// Both refresh calls run before the standalone check, so a standalone installation
			// still gets the refreshed uninstallable info before the early return.
			commonInfo.uninstallableInfoClass.GetUninstallablePrograms();
			commonInfo.uninstallableInfoClass.GetUninstallableVersions();
            if (cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.standalone)
            {
                return;
            }
            // cfg.sPackageVersion must be a parsable version string such as "2.0", or this
            // constructor throws out of the method.
            System.Version vFromCfg = new System.Version(cfg.sPackageVersion);
            string regPath = "Software\\Talnodor\\CASE\\_CASE-Package";
            List<string> probablyToDelete = new List<string>();
            string[] versions = null;
            _HelperDll.RegistryFunctions.Regkind baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
            _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath, out versions);
            if (versions != null)
            {
                foreach (var version in versions)
                {
                    if (actuallyKeptVersions.Contains(version))
                    {
                        continue;
                    }
                    if (vFromCfg < new System.Version(version))
                    {
                        continue;
                    }
                    // The removed names are collected so that DeletePackageReference can be called
                    // for each of them after the package key itself has been handled.
                    probablyToDelete.Add(version);
                    _HelperDll.RegistryFunctions.DeleteSubKey(baseKey, regPath, version);
                }
            }
            regPath = "Software\\Talnodor\\CASE";
            // The package key is deleted from its parent and then enumerated again at the same
            // path. lKeysWithinPackage therefore holds only the subkeys that still exist after
            // this delete, or stays empty when the enumeration yields null.
            _HelperDll.RegistryFunctions.DeleteSubKey(baseKey, regPath, "_CASE-Package");
            regPath = "Software\\Talnodor\\CASE\\_CASE-Package";
            List<string> lKeysWithinPackage = new List<string>();
            versions = null;
            _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath, out versions);
            if (versions != null)
            {
                lKeysWithinPackage.AddRange(versions);
            }
            // Each removed version is passed together with the list of surviving package subkeys.
            foreach (var sP in probablyToDelete)
            {
                DeletePackageReference(sP, lKeysWithinPackage);
            }
        }
        /// <summary>
        /// Only objects whose internal name carries the prefix get a version-specific delete. The
        /// version is the rest of the name, so "LicenceTransferTool_2.1" gives "2.1".
        /// doRegistryOnly is passed through unchanged. Any exception turns into a false result, and
        /// true means no exception occurred.
        /// </summary>
        public bool UpdateRegistryAfterUninstallStandalone(_ConfigFile.InstallableObject oI, bool doRegistryOnly)
        {
            try
            {
                string regPath;
                string prefix = "LicenceTransferTool_";
                if (oI.sInternalName.StartsWith(prefix))
                {
                    string sLicenseVersion = oI.sInternalName.Substring(prefix.Length);
                    regPath = "Software\\Talnodor\\CASE";
                    if (oI.isTool)
                    {
                        // Tool entries live under the Tools subkey of the root, so the delete
                        // looks there for them.
                        regPath = Path.Combine(regPath, "Tools");
                    }
                    DeleteKeyFromRegistry(oI.sPackageVersion, regPath, oI.sRegistryName, sLicenseVersion, doRegistryOnly);
                }
                regPath = "Software\\Talnodor\\CASE";
                // The Tools key under the root is deleted for every object passed in, not only for
                // prefixed ones.
                _HelperDll.RegistryFunctions.DeleteSubKey(_HelperDll.RegistryFunctions.Regkind.LocalMachine, regPath, "Tools");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
		
		
		/// <summary>
		/// The match uses List.Contains on the static list, so the equality defined by
		/// InstallableObject decides whether a configured object counts as installed.
		/// </summary>
		public bool IsAlreadyInstalled(_ConfigFile.InstallableObject oI)
		{
			return _CommonInfo.CommonInfo.actuallyUninstallablePrograms.Contains(oI);
		}
		
		
        /// <summary>
        /// Enumerates the package version subkeys, replaces packageVersionsFromRegistry with them
        /// and returns them joined by semicolons in enumeration order. For example, subkeys 1.2 and
        /// 2.0 give "1.2;2.0". If the enumeration fails, the list is left as it was and "" is
        /// returned.
        /// </summary>
        private string GetPackageVersionFromRegistry()
        {
            string[] versions = null;
            _HelperDll.RegistryFunctions.Regkind baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
            if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, "Software\\Talnodor\\CASE\\_CASE-Package", out versions))
            {
                packageVersionsFromRegistry.Clear();
                packageVersionsFromRegistry.AddRange(versions);
                try
                {
                    string sPackages = "";
                    bool bFirst = true;
                    foreach (var version in versions)
                    {
                        // bFirst keeps a leading separator out of the joined string, so a single
                        // version comes back without any semicolon.
                        if (bFirst)
                        {
                            bFirst = false;
                            sPackages = sPackages + version;
                        }
                        else
                        {
                            sPackages = sPackages + ";" + version;
                        }
                    }
                    return sPackages;
                }
                catch
                {
                }
            }

            return "";
        }
        /// <summary>
        /// Higher-package mode of IsInstalledInOtherPackage.
        /// </summary>
        public bool IsInstalledInHigherPackage(_ConfigFile.InstallableObject oInstall)
        {
            return IsInstalledInOtherPackage(oInstall, true);
        }
        /// <summary>
        /// Collects every version tied to the program: the name of each matching version subkey
        /// plus the entries of its Package value. In higher mode the result is true when a
        /// collected version is a registered package newer than the configured one. Otherwise it is
        /// true when a collected version is a registered package, differs from the object's own
        /// package version and is in actuallyKeptVersions. Any exception yields false.
        /// </summary>
        public bool IsInstalledInOtherPackage(_ConfigFile.InstallableObject oInstall, bool blHigher = false)
        {
            try
            {
                System.Version vFromCfg = new System.Version(cfg.sPackageVersion);
                bool blRes = false;
                // Quick gate: if no registered package is newer than the configured version, no
                // program can sit in a higher package, so the key scan is skipped.
                if (blHigher)
                {
                    foreach (var stringtmp in packageVersionsFromRegistry)
                    {
                        System.Version vActual = new System.Version(stringtmp);
                        if (vFromCfg < vActual)
                        {
                            blRes = true;
                            break;
                        }
                    }
                    if (!blRes)
                    {
                        return false;
                    }
                }
                string sRegPath = "Software\\Talnodor\\CASE";
                if (oInstall.isTool)
                {
                    sRegPath = Path.Combine(sRegPath, "Tools");
                }
                // For a tool the path becomes root\Tools\<sRegistryName>, and for other programs
                // root\<sRegistryName>. Each subkey below it is one installed version.
                sRegPath = Path.Combine(sRegPath, oInstall.sRegistryName);
                List<String> lVersions = new List<string>();
                List<String> lKeys = null;
                var baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
                if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sRegPath, ref lKeys))
                {
                    if (lKeys != null)
                    {
                        if (lKeys.Count > 0)
                        {
                            foreach (String keyTmp in lKeys)
                            {
                                try
                                {
                                    if (_HelperDll.RegistryFunctions.GetRegKey(baseKey, Path.Combine(sRegPath, keyTmp)) != null)
                                    {
                                        string sVal = "";
                                        // A missing ProductCode is treated as empty, and an empty
                                        // code does not filter the key out.
                                        if (!_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "ProductCode", out sVal))
                                        {
                                            sVal = "";
                                        }
                                        // Keys whose ProductCode belongs to a different product
                                        // are skipped. The comparison ignores case, so "{ABC}" and
                                        // "{abc}" match.
                                        if (sVal.Length > 0 && sVal.ToLower() != oInstall.sGuid.ToLower())
                                        {
                                            continue;
                                        }
                                        lVersions.Add(keyTmp);
                                        string sPackages;
                                        if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", out sPackages))
                                        {
                                            // A Package value equal to the key name adds nothing
                                            // new. A value such as "1.2;2.0" adds both entries to
                                            // the candidates.
                                            if (sPackages != null && sPackages.Length > 0 && sPackages != keyTmp)
                                            {
                                                char[] delimiterChars = { ';' };
                                                List<string> lPV = new List<string>(sPackages.Split(delimiterChars));
                                                lVersions.AddRange(lPV);
                                            }
                                        }

                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }
                        }
                    }
                }
                // blRes is reused for the final answer, so it must be cleared after the gate above
                // may have set it.
                blRes = false;
                foreach (var stringtmp in lVersions)
                {
                    // Only candidates that also exist as package subkeys count. A stale entry in a
                    // Package value is ignored.
                    if (packageVersionsFromRegistry.Contains(stringtmp))
                    {
                        if (blHigher)
                        {
                            System.Version vActual = new System.Version(stringtmp);
                            if (vFromCfg < vActual)
                            {
                                blRes = true;
                                break;
                            }
                        }
                        else
                        {
                            // Outside higher mode, the object's own package does not count; only
                            // another package that is being kept does.
                            if (oInstall.sPackageVersion != stringtmp)
                            {
                                if (actuallyKeptVersions.Contains(stringtmp))
                                {
                                    blRes = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                return blRes;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Registers the configured package version on every version key of the program that
        /// belongs to the highest newer package found. For example, with a configured 2.0 and a key
        /// 3.0 whose Package value is "3.0", the maximum is 3.0 and the value becomes "3.0;2.0". If
        /// that key has no Package value, "3.0;2.0" is written. Returns true when a newer version
        /// was found. Any exception yields false.
        /// </summary>
        public bool AddToHigherPackage(_ConfigFile.InstallableObject oInstall)
        {
            try
            {
                bool blRes = false;
                System.Version vFromCfg = new System.Version(cfg.sPackageVersion);
                foreach (var stringtmp in packageVersionsFromRegistry)
                {
                    System.Version vActual = new System.Version(stringtmp);
                    if (vFromCfg < vActual)
                    {
                        blRes = true;
                        break;
                    }
                }
                if (!blRes)
                {
                    return false;
                }
                // The key layout and the ProductCode filtering match IsInstalledInOtherPackage, so
                // both methods judge the same set of version keys.
                string sRegPath = "Software\\Talnodor\\CASE";
                if (oInstall.isTool)
                {
                    sRegPath = Path.Combine(sRegPath, "Tools");
                }
                sRegPath = Path.Combine(sRegPath, oInstall.sRegistryName);
                List<String> lVersions = new List<string>();
                List<String> lKeys = null;
                var baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
                if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sRegPath, ref lKeys))
                {
                    if (lKeys != null)
                    {
                        if (lKeys.Count > 0)
                        {
                            foreach (String keyTmp in lKeys)
                            {
                                try
                                {
                                    if (_HelperDll.RegistryFunctions.GetRegKey(baseKey, Path.Combine(sRegPath, keyTmp)) != null)
                                    {
                                        string sVal = "";
                                        if (!_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "ProductCode", out sVal))
                                        {
                                            sVal = "";
                                        }
                                        if (sVal.Length > 0 && sVal.ToLower() != oInstall.sGuid.ToLower())
                                        {
                                            continue;
                                        }
                                        lVersions.Add(keyTmp);
                                        string sPackages;
                                        if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", out sPackages))
                                        {
                                            if (sPackages != null && sPackages.Length > 0 && sPackages != keyTmp)
                                            {
                                                char[] delimiterChars = { ';' };
                                                List<string> lPV = new List<string>(sPackages.Split(delimiterChars));
                                                lVersions.AddRange(lPV);
                                            }
                                        }

                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }
                        }
                    }
                }
                blRes = false;
                string sMaximum = "";
                // Unlike IsInstalledInOtherPackage, candidates are not checked against
                // packageVersionsFromRegistry here. Every collected entry must parse as a version,
                // or the outer catch returns false.
                foreach (var stringtmp in lVersions)
                {
                    System.Version vActual = new System.Version(stringtmp);
                    if (vFromCfg < vActual)
                    {
                        blRes = true;
                        // sMaximum starts empty, so the first newer candidate is taken and each
                        // later one replaces it only when it is greater. For example, 2.5 then 3.0
                        // then 2.8 leaves 3.0.
                        if (sMaximum.Length <= 0)
                        {
                            sMaximum = stringtmp;
                        }
                        else
                        {
                            if (new System.Version(sMaximum) < vActual)
                            {
                                sMaximum = stringtmp;
                            }
                        }

                    }
                }
                if (blRes && sMaximum.Length > 0)
                {
                    lKeys = null;
                    if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sRegPath, ref lKeys))
                    {
                        if (lKeys != null)
                        {
                            if (lKeys.Count > 0)
                            {
                                foreach (String keyTmp in lKeys)
                                {
                                    // lVersions is reused per key and holds only that key's name
                                    // plus its Package entries, so the maximum test looks at one
                                    // key at a time.
                                    lVersions.Clear();
                                    lVersions.Add(keyTmp);
                                    // This pass has no per-key try. A failure here reaches the
                                    // outer catch and returns false, even if earlier keys were
                                    // already updated.
                                    if (_HelperDll.RegistryFunctions.GetRegKey(baseKey, Path.Combine(sRegPath, keyTmp)) != null)
                                    {
                                        string sVal = "";
                                        if (!_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "ProductCode", out sVal))
                                        {
                                            sVal = "";
                                        }
                                        if (sVal.Length > 0 && sVal.ToLower() != oInstall.sGuid.ToLower())
                                        {
                                            continue;
                                        }
                                        
                                        
                                    }
                                    string sPackages;
                                    if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", out sPackages))
                                    {
                                        if (sPackages != null && sPackages.Length > 0 && sPackages != keyTmp)
                                        {
                                            char[] delimiterChars = { ';' };
                                            List<string> lPV = new List<string>(sPackages.Split(delimiterChars));
                                            lVersions.AddRange(lPV);
                                        }
                                    }
                                    // Only keys that are, or list, the chosen maximum package
                                    // receive the configured version.
                                    if (lVersions.Contains(sMaximum))
                                    {
                                        if (!_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", out sPackages) ||
                                            sPackages == null || sPackages.Length <= 0)
                                        {
                                            _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", sMaximum + ";" + cfg.sPackageVersion);
                                        }
                                        else
                                        {
                                            char[] delimiterChars = { ';' };
                                            List<string> lPackages = new List<string>(sPackages.Split(delimiterChars));
                                            // The configured version is appended only when it is
                                            // not already listed, so repeated calls do not grow
                                            // the value.
                                            if (!lPackages.Contains(cfg.sPackageVersion))
                                            {
                                                sPackages = sPackages + ";" + cfg.sPackageVersion;
                                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(sRegPath, keyTmp), "Package", sPackages);
                                            }

                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                return blRes;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the consistency steps in a fixed order: legacy 1.2 migration, ProductCode
        /// normalisation, mirroring of a separate tool entry, pruning of entries whose files are
        /// gone, MSI checks that only log, and rewriting of the library programs' Package values.
        /// Every normal path returns true. An exception outside the inner try blocks propagates to
        /// the caller.
        /// </summary>
        public bool CheckRegistryConsistency()
		{
            string sP;
            bool blTmp, isRegistered;
            string[] versions = null;
            string[] subKeys = null;
            string sActualPackageVersion;
            string regPath;
            regPath = "Software\\Talnodor\\CASE";
            if (cfg.installationType == _ConfigFile.ConfigFileClass.InstallationType.PHASEOUT)
            {
                // the remaining part of the phaseout must not be changed
                return true;
            }
            var baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
            // The package versions are captured here, before any pruning, and the MSI checks near
            // the end use this snapshot.
            _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, "Software\\Talnodor\\CASE\\_CASE-Package", out versions);
            _ConfigFile.InstalledObject oIResult;
			// The legacy layout is migrated only when 1.2 is among the available versions.
			if (_CommonInfo.CommonInfo.actuallyAvailableVersions.Contains("1.2"))
			{
				string regPath120 = "Software\\Talnodor\\CASE\\_CASE-Package\\1.2";
                string regVal120 = "Version";

                string[] versions120=null;
                // This enumeration serves only as a success gate. versions120 is not read
                // afterwards.
                if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, "Software\\Talnodor\\CASE", out versions120))
                {
                    // The 1.2 package key gets a Version value, and the root's own values are
                    // copied into it, so the package key carries the data that sat on the root.
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, regPath120, regVal120, "1.2.0.0"); 
                    _HelperDll.RegistryFunctions.CopyRegKeyValues(baseKey, "Software\\Talnodor\\CASE", "Software\\Talnodor\\CASE\\_CASE-Package\\1.2");
                    regPath120 = "Software\\Talnodor\\CASE\\Tools";
                    string sP120;
                    string[] subs = null;
                    string sGuid="";
                    if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath120, out subs))
                    {
                        // Each tool's version key is assumed to be 1.2, except for two named tools
                        // with their own fixed versions. A tool whose ProductCode does not map to
                        // a configured object is left untouched.
                        foreach (string sub in subs)
                        {
                            string sN120 = Path.Combine(regPath120, sub);
                            string sV120 = "1.2";
                            if (sub== "CASE-HWC")
                            {
                                sV120 = "2.47";
                            }
                            if (sub == "CASE-TPC")
                            {
                                sV120 = "1.3";
                            }
                            sN120 = Path.Combine(sN120, sV120);
                            regVal120 = "ProductCode";
                            if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, sN120, regVal120, out sP120))
                            {
                                sGuid = sP120;
                                _ConfigFile.InstallableObject iIo = cfg.GetInstallableObjectFromGuid(sGuid);
                                if (iIo == null)
                                {
                                    continue;
                                }
                                string sIp = "";
                                regVal120 = "InstallPath";
                                if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, sN120, regVal120, out sP120))
                                {
                                    sIp = sP120;
                                }
                                // The stored InstallPath is the full executable path. Removing
                                // "\<exe>" leaves the folder, so "C:\X\tool.exe" becomes "C:\X".
                                // That folder becomes WorkingDirectory, and folder plus exe is
                                // written back as InstallPath.
                                sIp = sIp.Replace("\\" + iIo.sExecutableName, "");

                                string sDn = iIo.GetDisplayName(sActualCulture);
                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, sN120, "Name", sDn);
                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, sN120, "WorkingDirectory", sIp);
                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, sN120, "InstallPath", Path.Combine(sIp, iIo.sExecutableName));
                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, sN120, "ProductCode", iIo.sGuid);
                                _HelperDll.RegistryFunctions.SetRegVal(baseKey, sN120, "Parameter", "");
                            }

                        }
                    }
                }
				// Specific legacy program and tool version keys are tagged as belonging to package
				// 1.2, but only when they exist.
				regPath = "Software\\Talnodor\\CASE";
                if (_HelperDll.RegistryFunctions.ExistKey(baseKey, Path.Combine(regPath, "CASE-Offer\\1.0")))
                {
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(regPath, "CASE-Offer\\1.0"), "Package", "1.2");
                }
				regPath = "Software\\Talnodor\\CASE\\Tools";
                if (_HelperDll.RegistryFunctions.ExistKey(baseKey, Path.Combine(regPath, "CASE-HWC\\2.47")))
                {
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(regPath, "CASE-HWC\\2.47"), "Package", "1.2");
                }
                if (_HelperDll.RegistryFunctions.ExistKey(baseKey, Path.Combine(regPath, "CASE-TPC\\1.3")))
                {
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(regPath, "CASE-TPC\\1.3"), "Package", "1.2");
                }
                }
            // For every program version key outside the package and Tools keys, a ProductCode
            // containing "_2.0" is written back without it. Other codes are written back
            // unchanged. The name tests use ToLower, so they ignore case.
            regPath = "Software\\Talnodor\\CASE";
            subKeys = null;
            if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath, out subKeys))
            {
                foreach (var sRegistryName in subKeys)
                {
                    if (sRegistryName.ToLower()== "_case-package")
                    {
                        continue;
                    }
                    if (sRegistryName.ToLower()== "tools")
                    {
                        continue;
                    }
                    string[] subs = null;
                    string sN = Path.Combine(regPath, sRegistryName);
                    _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sN, out subs);
                    foreach (string sub in subs)
                    {
                        if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sN, sub), "ProductCode", out sP))
                        {
                            sP = sP.Replace("_2.0", "");
                            _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(sN, sub), "ProductCode", sP);
                        }

                    }
                }
            }

            //BACnetSC-ICT
            string iPath = "";
            // iPath, iP and guid end up holding the values from the last surviving tool key in
            // enumeration order. An empty iPath means no usable key was found, and the mirroring
            // step is then skipped.
            string guid = "";
            string iP = "";

            try
            {
                string[] lCS_ICT_Keys;
                regPath = "Software\\Talnodor\\CASE-Tools\\BACnetSC-ICT";
                _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath, out lCS_ICT_Keys);
                if (lCS_ICT_Keys!=null)
                {
                    foreach (string key in lCS_ICT_Keys)
                    {
                        try
                        {
                            string sIp_t;
                            const string sIpName = "InstallPath";
                            if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(regPath, key), sIpName, out sIp_t))
                            {
                                // A key whose InstallPath is empty or points to a folder that no
                                // longer exists is deleted and not used. A key without any
                                // InstallPath value is left in place and is not used either.
                                if (sIp_t == null || sIp_t.Length <= 0 || !Directory.Exists(sIp_t))
                                {
                                    _HelperDll.RegistryFunctions.DeleteSubKey(baseKey, regPath, key);
                                    continue;
                                }
                                iPath = sIp_t;
                                iP = key;
                                _HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(regPath, key), "ProductCode", out guid);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch
            {
            }

            if (iPath != null && iPath.Length > 0)
            {
                try
                {
                    regPath = "Software\\Talnodor\\CASE\\Tools\\BACnetStackService";
                    // GetRegKey with true is called only where ExistKey reports the parent or the
                    // version key missing, ahead of the SetRegVal calls.
                    if (!_HelperDll.RegistryFunctions.ExistKey(baseKey, regPath))
                    {
                        _HelperDll.RegistryFunctions.GetRegKey(baseKey, regPath, true);
                    }
                    string sM = Path.Combine(regPath, iP);
                    if (!_HelperDll.RegistryFunctions.ExistKey(baseKey, sM))
                    {
                        _HelperDll.RegistryFunctions.GetRegKey(baseKey, sM, true);
                    }
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, sM, "InstallPath", iPath);
                    // When no ProductCode was read from the source key, the fixed code literal is
                    // written instead.
                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, sM, "ProductCode", guid != null && guid.Length > 0 ? guid : "{6E5D099D-BE22-4AA0-9B14-E8ED0213CAF0}");
                }
                catch
                { }
            }

            // packages
            string sM1, sM2;
            // Two passes: i=0 scans the program keys under the root, and i=1 the keys under
            // root\Tools. The package key, the Tools key and the port-related keys are never
            // pruned.
            for (int i=0; i<2;i++)
            {
                sM1 = "";
                sM2 = "";
                regPath = "Software\\Talnodor\\CASE";
                if (i==1)
                {
                    regPath = Path.Combine(regPath, "Tools");
                }
                if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, regPath, out subKeys))
                {
                    foreach (var sRegistryName in subKeys)
                    {
                        if (sRegistryName.ToLower()== "_case-package")
                        {
                            continue;
                        }
                        if (sRegistryName.ToLower()== "tools")
                        {
                            continue;
                        }
                        if (sRegistryName.ToLower()== "novavport")
                        {
                            continue;
                        }
                        if (sRegistryName.ToLower().StartsWith("virtualport"))
                        {
                            continue;
                        }
                        string[] subs1=null;
                        string sN = Path.Combine(regPath, sRegistryName);
                        _HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sN, out subs1);
                        foreach (string sub in subs1)
                        {
                            // blTmp marks the version subkey for deletion. It is set when there is
                            // no ProductCode, when a configured object has no install path value,
                            // or when that path is neither a file nor a folder. A ProductCode
                            // unknown to the config keeps the key.
                            blTmp = false;
                            if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sN, sub), "ProductCode", out sP))
                            {
                                string fN;
                                _ConfigFile.InstallableObject oI = cfg.GetInstallableObjectFromGuid(sP);
                                if (oI != null)
                                {
                                    sM1 = oI.sExecutableName;
                                    string sValueName = "InstallPath";
                                    // One configured data-server object stores its path under a
                                    // different value name, so that name is read instead.
                                    if (oI.sInternalName == "CASEMonitorDataServer_1.2")
                                    {
                                        sValueName = "InstallPathDataServer";
                                    }
                                    if (_HelperDll.RegistryFunctions.GetRegVal(baseKey, Path.Combine(sN, sub), sValueName, out fN))
                                    {
                                        // When the stored path contains the "#iis" placeholder,
                                        // the path is rebuilt from the config object's
                                        // sInstallPath, with the placeholder replaced by the IIS
                                        // root path.
                                        if (fN.Contains(@"#iis"))
                                        {
                                            fN = oI.sInstallPath.Replace(@"#iis", commonInfo.iisInfoClass.sRootPath);
                                        }
                                        sM2 = fN;
                                        // Non-tool programs store a folder, so the executable name
                                        // is appended before the existence test. Tool values are
                                        // tested as stored.
                                        if (!oI.isTool)
                                        {
                                            sM2 = Path.Combine(sM2, sM1);
                                        }
                                        if (!File.Exists(sM2))
                                        {
                                            bool blDirectoryExists = false;
                                            try
                                            {
                                                // Directory.Exists is wrapped so that a malformed
                                                // path counts as missing and leads to deletion
                                                // instead of aborting the pass.
                                                blDirectoryExists = Directory.Exists(sM2);
                                            }
                                            catch { }
                                            if (!blDirectoryExists)
                                            {
                                                blTmp = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        blTmp = true;
                                    }
                                }
                            }
                            else
                            {
                                blTmp = true;
                            }
                            if (blTmp)
                            {
                                _HelperDll.RegistryFunctions.DeleteSubKey(baseKey, sN, sub);
                            }
                        }
                        // When EnumSubKeys reports failure for the program key after pruning, the
                        // program key is removed from its parent. The parent path and the key name
                        // are split with GetDirectoryName and GetFileName.
                        if(!_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sN, out subs1))
                        {
                            string sMi = Path.GetDirectoryName(sN), sSu = Path.GetFileName(sN);
                            _HelperDll.RegistryFunctions.DeleteSubKey(baseKey, sMi, sSu);
                        }
                        
                    }
                }
            }
            // Only logs: every suite program of a captured package version whose GUID is absent
            // from the MSI product list is reported, and only when its ErrorLevel is 0.
            List<_ConfigFile.InstalledObject> lRes = new List<_ConfigFile.InstalledObject>();
            _CommonInfo.CommonInfo.GetInstalledProgramsListMsi(lRes);
            if (versions != null)
            {
                foreach (var version in versions)
                {
                    foreach (var oI in cfg.installablePrograms)
                    {
                        if (oI.isCaseSuiteProgram && oI.sPackageVersion == version)
                        {
                            isRegistered = false;
                            foreach (_ConfigFile.InstalledObject oT in lRes)
                            {
                                if (oT.sMSGuid == oI.sGuid)
                                {
                                    isRegistered = true;
                                    break;
                                }
                            }
                            if (!isRegistered)
                            {
                                if (oI.ErrorLevel == 0)
                                {
                                    Log("'Check registry': Not installed: Version: " + version + "; Program: " + oI.GetDisplayName(sActualCulture));
                                }
                            }
                        }
                    }
                }
            }
            // The suite executable is looked up by process name. When it is registered with MSI,
            // its display name must contain the last package version that the early enumeration
            // returned. For example, with keys 1.2 and 3.0 the name must contain "3.0", or a
            // wrong-version line is logged.
            _ConfigFile.InstallableObject oInstallTmp = cfg.GetInstallableObjectFromProcessName("CASESuite");
            if (oInstallTmp != null)
            {
                oIResult = null;
                if (versions != null)
                {
                    _CommonInfo.CommonInfo.GetInstalledProgramsListMsi(lRes);
                    isRegistered = false;
                    foreach (_ConfigFile.InstalledObject oT in lRes)
                    {
                        if (oT.sMSGuid == oInstallTmp.sGuid)
                        {
                            isRegistered = true;
                            oIResult = oT;
                            break;
                        }
                    }
                    if (isRegistered)
                    {
                        if (0 > oIResult.sMSDisplayName.IndexOf(versions[versions.Length - 1]))
                        {
                            Log("'Check registry': Wrong version of CASE-Suite executable");
                        }
                    }
                    else
                    {
                        Log("'Check registry': CASE-Suite executable not found");
                    }
                }
            }
           
            // The package list is read again after pruning. The joined string, such as "1.2;3.0",
            // becomes the Package value of every version of the two library programs.
            sActualPackageVersion = GetPackageVersionFromRegistry();
            regPath = "Software\\Talnodor\\CASE";
            SetPackagesToRegistry(sActualPackageVersion, regPath, "CASE-Library-Manager");
            SetPackagesToRegistry(sActualPackageVersion, regPath, "CASE-Library-Browser");
            return true;
		}
		
        /// <summary>
        /// Overwrites the Package value of every existing version subkey of one program with
        /// sPackage, without merging it with the old value. A failure on one subkey is swallowed
        /// and the loop goes on.
        /// </summary>
        private void SetPackagesToRegistry(string sPackage, string sRegPath, string sRegistryName)
        {
            string sRp = Path.Combine(sRegPath, sRegistryName);
            List<string> lVersions = null;
            _HelperDll.RegistryFunctions.Regkind baseKey = _HelperDll.RegistryFunctions.Regkind.LocalMachine;
            if (_HelperDll.RegistryFunctions.EnumSubKeys(baseKey, sRp, ref lVersions))
            {
                if (lVersions != null)
                {
                    if (lVersions.Count > 0)
                    {
                        foreach (String verTmp in lVersions)
                        {
                            try
                            {
                                if (_HelperDll.RegistryFunctions.GetRegKey(baseKey, Path.Combine(sRp, verTmp)) != null)
                                {
                                    _HelperDll.RegistryFunctions.SetRegVal(baseKey, Path.Combine(sRp, verTmp), "Package", sPackage);
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when no versions are available. If the asked version is available,
        /// only it is returned. Otherwise every available member of each family containing it is
        /// returned. For example, families [[1.2, 1.3]] with 1.3 available, asked for 1.2, give
        /// [1.3]. A version in several families can show up more than once.
        /// </summary>
        public List<string> GetActuallyInstalledPackagesFromFamily(string sPackageVersion)
        {
            List<string> lRes = new List<string>();
            if (_CommonInfo.CommonInfo.actuallyAvailableVersions.Count > 0)
            {
                if (_CommonInfo.CommonInfo.actuallyAvailableVersions.Contains(sPackageVersion))
                {
                    lRes.Add(sPackageVersion);
                }
                else
                {
                    foreach (List<string> sL in cfg.families)
                    {
                        if (sL.Contains(sPackageVersion))
                        {
                            foreach (string sPackageSub in sL)
                            {
                                if (_CommonInfo.CommonInfo.actuallyAvailableVersions.Contains(sPackageSub))
                                {
                                    lRes.Add(sPackageSub);
                                }
                            }
                        }
                    }
                }
            }
            return lRes;
        }
        /// <summary>
        /// The asked version always comes first, followed by the other members of each family
        /// containing it, whether or not they are available. A version in no family gives a
        /// one-item list.
        /// </summary>
        public List<string> GetPackagesFromFamily(string sPackageVersion)
        {
            List<string> lRes = new List<string>();
            lRes.Add(sPackageVersion);
            foreach (List<string> sL in cfg.families)
            {
                if (sL.Contains(sPackageVersion))
                {
                    foreach (string sPackageSub in sL)
                    {
                        if (sPackageSub != sPackageVersion)
                        {
                            lRes.Add(sPackageSub);
                        }
                    }
                }
            }
            return lRes;
        }

        /// <summary>
        /// Messages reach the user only while bDebugging is set. Otherwise they are dropped.
        /// </summary>
        public void DebugTrace(string sMessage)
        {
            if (bDebugging)
            {
                _HelperDll.Helper.Show(sMessage);
            }
        }

        public void OpenLog()
        {
            DateTime date;
            // Setting the thread culture to the UI culture makes the header date and the
            // timestamps of later Log calls on this thread follow the UI language.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            lfWriter.WriteLine();
            lfWriter.WriteLine("Installation of CASE Suite ");
            lfWriter.WriteLine("------------------------------");
            date = DateTime.Now;
            lfWriter.WriteLine(date.ToLongDateString() + " " + date.ToLongTimeString());
            lfWriter.WriteLine();
        }

        /// <summary>
        /// Each line gets a local timestamp and is flushed at once, so the log is complete up to
        /// the last call. Any write error, including one after CloseLog, is swallowed, so logging
        /// never throws.
        /// </summary>
        public void Log(string logMessage)
        {
            try
            {
                lfWriter.WriteLine(DateTime.Now.ToLocalTime() + "  " + logMessage);
                lfWriter.Flush();
            }
            catch { }
        }

        public void CloseLog()
        {
            lfWriter.Close();
        }

        /// <summary>
        /// The final line is written before the writer closes. After CloseLog, Log calls would
        /// silently write nothing.
        /// </summary>
        void Wrapper_FormClosed(object sender, FormClosedEventArgs e)
        {
            Log("End of installation");
            CloseLog();
        }




        public void CopyNationalTranslations()
        {
            string sTranslations = Path.Combine(Path.GetTempPath(), "national translations");
            string sP, sS;
            try
            {
                if (!Directory.Exists(Path.Combine(Path.GetTempPath(), "national translations")))
                {
                    return;
                }
                // Commands without a file name are skipped, so only single-file copies are
                // handled.
                foreach (var cmd in cfg.copyCommands)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(cmd.sFileName))
                        {
                            continue;
                        }
                        sP = Path.Combine(Path.Combine(sTranslations, cmd.sProject), "_translations");
                        sP = Path.Combine(sP, cmd.sLanguage);
                        if (Directory.Exists(sP))
                        {
                            sP = Path.Combine(sP, cmd.sSource);
                            if (Directory.Exists(sP))
                            {
                                sP = Path.Combine(sP, cmd.sFileName);
                                if (File.Exists(sP))
                                {
                                    sS = Path.Combine(m_sInstallFolderPrograms, cmd.sDestination);
                                    // Win32-mode commands use the destination as given. Only the
                                    // other commands get the language folder and the web-server
                                    // redirection below.
                                    if (!cmd.isWin32Mode)
                                    {
                                        bool blAccessmode = false;
                                        // Access database files (.mdb or .mde) for the two named
                                        // programs go straight into the destination, without a
                                        // language subfolder.
                                        if (sS.Contains("CASE-Builder") || sS.Contains("CASE-Offer"))
                                        {
                                            if (cmd.sFileName.ToLower().EndsWith(".mdb") || cmd.sFileName.ToLower().EndsWith(".mde"))
                                            {
                                                blAccessmode = true;
                                            }
                                        }
                                        else if (sS.Contains("CASE-Monitor-WebServer\\"))
                                        {
                                            char[] delimiterChars = { '\\', '/' };
                                            // The destination is redirected to the installed
                                            // web-server folder. For example,
                                            // "...\<marker>\1.0\bin" splits into [marker, "1.0",
                                            // "bin"]. "1.0" selects the registry key, and if its
                                            // InstallPathWebServer folder exists, the target
                                            // becomes that folder\bin. iPos must be above 0, so a
                                            // marker at the very start is not redirected.
                                            int iPos = sS.LastIndexOf("CASE-Monitor-WebServer\\");
                                            if (iPos > 0)
                                            {
                                                string[] s = sS.Substring(iPos).Split(delimiterChars);
                                                if (s != null)
                                                {
                                                    if (s.Length >= 2)
                                                    {
                                                        string sKey = Path.Combine("Software\\Talnodor\\CASE-Monitor", s[1]);
                                                        string sVal = "";
                                                        if (_HelperDll.RegistryFunctions.GetRegVal(_HelperDll.RegistryFunctions.Regkind.LocalMachine, sKey, "InstallPathWebServer", out sVal))
                                                        {
                                                            if (Directory.Exists(sVal))
                                                            {
                                                                if (s != null)
                                                                {
                                                                    if (s.Length > 2)
                                                                    {
                                                                        sS = Path.Combine(sVal, string.Join("\\", s, 2, s.Length - 2));
                                                                    }
                                                                    else
                                                                    {
                                                                        sS = sVal;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (!blAccessmode)
                                        {
                                            // A "{language}" placeholder puts the language inside
                                            // the path. Without one, the language is appended as
                                            // the last folder, for example ...\dest\de.
                                            if (sS.Contains("{language}"))
                                            {
                                                sS = sS.Replace("{language}", cmd.sLanguage);
                                            }
                                            else
                                            {
                                                sS = Path.Combine(sS, cmd.sLanguage);
                                            }
                                        }
                                    }
                                    sS = Path.Combine(sS, cmd.sFileName);
                                    // The target folder is created when missing, so a new language
                                    // folder does not make File.Copy fail.
                                    if (!Directory.Exists(Path.GetDirectoryName(sS)))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(sS));
                                    }
                                    File.Copy(sP, sS, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugTrace(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTrace(ex.Message);
            }
        }

	}
}
