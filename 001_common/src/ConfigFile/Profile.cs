/*
 * Names a profile and the list of feature names it includes, starting with selection mode "normal"
 * and nothing preselected. GetProfileName resolves the display text through the same
 * ConfigFileClass.displayNames lookup that InstallableObject uses, here with kind "pr".
 */
using System.Collections.Generic;

namespace _ConfigFile {
    public class Profile {
        public string sInternalName;
        public string sDisplayName;
        public bool isPreselected;
        public string sSelectionMode;
        public List<string> profileFeatureList;

        public Profile() {
            sInternalName = "";
            sDisplayName = "";
            isPreselected = false;
            sSelectionMode = "normal";

            profileFeatureList = new List<string>();
        }

        public string GetProfileName(string sCultureName) {
            return GetLanguageSpecificInfo(sCultureName, "pr");
        }

        /// <summary>
        /// Tries the key for the given language first, then the "en" key, then the "iv" key, e.g.
        /// "fr.pr.Basic", then "en.pr.Basic", then "iv.pr.Basic". If none of them exists it returns
        /// sInternalName.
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
