/*
 * Holds details of one installed program in two groups of fields, sMS and sCS, plus a
 * FileVersionInfo for the installed file.
 */
using System.Diagnostics;

namespace _ConfigFile {
    public class InstalledObject {
        public string sMSGuid;
        public string sMSDisplayName;
        public string sMSDisplayVersion;
        public string sMSInstallDate;
        public string sMSInstallLocation;
        public string sMSUninstallString;
        public int majorVersion;
        public int minorVersion;

        public string sCSPgmVersion;
        public string sCSInstallPath;
        public string sCSFullPath;
        public FileVersionInfo oCSFileVersion;

        public InstalledObject() {
            sMSGuid = "";
            sMSDisplayName = "";
            sMSDisplayVersion = "";
            sMSInstallDate = "";
            sMSInstallLocation = "";
            sMSUninstallString = "";
            // Versions start at -1, apart from any real non-negative value, and oCSFileVersion
            // stays null until it is assigned.
            majorVersion = -1;
            minorVersion = -1;

            sCSPgmVersion = "";
            sCSInstallPath = "";
            sCSFullPath = "";
            oCSFileVersion = null;
        }
    }
}
