/*
 * Describes one installable item as public fields that callers read and set directly, along with
 * enums for its feature kind, reboot kind and install action. The constructor gives every field a
 * starting value, so each list and the nested InstalledObject exist before any caller touches
 * them. The display name and CD path both come from the shared ConfigFileClass.displayNames table,
 * through one lookup that falls back step by step to the internal name.
 */
using System.Collections.Generic;

namespace _ConfigFile {
    public class InstallableObject {
        public string sInternalName;
        public string sGuid;
        public string sPackageVersion;
        public List<string> sCompatiblePackages;
        public string sExecutableName;
        public string sRegistryName;
        public string sProcessName;
        public bool isCaseSuiteProgram;
        public bool isIndependentProgram;
        public bool isTool;
        public string sCondition;
        public string sCmdLine;
        public string sInstallPath;
        public KindOfReboot kindOfReboot;
        public string sNewPgmVersion;
        public bool isPreselected;
        public bool copyToTemp;
        public int uninstallTime;
        public int installTime;
        public string sCD;
        public int ErrorLevel;
        public List<string> commonPgmList;
        public List<string> pgmList;
        public List<string> pgmLanguageList;
        public List<GroupObject> groupList;
        public bool isAlreadyInstalled;
        public KindOfFeature kindOfFeature;
        public bool isSelected;
        public string sCDPath;
        public bool showInAlreadyInstalled;
        public bool showInTree;

        public string sInstallMode;
        public string sInstallLanguage;
        public string sInstallError;
        public InstalledObject oInstalled;
        public bool doRegistryOnly;

        public InstallableObject() {
            sInternalName = "";
            sExecutableName = "";
            sRegistryName = "";
            sProcessName = "";
            isIndependentProgram = false;
            isTool = false;
            isCaseSuiteProgram = false;
            // The command line and install path start as the literal "#default" rather than empty.
            sCmdLine = "#default";
            sInstallPath = "#default";
            kindOfReboot = KindOfReboot.noReboot;
            sNewPgmVersion = "";
            isPreselected = false;
            isAlreadyInstalled = false;
            copyToTemp = false;
            uninstallTime = 30;
            installTime = 30;
            // sCD starts as the string "2", not as a number.
            sCD = "2";
            ErrorLevel = 0;
            showInTree = true;

            // The lists are created here, so callers can Add to them without null checks.
            commonPgmList = new List<string>();
            sCompatiblePackages = new List<string>();
            pgmList = new List<string>();
            pgmLanguageList = new List<string>();
            groupList = new List<GroupObject>();
            isAlreadyInstalled = false;
            kindOfFeature = KindOfFeature.unknown;
            isSelected = false;
            sCDPath = "";
            // Each new instance starts with its own InstalledObject rather than sharing one.
            oInstalled = new _ConfigFile.InstalledObject();

            showInAlreadyInstalled = true;
            sInstallMode = "#new";
            sInstallLanguage = "---";
            sInstallError = "";
            doRegistryOnly = false;
        }

        public enum KindOfFeature {
            csTool,
            commonProgram,
            csLibrary,
            unknown, csAutomaticFeature, sommerPlugin
        }

        public enum KindOfInstallAction {
            install,
            deinstallOnly
        }

        public enum KindOfReboot {
            immediate,
            delayed,
            noReboot
        }

        /// <summary>
        /// The display name uses kind "io" and the CD path uses kind "pa", both through the
        /// fallback lookup below.
        /// </summary>
        public string GetDisplayName(string sCultureName) {
            return GetLanguageSpecificInfo(sCultureName, "io");
        }

        public string GetCDPath(string sCultureName) {
            return GetLanguageSpecificInfo(sCultureName, "pa");
        }

        /// <summary>
        /// Builds the key as language, kind and sInternalName joined by dots, e.g. "de.io.X". If
        /// that key is missing it retries with "en" and then "iv" as the language, e.g. "en.io.X"
        /// and then "iv.io.X". If none of the three keys exists it returns sInternalName itself, so
        /// an unlisted item still gets its internal name as text.
        /// </summary>
        public string GetLanguageSpecificInfo(string sLang, string sKindOf) {
            string sName;
            bool isSuccess = ConfigFileClass.displayNames.TryGetValue(sLang + "." + sKindOf + "." + sInternalName, out sName);
            if (!isSuccess) {
                sLang = "en";
                isSuccess = ConfigFileClass.displayNames.TryGetValue(sLang + "." + sKindOf + "." + sInternalName, out sName);
                if (!isSuccess) {
                    sLang = "iv";
                    isSuccess = ConfigFileClass.displayNames.TryGetValue(sLang + "." + sKindOf + "." + sInternalName, out sName);
                    if (!isSuccess) {
                        sName = sInternalName;
                    }
                }
            }

            return sName;
        }
    }
}
