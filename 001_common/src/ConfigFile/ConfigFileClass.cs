/*
 * Reads an installer configuration XML file into public lists, dictionaries and flags that the
 * rest of the installer then queries. ReadConfigFile loads the document and calls the section
 * readers in a fixed order: header, UI options, launch conditions, remove-before-install,
 * families, common programs, features, profiles and national translations. It then runs a
 * cross-reference check and finally builds the guid index. Each reader reports problems through
 * Helper.Show and returns false, which stops the whole read. Nested Feature elements are handled
 * by GetFeatureNodeInfo and GetInstallNodeInfo calling each other, and every feature ends up in
 * one flat installablePrograms list. Localised texts go into the static displayNames dictionary,
 * keyed by language, kind infix and internal name.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using _HelperDll;

namespace _ConfigFile
{
    /// <summary>
    /// Holds the parsed result of one configuration file. The constructor seeds the name lists that
    /// the file is validated against, and the flag passed to it only controls whether DebugTrace
    /// shows anything.
    /// </summary>
    public class ConfigFileClass
    {
        /// <summary>
        /// Only programs, programPatch and standalone are assigned in this class, by the
        /// InstallType option; the field keeps unknown when the tag is absent or has an
        /// unrecognised value.
        /// </summary>
        public enum InstallationType { programs, programPatch, standalone, unknown, StandaloneGuiOnly, ibtReadyToUse, databaseupdate, SQLInstance, FORCE_DOWNGRADE, PHASEOUT, REGISTRY_ONLY };
        /// <summary>
        /// GetOptionsInfo assigns singleFile, singleFileLight, cd and independent here, always
        /// together with installationType = standalone.
        /// </summary>
        public enum StandaloneType { singleFile, cd, independent, unknown, singleFileLight, full, CASEBasic, CASEExplorer, dongle, stdBacStack, stOPPort, SQLInstance};
        /// <summary>
        /// Both GetHeaderInfo and GetOptionsInfo reset verboseMode to quiet, so quiet is the result
        /// whenever no VerboseMode tag with a recognised value is present.
        /// </summary>
        public enum KindOfVerboseMode { verbose, passive, quiet };

        /// <summary>
        /// Parsed with Convert.ToInt32 from the header; ReadConfigFile zeroes it first, and
        /// CheckConfigFileConsistency rejects the file unless it ends up greater than zero.
        /// </summary>
        public int majorVersion;
        public int minorVersion;
        /// <summary>
        /// The three version strings are copied unchanged from the header text; they stay at their
        /// previous value if the header omits the tag.
        /// </summary>
        public string sPackageVersion;            
        public string  sFullVersion;
        public string  sVersionName;
        /// <summary>
        /// ReadConfigFile sets this to true before parsing; only a non-empty ShowLicenseAgreement
        /// tag changes it, and any value other than "yes" turns it off.
        /// </summary>
        public bool showLicenseAgreement;
        public KindOfVerboseMode verboseMode;

        public string  sBanner;

        /// <summary>
        /// Read only by DebugTrace, which GetNationalTranslationInfo uses to report the exceptions
        /// it otherwise swallows.
        /// </summary>
        private bool m_bDebugging; // if true, Trace messages will be sent (otherwise not)

        // Language specific strings are captured in a Dictionary 'displayNames'.
        // They look e.g. like:  'U.pr.Standard-CODESYS'
        // with prefix   'U.'    for UI Texts in this case, specific language is taken from the Dictionary 'displayNames'
        // with infix    'pr.'   for a Profile
        // with postfix  'Standard-CODESYS'   element name
        public static Dictionary<string, string> displayNames = new Dictionary<string, string>(150);

        /// <summary>
        /// These four short strings become the middle part of every displayNames key written by
        /// ReadLanguageSpecificInfo, so changing one changes the keys that readers of displayNames
        /// must use; for example, a launch condition DisplayName without a Lang attribute is stored
        /// as "iv.lc.AdminRights".
        /// </summary>
        public string sTypeProfile = "pr";
        public string sTypeInstallableObject = "io";
        public string sTypePath = "pa";
        public string sTypeLaunchCondition = "lc";

        /// <summary>
        /// Nesting depth of the feature currently being parsed: GetFeatureNodeInfo raises it on
        /// entry and lowers it after a successful parse, so top-level features run at 0, and their
        /// children at 1. ReadConfigFile and GetFeaturesInfo reset it to -1.
        /// </summary>
        int treeLevel = -1;
        
        /// <summary>
        /// GetHeaderInfo also overwrites this value when the header contains a LicenseVersion tag.
        /// </summary>
        public string sLicenseVersion = "";  // Version of the license file in use, set by calling program.
        /// <summary>
        /// Set only from the DebuggingInfo option, which expects "#yes" with the hash sign, unlike
        /// the plain "yes" used by other boolean tags.
        /// </summary>
        public bool showDebugInfo = false;
        /// <summary>
        /// Only the "#singleFileStandaloneFree" install type sets this to true; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool IsTargetFree = false;
        /// <summary>
        /// Written by the InstallType option; an unrecognised value shows a message but leaves the
        /// current value in place, and parsing continues.
        /// </summary>
        public InstallationType installationType = InstallationType.unknown;
        public StandaloneType standaloneType = StandaloneType.unknown;
        /// <summary>
        /// Default title used when the UIOptions section has no Title tag.
        /// </summary>
        public string sInstallationTitle = "CASE Suite";
        /// <summary>
        /// Taken verbatim from the LibraryRoot option; stays empty if the tag is missing.
        /// </summary>
        public string m_sDefaultLibPath = "";
        /// <summary>
        /// True only for the exact text "yes" in PreselectLibraries.
        /// </summary>
        public bool m_bPreselectLibraries = false;

        /// <summary>
        /// Filled by the constructor with names only; CheckConfigFileConsistency rejects any common
        /// program from the file whose Name is not found here by exact, case-sensitive comparison.
        /// </summary>
        public List<InstallableObject> knownCommonPrograms = new List<InstallableObject>();
        /// <summary>
        /// Flat list of everything parsed from CommonPrograms and Features. Common programs come
        /// first because they are read first, and a parent feature precedes its nested features
        /// because each item is added before its children are parsed.
        /// </summary>
        public List<InstallableObject> installablePrograms = new List<InstallableObject>();

        // 'knownLaunchConditions' is the list of all known launch conditions, independant of their actual use.
        // Only conditions, which are known (i.e. explicitly implemented), are added. 
        public List<LaunchCondition> knownLaunchConditions = new List<LaunchCondition>();
        // 'activeLaunchConditions' is the list of all launch conditions, which formerly were explicitly speciifed in the 
        // active launch conditions section of a configuration file. The launch conditions which are actually in use,
        // may depend on other attribute values. These are not part of 'activeLaunchConditions'.
        public List<LaunchCondition> activeLaunchConditions = new List<LaunchCondition>();

        /// <summary>
        /// One Profile per Profile element that has child nodes, in document order; cleared at the
        /// start of ReadConfigFile.
        /// </summary>
        public List<Profile> profileList = new List<Profile>();
        /// <summary>
        /// Receives one CopyCommand per File element and language directory from
        /// GetNationalTranslationInfo; ReadConfigFile does not clear it, so entries from each call
        /// are appended.
        /// </summary>
        public List<CopyCommand> copyCommands = new List<CopyCommand>();

        // To quickly find an InstallableObject from its guid, we need a dictionary
        public Dictionary<string, InstallableObject> guidDict = new Dictionary<string, InstallableObject>(30);
        
        // This is the list of programs to be deinstalled before proceeding with the planned installations.
        public Dictionary<string, string> removeBeforeInstallList = new Dictionary<string, string>();
        
        // Target (host) system versions may be specified in the config file. The currently given host version
        // is compared to the versions known here, to check the compatibility.
        public List<string> targetVersions = new List<string>();

        // In a list with several sublists, the families of features are captured here. That means the installation of
        // one member of such a family will lead automatically to installation of all members of that family.
        public List<List<string>> families = new List<List<string>>();
        /// <summary>
        /// Points at the list of the Family element parsed last; the same list object is also
        /// stored in families, so both views see the same members.
        /// </summary>
        public List<string> familyMembers = null;

        /// <summary>
        /// Builds the fixed catalogues of launch condition names and common program names that the
        /// configuration file may refer to. Each entry is a new object with only sInternalName set,
        /// and the other fields keep their defaults.
        /// </summary>
        public ConfigFileClass(bool bDebugging)
        {
            // Stored for DebugTrace; it has no other effect in this class.
            m_bDebugging = bDebugging;

            // One variable is reused, but every Add receives a freshly created object, so the list
            // entries are distinct instances.
            LaunchCondition launchCondition;

            // These names are the only ones GetActiveLaunchConditionsInfo accepts in a Name
            // element; the lookup compares whole strings, case-sensitively, so "AdminRights"
            // matches but "adminrights" does not.
            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "W2K+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "W2KSP4+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Not_XP64";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "XP+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "XPPro";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "XPSP2";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "XPSP2+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "XPSP3+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Not_Vista";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "VistaBusinessPlus";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Not_Server2008";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Win7ProPlus";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Win8";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Server2008R2";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "Server2003SP2+";
            knownLaunchConditions.Add(launchCondition);
            
            // The framework entries are plain names like the others; whether a condition is met is
            // not evaluated in this class.
            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework11";
            knownLaunchConditions.Add(launchCondition);
            
            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework20";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework35";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework35_SP1";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework40";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "dotNetFramework472";
            knownLaunchConditions.Add(launchCondition);

            // Condition objects in this list are later marked isSelected in place by
            // GetActiveLaunchConditionsInfo rather than copied.
            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "AdminRights";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "CorelDraw12+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "IE6+";
            knownLaunchConditions.Add(launchCondition);

            launchCondition = new LaunchCondition(); launchCondition.sInternalName = "IIS6";
            knownLaunchConditions.Add(launchCondition);



            // Common program names use the same exact-match rule: a CommonPrograms entry in the
            // file passes CheckConfigFileConsistency only if its Name equals one of the strings
            // added below.
            InstallableObject prg;

            // dotNetFramework35_SP1 and dotNetFramework40 also exist as launch condition names;
            // CheckConfigFileConsistency puts both catalogues into one uniqueness check together
            // with the parsed names.
            prg = new InstallableObject(); prg.sInternalName = "dotNetFramework35_SP1";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "dotNetFramework40";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "WindowsInstaller";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "JavaRuntime";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AdobeReader";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "Mdac28";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessRuntime";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessRuntime365";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessRuntime2016";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2008Redist";
            knownCommonPrograms.Add(prg);
            
            prg = new InstallableObject(); prg.sInternalName = "VC2012Redist";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2013Redist";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2015Redist";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2015Redist_x64";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2019Redist_x64";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "VC2010Redist";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "SQLServerCompact";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "SQLServerCompact64";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "SQLServerCompact_40";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "SQLServerCompact64_40";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessDatabaseEngine_x64";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessDatabaseEngine_x86";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessDatabaseEngine2016_x64";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "AccessDatabaseEngine2016_x86";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "MSChartDotNet35";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "HaspDriver";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEMonitorDataServer";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEMonitorWebServer";
            knownCommonPrograms.Add(prg);

            // Lookups in this list are linear searches for the first equal name, so the order of
            // these entries, including the descending 5.x block below, does not affect the result.
            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_2.1";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_2.2";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_2.5";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_2.6";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.0";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.1";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.2";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.3";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.4";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.5";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.6";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.7";
            knownCommonPrograms.Add(prg);
            
            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.8";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.9";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.10";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_3.11";
            knownCommonPrograms.Add(prg);
            
            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_5.3";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_5.2";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_5.1";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_5.0";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_4.1";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "CASEBasis_4.0";
            knownCommonPrograms.Add(prg);
            
            prg = new InstallableObject(); prg.sInternalName = "CASE-Sun_Web_2.0";
            knownCommonPrograms.Add(prg);

            // Some names contain spaces, dots and parentheses; a matching Name element in the file
            // must reproduce them character for character.
            prg = new InstallableObject(); prg.sInternalName = "Bonjour 1.0.05";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "Bonjour 1.0.06";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "Bonjour 1.0.06 (64 Bit)";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "Bonjour 2.0.2.0";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "Bonjour 2.0.2.0 (64 Bit)";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "OPCLDServer_1_02";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "OPCLDServer_1_03";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "BACnetStackService";
            knownCommonPrograms.Add(prg);

            prg = new InstallableObject(); prg.sInternalName = "com0com";
            knownCommonPrograms.Add(prg);
        }

        //*******************************************************************************************
        // get info from the configuration of the installer
        //*******************************************************************************************
        public bool ReadConfigFile(string sConfigPath)
        {
            // Created inside the try block, so any load or parse failure is caught there.
            XmlDocument xmlDoc = null;

            // Reset so that feature depths are counted from scratch for this file.
            treeLevel = -1;

            // Zeroed so that a header without MajorVersion leaves 0, which
            // CheckConfigFileConsistency then rejects.
            majorVersion = 0;
            minorVersion = 0;

            // Only these three lists are cleared here; copyCommands, families,
            // removeBeforeInstallList, guidDict and the selection flags of the known launch
            // conditions keep whatever an earlier call left in them.
            installablePrograms.Clear();
            targetVersions.Clear();
            profileList.Clear();

            // Default for files whose UIOptions section has no ShowLicenseAgreement tag or no
            // UIOptions section at all.
            showLicenseAgreement = true;

            // Covers loading and every section reader: a missing file, malformed XML, a
            // non-numeric number, or a missing mandatory section that leads to a null node all end
            // up in the catch below as a corrupt-file message and a false result.
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(sConfigPath);

                XmlNode rootNode;
                // The absolute XPath "/" plus the document element's name, e.g. "/Config" for a
                // root named Config, selects the document element itself, so rootNode and root
                // refer to the same node.
                XmlElement root = xmlDoc.DocumentElement;
                string n = root.Name;
                rootNode = root.SelectSingleNode("/" + n);

                // The sections are read in a fixed order. Common programs must be read before
                // features so they head installablePrograms, and the consistency check must run
                // last because it cross-references features, common programs and profiles. The
                // first false return stops the read without touching the later sections.
                if (!GetHeaderInfo(rootNode))
                    return false;

                if (!GetOptionsInfo(rootNode))
                    return false;

                // Unlike the optional sections, Header, LaunchConditions and Features are used
                // without a null check, so the file must contain them or the resulting exception
                // is reported as a corrupt file.
                if (!GetActiveLaunchConditionsInfo(rootNode))
                    return false;

                if (!GetRemoveBeforeInstallInfo(rootNode))
                    return false;

                if (!GetFamilyInfo(rootNode))
                    return false;

                if (!GetCommonProgramsInfo(rootNode))
                    return false;

                if (!GetFeaturesInfo(rootNode))
                    return false;

                if (!GetProfileInfo(rootNode))
                    return false;

                if (!GetNationalTranslationInfo(rootNode))
                    return false;

                // Runs after every section has been read, because it checks profile features and
                // NeedsCommonProgram entries against the complete installablePrograms list.
                if (!CheckConfigFileConsistency())
                    return false;
            }
            catch (Exception e)
            {
                // The exception text is appended to the corrupt-file message, so the user sees,
                // for example, the XML parser's line and position.
                Helper.Show(ConfigTexts.IDS_CONFIGFILE_CORRUPT + " "  + e.Message);
                return false;
            }

            // Runs only after a successful parse and outside the try block; duplicate guids are
            // reported by it but do not make ReadConfigFile return false.
            CreateGuidDirectoryInfo();

            return true;
        }

        //*******************************************************************************************
        // nodes
        //*******************************************************************************************
        private bool GetHeaderInfo(XmlNode rootNode)
        {
            // Zeroed again here so that an empty MajorVersion or MinorVersion tag leaves 0 rather
            // than a stale value.
            majorVersion = 0;
            minorVersion = 0;
            verboseMode = KindOfVerboseMode.quiet;

            // The relative descendant axis finds the first Header element anywhere below the root
            // in document order, not only a direct child.
            XmlNode headerNode = rootNode.SelectSingleNode("descendant::Header");

            int i;
            XmlNode node;
            // Walks the direct children; any element name not listed in the switch fails the whole
            // read, while comment nodes are skipped.
            for (i = 0; i < headerNode.ChildNodes.Count; i++)
            {
                node = headerNode.ChildNodes[i];
                switch (node.Name)
                {
                    case "MajorVersion":
                        // An empty tag keeps 0; non-numeric text makes Convert.ToInt32 throw,
                        // which ReadConfigFile reports as a corrupt file.
                        if (node.InnerText.Length > 0)
                            majorVersion = Convert.ToInt32(node.InnerText);
                        break;
                    case "MinorVersion":
                        if (node.InnerText.Length > 0)
                            minorVersion = Convert.ToInt32(node.InnerText);
                        break;
                    case "PackageVersion":
                        sPackageVersion = node.InnerText;
                        break;
                    case "Version":
                        sFullVersion = node.InnerText;
                        break;
                    case "VersionName":
                        sVersionName = node.InnerText;
                        break;
                    case "LicenseVersion":
                        sLicenseVersion = node.InnerText;
                        break;
                    case "#comment":
                        break;
                    default:
                        // Rejecting unknown tags means a misspelt header element stops the
                        // installer instead of being silently ignored.
                        Helper.Show(ConfigTexts.IDS_UNKNOWN_HEADER_TAG + ": " + node.Name);
                        return false;
                }
            }
            return true;
        }

        private bool GetOptionsInfo(XmlNode rootNode)
        {
            // Reset before reading so a missing or unrecognised VerboseMode tag results in quiet.
            verboseMode = KindOfVerboseMode.quiet;

            XmlNode optionNode = rootNode.SelectSingleNode("descendant::UIOptions");

            // The whole UIOptions section is optional, so every option keeps its field default
            // when it is absent.
            if (optionNode == null)
                return true; // the complete UI node is optional !

            int i;
            XmlNode node;
            for (i = 0; i < optionNode.ChildNodes.Count; i++)
            {
                node = optionNode.ChildNodes[i];
                switch (node.Name)
                {
                    case "ShowLicenseAgreement":
                        if (node.InnerText.Length > 0)
                            showLicenseAgreement = (node.InnerText == "yes");
                        break;
                    case "VerboseMode":
                        // The three checks are separate ifs but test disjoint values, so at most
                        // one assignment happens; "#quiet" and "#silent" are synonyms, as are
                        // "#userInterface" and "#verbose", and any other text leaves quiet.
                        if (node.InnerText == "#quiet" || node.InnerText == "#silent")
                            verboseMode = KindOfVerboseMode.quiet;
                        if (node.InnerText == "#passive")
                            verboseMode = KindOfVerboseMode.passive;
                        if (node.InnerText == "#userInterface" || node.InnerText == "#verbose")
                            verboseMode = KindOfVerboseMode.verbose;
                        break;
                    case "DebuggingInfo":
                        showDebugInfo = (node.InnerText == "#yes");
                        break;
                    case "InstallType":
                        // The value must include the leading hash sign, e.g. "#programs"; an
                        // unknown value only shows a message and does not stop the read.
                        switch (node.InnerText)
                        {
                            case "#programs":
                                installationType = InstallationType.programs;
                                break;
                            case "#programpatch":
                                installationType = InstallationType.programPatch;
                                break;
                            case "#singleFileStandalone":
                                installationType = InstallationType.standalone;
                                standaloneType = StandaloneType.singleFile;
                                break;
                            case "#singleFileStandaloneFree":
                                installationType = InstallationType.standalone;
                                standaloneType = StandaloneType.singleFile;
                                // The free variant differs from "#singleFileStandalone" only by
                                // this flag.
                                IsTargetFree = true;
                                break;
                            case "#singleFileStandaloneLight":
                                installationType = InstallationType.standalone;
                                standaloneType = StandaloneType.singleFileLight;
                                break;
                            case "#cdStandalone":
                                installationType = InstallationType.standalone;
                                standaloneType = StandaloneType.cd;
                                break;
                            case "#independentStandalone":
                                installationType = InstallationType.standalone;
                                standaloneType = StandaloneType.independent;
                                break;
                            default:
                                Helper.Show(ConfigTexts.IDS_WRONG_INSTALL_TYPE + ": " + node.InnerText);
                                break;
                        }
                        break;
                    case "LibraryRoot":
                        m_sDefaultLibPath = node.InnerText;
                        break;
                    case "PreselectLibraries":
                        m_bPreselectLibraries = (node.InnerText == "yes");
                        break;
                    case "Banner":
                        sBanner = node.InnerText;
                        break;
                    case "Title":
                        sInstallationTitle = node.InnerText;
                        break;
                    case "TargetVersion":
                        // TargetVersion may appear several times; each occurrence appends one
                        // entry, and targetVersions is cleared by ReadConfigFile beforehand.
                        targetVersions.Add(node.InnerText);
                        break;
                    case "#comment":
                        break;
                    default:
                        // Unknown option tags fail the read just like unknown header tags.
                        Helper.Show(ConfigTexts.IDS_UNKNOWN_UI_TAG + ": " + node.Name);
                        return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Marks the known launch conditions named in the LaunchConditions section as selected and
        /// stores their display names and types. Each child element describes one condition; its
        /// own element name is not checked, and a comment there has no children, so the inner loop
        /// does nothing for it.
        /// </summary>
        private bool GetActiveLaunchConditionsInfo(XmlNode rootNode)
        {
            XmlNode launchNode = rootNode.SelectSingleNode("descendant::LaunchConditions");
            XmlNode node, child = null;
            LaunchCondition launch = null;

            for (int i = 0; i < launchNode.ChildNodes.Count; i++)
            {
                // Reset per condition so that a DisplayName or Type cannot attach itself to the
                // condition from the previous element.
                child = null;
                launch = null;
                node = launchNode.ChildNodes[i];
                // Name must come before DisplayName and Type inside one condition, because those
                // cases need launch to be set already and fail otherwise.
                for (int j = 0; j < node.ChildNodes.Count; j++)
                {
                    child = node.ChildNodes[j];
                    switch (child.Name)
                    {
                        case "Name":
                            // Only names seeded by the constructor are found; anything else fails
                            // the whole read.
                            int index = GetLaunchConditionIndexFromInternalName(child.InnerText);
                            if (index >= 0)
                            {  // it's a known launch condition
                                launch = knownLaunchConditions[index];
                                // The shared object from knownLaunchConditions is modified
                                // directly, so the selection is visible through that list and
                                // persists until something resets it.
                                launch.isSelected = true;
                            }
                            else
                            {
                                Helper.Show("Unknown Launch Condition: " + child.InnerText);
                                return false;
                            }
                            break;
                        case "DisplayName":
                            if (launch == null)
                            {
                                Helper.Show("Error in Launch Condition: " + child.InnerText);
                                return false;
                            }
                            // Stored in displayNames under the "lc" infix and the condition's
                            // internal name, e.g. "iv.lc.AdminRights" when no Lang attribute is
                            // given.
                            ReadLanguageSpecificInfo(child, sTypeLaunchCondition, launch.sInternalName);
                            break;
                        case "Type":
                            if (launch == null)
                            {
                                Helper.Show("Error in Launch Condition: " + child.InnerText);
                                return false;
                            }
                            // The type text is stored as written; its meaning is not interpreted
                            // here.
                            launch.sType = child.InnerText;
                            break;
                        case "#comment":
                            break;
                        default:
                            Helper.Show(ConfigTexts.IDS_UNKNOWN_LAUNCH_CONDITION_TAG + ": " + child.Name);
                            return false;
                    }
                }
            }
            return true;
        }

        private bool GetRemoveBeforeInstallInfo(XmlNode rootNode)
        {
            // Optional section listing product guids that are to be removed before installing;
            // each entry maps the guid text to its name attribute.
            XmlNode removeNode = rootNode.SelectSingleNode("descendant::RemoveBeforeInstall");

            if (removeNode == null)
                return true; // this part is optional !

            foreach (XmlNode child in removeNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Guid":
                        try
                        {
                            // A Guid element without a name attribute is skipped without any
                            // message.
                            if (child.Attributes["name"] != null)
                                removeBeforeInstallList.Add(child.InnerText, child.Attributes["name"].Value);
                        }
                        catch (Exception)
                        {
                            // don't handle this exception. It just may be, that same guid is repeated in the installer
                            // configuration, e.g. because it belongs to several features.
                        }
                        break;

                    case "#comment":
                        break;
                    default:
                        // Only Guid elements and comments are allowed in this section.
                        Helper.Show("Unknown 'Remove Before Install' Tag: " + child.Name);
                        return false;
                }
            }
            return true;
        }

        private bool GetFamilyInfo(XmlNode rootNode)
        {
            XmlNode familyNode = rootNode.SelectSingleNode("descendant::Families");

            if (familyNode == null)
                return true; // this part is optional !

            foreach (XmlNode child in familyNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Family":
                        // A new list is created for every Family element and added to families
                        // before it is filled, so even an empty Family produces an empty entry.
                        familyMembers = new List<string>();
                        families.Add(familyMembers);
                        // Each child node contributes its InnerText as one member name, whatever
                        // its element name.
                        foreach (XmlNode node in child)
                        {
                            familyMembers.Add(node.InnerText);
                        }
                        break;

                    case "#comment":
                        break;
                    default:
                        // Only Family elements and comments are allowed directly under Families.
                        Helper.Show("Error in 'Family nodes'");
                        return false;
                }
            }
            return true;
        }

        private bool GetCommonProgramsInfo(XmlNode rootNode)
        {
            XmlNode comPrgNode = rootNode.SelectSingleNode("descendant::CommonPrograms");
            // The CommonPrograms section is optional; without it installablePrograms contains only
            // features.
            if (comPrgNode == null)
                return true; // this section is optional !
            return GetCommonProgramNodeInfo(comPrgNode);
        }

        private bool GetProfileInfo(XmlNode rootNode)
        {
            // Finds the first Profile element anywhere below the root and then walks its following
            // siblings.
            XmlNode profileNode = rootNode.SelectSingleNode("descendant::Profile");

            while (profileNode != null)
            {
                if (!GetProfileNodeInfo(profileNode))
                    return false;

                // Every following sibling is passed on, whatever its name; comments have no child
                // nodes and are therefore ignored by GetProfileNodeInfo, while another element
                // with children would be parsed as a profile and fail on its tags.
                profileNode = profileNode.NextSibling;
            }
            return true;
        }

        // collect all attributes that belong to one certain profile in the configuration file
        private bool GetProfileNodeInfo(XmlNode profileNode)
        {
            // A node without children, such as an empty Profile or a comment, produces no profile.
            if (profileNode.HasChildNodes)
            {
                XmlNode node;
                Profile profileItem = new Profile();
                for (int i = 0; i < profileNode.ChildNodes.Count; i++)
                {
                    node = profileNode.ChildNodes[i];
                    switch (node.Name)
                    {
                        case "Name":
                            // Name should precede DisplayName, because the display name key is
                            // built from sInternalName at the moment DisplayName is read.
                            profileItem.sInternalName = node.InnerText;
                            break;
                        case "DisplayName":
                            // Stored under the "pr" infix, e.g. "iv.pr.Basic" for a profile named
                            // Basic without a Lang attribute.
                            ReadLanguageSpecificInfo(node, sTypeProfile, profileItem.sInternalName);
                            break;
                        case "Selection":
                            // The selection mode text is checked only in
                            // CheckConfigFileConsistency, and only for profiles that list
                            // "#allFeatures".
                            profileItem.sSelectionMode = node.InnerText;
                            break;
                        case "isPreselected":
                            profileItem.isPreselected = (node.InnerText == "yes");
                            break;
                        case "ProfileFeature":
                            // Each ProfileFeature adds one feature name; "#allFeatures" is a
                            // special value, and every other name must match an installable
                            // object, as checked later.
                            profileItem.profileFeatureList.Add(node.InnerText);
                            break;
                        case "#comment":
                            break;
                        default:
                            Helper.Show(ConfigTexts.IDS_UNKNOWN_PROFILE_TAG + ": " + node.Name);
                            return false;
                    }
                }
                // Added only after all children parsed successfully, so a failing profile is not
                // stored.
                profileList.Add(profileItem);
            }
            return true;
        }

        // all features specified in the configuration file are linked together in one tree structure.
        // with help of this tree structure the features are shown in the installer dialog windows.
        private bool GetFeaturesInfo(XmlNode rootNode)
        {
            // The Features section is mandatory: if it is missing, GetFeaturesNodeInfo
            // dereferences a null node and ReadConfigFile reports the file as corrupt.
            XmlNode featuresNode = rootNode.SelectSingleNode("descendant::Features");
            // Reset so that top-level features are parsed at depth 0.
            treeLevel = -1;
            if (!GetFeaturesNodeInfo(featuresNode))
                return false;
            return true;
        }

        // could be the parent feature or a child feature
        private bool GetFeaturesNodeInfo(XmlNode featureNode)
        {
            XmlNode subNode;
            // Every non-comment child is treated as a feature, whatever its element name.
            for (int i = 0; i < featureNode.ChildNodes.Count; i++)
            {
                subNode = featureNode.ChildNodes[i];
                if (subNode.Name == "#comment")
                {
                    // do nothing, it's a comment
                }
                else if (!GetFeatureNodeInfo(subNode))
                {
                    // GetFeatureNodeInfo has usually shown its own message already, so a failure
                    // here produces a second message naming this child.
                    Helper.Show(ConfigTexts.IDS_UNKNOWN_FEATURE_TAG + ": " + subNode.Name);
                    return false;
                }
            }
            return true;
        }

        // an independant feature, which is not a parent or child feature
        private bool GetFeatureNodeInfo(XmlNode featureNode)
        {
            XmlNode node;
            // The item is added before its children are read, so for Feature A containing Feature
            // B the list becomes A then B. The item also remains in the list if parsing fails.
            InstallableObject installableItem = new InstallableObject();
            installablePrograms.Add(installableItem);

            // Entering one level deeper; for the example above, A is parsed at 0 and B at 1, and
            // the level returns to -1 after A.
            treeLevel++;
            for (int i = 0; i < featureNode.ChildNodes.Count; i++)
            {
                node = featureNode.ChildNodes[i];
                // Every child goes through GetInstallNodeInfo, which calls back into this method
                // for nested Feature elements.
                if (!GetInstallNodeInfo(installableItem, node))
                {
                    Helper.Show(ConfigTexts.IDS_UNKNOWN_FEATURE_TAG + ": " + node.Name);
                    return false;
                }
            }
            // Set only after all children parsed, so a feature counts as selected by default once
            // it is complete.
            installableItem.isSelected = true;
            // Not reached on failure, but the level is reset at the next ReadConfigFile or
            // GetFeaturesInfo call.
            treeLevel--;
            return true;
        }

        /// <summary>
        /// Parses each child of CommonPrograms into an InstallableObject flagged as a common
        /// program and appends it to installablePrograms.
        /// </summary>
        private bool GetCommonProgramNodeInfo(XmlNode commonPgmsNode)
        {
            XmlNode commonPgmNode, node;
            int i = 0;

            while (i < commonPgmsNode.ChildNodes.Count)
            {
                // A fresh object is created on every pass, but comment nodes never add theirs, so
                // comments produce no entries.
                InstallableObject commonPgmItem = new InstallableObject();
                commonPgmNode = commonPgmsNode.ChildNodes[i];
                if (commonPgmNode.NodeType == XmlNodeType.Comment)
                {
                    // just do nothing
                }
                else
                {
                    // The kind is set before the tags are read; CheckConfigFileConsistency later
                    // requires an InstallPath and a catalogue name for every entry of this kind.
                    commonPgmItem.kindOfFeature = InstallableObject.KindOfFeature.commonProgram;
                    installablePrograms.Add(commonPgmItem);
                    // Child tags are handled by the same GetInstallNodeInfo as features, so common
                    // programs accept the same set of tags.
                    for (int j = 0; j < commonPgmNode.ChildNodes.Count; j++)
                    {
                        node = commonPgmNode.ChildNodes[j];
                        if (!GetInstallNodeInfo(commonPgmItem, node))
                        {
                            Helper.Show(ConfigTexts.IDS_UNKNOWN_COMMON_PGM_TAG + ": " + node.Name);
                            return false;
                        }
                    }
                }
                i++;
            }
            return true;
        }

        // prerequisites for the installation
        private bool GetInstallNodeInfo(InstallableObject oInstallable, XmlNode node)
        {
            string sLanguage;
            GroupObject group;

            switch (node.Name)
            {
                case "Name":
                    // Name must come before DisplayName and CDPath, because both build their
                    // displayNames keys from the current sInternalName.
                    oInstallable.sInternalName = node.InnerText;
                    break;
                case "PackageVersion":
                    oInstallable.sPackageVersion = node.InnerText;
                    break;
                case "Guid":
                    oInstallable.sGuid = node.InnerText;
                    break;
                case "DisplayName":
                    // Stored under the "io" infix, e.g. "iv.io.Editor" for an object named Editor.
                    ReadLanguageSpecificInfo(node, sTypeInstallableObject, oInstallable.sInternalName);
                    break;
                case "ExecutableName":
                    oInstallable.sExecutableName = node.InnerText;
                    break;
                case "RegistryName":
                    oInstallable.sRegistryName = node.InnerText;
                    break;
                case "ProcessName":
                    oInstallable.sProcessName = node.InnerText;
                    break;
                case "IsCaseSuiteProgram":
                    // Only "yes" sets the flag; any other text leaves the previous value, whereas
                    // the neighbouring boolean tags assign false for other text.
                    if (node.InnerText == "yes")
                    {
                        oInstallable.isCaseSuiteProgram = true;
                    }
                    break;
                case "IsIndependentProgram":
                    oInstallable.isIndependentProgram = (node.InnerText == "yes");
                    break;
                case "IsTool":
                    oInstallable.isTool = (node.InnerText == "yes");
                    break;
                case "Condition":
                    oInstallable.sCondition = node.InnerText;
                    break;
                case "isPreselected":
                    oInstallable.isPreselected = (node.InnerText == "yes");
                    break;
                case "CmdLine":
                    oInstallable.sCmdLine = node.InnerText;
                    break;
                case "InstallPath":
                    oInstallable.sInstallPath = node.InnerText;
                    break;
                case "CDPath":
                    // The path text is also written to displayNames under the "pa" infix, and the
                    // language returned is recorded in pgmLanguageList. If the attributes are
                    // invalid, that language is an empty string and parsing still continues.
                    sLanguage = ReadLanguageSpecificInfo(node, sTypePath, oInstallable.sInternalName);
                    oInstallable.pgmLanguageList.Add(sLanguage);
                    // Only a path for the exact language value "iv" becomes the object's sCDPath;
                    // paths for other languages exist only in displayNames.
                    if (sLanguage == "iv")
                        oInstallable.sCDPath = node.InnerText;
                    break;
                case "CD":
                    oInstallable.sCD = node.InnerText;
                    break;
                case "Reboot":
                    // Only "no", "delayed" and "immediately" select a reboot kind; any other value
                    // fails the read.
                    switch (node.InnerText)
                    {
                        case "no":
                            oInstallable.kindOfReboot = InstallableObject.KindOfReboot.noReboot;
                            break;
                        case "delayed":
                            oInstallable.kindOfReboot = InstallableObject.KindOfReboot.delayed;
                            break;
                        case "immediately":
                            oInstallable.kindOfReboot = InstallableObject.KindOfReboot.immediate;
                            break;
                        case "#comment":
                            break;
                        default:
                            Helper.Show(ConfigTexts.IDS_UNKNOWN_REBOOT_TAG + ": " + node.InnerText);
                            return false;
                    }
                    break;
                case "CopyToTemp":
                    oInstallable.copyToTemp = (node.InnerText == "yes");
                    break;
                case "Version":
                    oInstallable.sNewPgmVersion = node.InnerText;
                    break;
                // Accepted and ignored, so older files that still contain these tags continue to
                // parse.
                case "RegisterExtension":
                    // obsolete -- leave this notice for backwards compability
                    break;
                // Both tag names fill the same field; unlike the header numbers, empty text is not
                // guarded here, so it throws and is reported as a corrupt file.
                case "UninstallTime":
                case "DeInstallTime":
                    oInstallable.uninstallTime = Convert.ToInt32(node.InnerText);
                    break;
                case "InstallTime":
                    oInstallable.installTime = Convert.ToInt32(node.InnerText);
                    break;
                case "SpaceC":
                    // obsolete -- leave this notice for backwards compability
                    break;
                case "SpaceD":
                    // obsolete -- leave this notice for backwards compability
                    break;
                case "ErrorLevel":
                    // Parsed the same way as the times, so non-numeric text aborts the read
                    // through the exception handler.
                    oInstallable.ErrorLevel = Convert.ToInt32(node.InnerText);
                    break;
                case "ShowInTree":
                    oInstallable.showInTree = (node.InnerText == "yes");
                    break;
                case "NeedsCommonProgram":
                    // Each entry is verified by CheckConfigFileConsistency, which accepts any name
                    // present in installablePrograms.
                    oInstallable.commonPgmList.Add(node.InnerText);
                    break;
                case "NeedsProgram":
                    // the names of dependend features are not required here,
                    // they are evaluated and written to "showAdditionalPgmList" after all
                    oInstallable.pgmList.Add(node.InnerText);
                    break;
                case "Group":
                    // One GroupObject per Group element, added even if it has no children.
                    group = new GroupObject();
                    if (node.HasChildNodes)
                    {
                        for (int i = 0; i < node.ChildNodes.Count; i++)
                        {
                            XmlNode subnode = node.ChildNodes[i];
                            // Unlike the other switches, unknown sub-tags inside a Group are
                            // ignored silently, as there is no default case.
                            switch (subnode.Name)
                            {
                                case "CDPath":
                                    group.sCDPath = subnode.InnerText;
                                    break;
                                case "InstallPath":
                                    group.sInstallPath = subnode.InnerText;
                                    break;
                                case "#comment":
                                    break;
                            }
                        }
                    }
                    oInstallable.groupList.Add(group);
                    break;
                case "Feature":
                    // Recursion: the nested feature is parsed as an entry of its own, one level
                    // deeper, and appended to installablePrograms after its parent.
                    if (!GetFeatureNodeInfo(node))
                        return false;
                    break;
                case "#comment":
                    break;
                default:
                    // Rejecting unknown tags here causes the caller to show a second message
                    // naming the same node.
                    Helper.Show(ConfigTexts.IDS_UNKNOWN_INSTALLNODE_TAG + ": " + node.Name);
                    return false;
            }
            return true;
        }

        // certain translations are needed after installation of these features is completed
        // the connection between source- and dest-directory is explained in the configuration file
        // these are: tools; Utility22; translation of html-files, help-files 
        private bool GetNationalTranslationInfo(XmlNode rootNode)
        {
            XmlNode transNode;
            XmlNode projectNode;
            XmlNode commandNode;
            XmlNode fileNode;

            string projName;
            string sSrc;
            string sDest;
            string sFile = "";
            // Declared outside the loops but assigned for every File element before it is used.
            bool isWin32 = false;

            transNode = rootNode.SelectSingleNode("descendant::CopyNationalTranslations");
            if (transNode == null)
                return true; // this part is optional !

            // Manual index loops are used, so every continue below must advance its own index
            // first.
            int i = 0;

            while (i < transNode.ChildNodes.Count)
            {
                try
                {
                    projectNode = transNode.ChildNodes[i];
                    // Only CopyProject elements and comments are allowed directly under
                    // CopyNationalTranslations.
                    switch (projectNode.Name)
                    {
                        case "CopyProject":
                            // A missing Project attribute throws here; the catch at the end of
                            // this pass skips the project but does not fail the read.
                            projName = projectNode.Attributes["Project"].Value;
                            break;
                        case "#comment":
                            // Advancing before continue is required, because the increment at the
                            // bottom of the loop is skipped; otherwise the loop would stay on this
                            // comment forever.
                            i++;
                            continue; // while ( i < transNode.ChildNodes.Count )
                        default:
                            Helper.Show("Wrong CopyProject node: " + projectNode.Name);
                            return false;
                    }
                    // get the names of all national languages of this project.
                    // Use a temp directory as a source. Here e.g. "D:\Temp\national translations\utility22\_translations"
                    // This directory is - in the main function of the Installer, which uses ConfigFileClass as a parameter, 
                    // prepared by the eraser tool and must exist.
                    string tempPath = Path.GetTempPath();
                    string srcDir = Path.Combine(tempPath, @"national translations");
                    srcDir = Path.Combine(srcDir, projName);
                    srcDir = Path.Combine(srcDir, "_translations");
                    // Directory.GetDirectories throws when the directory does not exist; that
                    // exception is also caught per project, so the project gets no commands and
                    // reading continues.
                    string[] langDirs = Directory.GetDirectories(srcDir);
                    int j = 0;
                    while (j < projectNode.ChildNodes.Count)
                    {
                        commandNode = projectNode.ChildNodes[j];
                        // Only Copy elements and comments are allowed inside a CopyProject.
                        switch (commandNode.Name)
                        {
                            case "Copy":
                                try
                                {
                                    // A missing Source or Destination attribute yields a null
                                    // attribute and an exception here, which, unlike the
                                    // per-project catch, fails the whole read.
                                    sSrc = commandNode.Attributes["Source"].InnerText;
                                    sDest = commandNode.Attributes["Destination"].InnerText;
                                }
                                catch (Exception e)
                                {
                                    Helper.Show("wrong Copy command: " + e.Message);
                                    return false;
                                }
                                break;
                            case "#comment":
                                // Same index rule as above: skip the comment and advance j before
                                // continuing.
                                j++;
                                continue; // while ( j < projectNode.ChildNodes.Count )
                            default:
                                Helper.Show("Wrong Copy node: " + commandNode.Name);
                                return false;
                        }
                        int k = 0;
                        while (k < commandNode.ChildNodes.Count)
                        {
                            // Cleared for each child so that a value from the previous File cannot
                            // carry over.
                            sFile = "";
                            fileNode = commandNode.ChildNodes[k];
                            switch (fileNode.Name)
                            {
                                case "File":
                                    sFile = fileNode.InnerText;
                                    // A File without attributes is non-win32; if it has
                                    // attributes, a "mode" attribute must be among them, or the
                                    // null lookup throws and the rest of the project is skipped.
                                    if (fileNode.Attributes.Count == 0)
                                    {
                                        isWin32 = false;
                                    }
                                    else
                                    {
                                        string mode = fileNode.Attributes["mode"].Value;
                                        // Only the exact value "win32" enables win32 mode.
                                        isWin32 = (mode == "win32");
                                    }
                                    break;
                                case "#comment":
                                    // Advances k before continue for the same reason as the outer
                                    // loops.
                                    k++;
                                    continue; // while ( k < commandNode.ChildNodes.Count )
                                default:
                                    Helper.Show("Wrong File node: " + fileNode.Name);
                                    return false;
                            }

                            // for the installation, the national files are now available in different language directories.
                            // Here specify one source directory per language. Here e.g. "D:\Temp\national translations\utility22\_translations\de"
                            // The CopyCommand class provides a static member function 'RunCommands(ConfigFileClass)', which copies the specified
                            // files from the source directories to the destination directories (normally sub directories of the currently 
                            // installed host system).
                            foreach (string aktTransDir in langDirs)
                            {
                                CopyCommand cmd = new CopyCommand();
                                cmd.sProject = projName;
                                cmd.sSource = sSrc;
                                cmd.sFileName = sFile;
                                cmd.sDestination = sDest;
                                // The language is the last path segment of the directory, e.g.
                                // ".../_translations/de" gives "de".
                                cmd.sLanguage = Path.GetFileName(aktTransDir);
                                cmd.isWin32Mode = isWin32;

                                copyCommands.Add(cmd);
                            }
                            k++;
                        }
                        j++;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions in one project are shown only in debugging mode; commands already
                    // added for that project stay in copyCommands, and the loop goes on with the
                    // next project.
                    DebugTrace(e.Message);
                }
                i++;
            }
            return true;
        }

        // there are place holders for several languages in the file, but only 'iv' (i.e. 'invariant') is currently used. 
        private string ReadLanguageSpecificInfo(XmlNode node, string sKindOf, string sInternalName)
        {
            //  node = <DisplayName>Standard-CODESYS</DisplayName> or
            //  node = <DisplayName Lang="de">Standard-CODESYS</DisplayName> 

            string sLang;
            // Accepts either no attribute, meaning the invariant language, or exactly one
            // attribute named Lang; it returns the language value as written and stores the text
            // in displayNames.
            XmlAttributeCollection attrs = node.Attributes;
            if (attrs.Count == 0)
            {
                // the default attribute value is 'invariant'
                sLang = "iv";
            }
            else
            {
                if (attrs.Count == 1)
                {
                    if (attrs[0].Name == "Lang")
                    {
                        sLang = attrs[0].Value;
                    }
                    else
                    {
                        // On an invalid tag the method shows a message and returns an empty string
                        // without writing any entry; callers do not treat this as a failure.
                        Helper.Show("wrong DisplayName-Tag: " + node.InnerXml);
                        return "";
                    }
                }
                else
                {
                    Helper.Show("wrong DisplayName-Tag: " + node.InnerXml);
                    return "";
                }
            }
            // e.g. key='de.pr.Standard-CODESYS'
            displayNames[sLang.ToLower() + "." + sKindOf + "." + sInternalName] = node.InnerText;
            // Returned as written in the attribute, not lower-cased; GetInstallNodeInfo uses it
            // for pgmLanguageList and for its "iv" test.
            return sLang;
        }


        //*******************************************************************************************
        // install objects or programs
        //*******************************************************************************************
        public InstallableObject GetInstallableObjectFromInternalName(string internalName)
        {
            InstallableObject installable;
            for (int i = 0; i < installablePrograms.Count; i++)
            {
                installable = installablePrograms[i];
                if (installable.sInternalName == internalName)
                {
                    return installable;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the list linearly rather than guidDict; for a repeated guid this returns the
        /// first match in list order, which is also the entry kept in guidDict.
        /// </summary>
        public InstallableObject GetInstallableObjectFromGuid(string sGuid)
        {
            InstallableObject installable;
            for (int i = 0; i < installablePrograms.Count; i++)
            {
                installable = installablePrograms[i];
                if (installable.sGuid == sGuid)
                {
                    return installable;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares process names case-insensitively by lower-casing both sides, so "Tool.exe"
        /// matches "tool.exe"; it returns the first match or null.
        /// </summary>
        public InstallableObject GetInstallableObjectFromProcessName(string sName)
        {
            foreach (InstallableObject o in installablePrograms)
            {
                if (o.sProcessName.ToLower() == sName.ToLower())
                {
                    return o;
                }
            }
            return null;
        }


        //*******************************************************************************************
        // check the config-file (rechecking strings)
        //*******************************************************************************************
        public bool CheckConfigFileConsistency()
        {
            // Catches both a missing MajorVersion tag, which leaves 0, and an explicit zero or
            // negative value.
            if (majorVersion <= 0)
            {
                Helper.Show("Configuration-file: the version number is missing or not correct");
                return false;
            }
            InstallableObject installable;
            for (int i = 0; i < installablePrograms.Count; i++)
            {
                installable = installablePrograms[i];
                if (installable.kindOfFeature == InstallableObject.KindOfFeature.commonProgram )
                {
                    // Every common program needs an InstallPath; an empty string fails the read.
                    if (installable.sInstallPath == "")
                    {
                        Helper.Show("Configuration-file: Common Program: missing install-path: " +
                              installable.sInternalName
                              );
                        return false;
                    }
                    // The name must appear in the constructor's catalogue, so adding a new common
                    // program requires extending that catalogue too.
                    if (!IsKnownCommonProgram(installable.sInternalName))
                    {
                        Helper.Show("Configuration-file: unknown Common Program: " + installable.sInternalName);
                        return false;
                    }
                }
                else // (installable.kindOfFeature == KindOfFeature.feature)
                {
                    if (installable.commonPgmList != null)
                    {
                        for (int j = 0; j < installable.commonPgmList.Count; j++)
                        {
                            string pgmName = installable.commonPgmList[j];
                            // The lookup covers the whole installablePrograms list, so the
                            // referenced name only has to exist there, whatever its kind.
                            if (GetInstallableObjectFromInternalName(pgmName) == null)
                            {
                                Helper.Show("Configuration-file, Features: unknown Common Program: " +
                                      installable.sInternalName + ", " + pgmName
                                      );
                                return false;
                            }
                        }
                    }
                }
            }
            Profile profile;
            string strFeature;
            for (int i = 0; i < profileList.Count; i++)
            {
                profile = profileList[i];
                if (profile.profileFeatureList != null)
                {
                    for (int j = 0; j < profile.profileFeatureList.Count; j++)
                    {
                        strFeature = profile.profileFeatureList[j];
                        // "#allFeatures" is valid only when the profile's Selection is
                        // "#allFeatures", "#checkboxes" or "#checkboxesChecked"; any other
                        // selection mode fails.
                        if (strFeature == "#allFeatures")
                        {
                            if (profile.sSelectionMode == "#allFeatures" ||
                                 profile.sSelectionMode == "#checkboxes" ||
                                 profile.sSelectionMode == "#checkboxesChecked")
                            {
                                // Allowed !!
                            }
                            else
                            {
                                Helper.Show("Configuration-file, Profiles: wrong selection mode: " +
                                      profile.sInternalName + ", " + profile.sSelectionMode
                                      );
                                return false;
                            }
                        }
                        else if (GetInstallableObjectFromInternalName(strFeature) == null)
                        {
                            Helper.Show("Configuration-file, Profiles: unknown feature: " +
                                  profile.sInternalName + ", " + strFeature
                                  );
                            return false;
                        }
                    }
                }
            }

            // Check, if all names are unique !
            Dictionary<string, string> nameDict = new Dictionary<string, string>();
            LaunchCondition lc;
            // The whole catalogue is checked, whether or not the file selects a condition.
            for (int i = 0; i < knownLaunchConditions.Count; i++)
            {
                lc = knownLaunchConditions[i];
                if (!nameDict.ContainsKey(lc.sInternalName))
                {
                    nameDict.Add(lc.sInternalName, "");
                }
                else
                {
                    string sMsg = ConfigTexts.IDS_NAMES_MUST_BE_UNIQUE;
                    // The name is inserted into the localised message through string.Format.
                    sMsg = string.Format(sMsg, lc.sInternalName);
                    Helper.Show(sMsg);
                    return false;
                }
            }
            for (int i = 0; i < installablePrograms.Count; i++)
            {
                installable = installablePrograms[i];
                if (!nameDict.ContainsKey(installable.sInternalName))
                {
                    nameDict.Add(installable.sInternalName, "");
                }
                else
                {
                    string sMsg = ConfigTexts.IDS_NAMES_MUST_BE_UNIQUE;
                    sMsg = string.Format(sMsg, installable.sInternalName);
                    Helper.Show(sMsg);
                    return false;
                }
            }
            for (int i = 0; i < profileList.Count; i++)
            {
                profile = profileList[i];
                if (!nameDict.ContainsKey(profile.sInternalName))
                {
                    nameDict.Add(profile.sInternalName, "");
                }
                else
                {
                    string sMsg = ConfigTexts.IDS_NAMES_MUST_BE_UNIQUE;
                    sMsg = string.Format(sMsg, profile.sInternalName);
                    Helper.Show(sMsg);
                    return false;
                }
            }
            return true;
        }

        //*******************************************************************************************
        // other functions
        //*******************************************************************************************
        public int GetLaunchConditionIndexFromInternalName(string sInternalName)
        {
            // Returns the position in knownLaunchConditions of the first exact, case-sensitive
            // name match, or -1 if there is none.
            for (int i = 0; i < knownLaunchConditions.Count; i++)
            {
                LaunchCondition launchCondition = knownLaunchConditions[i];
                if (sInternalName == launchCondition.sInternalName)
                    return i;
            }
            return -1;
        }

        public bool IsKnownLaunchCondition(string sInternalName)
        {
            // True exactly when the index lookup finds the name.
            return (-1 != GetLaunchConditionIndexFromInternalName(sInternalName));
        }

        public bool IsKnownCommonProgram(string sInternalName)
        {
            // Linear, exact and case-sensitive search in the constructor's catalogue of common
            // program names.
            for (int i = 0; i < knownCommonPrograms.Count; i++)
            {
                InstallableObject installable = knownCommonPrograms[i];
                if (sInternalName == installable.sInternalName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds guidDict from installablePrograms for objects whose sGuid is not null.
        /// </summary>
        private void CreateGuidDirectoryInfo()
        {
            foreach (InstallableObject installable in installablePrograms)
            {
                try
                {
                    if (installable.sGuid != null)
                        guidDict.Add(installable.sGuid, installable);
                }
                catch (Exception)
                {
                    Helper.Show(installable.sInternalName + ": guid already exists");
                }
            }
        }

        /// <summary>
        /// Shows the message only when the instance was created with debugging enabled, and
        /// otherwise drops it.
        /// </summary>
        private void DebugTrace(string sMessage)
        {
            if (m_bDebugging)
            {
                Helper.Show(sMessage);
            }
        }
    } // end of class ConfigFileClass
} // end of namespace ConfigFile
