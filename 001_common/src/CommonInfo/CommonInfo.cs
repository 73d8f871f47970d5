/*
 * Gathers, when constructed, what the local machine is and what it has installed, then matches
 * that against the installable programs listed in the shared configuration. The constructor stores
 * the configuration in a static field and builds one probe object per component. Each nested probe
 * class reads registry values, file versions or OS APIs in its own constructor and exposes the
 * result as public fields. GetInstalledCSPrograms later combines these probes with a list built
 * from the Windows Uninstall registry keys, setting isAlreadyInstalled and version strings on each
 * configured entry. The static lists of uninstallable programs and available package versions are
 * filled by UninstallableInfoClass and read by CaseBasisInfoClass, so construction order matters.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using _HelperDll;
using _ConfigFile;

namespace _CommonInfo
{
    public class CommonInfo
    {
	    /// <summary>
	    /// Static so that nested probe classes such as CaseMonitorInfoClass, CaseBasisInfoClass and
	    /// UninstallableInfoClass can read the configuration without a reference to the outer
	    /// object. It is assigned before any probe is built. A second CommonInfo instance replaces
	    /// it for every probe and every later call, because all instances share this one field.
	    /// </summary>
	    public static ConfigFileClass cfg;
    	
        /// <summary>
        /// One probe object per component. GetCommonInfo creates and evaluates every one of these
        /// fields inside the constructor, so callers read finished results rather than starting any
        /// checks themselves.
        /// </summary>
        public OSInfo				osInfo;
        public DotNetInfoClass		dotNetInfoClass;
        public WindowsInstallerInfoClass windowsInstallerInfoClass;
        public IEInfoClass			ieInfoClass;
        public IISInfoClass			iisInfoClass;
        public MDACInfoClass		mdacInfoClass;
		public SQLInfoClass			sqlInfoClass;
        public JavaInfoClass		javaInfoClass;
	    public AdobeReaderInfoClass adobeReaderInfoClass;
	    public AccessInfoClass		accessInfoClass;
	    public VCRedistClass		vcRedistClass;
	    public Com0comClass			com0comClass;
	    public SQLServerCompactClass sqlServerCompactClass;
	    public AccessDatabaseEngine2010Class accessDatabaseEngine2010Class;
	    public AccessDatabaseEngine2016Class accessDatabaseEngine2016Class;
	    public MSChartDotNet35Class	msChartDotNet35Class;
	    public HaspDriverInfoClass	haspDriverInfoClass;
	    public CaseMonitorInfoClass	caseMonitorInfoClass;
	    public CorelDrawInfoClass	corelDrawInfoClass;
        public PermissionsInfoClass	permissionsInfoClass;
	    public SystemInfoClass		systemInfoClass;
	    public UninstallableInfoClass uninstallableInfoClass;
	    public CaseBasisInfoClass	caseBasisInfoClass;
        public BonjourInfoClass		bonjourInfoClass;

	    /// <summary>
	    /// Copied from accessInfoClass right after that probe is built. It is true when the user
	    /// answered something other than Yes to one of the Office prompts shown while that probe
	    /// was being constructed.
	    /// </summary>
	    public bool IsCanceled = false;

        /// <summary>
        /// The static cfg must be set before GetCommonInfo runs, because some probes, for example
        /// CaseMonitorInfoClass and CaseBasisInfoClass, read it while they are being constructed.
        /// All probing happens inside this constructor, including any message boxes and Yes/No
        /// prompts raised by the Access check, so construction can block waiting for the user.
        /// </summary>
        public CommonInfo(ConfigFileClass cfg)
        {
            CommonInfo.cfg = cfg;
            GetCommonInfo();
        }
	
	    /// <summary>
	    /// Creates the probes in a fixed order that some of them depend on. The two database-engine
	    /// probes must exist before AccessInfoClass, which receives them and reads the 2016
	    /// engine's isInstalled32 flag. UninstallableInfoClass must run before CaseBasisInfoClass,
	    /// which looks an entry up in the static actuallyUninstallablePrograms list that the former
	    /// fills. Always returns true.
	    /// </summary>
	    private bool GetCommonInfo()
	    {
		    osInfo						= new OSInfo();
		    dotNetInfoClass				= new DotNetInfoClass();
		    windowsInstallerInfoClass	= new WindowsInstallerInfoClass();
		    ieInfoClass					= new IEInfoClass();
		    iisInfoClass				= new IISInfoClass();
		    mdacInfoClass				= new MDACInfoClass();
		    sqlInfoClass				= new SQLInfoClass();
		    javaInfoClass				= new JavaInfoClass();
		    adobeReaderInfoClass		= new AdobeReaderInfoClass();
		    vcRedistClass				= new VCRedistClass();
            sqlServerCompactClass       = new SQLServerCompactClass();
		    accessDatabaseEngine2010Class = new AccessDatabaseEngine2010Class();
		    accessDatabaseEngine2016Class = new AccessDatabaseEngine2016Class();
		    accessInfoClass				= new AccessInfoClass(accessDatabaseEngine2010Class, accessDatabaseEngine2016Class);
		    // Read right after the Access probe is built, since that probe may already have asked
		    // the user questions during its construction. None of the probes created below assign
		    // this flag.
		    IsCanceled = accessInfoClass.IsCanceled;
		    msChartDotNet35Class		= new MSChartDotNet35Class();
		    haspDriverInfoClass			= new HaspDriverInfoClass();
		    caseMonitorInfoClass		= new CaseMonitorInfoClass();
		    corelDrawInfoClass			= new CorelDrawInfoClass();
            permissionsInfoClass        = new PermissionsInfoClass();
		    systemInfoClass				= new SystemInfoClass();
		    uninstallableInfoClass		= new UninstallableInfoClass();
		    caseBasisInfoClass			= new CaseBasisInfoClass();
		    bonjourInfoClass			= new BonjourInfoClass();
		    com0comClass				= new Com0comClass();
		    return true;
	    }

	    /// <summary>
	    /// Rebuilds the caller's list from scratch. It adds every configured process name that is
	    /// not the empty string, in configuration order, and keeps duplicates when several entries
	    /// name the same process.
	    /// </summary>
	    public void GetProcessNamesList(List<string> processNames)
	    {
		    processNames.Clear();
		    InstallableObject oI;

		    for (int i=0;i<cfg.installablePrograms.Count;i++)
		    {
			    oI = cfg.installablePrograms[i];
			    if (oI.sProcessName != "") processNames.Add(oI.sProcessName);
		    }
	    }

	    /// <summary>
	    /// Sets isAlreadyInstalled, showInAlreadyInstalled and version strings on each configured
	    /// installable entry. It first builds a fresh list of Uninstall-key entries. Then
	    /// AddInfoFromCSRegistry refines suite programs from their own registry data. Finally the
	    /// switch dispatches on sInternalName to the probe results gathered in the constructor.
	    /// blSkipBonjour makes both Bonjour entries count as installed. An exception stops the loop
	    /// at the current entry and is shown to the user; the method still returns true.
	    /// </summary>
	    public bool GetInstalledCSPrograms(bool blSkipBonjour)
	    {
            List<InstalledObject> InstalledProgramsListMsi = new List<InstalledObject>();
            GetInstalledProgramsListMsi(InstalledProgramsListMsi);
            // Runs before the switch so that entries enriched there already carry sCSInstallPath
            // and sCSPgmVersion when cases such as TPC read them.
            AddInfoFromCSRegistry();
    	
		    try
		    {
			    InstallableObject oI;
			    InstalledObject oC;

			    for (int i=0;i<cfg.installablePrograms.Count;i++)
			    {
				    oI = cfg.installablePrograms[i];
				    // An entry without an internal name cannot match any case, so it is skipped
				    // and left as it was.
				    if (string.IsNullOrEmpty(oI.sInternalName)) continue;

				    switch (oI.sInternalName)
				    {
				    // The skip flag overrides the probe. Passing true marks both Bonjour entries
				    // as installed, whatever the machine actually has.
				    case ("Bonjour 2.0.2.0"):
					    oI.isAlreadyInstalled = (bonjourInfoClass.isInstalled || blSkipBonjour);
					    break;
				    case ("Bonjour 2.0.2.0 (64 Bit)"):
					    oI.isAlreadyInstalled = (bonjourInfoClass.isInstalled64 || blSkipBonjour);
					    break;
				    case ("WindowsInstaller"):
					    // This entry is hidden from the already-installed list. It is still given
					    // the msi.dll file version as its displayed version, even when the version
					    // fails the threshold below.
					    oI.showInAlreadyInstalled = false;
					    int wiMajor = windowsInstallerInfoClass.majorVersion;
					    int wiMinor = windowsInstallerInfoClass.minorVersion;
					    // Major and minor are packed as major*10+minor. Version 3.1 gives 31 and
					    // passes, 3.0 gives 30 and fails, and 4.5 gives 45. A minor of 10 or more
					    // spills into the major digit.
					    oI.isAlreadyInstalled = ((wiMajor*10 + wiMinor) >= 31);
					    oI.oInstalled.sCSPgmVersion = windowsInstallerInfoClass.sVersion;
					    break;
				    case ("JavaRuntime"):
					    // Packs the four Java parts with weights 10000, 1000, 100 and 1. For a key
					    // 1.8.0_201 the probe holds 1, 8, 0 and 201, giving 10000+8000+0+201 =
					    // 18201, which clears 16005. Parts above 9, or above 99 for the last one,
					    // overlap the neighbouring weight. When the threshold is not met,
					    // isAlreadyInstalled keeps whatever value it already had, since nothing
					    // sets it false here.
					    int JREversionNumber = javaInfoClass.majorVersion*10000 + javaInfoClass.minorVersion*1000 + javaInfoClass.version3*100 + javaInfoClass.version4;
					    if (JREversionNumber >= 16005) oI.isAlreadyInstalled = true;
    					
					    if (javaInfoClass.sVersion.Length > 0) oI.oInstalled.sCSPgmVersion = javaInfoClass.sVersion.Replace("_", ".");
					    break;
				    case ("AdobeReader"):
					    // Counts as installed when the probe found a DC key or a major version
					    // above 0. Otherwise a non-empty display version on the entry's Uninstall
					    // record is taken as proof, and that display version becomes the shown
					    // version.
					    oI.isAlreadyInstalled = (adobeReaderInfoClass.IsDocumentCloud || adobeReaderInfoClass.majorVersion > 0);
					    oI.oInstalled.sCSPgmVersion = adobeReaderInfoClass.sVersion;
					    if (!oI.isAlreadyInstalled)
					    {
						    if (oI.oInstalled.sMSDisplayVersion != "")
						    {
							    oI.isAlreadyInstalled = true;
							    oI.oInstalled.sCSPgmVersion = oI.oInstalled.sMSDisplayVersion;
						    }
					    }
					    break;
    					
				    case ("Mdac28"):
					    oI.showInAlreadyInstalled = false;
					    // Packs major*100+minor. Version 2.8 gives 280 and passes, 2.7 gives 270
					    // and fails, and a registry string like 2.81 gives 281. XP with service
					    // pack 2, and every later Windows that osInfo flags, counts as installed
					    // regardless of the registry value.
					    if ((mdacInfoClass.majorVersion * 100 + mdacInfoClass.minorVersion) >= 280) oI.isAlreadyInstalled = true;
					    if (osInfo.isXPSP2Plus) oI.isAlreadyInstalled = true;
					    oI.oInstalled.sCSPgmVersion = mdacInfoClass.sVersion;
					    break;
    					
				    case ("AccessRuntime"):
					    oI.showInAlreadyInstalled = false;
					    // Looks for an exact display-name match in the fresh list. On a hit it
					    // copies that element's display version into its sCSPgmVersion and makes
					    // the element the entry's installed record. The first match ends the
					    // search.
					    for (int o=0;o<InstalledProgramsListMsi.Count;o++)
					    {
						    oC = InstalledProgramsListMsi[o];
						    if (oC.sMSDisplayName == "Microsoft Access 2010 Runtime")
						    {
							    oI.isAlreadyInstalled = true;
							    oC.sCSPgmVersion = oC.sMSDisplayVersion;
							    oI.oInstalled = oC;
							    break;
						    }
					    }
					    break;
    					
				    case ("SQLServerCompact"):
					    // The compact and database-engine cases each copy one probe flag, chosen
					    // by the bitness and version in the entry's name, and keep the entry out
					    // of the already-installed list. Unlike the threshold cases above, a false
					    // flag also resets isAlreadyInstalled to false.
					    oI.isAlreadyInstalled = sqlServerCompactClass.isInstalled32;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("SQLServerCompact64"):
					    oI.isAlreadyInstalled = sqlServerCompactClass.isInstalled64;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("SQLServerCompact_40"):
					    oI.isAlreadyInstalled = sqlServerCompactClass.isInstalled32_40;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("AccessDatabaseEngine_x86"):
					    oI.isAlreadyInstalled = accessDatabaseEngine2010Class.isInstalled32;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("AccessDatabaseEngine2016_x64"):
					    oI.isAlreadyInstalled = accessDatabaseEngine2016Class.isInstalled64;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("AccessDatabaseEngine2016_x86"):
					    oI.isAlreadyInstalled = accessDatabaseEngine2016Class.isInstalled32;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("AccessDatabaseEngine_x64"):
					    oI.isAlreadyInstalled = accessDatabaseEngine2010Class.isInstalled64;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("SQLServerCompact64_40"):
					    oI.isAlreadyInstalled = sqlServerCompactClass.isInstalled64_40;
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("OPCLDServer_1_02"):
					    // Both OPC entries share the same check, differing only in each entry's
					    // GUID. OPCLDServerClass.IsInstalled applies the minimum version rule.
					    oI.isAlreadyInstalled = OPCLDServerClass.IsInstalled(oI.sGuid);
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("OPCLDServer_1_03"):
					    oI.isAlreadyInstalled = OPCLDServerClass.IsInstalled(oI.sGuid);
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("BACnetStackService"):
					    oI.isAlreadyInstalled = BACnetStackServiceClass.IsInstalled(oI.sGuid);
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("com0com"):
					    // Counts as installed only when the com0com Uninstall key exists and its
					    // Version value equals the one the probe expects. A different or missing
					    // Version leaves isToInstall true, which makes this false.
					    oI.isAlreadyInstalled = (com0comClass.isInstalled && !com0comClass.isToInstall);
					    oI.showInAlreadyInstalled = false;
					    break;
				    case ("VC2019Redist_x64"):
					    // Each runtime entry copies the matching VCRedistClass flag unchanged. The
					    // alternative keys and version fallbacks behind each flag live in that
					    // class.
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2019Redist_x64;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2015Redist_x64"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2015Redist_x64;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2015Redist"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2015Redist;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2013Redist"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2013Redist;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2012Redist"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2012Redist;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2010Redist"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2010Redist;
					    oI.showInAlreadyInstalled = false;
    					
					    break;
				    case ("VC2008Redist"):
					    oI.isAlreadyInstalled = vcRedistClass.isInstalledVC2008Redist;
					    oI.showInAlreadyInstalled = false;
					    break;
				    // Only hides the entry from the already-installed list; isAlreadyInstalled is
				    // not assigned in this case.
				    case ("MSChartDotNet35"):
					    oI.showInAlreadyInstalled = false;
					    break;
				    // The probe's isInstalled already includes the minimum driver version of
				    // 10.14. A lower driver leaves the entry exactly as it was before this call.
				    case ("HaspDriver"):
					    oI.showInAlreadyInstalled = false;
					    if (haspDriverInfoClass.isInstalled)
					    {
						    oI.isAlreadyInstalled = true;
						    oI.oInstalled.sCSPgmVersion = haspDriverInfoClass.sVersion;
					    }
					    break;
				    case ("CASEMonitorDataServer"):
					    // Checks every list entry whose display name contains the text. The loop
					    // does not stop at the first hit, so when several entries match, the last
					    // one becomes the installed record. The version is the file version of the
					    // server executable under the install path read from the suite's registry
					    // key, with commas turned into dots. Any failure there keeps the display
					    // version already on the record.
					    for (int cdI=0;cdI<InstalledProgramsListMsi.Count;cdI++)
					    {
						    oC = InstalledProgramsListMsi[cdI];
						    string s1 = "CASE-Monitor DataServer";
						    if (s1.Length > 0 && oC.sMSDisplayName.IndexOf(s1) >= 0)
						    {
							    oI.oInstalled					= oC;
							    oI.isAlreadyInstalled			= true;
							    string RegKey					= "Software\\Talnodor\\CASE-Monitor\\1.0\\";
							    string RegVal					= "InstallPathDataServer";
							    string sPath;
							    // The install path comes from the suite's own registry key, not
							    // from the Uninstall record. The version is updated only when that
							    // path value could be read.
							    bool blPath						= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegKey, RegVal, out sPath);
    							
							    if (blPath)
							    {
								    try
								    {
									    string sPgmPath				= System.IO.Path.Combine(sPath, "IBSDataServer.exe");
									    FileVersionInfo FileVersion	= FileVersionInfo.GetVersionInfo(sPgmPath);
									    oI.oInstalled.sCSPgmVersion	= FileVersion.FileVersion.Replace(",", ".");
								    }
								    catch (Exception) {}
							    }
						    }
					    }
					    break;
				    case ("CASEMonitorWebServer"):
					    // Same scheme as the data-server case, but the version is taken from
					    // bin\IBS.dll below the web-server install path.
					    for (int cwI=0;cwI<InstalledProgramsListMsi.Count;cwI++)
					    {
						    oC = InstalledProgramsListMsi[cwI];
						    string s2 = "CASE-Monitor WebServer";
						    if (s2.Length > 0 && oC.sMSDisplayName.IndexOf(s2) >= 0)
						    {
							    oI.oInstalled					= oC;
							    oI.isAlreadyInstalled			= true;
							    string RegKey					= "Software\\Talnodor\\CASE-Monitor\\1.0\\";
							    string RegVal					= "InstallPathWebServer";
							    string sPath;
							    bool blPath						= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegKey, RegVal, out sPath);
    							
							    if (blPath)
							    {
								    try
								    {
									    string sPgmPath				= System.IO.Path.Combine(sPath, "bin\\IBS.dll");
									    FileVersionInfo FileVersion	= FileVersionInfo.GetVersionInfo(sPgmPath);
									    oI.oInstalled.sCSPgmVersion	= FileVersion.FileVersion.Replace(",", ".");
								    }
								    catch (Exception) {}
							    }
						    }
					    }
					    break;
				    case ("CASEOffer"):
					    // Only entries flagged as suite programs get the database lookup in
					    // GetCOInfo or GetCBInfo; other entries with these names are left
					    // unchanged.
					    if (oI.isCaseSuiteProgram) GetCOInfo(oI, InstalledProgramsListMsi);
					    break;
				    case ("CASEBuilder"):
					    if (oI.isCaseSuiteProgram) GetCBInfo(oI, InstalledProgramsListMsi);
					    break;
				    case ("CorelDrawMacros"):
					    // Uses the macro version the probe read from version.txt. When the probe
					    // found no macros, the entry keeps its previous state.
					    if (corelDrawInfoClass.isInstalledCorelMacros)
					    {
						    oI.isAlreadyInstalled = true;
						    oI.oInstalled.sCSPgmVersion = corelDrawInfoClass.sCorelMacroVersion;
					    }
					    break;
				    case ("TPC"):
					    // Reads the first line of color\version.txt in the suite install path and
					    // takes its fourth space-separated token as the version. A line such as "x
					    // y z 1.2.3" yields 1.2.3, while doubled spaces produce empty tokens and
					    // shift the index. An empty display name on the installed record leaves
					    // the case through the break inside the try. Any read, split or parse
					    // failure is swallowed and leaves the entry unchanged.
					    string sInstalledVersion = "";
					    try
					    {
						    if (string.IsNullOrEmpty(oI.oInstalled.sMSDisplayName)) break;

						    string verFile;
						    verFile = System.IO.Path.Combine(oI.oInstalled.sCSInstallPath, "color\\version.txt");
    						
						    // Only the first line is read. A line with fewer than four tokens
						    // makes the index throw, and the catch below absorbs it.
						    StreamReader sr = new StreamReader(verFile);
						    string verLine = sr.ReadLine();
						    sr.Close();
						    string[] verParts = verLine.Split(new char[] {' '});
						    sInstalledVersion = verParts[3];
    				
						    // Validation of Version String
						    int nCheck = CompareVersions(sInstalledVersion, sInstalledVersion);
						    // Comparing the string with itself yields 0 only when it parses as
						    // dotted integers. A non-numeric token makes the first parse fail and
						    // return -1, which is turned into an exception so the entry is not
						    // marked installed.
						    if (nCheck != 0) throw new Exception("String cannot be converted");
    					
						    oI.isAlreadyInstalled = true;
						    oI.oInstalled.sCSPgmVersion = sInstalledVersion;
					    }
					    catch (Exception) {}
					    break;
				    // These CASEBasis and CASE-Sun names are listed explicitly but do nothing,
				    // exactly like any other name that falls through to default.
				    case ("CASEBasis_2.5"):
				    case ("CASEBasis_2.2"):
				    case ("CASEBasis_2.1"):
				    case ("CASEBasis_2.0"):
					    break;
				    case ("CASE-Sun_Web_2.0"):
					    break;
				    default:
					    break;
				    }
			    }
		    }
		    catch (Exception e)
		    {
                // Reported once for the whole run. Entries after the failing one keep whatever
                // state they had before this call.
                Helper.Show("Error: " + e.Message);
		    }
    		
		    return true;
	    }
	
	    /// <summary>
	    /// Marks the entry installed when any list display name contains the product text, keeping
	    /// an installed record the entry already has. It then opens the product's Jet database over
	    /// OLE DB, using CASE.mdw as workgroup file and CASE.mde as data file from the found
	    /// element's sCSInstallPath. The Info table is read as name/value rows, and the value of a
	    /// row named Version becomes the version. A missing path or file shows the version as ?,
	    /// and any exception is shown to the user.
	    /// </summary>
	    private void GetCOInfo(InstallableObject oInstallable, List<InstalledObject> installedProgramsListMsi)
	    {
            InstalledObject oC = null;
            bool blFound			= false;
            string sInfo;

		    // Nach CASE-Offer suchen
		    try
		    {
			    for (int o=0;o<installedProgramsListMsi.Count;o++)
			    {
				    oC = installedProgramsListMsi[o];
				    if (oC.sMSDisplayName.IndexOf("CASE-Offer") >= 0)
				    {
					    blFound					= true;
					    // When the entry already had an installed record, oC and
					    // oInstallable.oInstalled are different objects. The ? placeholder below
					    // then goes on the entry's record, while the database version goes on oC.
					    if (oInstallable.oInstalled == null) oInstallable.oInstalled = oC;
					    oInstallable.isAlreadyInstalled	= true;
					    break;
				    }
			    }
    			
			    if (blFound)
			    {
				    // CASE MDB und MDE-Datei öffnen
				    string sInstallationspfad = oC.sCSInstallPath;
				    if (sInstallationspfad == "")
				    {
					    oInstallable.oInstalled.sCSPgmVersion = "?";
					    return;
				    }
				    string Pfad, Pfad1;
    				
				    Pfad  = System.IO.Path.Combine(sInstallationspfad, "CASE.mdw");
				    Pfad1 = System.IO.Path.Combine(sInstallationspfad, "CASE.mde");
    			
				    // Both files must exist. If either is missing, the version is shown as ? and
				    // no connection is attempted.
				    if (!System.IO.File.Exists(Pfad) || !System.IO.File.Exists(Pfad1))
				    {
					    oInstallable.oInstalled.sCSPgmVersion = "?";
					    return;
				    }

				    // The connection string names the Jet 4.0 provider, the user ID CASE and the
				    // workgroup file as system database. Both paths are wrapped in quotes so
				    // install paths containing spaces stay intact.
				    sInfo =	"Provider=\"Microsoft.Jet.OLEDB.4.0\";User ID=CASE;Jet OLEDB:System database=\"" + Pfad + "\";Data Source=\"" + Pfad1 + "\";";
    				
				    using (OleDbConnection dbConn1 = new OleDbConnection(sInfo))
				    {
					    // The using block disposes of the connection even when Open or the query
					    // throws. The reader is closed explicitly only on the normal path.
					    dbConn1.Open();

					    // SQL zusammenbauen
					    string strSQL = "SELECT * FROM Info";
    			
					    OleDbCommand command		= new OleDbCommand(strSQL, dbConn1);
					    OleDbDataReader dataReader	= command.ExecuteReader();

					    // Each row's first column is the setting name and its second column the
					    // value. The value is converted with ToString so non-text columns work
					    // too. If several rows are named Version, the last one read wins.
					    while (dataReader.Read())
					    {
						    string InfoSQL		= dataReader.GetString(0);
						    string InfoWertSQL	= dataReader.GetValue(1).ToString();
						    if (InfoSQL == "Version") oC.sCSPgmVersion = InfoWertSQL;
					    }
					    dataReader.Close();
					    dbConn1.Close();
				    }
			    }
		    }
		    catch (Exception oEx)
		    {
		        Helper.Show("Get CASE-Offer info: " + oEx.Message);
		    }
	    }
	    /// <summary>
	    /// Same lookup as GetCOInfo, but it matches display names containing CASE-Builder and
	    /// reports errors under that name. The database files, connection string and Info-table
	    /// query are the same.
	    /// </summary>
	    private void GetCBInfo(InstallableObject oInstallable, List<InstalledObject> installedProgramsListMsi)
	    {
            InstalledObject oC = null;
            bool blFound			= false;
            string sInfo;

		    // Nach CASE-Builder suchen
		    try
		    {
			    for (int o=0;o<installedProgramsListMsi.Count;o++)
			    {
				    oC = installedProgramsListMsi[o];
				    if (oC.sMSDisplayName.IndexOf("CASE-Builder") >= 0)
				    {
					    blFound					= true;
					    if (oInstallable.oInstalled == null) oInstallable.oInstalled = oC;
					    oInstallable.isAlreadyInstalled	= true;
					    break;
				    }
			    }
    			
			    if (blFound)
			    {
				    // CASE MDB und MDE-Datei öffnen
				    string sInstallationspfad = oC.sCSInstallPath;
				    if (sInstallationspfad == "")
				    {
					    oInstallable.oInstalled.sCSPgmVersion = "?";
					    return;
				    }
				    string Pfad, Pfad1;
    				
				    Pfad  = System.IO.Path.Combine(sInstallationspfad, "CASE.mdw");
				    Pfad1 = System.IO.Path.Combine(sInstallationspfad, "CASE.mde");
    			
				    if (!System.IO.File.Exists(Pfad) || !System.IO.File.Exists(Pfad1))
				    {
					    oInstallable.oInstalled.sCSPgmVersion = "?";
					    return;
				    }

				    sInfo	= "Provider=\"Microsoft.Jet.OLEDB.4.0\";User ID=CASE;Jet OLEDB:System database=\"" + Pfad +
						    "\";Data Source=\"" + Pfad1 + "\";";
    				
				    using (OleDbConnection dbConn1 = new OleDbConnection(sInfo))
				    {
					    dbConn1.Open();

					    // SQL zusammenbauen
					    string strSQL = "SELECT * FROM Info";
    			
					    OleDbCommand command		= new OleDbCommand(strSQL, dbConn1);
					    OleDbDataReader dataReader	= command.ExecuteReader();

					    while (dataReader.Read())
					    {
						    string InfoSQL		= dataReader.GetString(0);
						    string InfoWertSQL	= dataReader.GetValue(1).ToString();
						    if (InfoSQL == "Version") oC.sCSPgmVersion = InfoWertSQL;
					    }
					    dataReader.Close();
					    dbConn1.Close();
				    }
			    }
		    }
		    catch (Exception oEx)
		    {
		        Helper.Show("Get CASE-Builder info: " + oEx.Message);
		    }
	    }

	    /// <summary>
	    /// Clears the caller's list, then adds one InstalledObject per Uninstall subkey that has a
	    /// non-empty DisplayName and whose name either contains a brace or is com0com. Each
	    /// DisplayName is read with GetRegVal first and with GetRegVal64 only if that fails; the
	    /// variant that answered also decides which property reader fills the object. Returns
	    /// false, leaving the list empty, when the Uninstall key cannot be enumerated. Static,
	    /// which lets nested probes such as CorelDrawInfoClass call it without a CommonInfo
	    /// instance.
	    /// </summary>
	    public static bool GetInstalledProgramsListMsi(List<InstalledObject> installedProgramsListMsi)
        {
            bool BMBMsiFound = false;
            bool MSXMLFound = false;
            installedProgramsListMsi.Clear();
	
            // Lesen des Deinstallationsregisters de MS Programme
            // Schauen ob BMB oder Building Controls installiert sind
            string[] nameKeys;
            string sInfo;
            string regPath, sRegName, sMSDisplayName, sGuid;

            regPath	= "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
            // EnumSubKeysAll supplies the key names that both passes below walk.
            bool blKeys	= RegistryFunctions.EnumSubKeysAll(RegistryFunctions.Regkind.LocalMachine, regPath, out nameKeys);
    		
            if (!blKeys)
            {
                return false;
            }
            else
            {
                sRegName = "DisplayName";
                int nKeys = nameKeys.GetLength(0);
                for (int i = 0; i < nKeys; i++)
                {
                    sGuid = nameKeys[i];
                    // Upper-casing makes this key check case-insensitive. When the key is never
                    // seen in this pass, it is read directly through GetRegVal64 after the loop.
                    if (sGuid.ToUpper() == "{43C625DC-1EF7-4C48-A325-ED40D7C7BC2E}")
                    {
                        BMBMsiFound = true;
                    }
                    sInfo = regPath + sGuid;
                    bool is64Bit = false;
                    bool blSub = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName);
                    if (!blSub)
                    {
                        // Keys answered only through GetRegVal64 are filled by the 64-bit property
                        // reader, so all of their values come from the same view.
                        blSub = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName);
                        if (blSub) is64Bit = true;
                    }
                    if (blSub)
                    {
                        if (sMSDisplayName != "")
                        {
                            // Only GUID-style keys, recognised by a brace, and the key com0com are
                            // kept. Other named keys are skipped even when they have a display
                            // name.
                            if (sGuid.IndexOf("{") < 0 && sGuid != "com0com") continue;

                            InstalledObject oC	= new InstalledObject();
                            oC.sMSGuid			= sGuid;
                            if (is64Bit)
                            {
                                if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                            else
                            {
                                if (GetInstalledObjectProperties(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                        }
                    }
                }
        		
                if (!BMBMsiFound) // BMB is only in 64 bit registry
                {
                    sGuid	= "{43C625DC-1EF7-4C48-A325-ED40D7C7BC2E}";
                    sInfo	= regPath + sGuid;
                    if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName))
                    {
                        if (sMSDisplayName != "")
                        {
                            if (sGuid.IndexOf("{") >= 0)
                            {
                                InstalledObject oC	= new InstalledObject();
                                oC.sMSGuid			= sGuid;
                                if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                        }
                    }
                }
        		
                // Walks the same key names a second time, now watching for a different specific
                // key. Every key that qualifies is appended again, so each qualifying key appears
                // twice in the list, and a later dictionary built from it keeps only the first
                // occurrence.
                for (int i = 0; i < nKeys; i++)
                {
                    sGuid = nameKeys[i];
                    if (sGuid.ToUpper() == "{108E8C30-873B-47CD-8117-819B0C68A197}")
                    {
                        MSXMLFound = true;
                    }
                    sInfo = regPath + sGuid;
                    bool is64Bit = false;
                    bool blSub = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName);
                    if (!blSub)
                    {
                        blSub = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName);
                        if (blSub) is64Bit = true;
                    }
                    if (blSub)
                    {
                        if (sMSDisplayName != "")
                        {
                            if (sGuid.IndexOf("{") < 0 && sGuid != "com0com") continue;

                            InstalledObject oC	= new InstalledObject();
                            oC.sMSGuid			= sGuid;
                            if (is64Bit)
                            {
                                if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                            else
                            {
                                if (GetInstalledObjectProperties(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                        }
                    }
                }

                if (!MSXMLFound) // MSXML 2 is only in 64 bit registry
                {
                    sGuid	= "{108E8C30-873B-47CD-8117-819B0C68A197}";
                    sInfo	= regPath + sGuid;
                    if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName))
                    {
                        if (sMSDisplayName != "")
                        {
                            if (sGuid.IndexOf("{") >= 0)
                            {
                                InstalledObject oC	= new InstalledObject();
                                oC.sMSGuid			= sGuid;
                                if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                                {
                                    oC.sMSDisplayName	= sMSDisplayName;
                                    installedProgramsListMsi.Add(oC);
                                }
                            }
                        }
                    }
                }
    		
                // These two keys are read through GetRegVal64 on every call, independent of what
                // the enumeration passes above found.
                sGuid	= "{93267A4D-482A-4210-BB7D-322CCDB89F41}";
                sInfo	= regPath + sGuid;
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName))
                {
                    if (sMSDisplayName != "")
                    {
                        if (sGuid.IndexOf("{") >= 0)
                        {
                            InstalledObject oC	= new InstalledObject();
                            oC.sMSGuid			= sGuid;
                            if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                            {
                                oC.sMSDisplayName	= sMSDisplayName;
                                installedProgramsListMsi.Add(oC);
                            }
                        }
                    }
                }
                sGuid	= "{F57A8ED8-8023-475F-976F-4DC547161115}";
                sInfo	= regPath + sGuid;
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo, sRegName, out sMSDisplayName))
                {
                    if (sMSDisplayName != "")
                    {
                        if (sGuid.IndexOf("{") >= 0)
                        {
                            InstalledObject oC	= new InstalledObject();
                            oC.sMSGuid			= sGuid;
                            if (GetInstalledObjectProperties64(oC, sMSDisplayName))
                            {
                                oC.sMSDisplayName	= sMSDisplayName;
                                installedProgramsListMsi.Add(oC);
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Fills the record from the key's values through GetRegVal64. The uninstall command
        /// prefers QuietUninstallString over UninstallString, and DisplayVersion goes into both
        /// sMSDisplayVersion and sCSPgmVersion. DisplayName, InstallDate and InstallLocation are
        /// read as well. A missing value leaves its field unchanged. Always returns true.
        /// </summary>
        private static bool GetInstalledObjectProperties64(InstalledObject oInstalled, string sDisplayName)
        {
            string sRegPath, sRegEntry64;

            sRegPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + oInstalled.sMSGuid;
            if (sRegPath != "")
            {
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "QuietUninstallString", out sRegEntry64))
                {
                    // A command that contains msiexec.exe in any letter case is stored fully
                    // lower-cased, so MsiExec.exe /I{...} becomes msiexec.exe /i{...}. Any other
                    // command keeps its original case.
                    oInstalled.sMSUninstallString = sRegEntry64.ToLower().Contains("msiexec.exe") ? sRegEntry64.ToLower() : sRegEntry64;
                }
                else if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "UninstallString", out sRegEntry64))
                {
                    oInstalled.sMSUninstallString = sRegEntry64.ToLower().Contains("msiexec.exe") ? sRegEntry64.ToLower() : sRegEntry64;
                }
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "DisplayName", out sRegEntry64))
                {
                    oInstalled.sMSDisplayName = sRegEntry64;
                }
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "DisplayVersion", out sRegEntry64))
                {
                    oInstalled.sCSPgmVersion = oInstalled.sMSDisplayVersion = sRegEntry64;
                }
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "InstallDate", out sRegEntry64))
                {
                    oInstalled.sMSInstallDate = sRegEntry64;
                }
                if (RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sRegPath, "InstallLocation", out sRegEntry64))
                {
                    // Trailing slashes and backslashes are cut, so C:\App\ becomes C:\App. An
                    // empty value stores an empty string, which AddInfoFromCSRegistry treats as
                    // having no location.
                    if (sRegEntry64.Length > 0) oInstalled.sMSInstallLocation = sRegEntry64.TrimEnd('\\', '/');
                    else oInstalled.sMSInstallLocation = "";
                }

                return true;
            }
            else return true;
        }

        /// <summary>
        /// Same as GetInstalledObjectProperties64 but read through GetRegVal. It additionally
        /// stores the integer VersionMajor and VersionMinor values when they are present.
        /// </summary>
        private static bool GetInstalledObjectProperties(InstalledObject oInstalled, string sDisplayName)
        {
            string sRegPath, sRegEntry;

            sRegPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + oInstalled.sMSGuid;
            if (sRegPath != "")
            {
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "QuietUninstallString", out sRegEntry))
                {
                    oInstalled.sMSUninstallString = sRegEntry.ToLower().Contains("msiexec.exe") ? sRegEntry.ToLower() : sRegEntry;
                }
                else if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "UninstallString", out sRegEntry))
                {
                    oInstalled.sMSUninstallString = sRegEntry.ToLower().Contains("msiexec.exe") ? sRegEntry.ToLower() : sRegEntry;
                }
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "DisplayName", out sRegEntry))
                {
                    oInstalled.sMSDisplayName = sRegEntry;
                }
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "DisplayVersion", out sRegEntry))
                {
                    oInstalled.sCSPgmVersion = oInstalled.sMSDisplayVersion = sRegEntry;
                }
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "InstallDate", out sRegEntry))
                {
                    oInstalled.sMSInstallDate = sRegEntry;
                }
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "InstallLocation", out sRegEntry))
                {
                    if (sRegEntry.Length > 0) oInstalled.sMSInstallLocation = sRegEntry.TrimEnd('\\', '/');
                    else oInstalled.sMSInstallLocation = "";
                }
                int nRegVal;
                // VersionMajor and VersionMinor are read as integers, and only by this reader.
                // Records filled from the 64-bit view keep the defaults of these fields.
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "VersionMajor", out nRegVal))
                {
                    oInstalled.majorVersion = nRegVal;
                }
            
                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, sRegPath, "VersionMinor", out nRegVal))
                {
                    oInstalled.minorVersion = nRegVal;
                }

                return true;
            }
            else return true;
        }

        /// <summary>
        /// For each configured suite program that already has an installed record with a non-empty
        /// install location, calls GetInstallDetails under the suite's registry root. Entries
        /// without an installed record are skipped, so this depends on oInstalled having been set
        /// earlier, as UninstallableInfoClass does for GUIDs found in the Uninstall keys. Always
        /// returns true.
        /// </summary>
        private bool AddInfoFromCSRegistry()
        {
            InstallableObject oI;
            string sInstallPath;
            string CSRegistryPath = "Software\\Talnodor\\CASE";

            for (int i = 0; i < cfg.installablePrograms.Count; i++)
            {
                oI = cfg.installablePrograms[i];
                if (oI.oInstalled == null) continue;
                sInstallPath = oI.oInstalled.sMSInstallLocation;

                if (oI.isCaseSuiteProgram)
                {
                    if (sInstallPath != "")
                    {
                        GetInstallDetails(CSRegistryPath, oI);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Searches the subkeys of sRegKey for one whose name contains the entry's sRegistryName,
        /// ignoring case. Under that subkey it looks for the version key whose ProductCode equals
        /// the installed record's GUID, and on a match stores the install path, the executable's
        /// full path and its file version on that record. Returns true once the first name-matching
        /// subkey has been handled, whether or not a ProductCode matched. Returns false when no
        /// subkey matches or the key cannot be enumerated.
        /// </summary>
        public bool GetInstallDetails(string sRegKey, InstallableObject oInstallable)
        {
            string sVal, regPath;
            string[] sKeys, sChildKeys;
            string sKey = "";

            string sCSInstallPath = "";
            string sCSPgmVersion = "";
            string sCSGuid = "";

            if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sRegKey, out sKeys))
            {
                for (int OuterIndex = 0; OuterIndex < sKeys.GetLength(0); OuterIndex++)
                {
                    sKey = sKeys[OuterIndex];
                    // A subkey named tools is searched recursively with the same entry. Its result
                    // is ignored, so the loop continues and may still return at a later name
                    // match.
                    if (sKey.ToLower() == "tools")
                    {
                        GetInstallDetails(Path.Combine(sRegKey, "tools"), oInstallable);
                    }
                    else if (sKey.ToLower().IndexOf(oInstallable.sRegistryName.ToLower()) >= 0)
                    {
                        regPath = Path.Combine(sRegKey, sKey);

                        bool blFound = false;
                        // A name-matching key normally holds one child key per version. When its
                        // children cannot be enumerated, the key itself is read in the else
                        // branch.
                        if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, regPath, out sChildKeys))
                        {
                            List<string> suitableVersionKeys = new List<string>();
                            if (sChildKeys != null && sChildKeys.Length > 0)
                            {
                                for (int InnerIndex = 0; InnerIndex < sChildKeys.Length; InnerIndex++)
                                {
                                    try
                                    {
                                        // Children that cannot be opened are skipped. Any
                                        // exception while reading one child is swallowed so the
                                        // remaining children are still checked.
                                        Microsoft.Win32.RegistryKey oInnerKey = RegistryFunctions.GetRegKey(RegistryFunctions.Regkind.LocalMachine, Path.Combine(regPath, sChildKeys[InnerIndex]));
                                        if (oInnerKey != null)
                                        {
                                            sVal = "";
                                            bool blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, Path.Combine(regPath, sChildKeys[InnerIndex]), "Package", out sVal);
                                            // A child qualifies when its Package value equals the
                                            // entry's package version, or when that value, read as
                                            // a semicolon list, contains it. Package 2.1;2.2
                                            // qualifies for 2.2 but not for 2.3. A child without a
                                            // Package value qualifies when its own name equals the
                                            // package version; when the entry's registry name is
                                            // CASE-Suite, every such child qualifies.
                                            if (blVal && sVal != null && sVal.Length > 0)
                                            {
                                                if (sVal == oInstallable.sPackageVersion)
                                                {
                                                    suitableVersionKeys.Add(sChildKeys[InnerIndex]);
                                                }
                                                else
                                                {
                                                    char[] sep = new char[] { ';' };
                                                    List<string> packageVersions = new List<string>(sVal.Split(sep));
                                                    if (packageVersions.Contains(oInstallable.sPackageVersion)) suitableVersionKeys.Add(sChildKeys[InnerIndex]);
                                                }
                                            }
                                            else if (sChildKeys[InnerIndex] == oInstallable.sPackageVersion || oInstallable.sRegistryName == "CASE-Suite") suitableVersionKeys.Add(sChildKeys[InnerIndex]);
                                        }
                                    }
                                    catch (Exception) { }
                                }
                            }

                            // Checks the qualifying children in enumeration order and stops at the
                            // first whose ProductCode matches the installed GUID, ignoring case.
                            // The install path read from that child is kept. sCSPgmVersion is
                            // reset here and is not filled from the registry.
                            foreach (string key in suitableVersionKeys)
                            {
                                sCSInstallPath = "";
                                sCSPgmVersion = "";
                                sCSGuid = "";
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, Path.Combine(regPath, key), "InstallPath", out sVal)) sCSInstallPath = sVal;
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, Path.Combine(regPath, key), "ProductCode", out sVal)) sCSGuid = sVal;

                                if (sCSGuid.ToLower() == oInstallable.oInstalled.sMSGuid.ToLower())
                                {
                                    blFound = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            sCSInstallPath = "";
                            sCSPgmVersion = "";
                            sCSGuid = "";
                            // Without enumerable children, the name-matching key itself is
                            // expected to carry InstallPath and ProductCode.
                            if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, "InstallPath", out sVal)) sCSInstallPath = sVal;
                            if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, "ProductCode", out sVal))
                            {
                                sCSGuid = sVal;
                                if (sCSGuid.ToLower() == oInstallable.oInstalled.sMSGuid.ToLower()) blFound = true;
                            }
                        }

                        // oC is the record the caller's entry already holds, so every change below
                        // lands on that entry's installed record.
                        InstalledObject oC = oInstallable.oInstalled;

                        if (blFound)
                        {
                            oC.sCSInstallPath = sCSInstallPath;
                            oC.sCSPgmVersion = sCSPgmVersion;
                            if (oInstallable.sExecutableName != "")
                            {
                                try
                                {
                                    // Appends the executable name unless the install path already
                                    // ends with \name. Both C:\App and C:\App\tool.exe therefore
                                    // yield C:\App\tool.exe, and doubled backslashes are collapsed
                                    // afterwards.
                                    if (!sCSInstallPath.ToLower().EndsWith("\\" + oInstallable.sExecutableName.ToLower())) oC.sCSFullPath = System.IO.Path.Combine(sCSInstallPath, oInstallable.sExecutableName);
                                    else oC.sCSFullPath = sCSInstallPath;
                                    oC.sCSFullPath = oC.sCSFullPath.Replace("\\\\", "\\");

                                    FileVersionInfo FileVersion = GetFileVersion(oC.sCSFullPath);
                                    oC.oCSFileVersion = FileVersion;
                                    // A file version written as 1, 2, 3, 4 becomes 1. 2. 3. 4
                                    // here, and the space removal below turns it into 1.2.3.4.
                                    if (FileVersion != null && FileVersion.FileVersion != "") oC.sCSPgmVersion = FileVersion.FileVersion.Replace(",", ".");
                                    oC.sCSInstallPath = sCSInstallPath;
                                }
                                catch (Exception) { }
                            }
                        }
                        // Falls back to the Uninstall display version whenever no version was
                        // obtained, which also covers the path where no ProductCode matched.
                        // Spaces are then removed from whatever version is held.
                        if (oC.sCSPgmVersion == null || oC.sCSPgmVersion.Length <= 0) oC.sCSPgmVersion = oC.sMSDisplayVersion;
                        if (oC.sCSPgmVersion.Contains(" ")) oC.sCSPgmVersion = oC.sCSPgmVersion.Replace(" ", "");
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns null for an empty path, a missing file or any error while reading the version
        /// resource, so callers must check for null before using the result.
        /// </summary>
        private FileVersionInfo GetFileVersion(string sPgmPath)
        {
            FileVersionInfo FileVersion = null;
            try
            {
                if (sPgmPath != "")
                {
                    if (System.IO.File.Exists(sPgmPath))
                    {
                        FileVersion = FileVersionInfo.GetVersionInfo(sPgmPath);
                    }
                }
            }
            catch (Exception) { }

            return FileVersion;
        }

        private bool GetExecutableFullPath(InstalledObject oInstalled)
        {
            string rootPath = oInstalled.sCSInstallPath;
            return true;
        }

        /// <summary>
        /// Depth-first search for a file name, ignoring case. Files of the current folder are
        /// checked before any subfolder, and subfolders are visited in the order GetDirectories
        /// returns them. The first hit's full path is returned and an empty string means not found.
        /// An IO error in a folder, such as denied access, makes that folder and everything below
        /// it count as not found, while its parent continues with the next sibling.
        /// </summary>
        private string TreeSearch(string sInstallPath, string sExecName)
        {
            try
            {
                sExecName = sExecName.ToLower();

                string[] sFiles = System.IO.Directory.GetFiles(sInstallPath);
                string sFile;

                for (int k = 0; k < sFiles.GetLength(0); k++)
                {
                    sFile = sFiles[k];
                    if (System.IO.Path.GetFileName(sFile).ToLower() == sExecName)
                    {
                        return sFile;
                    }
                }

                string[] sDirectories = System.IO.Directory.GetDirectories(sInstallPath);
                string sDirectory;
                string result;
                for (int k = 0; k < sDirectories.GetLength(0); k++)
                {
                    sDirectory = sDirectories[k];
                    result = TreeSearch(sDirectory, sExecName);
                    if (result != "") return result;
                }
                return "";
            }
            catch { return ""; }
        }

        public int CompareVersions(
            string sVersionInstallable,
            int v1,
            int v2,
            int v3,
            int v4)
        {
            string s = Convert.ToString(v1) + "." + Convert.ToString(v2) + "." + Convert.ToString(v3) + "." + Convert.ToString(v4);
            return CompareVersions(sVersionInstallable, s);
        }


        public int CompareVersions(
            string sVersionInstallable,
            string sVersionInstalled)
        {
            int major, minor;
            try
            {
                major = 0;
                char[] delimiterChars = { '.' };

                // Zerlegung Versionsnummer
                string[] elements = sVersionInstallable.Split(delimiterChars);
                int ElemAnzahl = elements.GetLength(0);
                if (ElemAnzahl == 0)
                {
                    return -1;
                }
                // Only the first four parts count, so 1.2.3.4.5 compares exactly like 1.2.3.4.
                if (ElemAnzahl > 4) ElemAnzahl = 4;
                for (int i = 0; i < ElemAnzahl; i++)
                {
                    switch (i)
                    {
                        case 0:
                            major = ((System.Convert.ToInt32(elements[0])) * 1000000);
                            break;
                        case 1:
                            major = (major + (System.Convert.ToInt32(elements[1])) * 10000);
                            break;
                        case 2:
                            major = (major + (System.Convert.ToInt32(elements[2])) * 100);
                            break;
                        case 3:
                            major = (major + (System.Convert.ToInt32(elements[3])));
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                minor = 0;
                char[] delimiterChars = { '.' };
                // Zerlegung Versionsnummer
                string[] elements = sVersionInstalled.Split(delimiterChars);
                int elemAnzahl = elements.GetLength(0);
                if (elemAnzahl == 0)
                {
                    return 1;
                }
                if (elemAnzahl > 4) elemAnzahl = 4;
                for (int i = 0; i < elemAnzahl; i++)
                {
                    switch (i)
                    {
                        case 0:
                            minor = ((System.Convert.ToInt32(elements[0])) * 1000000);
                            break;
                        case 1:
                            minor = (minor + (System.Convert.ToInt32(elements[1])) * 10000);
                            break;
                        case 2:
                            minor = (minor + (System.Convert.ToInt32(elements[2])) * 100);
                            break;
                        case 3:
                            minor = (minor + (System.Convert.ToInt32(elements[3])));
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return 1;
            }
            
            if (major == minor) return 0;
            else if (major < minor) return -1; else return 1;
        }

        /// <summary>
        /// Static and shared by every instance. GetUninstallableVersions clears and refills
        /// actuallyAvailableVersions, and GetUninstallablePrograms clears and refills
        /// actuallyUninstallablePrograms, which CaseBasisInfoClass also reads.
        /// </summary>
        public static List<string> actuallyAvailableVersions = new List<string>();
        public static List<InstallableObject> actuallyUninstallablePrograms = new List<InstallableObject>();

        #region Operating System Information
        /// <summary>
        /// Classifies the running Windows version and edition into boolean flags. The flags come
        /// from GetVersionEx data, plus the native processor architecture and the product type on
        /// Vista and Windows 7. All work happens in the constructor. On an exception a message is
        /// shown, and the flags computed up to that point keep their values.
        /// </summary>
        public class OSInfo
        {
            /// <summary> 
            /// OSVERSIONINFOEX
            ///        Typedef Struct _OSVERSIONINFOEX
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct OSVERSIONINFOEX
            {
                /// <summary>
                /// Sequential layout mirroring the native OSVERSIONINFOEX, with the service-pack
                /// text marshalled inline as 128 characters. OSVersionInfoSize must be set to the
                /// marshalled size before the call, which is how the API recognises the extended
                /// structure.
                /// </summary>
                public int OSVersionInfoSize;
                public int MajorVersion;
                public int MinorVersion;
                public int BuildNumber;
                public int PlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string sCSDVersion;
                public short wServicePackMajor;
                public short wServicePackMinor;
                public short wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }

            /// <summary>
            /// Layout of the native SYSTEM_INFO. The pointer-sized fields use IntPtr so the
            /// structure matches in both 32-bit and 64-bit processes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct SYSTEM_INFO
            {
                public ushort ProcessorArchitecture;
                public ushort Reserved;
                public uint PageSize;
                public IntPtr MinimumApplicationAddress;
                public IntPtr MaximumApplicationAddress;
                public IntPtr ActiveProcessorMask;
                public uint NumberOfProcessors;
                public uint ProcessorType;
                public uint AllocationGranularity;
                public ushort ProcessorLevel;
                public ushort ProcessorRevision;
            }

            /// <summary>
            /// Values compared against wProductType, wSuiteMask, the native processor architecture
            /// and the product type returned by GetProductInfo.
            /// </summary>
            private const int VER_NT_WORKSTATION = 1;
            private const int VER_NT_SERVER = 3;
            private const int VER_SUITE_PERSONAL = 0x0200;
            private const int PROCESSOR_ARCHITECTURE_INTEL_IA64 = 6;
            private const int PROCESSOR_ARCHITECTURE_AMD64 = 9;
            private const int PRODUCT_ULTIMATE = 1;
            private const int PRODUCT_HOME_BASIC = 2;
            private const int PRODUCT_HOME_PREMIUM = 3;
            private const int PRODUCT_ENTERPRISE = 4;
            private const int PRODUCT_HOME_BASIC_N = 5;
            private const int PRODUCT_BUSINESS = 6;
            private const int PRODUCT_STARTER = 11;
            private const int PRODUCT_BUSINESS_N = 16;
            private const int PRODUCT_HOME_PREMIUM_N = 26;
            private const int PRODUCT_ENTERPRISE_N = 27;
            private const int PRODUCT_ULTIMATE_N = 28;
            private const int PRODUCT_STARTER_N = 47;

            [DllImport("kernel32.dll")]
            public static extern short GetVersionEx(ref OSVERSIONINFOEX osviex);

            [DllImport("kernel32.dll")]
            public static extern void GetNativeSystemInfo(ref SYSTEM_INFO sysinfo);

            [DllImport("kernel32.dll")]
            public static extern short GetProductInfo(
                int OSMajorVersion,
                int OSMinorVersion,
                int SpMajorVersion,
                int SpMinorVersion,
                ref int ProductType);

            /// <summary>
            /// Version numbers and server flag taken from GetVersionEx. nSPMajorVersion is the
            /// service-pack number that GetOsVersionInfo derives.
            /// </summary>
            private int majorVersion;
            private int minorVersion;
            private int nSPMajorVersion;
            private PlatformID platform;
            private bool isServer;
            
            /// <summary>
            /// Exact-version flags. The Plus flags below mean this version or any later one the
            /// class recognises.
            /// </summary>
            public bool is95;
            public bool is98;
            public bool isMe;
            public bool isNt;
            public bool isW2K;
            public bool isW2KServer;
            public bool isXP;
            public bool isXPPro;
            public bool isXP64;
            public bool isServer2003;
            public bool isServer2003SP2Plus;

            public bool isNtPlus;
            public bool isW2KPlus;
            public bool isW2KSP4Plus;
            public bool isXPPlus;
            public bool isXPSP2;
            public bool isXPSP2Plus;
            public bool isXPSP3Plus;
            public bool isVista;
            public bool isVistaHome;
            public bool isFutureVersion;

            public string sServicePack;

            public bool is64BitProcessor;
            public bool isVistaHomeBasic = false;
            public bool isVistaHomePremium = false;
            public bool isVistaBusiness = false;
            public bool isVistaEnterprise = false;
            public bool isVistaUltimate = false;
            public bool isVistaBusinessPlus = false;
            public bool isWin7 = false;
            public bool isWin8 = false;
            public bool isWin7Home = false;
            public bool isServer2008 = false;
            public bool isServer2008R2 = false;
	
            /// <summary>
            /// Starts with a 32-bit processor assumption; only the Vista and Windows 7 branches of
            /// GetOsVersionInfo can change it.
            /// </summary>
            public OSInfo()
            {
                this.is64BitProcessor = false;
                this.GetOsVersionInfo();
            }

            /// <summary>
            /// Reads version, service pack and product type once, then derives every flag from
            /// them. Client and server are told apart by wProductType, so 6.1 sets isWin7 on a
            /// workstation and isServer2008R2 otherwise. Returns false after showing a message if
            /// anything throws.
            /// </summary>
            private bool GetOsVersionInfo()
            {
                try
                {
                    OperatingSystem os = Environment.OSVersion;

                    OSVERSIONINFOEX vInfoEx = new OSVERSIONINFOEX();
                    vInfoEx.OSVersionInfoSize = Marshal.SizeOf(vInfoEx);
                    GetVersionEx(ref vInfoEx);
                    majorVersion = vInfoEx.MajorVersion;
                    minorVersion = vInfoEx.MinorVersion;
                    sServicePack = vInfoEx.sCSDVersion;
                    isServer = (vInfoEx.wProductType != VER_NT_WORKSTATION);

                    this.platform = os.Platform;
                    // Windows 95 and NT 4.0 share version 4.0 and are told apart by the platform
                    // ID from Environment.OSVersion. 98 and Me are recognised by minor versions 10
                    // and 90 alone.
                    this.is95 = (this.majorVersion == 4 && this.minorVersion == 0 && this.platform == PlatformID.Win32Windows);
                    this.is98 = (this.majorVersion == 4 && this.minorVersion == 10);
                    this.isMe = (this.majorVersion == 4 && this.minorVersion == 90);
                    this.isNt = (this.majorVersion == 4 && this.minorVersion == 0 && this.platform == PlatformID.Win32NT);
                    this.isW2K = (this.majorVersion == 5 && this.minorVersion == 0);
                    // Any 5.x workstation with minor version 1 or more counts as XP, so a 5.2
                    // workstation is XP while a 5.2 server counts as Server 2003.
                    this.isXP = (this.majorVersion == 5 && this.minorVersion >= 1 && vInfoEx.wProductType == VER_NT_WORKSTATION);
                    // Uses RegistryFunctions.Is64Bit, unlike the native system information used
                    // for the later versions below.
                    this.isXP64 = (this.isXP && RegistryFunctions.Is64Bit());

                    try
                    {
                        try
                        {
                            // Takes the last two characters of the service-pack text and parses
                            // them. Service Pack 2 gives " 2", which parses as 2 because
                            // surrounding white space is allowed. Text that is too short or not
                            // numeric, such as an empty string, falls back to the
                            // wServicePackMajor field.
                            string cSub = sServicePack.Substring(sServicePack.Length - 2);
                            nSPMajorVersion = Convert.ToInt32(cSub);
                        }
                        catch
                        {
                            nSPMajorVersion = vInfoEx.wServicePackMajor;
                        }
                    }
                    catch
                    {
                    }

                    isXPSP2 = (isXP && nSPMajorVersion == 2);
                    isServer2003 = (this.majorVersion == 5 && this.minorVersion == 2 && vInfoEx.wProductType != VER_NT_WORKSTATION);
                    // !(n < 2) means a service pack of 2 or more. nSPMajorVersion stays 0 when
                    // neither derivation above produced a value.
                    isServer2003SP2Plus = (isServer2003 && !(nSPMajorVersion < 2));

                    // Versions 6.0 and 6.1 are split between client and server names by the
                    // product type, so one machine never sets both isVista and isServer2008.
                    isVista = (this.majorVersion == 6 && this.minorVersion == 0 && vInfoEx.wProductType == VER_NT_WORKSTATION);
                    isWin7 = (this.majorVersion == 6 && this.minorVersion == 1 && vInfoEx.wProductType == VER_NT_WORKSTATION);
                    isWin8 = (this.majorVersion == 6 && this.minorVersion == 2 && vInfoEx.wProductType == VER_NT_WORKSTATION);

                    isServer2008 = (this.majorVersion == 6 && this.minorVersion == 0 && vInfoEx.wProductType != VER_NT_WORKSTATION);
                    isServer2008R2 = (this.majorVersion == 6 && this.minorVersion == 1 && vInfoEx.wProductType != VER_NT_WORKSTATION);

                    // Any version above 6.1 counts as future. 6.2 therefore sets both isWin8 and
                    // isFutureVersion, and a newer major version sets only isFutureVersion among
                    // the named flags.
                    isFutureVersion = (this.majorVersion > 6 || (this.majorVersion == 6 && this.minorVersion > 1));

                    // Computed on every OS, not just XP: it is true whenever the suite mask lacks
                    // the personal-edition bit.
                    isXPPro = ((vInfoEx.wSuiteMask & VER_SUITE_PERSONAL) != VER_SUITE_PERSONAL);
                    isXPPlus = ((this.isXP || this.isServer2003 || this.isVista || this.isWin7 || this.isWin8 || this.isServer2008 || this.isServer2008R2) || this.isFutureVersion);
                    isNtPlus = ((this.isNt || this.isW2K) || isXPPlus);
                    isW2KPlus = (this.isW2K || isXPPlus);
                    // Everything from XP on passes this check. Windows 2000 itself needs service
                    // pack 4 or higher.
                    isW2KSP4Plus = (this.isW2K && nSPMajorVersion >= 4) || this.isXP || isXPPlus;
                    isW2KServer = (this.isW2K && isServer);
                    // XP needs the named service pack; every later version listed, and any future
                    // one, passes without its service pack being checked.
                    isXPSP2Plus = (this.isXP && nSPMajorVersion >= 2) || (this.isServer2003 || this.isVista || this.isWin7 || this.isWin8 || this.isServer2008 || this.isServer2008R2) || this.isFutureVersion;
                    isXPSP3Plus = (this.isXP && nSPMajorVersion >= 3) || (this.isServer2003 || this.isVista || this.isWin7 || this.isWin8 || this.isServer2008 || this.isServer2008R2) || this.isFutureVersion;

                    // Edition details are looked up only on Vista and Windows 7. GetProductInfo is
                    // called with the fixed version 6.0, or 6.1 below, and service pack 0.0. The
                    // returned type is matched against both the N and non-N variant of each
                    // edition. is64BitProcessor is set only inside these two blocks, so it stays
                    // false on every other version.
                    if (isVista)
                    {
                        SYSTEM_INFO sysInfo = new SYSTEM_INFO();
                        GetNativeSystemInfo(ref sysInfo);
                        // GetNativeSystemInfo reports the machine's architecture even to a 32-bit
                        // process, so both AMD64 and Itanium count as 64-bit processors.
                        is64BitProcessor = (sysInfo.ProcessorArchitecture == PROCESSOR_ARCHITECTURE_AMD64 || sysInfo.ProcessorArchitecture == PROCESSOR_ARCHITECTURE_INTEL_IA64);

                        int type = 0;
                        GetProductInfo(6, 0, 0, 0, ref type);
                        isVistaHomeBasic = (type == PRODUCT_HOME_BASIC || type == PRODUCT_HOME_BASIC_N);
                        isVistaHomePremium = (type == PRODUCT_HOME_PREMIUM || type == PRODUCT_HOME_PREMIUM_N);
                        isVistaHome = isVistaHomeBasic || isVistaHomePremium;

                        isVistaBusiness = (type == PRODUCT_BUSINESS || type == PRODUCT_BUSINESS_N);
                        isVistaEnterprise = (type == PRODUCT_ENTERPRISE || type == PRODUCT_ENTERPRISE_N);
                        isVistaUltimate = (type == PRODUCT_ULTIMATE || type == PRODUCT_ULTIMATE_N);
                        isVistaBusinessPlus = isVistaBusiness || isVistaEnterprise || isVistaUltimate;
                    }

                    if (isWin7)
                    {
                        SYSTEM_INFO sysInfo = new SYSTEM_INFO();
                        GetNativeSystemInfo(ref sysInfo);
                        is64BitProcessor = (sysInfo.ProcessorArchitecture == PROCESSOR_ARCHITECTURE_AMD64 || sysInfo.ProcessorArchitecture == PROCESSOR_ARCHITECTURE_INTEL_IA64);

                        int type = 0;
                        GetProductInfo(6, 1, 0, 0, ref type);
                        bool isWin7StarterEdition = (type == PRODUCT_STARTER || type == PRODUCT_STARTER_N);
                        bool isWin7HomeBasicEdition = (type == PRODUCT_HOME_BASIC || type == PRODUCT_HOME_BASIC_N);
                        bool isWin7PremiumEdition = (type == PRODUCT_HOME_PREMIUM || type == PRODUCT_HOME_PREMIUM_N);
                        // Starter, Home Basic and Home Premium, each in its N or non-N variant,
                        // all count as a home edition of Windows 7.
                        isWin7Home = isWin7StarterEdition || isWin7HomeBasicEdition || isWin7PremiumEdition;
                    }
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("OS Info: " + oEx.Message);
                    return false;
                }
            }
        }
        #endregion

        #region .NET Framework Information
        /// <summary>
        /// Reads the .NET Framework setup keys and sets a flag for each version whose Install
        /// value, or for 3.5 SP1 its SP value, equals 1. All flags start false in the constructor,
        /// and an exception shows a message and returns false.
        /// </summary>
        public class DotNetInfoClass
        {
            public string[] sDotNetVersions;

            public bool b_1_1_installed;
            public bool b_2_0_installed;
            public bool b_3_0_installed;
            public bool b_3_5_installed;
            public bool b_3_5_SP1_installed;
            public bool b_4_0_installed;

            public bool b_4_7_2_installed;

            public DotNetInfoClass()
            {
                this.b_1_1_installed    = false;
                this.b_2_0_installed    = false;
                this.b_3_0_installed    = false;
                this.b_3_5_installed    = false;
                this.b_3_5_SP1_installed = false;
                this.b_4_0_installed    = false;
                this.b_4_7_2_installed  = false;

                this.GetDotNetInfo();
            }

            private bool GetDotNetInfo()
            {
                try
                {
                    string regPath;
                    bool blVal;
                    string RegKey;
                    int nRegVal;
                    // Each version's flag needs the value to be read and to equal 1. A missing
                    // key, or any other value, leaves the flag false.
                    regPath = @"Software\Microsoft\NET Framework Setup\NDP\v1.1.4322\";
                    RegKey  = "Install";
	
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                    b_1_1_installed = (blVal && nRegVal == 1);

                    regPath = @"Software\Microsoft\NET Framework Setup\NDP\v2.0.50727\";
                    RegKey  = "Install";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                    b_2_0_installed = (blVal && nRegVal == 1);

                    regPath = @"Software\Microsoft\NET Framework Setup\NDP\v3.5\";
                    RegKey  = "Install";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                    b_3_5_installed = (blVal && nRegVal == 1);

                    RegKey  = "SP";
                    // SP is read from the same v3.5 key, and a value of 1 sets the SP1 flag
                    // independently of the Install flag.
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                    b_3_5_SP1_installed = (blVal && nRegVal == 1);

                    regPath = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";
                    RegKey  = "Install";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                    b_4_0_installed = (blVal && nRegVal == 1);
                    // When the v4 key does not report an install, the key name v4.0 is tried with
                    // the same rule.
                    if (!b_4_0_installed)
                    {
                        regPath = @"Software\Microsoft\NET Framework Setup\NDP\v4.0\Full";
                        RegKey = "Install";
                        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                        b_4_0_installed = (blVal && nRegVal == 1);
                    }

                    try
                    {
                        // Checked only when 4.x was found. A Release value of 461808 or more sets
                        // b_4_7_2_installed, so 461808 passes and 461000 fails. The same two key
                        // names are tried in the same order.
                        if (b_4_0_installed)
                        {
                            regPath = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";
                            RegKey = "Release";
                            blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                            b_4_7_2_installed = (blVal && nRegVal >= 461808);
                            if (!b_4_7_2_installed)
                            {
                                regPath = @"Software\Microsoft\NET Framework Setup\NDP\v4.0\Full";
                                RegKey = "Release";
                                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, RegKey, out nRegVal);
                                b_4_7_2_installed = (blVal && nRegVal >= 461808);
                            }
                        }
                    }
                    catch { }

                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("dotNet Info: " + oEx.Message);
                    return false;
                }
            }
        }
        #endregion


        #region WindowsInstaller Information
        /// <summary>
        /// Takes the Windows Installer version from the file version of msi.dll in the system
        /// folder; for 5.0.19041.1 the major and minor are 5 and 0. Returns true only when two
        /// numeric parts were read. A missing file or a parse error leaves both numbers at 0 and
        /// returns false.
        /// </summary>
        public class WindowsInstallerInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;

            public WindowsInstallerInfoClass()
            {
                this.majorVersion = 0;
                this.minorVersion = 0;
                this.sVersion = "";
                this.GetWindowsInstallerInfo();
            }

            private bool GetWindowsInstallerInfo()
            {
                string sysPath;
                sysPath		= System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                string pgmPath = System.IO.Path.Combine(sysPath, "msi.dll");
                if (System.IO.File.Exists(pgmPath))
                {
                    try
                    {
                        System.Diagnostics.FileVersionInfo FileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(pgmPath);
                        sVersion		= FileVersion.FileVersion;
                        string separator = ".";
                        string[] arrVers = sVersion.Split(separator.ToCharArray());
                        // At least two dotted parts are needed. A single-part version returns
                        // false with both numbers at 0.
                        if (arrVers.GetLength(0) >= 2)
                        {
                            majorVersion = Convert.ToInt32(arrVers[0]);
                            minorVersion = Convert.ToInt32(arrVers[1]);
                            return true;
                        }
                    }
                    catch
                    {
                        majorVersion = 0;
                        minorVersion = 0;
                    }
                }
                return false;
            }
        }
        #endregion

        #region IE Information
        /// <summary>
        /// Reads the Version string from the Internet Explorer key and splits out major and minor;
        /// a value with fewer than two dotted parts sets both to 0. The lookup's return value is
        /// not checked here. If parsing throws, a message box is shown and false is returned.
        /// </summary>
        public class IEInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;

            public IEInfoClass()
            {
                majorVersion = 0;
                minorVersion = 0;

                this.GetIeInfo();
            }

            private bool GetIeInfo()
            {
                try
                {
                    string RegPath = @"Software\Microsoft\Internet Explorer";
                    string RegKey = "Version";
                    string sRegVal;
                    RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegKey, out sRegVal);
                    sVersion = sRegVal;
                    string[] arrVers = sRegVal.Split('.');
                    if (arrVers.GetLength(0) >= 2)
                    {
                        majorVersion = Convert.ToInt32(arrVers[0]);
                        minorVersion = Convert.ToInt32(arrVers[1]);
                    }
                    else
                    {
                        majorVersion = 0;
                        minorVersion = 0;
                    }
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("IE Info: " + oEx.Message);
                    return false;
                }

            }
        }
        #endregion


        #region IIS Information
        /// <summary>
        /// Treats IIS as installed only when PathWWWRoot, MajorVersion and MinorVersion can all be
        /// read. The first missing value returns false and leaves iisInstalled false, even though
        /// sRootPath or majorVersion may already hold a value. Environment variables in the root
        /// path, such as %SystemDrive%, are expanded, and the raw value is kept if expansion
        /// throws.
        /// </summary>
        public class IISInfoClass
        {
            public bool iisInstalled;
            public int majorVersion;
            public int minorVersion;
            public string sRootPath;

            public IISInfoClass()
            {
                iisInstalled = false;
                sRootPath = "";
                this.GetIISInfo();
            }

            private bool GetIISInfo()
            {
                try
                {
                    string RegKey = @"Software\Microsoft\INetStp";
                    string RegVal;
                    int nRegVal;
                    string sRegVal;

                    if (!RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegKey, "PathWWWRoot", out sRegVal)) return false;
                    try
                    {
                        sRootPath = Environment.ExpandEnvironmentVariables(sRegVal);
                    }
                    catch
                    {
                        sRootPath = sRegVal;
                    }

                    RegVal = "MajorVersion";
                    if (!RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegKey, RegVal, out nRegVal)) return false;
                    majorVersion = nRegVal;

                    RegVal = "MinorVersion";
                    if (!RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegKey, RegVal, out nRegVal)) return false;
                    minorVersion = nRegVal;

                    iisInstalled = true;
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("IIS Info: " + oEx.Message);
                    return false;
                }
            }
        }
        #endregion

        #region MDAC Information
        /// <summary>
        /// Reads FullInstallVer and takes major and minor from its first two dotted parts, so
        /// 2.81.1117.0 gives 2 and 81. A missing value leaves sVersion null and both numbers at 0
        /// while still returning true.
        /// </summary>
        public class MDACInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;

            public MDACInfoClass()
            {
                majorVersion = 0;
                minorVersion = 0;

                this.GetMdacInfo();
            }

            private bool GetMdacInfo()
            {
                try
                {
                    string RegPath = @"Software\Microsoft\DataAccess";
                    string RegKey = "FullInstallVer";
                    string sRegVal;
                    bool blResult;
                    blResult = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegKey, out sRegVal);
                    if (blResult)
                    {
                        sVersion = sRegVal;
                        string[] arrVers = sRegVal.Split('.');
                        if (arrVers.GetLength(0) >= 2)
                        {
                            majorVersion = Convert.ToInt32(arrVers[0]);
                            minorVersion = Convert.ToInt32(arrVers[1]);
                        }
                        else
                        {
                            majorVersion = 0;
                            minorVersion = 0;
                        }
                    }
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("Mdac Info: " + oEx.Message);
                    return false;
                }

            }
        }
        #endregion


        #region SQL Information
        /// <summary>
        /// Reads the InstalledInstances multi-string value and keeps the first instance name in
        /// sVersionString. Returns false when the value is missing.
        /// </summary>
        public class SQLInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;
            public string sVersionString;
            public string[] sSqlInstances;

            public SQLInfoClass()
            {
                majorVersion = 0;
                minorVersion = 0;

                this.GetSQLInfo();
            }

            private bool GetSQLInfo()
            {
                try
                {
                    string RegPath = @"Software\Microsoft\Microsoft SQL Server";
                    string RegKey = "InstalledInstances";
                    string[] sRegVals;
                    bool blResult;
                    blResult = RegistryFunctions.GetRegMultiSz(RegistryFunctions.Regkind.LocalMachine, RegPath, RegKey, out sRegVals);
                    if (blResult)
                    {
                        sVersionString = sRegVals[0]; // Take the first installed instance
                        return true;
                    }
                    return false;
                }
                catch (Exception oEx)
                {
                    Helper.Show("SQL Info: " + oEx.Message);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Enumerates the JRE version subkeys and parses the last one returned, in the form
        /// major.minor.patch_update, so 1.8.0_201 gives 1, 8, 0 and 201. A key with fewer than two
        /// dotted parts leaves every number at 0 but keeps sVersion. A third part without an
        /// underscore sets only version3.
        /// </summary>
        public class JavaInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;
            public int version3;
            public int version4;
            public string[] sJREVersions;

            public JavaInfoClass()
            {
                sVersion = "";
                majorVersion = 0;
                minorVersion = 0;
                version3 = 0;
                version4 = 0;

                this.GetJavaInfo();
            }

            private bool GetJavaInfo()
            {
                try
                {
                    string RegPath;
                    string sRegval;

                    RegPath = @"Software\JavaSoft\Java Runtime Environment\";
                    majorVersion = 0;
                    minorVersion = 0;
                    version3 = 0;
                    version4 = 0;


                    bool blResult;
                    blResult = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out sJREVersions);
                    if (blResult)
                    {
                        // Which subkey counts as last depends on the order EnumSubKeys returns the
                        // names; nothing is sorted here.
                        int j = sJREVersions.Length;
                        if (j > 0)
                        {
                            sRegval = sJREVersions[j - 1];
                            sVersion = sRegval;
                            string[] arrVers = sRegval.Split('.');
                            if (arrVers.GetLength(0) >= 2)
                            {
                                majorVersion = Convert.ToInt32(arrVers[0]);
                                minorVersion = Convert.ToInt32(arrVers[1]);
                                if (arrVers.GetLength(0) >= 3)
                                {
                                    sRegval = arrVers[2];
                                    arrVers = sRegval.Split('_');
                                    if (arrVers.GetLength(0) >= 1)
                                    {
                                        version3 = Convert.ToInt32(arrVers[0]);
                                    }
                                    if (arrVers.GetLength(0) >= 2)
                                    {
                                        version4 = Convert.ToInt32(arrVers[1]);
                                    }
                                }
                            }
                            else
                            {
                                majorVersion = 0;
                                minorVersion = 0;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("Java Runtime Info: " + oEx.Message);
                    return false;
                }

            }
        }
       
        /// <summary>
        /// Reads the installed reader version from the product's registry subkeys, including a DC
        /// key and an update number. Results go to sVersion and the three numeric fields.
        /// </summary>
        public class AdobeReaderInfoClass
        {
            public string sVersion;
            public int majorVersion;
            public int minorVersion;
	        public int updateVersion;

            public AdobeReaderInfoClass()
            {
                sVersion = "";
                majorVersion = 0;
                minorVersion = 0;
                updateVersion = 0;

                this.GetAdobeReaderInfo();
            }
            /// <summary>
            /// True only while sVersion holds exactly DC. GetAdobeReaderInfo uses it both to test
            /// each subkey name and to decide the final result.
            /// </summary>
            public bool IsDocumentCloud
            {
                get	{ return (sVersion == "DC");}
            }
            /// <summary>
            /// If any subkey is named DC, stops there with sVersion DC and all numbers 0. Otherwise
            /// it parses the last subkey, so 11.0 gives 11 and 0, and then looks at that key's
            /// Installer\Updates subkeys. The last one, read as a number of at least 100,
            /// contributes its final decimal digit as updateVersion, which is also appended to
            /// sVersion: 11.0 with update key 1013 becomes 11.0.3.
            /// </summary>
            private bool GetAdobeReaderInfo()
            {
                try
                {
                    string RegPath;
                    string sRegVal;
                    string[] nameSubKeys;
    	
                    RegPath = @"Software\Adobe\Acrobat Reader\";
                    majorVersion = 0;
                    minorVersion = 0;
                    updateVersion = 0;

                    bool blResult;
                    blResult = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out nameSubKeys);
                    if (blResult)
                    {
                        int j = nameSubKeys.Length;
                        if (j > 0)
                        {
                            foreach (string s in nameSubKeys) {
                                sVersion = s;
                                if (IsDocumentCloud)
                                    return true;
                            }

                            sRegVal = nameSubKeys[j - 1];
                            sVersion = sRegVal;

                            if (!IsDocumentCloud)
                            {
                                string[] arrVers = sRegVal.Split('.');
                                if (arrVers.GetLength(0) >= 2)
                                {
                                    majorVersion = Convert.ToInt32(arrVers[0]);
                                    minorVersion = Convert.ToInt32(arrVers[1]);
                                    RegPath = @"Software\Adobe\Acrobat Reader\" + sVersion + @"\Installer\Updates\";
                                    blResult = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out nameSubKeys);
                                    if (blResult)
                                    {
                                        j = nameSubKeys.Length;
                                        if (j > 0)
                                        {
                                            sRegVal = nameSubKeys[j - 1];
                                            // Update subkey names must be numeric. A non-numeric
                                            // last name throws into the outer catch, which shows a
                                            // message box and returns false.
                                            int nVers = Convert.ToInt32(sRegVal);
                                            if (nVers >= 100)
                                            {
                                                updateVersion = nVers % 10;
                                                sVersion += "." + updateVersion.ToString();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        updateVersion = 0;
                                    }

                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("Adobe Reader Info: " + oEx.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the driver installer's Version value. isInstalled requires at least 10.14, so
        /// 10.14 and 11.0 pass while 10.13 and 9.99 fail. A single-part version leaves isInstalled
        /// false while sVersion still holds the text.
        /// </summary>
        public class HaspDriverInfoClass
        {
            public bool isInstalled;
            public string sVersion;
            public int majorVersion;
            public int minorVersion;
	
            public HaspDriverInfoClass()
            {
                isInstalled = false;
                sVersion = "";
                majorVersion = 0;
                minorVersion = 0;
                this.GetHaspDriverInfo();
            }

            private bool GetHaspDriverInfo()
            {
                try
                {
                    string RegPath;
                    string RegKey;
                    string sRegVal;

                    RegPath		= @"Software\Aladdin Knowledge Systems\HASP\Driver\Installer";
                    RegKey		= "Version";
                    bool blVal	= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegKey, out sRegVal);

                    if (blVal)
                    {
                        sVersion = sRegVal;
                        char[] ca = ".".ToCharArray();
                        string[] arrVers = sRegVal.Split(ca);
                        if (arrVers.GetLength(0) >= 2)
                        {
                            majorVersion	= Convert.ToInt32(arrVers[0]);
                            minorVersion	= Convert.ToInt32(arrVers[1]);
                            isInstalled = (majorVersion == 10 && minorVersion >= 14 || majorVersion > 10);
                        }
                    }

                    return true;
                }
                catch (Exception oEx)
                {
                    Helper.Show("HASP Driver Info: " + oEx.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Decides 32-bit and 64-bit installation separately. The 32-bit flag comes from the
        /// Version value under the product's own key when its major is above 0, or independently
        /// from a fixed Uninstall key, whose DisplayVersion then replaces sVersion. On a 64-bit
        /// system the same two sources are checked through GetRegVal64, with a second Uninstall key
        /// tried after the first. majorVersion and minorVersion end up holding the 64-bit values
        /// whenever that product key was read, since both blocks write the same fields.
        /// </summary>
        public class BonjourInfoClass
        {
            public bool isInstalled;
            public bool isInstalled64;
            public string sVersion;
            public string sVersion64;
            public int majorVersion;
            public int minorVersion;
            public int subVersion;
            public string sGuid;

            public BonjourInfoClass()
            {
                isInstalled = false;
                isInstalled64 = false;
                sVersion = sVersion64 = "";
                majorVersion = 0;
                minorVersion = 0;
                subVersion = 0;
                sGuid = "";

                this.GetBonjourInfo();
            }

            private bool GetBonjourInfo()
            {
                string PathApple;
                string KeyVersion;
                string sRegVal;
                bool blBonjour;

                try
                {
                    sRegVal		= "";
                    PathApple	= @"Software\Apple Inc.\Bonjour";
                    KeyVersion	= "Version";
                    blBonjour	= false;

                    blBonjour	= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, PathApple, KeyVersion, out sRegVal);
                    if (blBonjour)
                    {
                        sVersion = sRegVal;
                        char[] ca = ".".ToCharArray();
                        string[] arrVers = sRegVal.Split(ca);
                        if (arrVers.GetLength(0) >= 2)
                        {
                            majorVersion	= Convert.ToInt32(arrVers[0]);
                            minorVersion	= Convert.ToInt32(arrVers[1]);
                            // The third part is optional here, so 3.0 gives subVersion 0.
                            subVersion		= arrVers.Length > 2 ? Convert.ToInt32(arrVers[2]) : 0;
                            isInstalled		= (majorVersion > 0);
                        }
                    }
                }
                catch (Exception oEx)
                {
                    Helper.Show("Bonjour Info: " + oEx.Message);
                    return false;
                }

                try
                {
                    sRegVal		= "";
                    // This DisplayVersion overrides the version from the product key and sets the
                    // 32-bit flag on its own, even when the product key was absent.
                    PathApple	= @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{0CB9668D-F979-4F31-B8B8-67FE90F929F8}";
                    KeyVersion	= "DisplayVersion";
                    blBonjour	= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, PathApple, KeyVersion, out sRegVal);

                    if (blBonjour)
                    {
                        sVersion	= sRegVal;
                        isInstalled = true;
                    }
                }
                catch
                {
                }
	
                try
                {
                    // The 64-bit checks run only on a 64-bit system; elsewhere isInstalled64 stays
                    // false.
                    bool is64Bit = RegistryFunctions.Is64Bit();
                    if (is64Bit)
                    {

                        //.. Look if Bonjour64 is already installed
                        try
                        {
                            sRegVal = "";
                            PathApple = @"Software\Apple Inc.\Bonjour";
                            KeyVersion = "Version";
                            blBonjour = false;

                            blBonjour = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, PathApple, KeyVersion, out sRegVal);
                            if (blBonjour)
                            {
                                sVersion64 = sRegVal;
                                char[] ca = ".".ToCharArray();
                                string[] arrVers = sRegVal.Split(ca);
                                if (arrVers.GetLength(0) >= 2)
                                {
                                    majorVersion = Convert.ToInt32(arrVers[0]);
                                    minorVersion = Convert.ToInt32(arrVers[1]);
                                    // Unlike the 32-bit block, the third part is read without a
                                    // length check. A two-part version throws, the empty catch
                                    // absorbs it, and isInstalled64 is then decided by the
                                    // Uninstall-key checks below.
                                    subVersion = Convert.ToInt32(arrVers[2]);
                                    isInstalled64 = (majorVersion > 0);
                                }
                            }
                        }
                        catch
                        {
                        }

                        sRegVal = "";
                        PathApple = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{B91110FB-33B4-468B-90C2-4D5E8AE3FAE1}";
                        KeyVersion = "DisplayVersion";
                        blBonjour = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, PathApple, KeyVersion, out sRegVal);

                        if (blBonjour)
                        {
                            sVersion64 = sRegVal;
                            isInstalled64 = true;
                        }
                        else
                        {
                            sRegVal = "";
                            PathApple = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{6E3610B2-430D-4EB0-81E3-2B57E8B9DE8D}";
                            KeyVersion = "DisplayVersion";
                            blBonjour = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, PathApple, KeyVersion, out sRegVal);

                            if (blBonjour)
                            {
                                sVersion64 = sRegVal;
                                isInstalled64 = true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return true;
            }
        }

        /// <summary>
        /// Decides how Access-related runtimes should be handled. It looks for the Access install
        /// path under Office 14.0, for the 365 and 2016 runtimes at minimum versions, and for the
        /// Office installations present, then sets the isToInstall flags. The constructor runs
        /// these checks in order. The last step may show Yes/No prompts, and any answer other than
        /// Yes sets IsCanceled.
        /// </summary>
        public class AccessInfoClass
        {
#region members
            public bool isInstalledAccess;
            public bool isToInstallAccessRuntime365;
            public bool isToInstallAccessRuntime2016;
            public bool isToInstallDatabaseEngine2016;
            public bool isOfficeInstalled;
            public bool isOffice2019VL;
            
            public bool isAccessRuntime365Installed = false;
            public bool isAccessRuntime2016Installed = false;

            public string installPathAccess;
            public string sVersionAccess;

            public string installPathRuntime;
            public string sVersionRuntime;

	        public bool IsCanceled = false;

		    /// <summary>
		    /// The 2016 engine probe's isInstalled32 drives isToInstallDatabaseEngine2016, so that
		    /// probe must already be evaluated when this class is built.
		    /// </summary>
		    AccessDatabaseEngine2010Class accessDatabaseEngine2010Class;
		    AccessDatabaseEngine2016Class accessDatabaseEngine2016Class;
#endregion
#region constructor
            public AccessInfoClass(
			    AccessDatabaseEngine2010Class accessDatabaseEngine2010Class,
			    AccessDatabaseEngine2016Class accessDatabaseEngine2016Class)
            {
		        this.accessDatabaseEngine2010Class = accessDatabaseEngine2010Class;
		        this.accessDatabaseEngine2016Class = accessDatabaseEngine2016Class;
		        // All decision flags start false. In the code shown only GetAccessRuntime365Info
		        // sets isToInstallAccessRuntime365 or isToInstallDatabaseEngine2016 to true.
		        isToInstallAccessRuntime365 = isToInstallAccessRuntime2016 = false;
		        isToInstallDatabaseEngine2016 = false;
                isInstalledAccess		= false;
		        isOfficeInstalled = false;
                isOffice2019VL = false;

                installPathAccess		= "";
                sVersionAccess			= "";
                installPathRuntime		= "";
                sVersionRuntime			= "";

                // The two runtime checks run before GetAccessRuntime365Info, which logs and
                // decides from isAccessRuntime365Installed and isAccessRuntime2016Installed.
                // GetAccessInfo supplies isInstalledAccess for the same log lines.
                GetAccessInfo();
	            IsAccessRuntime365Installed();
                IsAccessRuntime2016Installed();
                GetAccessRuntime365Info();
            }
#endregion
#region methods
	        /// <summary>
	        /// Scans Uninstall entries for display names that start with Microsoft Office or
	        /// Microsoft 365 and contain none of Tools, Components or Shared. The first such name
	        /// containing 2019 or 365 sets the matching flag and ends the scan. Other matches only
	        /// set isOfficePriorTo2019Installed when they contain one of the listed older year
	        /// numbers. If any Office was seen, it then checks for an Access InstallRoot Path under
	        /// the Office version keys, first through the 64 functions and then through the plain
	        /// ones. Returns whether any Office entry was found.
	        /// </summary>
	        private bool IsOfficeInstalled(ref bool isOffice2019Installed, ref bool isOfficePriorTo2019Installed, ref bool isOfficeWithoutAccess, ref bool isMicrosoft365Installed)
	        {
		        Helper.Logger.Log("Checking Microsoft Office.");
		        bool isOfficeInstalled = isMicrosoft365Installed = 
			        isOfficeWithoutAccess = 
			        isOfficePriorTo2019Installed = 
			        isOffice2019Installed = 
			        false;
		        string sInfo = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
		        string[] nameKeys;
		        // Only the 64-bit view is scanned for Office uninstall entries.
		        bool blKeys	= RegistryFunctions.EnumSubKeys64(RegistryFunctions.Regkind.LocalMachine, sInfo, out nameKeys);
		        if (blKeys)
		        {
			        foreach (string subKey in nameKeys)
			        {
				        string sDisplayName = "";
				        if (!RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, sInfo + @"\" + subKey, "DisplayName", out sDisplayName)) continue;
				        if (sDisplayName != null && sDisplayName.Length > 0)
				        {
					        if ((sDisplayName.StartsWith("Microsoft Office") || sDisplayName.StartsWith("Microsoft 365")) &&
						        !sDisplayName.Contains("Tools") &&
						        !sDisplayName.Contains("Components") &&
						        !sDisplayName.Contains("Shared"))
					        {
						        Helper.Logger.Log("Microsoft Office is installed: " + sDisplayName);
						        isOfficeInstalled = true;

						        if (sDisplayName.Contains("2019"))
						        {
							        Helper.Logger.Log("Microsoft Office 2019 is installed: " + sDisplayName);
							        isOffice2019Installed = true;
							        break;  // if Office 2019 is installed we can stop here because no number of Office 2007 or so installations (which are developer versions) are relevant.
						        }
						        else if (sDisplayName.Contains("365"))
						        {
							        Helper.Logger.Log("Microsoft 365 is installed: " + sDisplayName);
							        isMicrosoft365Installed = true;
							        // A 365 entry ends the scan too, so a 2019 entry later in the
							        // list is never examined, and the reverse holds as well.
							        break;
						        }
						        else
						        {
							        // Only these year strings count as older. A name containing
							        // none of them still sets isOfficeInstalled but no version
							        // flag.
							        string[] officeVersions = new string[] { "2000", "2003", "2007", "2010", "2013", "2016" };
							        foreach (string sVers in officeVersions)
							        {
								        if (sDisplayName.Contains(sVers))
								        {
									        isOfficePriorTo2019Installed = true;
									        break;
								        }
							        }
						        }
					        }
				        }
			        }
		        }
		        if (!isOfficeInstalled) Helper.Logger.Log("Microsoft Office is not found.");

		        if (isOfficeInstalled)
		        {
			        // Now we have to check wether Office is installed with Access.
			        Helper.Logger.Log("Microsoft Office is found. Checking if it is installed without Access.");
			        // Assumed true until a version key of 16 or higher shows a non-empty Access
			        // path.
			        isOfficeWithoutAccess = true;
			        sInfo = @"Software\Microsoft\Office";
			        blKeys = RegistryFunctions.EnumSubKeys64(RegistryFunctions.Regkind.LocalMachine, sInfo, out nameKeys);
			        if (blKeys)
			        {
				        foreach (string subKey in nameKeys)
				        {
					        decimal vers = decimal.MinValue;
					        Version version = new Version(0,0,0,0);
					        // Keys that parse as a dotted version are kept only when their major
					        // part is at least 16, so 15.0 is skipped and 16.0 is checked. Names
					        // such as Common, which parse neither as a version nor as a number,
					        // are logged and skipped.
					        if (! Version.TryParse(subKey, out version)
						        && ! decimal.TryParse(subKey, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"),  out vers)
						        && ! decimal.TryParse(subKey, NumberStyles.Any, CultureInfo.InvariantCulture,  out vers))
					        {
						        Helper.Logger.Log(String.Format("HKLM key {0} skipped.", sInfo + @"\" + subKey));
						        continue;
					        }
					        if (version.Major < 16 && vers < 16)
					        {
						        Helper.Logger.Log(String.Format("HKLM key {0} skipped.", sInfo + @"\" + subKey));
						        continue;
					        }

					        // The Access install path sits in an InstallRoot subkey below each
					        // Office version key. A non-empty Path value there is taken as proof
					        // that Access is part of the installation.
					        string accessPath = sInfo + @"\" + subKey + @"\Access\InstallRoot";
					        string sVal = "";
					        if (! RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, accessPath, "Path", out sVal))
					        {
						        Helper.Logger.Log(String.Format("HKLM key {0} not found.", accessPath));
						        continue;
					        }
					        if (sVal != null && sVal.Length > 0)
					        {
						        Helper.Logger.Log(String.Format("HKLM key {0} has Path string {1}. Office is installed with Access.", accessPath, sVal));
						        isOfficeWithoutAccess = false;
						        break;
					        }
					        Helper.Logger.Log(String.Format("HKLM key {0} has empty Path string.", accessPath));
				        }
			        }
			        // The check is repeated through EnumSubKeys and GetRegVal only when the 64-bit
			        // pass found no Access path.
			        if (isOfficeWithoutAccess)
			        {
				        Helper.Logger.Log("Office with Access is not found in 64-Bit registry. Try WOW6432Node.");
				        blKeys = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, sInfo, out nameKeys);
				        if (blKeys)
				        {
					        foreach (string subKey in nameKeys)
					        {
						        decimal vers = decimal.MinValue;
						        Version version = new Version(0,0,0,0);
						        // Same version filter as the 64-bit pass: keys below 16 and names
						        // that are not versions are skipped.
						        if (! Version.TryParse(subKey, out version)
							        && ! decimal.TryParse(subKey, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"),  out vers)
							        && ! decimal.TryParse(subKey, NumberStyles.Any, CultureInfo.InvariantCulture,  out vers))
						        {
							        Helper.Logger.Log(String.Format("HKLM key {0} skipped.", sInfo + @"\" + subKey));
							        continue;
						        }
						        if (version.Major < 16 && vers < 16)
						        {
							        Helper.Logger.Log(String.Format("HKLM WOW6432Node key {0} skipped.", sInfo + @"\" + subKey));
							        continue;
						        }

						        string accessPath = sInfo + @"\" + subKey + @"\Access\InstallRoot";
						        string sVal = "";
						        if (! RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, accessPath, "Path", out sVal))
						        {
							        Helper.Logger.Log(String.Format("HKLM WOW6432Node key {0} is not found.", accessPath));
							        continue;
						        }
						        if (sVal != null && sVal.Length > 0)
						        {
							        Helper.Logger.Log(String.Format("HKLM WOW6432Node key {0} has Path string {1}. Office is installed with Access.", accessPath, sVal));
							        isOfficeWithoutAccess = false;
							        break;
						        }
						        Helper.Logger.Log(String.Format("HKLM WOW6432Node key {0} has empty Path string.", accessPath));
					        }
				        }
			        }
		        }

		        return isOfficeInstalled;
	        }
	        /// <summary>
	        /// Finds the highest-numbered folder named Office followed by a number below Program
	        /// Files\Microsoft Office that contains OSPP.VBS. It runs cscript ospp.vbs /dstatus in
	        /// that folder with both output streams captured. Returns whether any output line
	        /// mentions Office 19, with or without the space, together with VL. Any exception is
	        /// logged and gives false.
	        /// </summary>
	        private bool IsOffice2019VL()
	        {
		        try
		        {
			        Helper.Logger.Log("Checking Microsoft Office 2019 license");
			        string sBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft Office");
			        // Without this folder there is no script to run, so the volume-license state
			        // is reported as false.
			        if (! Directory.Exists(sBasePath))
			        {
				        Helper.Logger.Log("Folder is not found: " + sBasePath);
				        return false;
			        }

			        string[] subDirectories = Directory.GetDirectories(sBasePath);
			        if (subDirectories == null || subDirectories.Length == 0)
			        {
				        Helper.Logger.Log("No subfolders found in " + sBasePath);
				        return false;
			        }
			        string path=""; int max = 0;
			        foreach (string subDir in subDirectories)
			        {
				        if (Path.GetFileName(subDir).ToLower().StartsWith("office"))
				        {
					        if (!File.Exists(Path.Combine(subDir, "OSPP.VBS")))
						        continue;
					        // Office16 yields 16. A folder named just Office yields an empty
					        // string, fails to parse and is skipped, as is any number not above
					        // the current maximum, which starts at 0.
					        string sNum = Path.GetFileName(subDir).ToLower().Replace("office", "");
					        int num = 0;
					        if (Int32.TryParse(sNum, out num) && num > max)
					        {
						        max = num;
						        path = subDir;
					        }
				        }
			        }
			        if (path.Length <= 0)
			        {
				        Helper.Logger.Log("No subfolder with OSPP.VBS found in " + sBasePath);
				        return false;
			        }
			        Helper.Logger.Log("Calling  " + Path.Combine(path, "OSPP.VBS"));
			        Process process = new Process();
			        process.StartInfo.FileName = "cscript";
			        process.StartInfo.Arguments = "ospp.vbs /dstatus";
			        process.StartInfo.UseShellExecute = false;
			        process.StartInfo.CreateNoWindow = true;
			        process.StartInfo.WorkingDirectory = path;
			        try
			        {
				        OperatingSystem os = Environment.OSVersion;
				        if (os.Version.Major >= 6) process.StartInfo.Verb = "runas";
			        }
			        catch (Exception exc)
			        {
				        if (exc != null) Helper.Logger.Log("Runas exception " + (exc.Message ?? ""));
			        }
			
			        var output = new List<string>();
			        process.StartInfo.RedirectStandardError = true;
			        process.StartInfo.RedirectStandardOutput = true;
			        // Both stream handlers run on thread-pool threads and append to the same list,
			        // hence the lock. A null data item marks the end of a stream and is skipped
			        // when the list is read.
			        process.OutputDataReceived += (sender, eventArgs) => { lock (output) output.Add(eventArgs.Data); };
			        process.ErrorDataReceived += (sender, eventArgs) => { lock (output) output.Add(eventArgs.Data); };

			        if (!process.Start())
			        {
				        Helper.Logger.Log("Error starting cscript process.");
				        return false;
			        }
			        process.BeginOutputReadLine();
			        process.BeginErrorReadLine();
			        // The parameterless WaitForExit also waits until both redirected streams have
			        // reached their end, so the list is complete before it is read below.
			        process.WaitForExit();
			        Helper.Logger.Log(String.Format("Processed cscript"));

			        bool isVL = false;
			        foreach (string line in output)
			        {
				        if (line == null) continue;
				        Helper.Logger.Log(line);
				        // Matches Office 19 or Office19 anywhere in a line, with VL anywhere in
				        // the same line. Every line is logged, and the scan does not stop at the
				        // first hit.
				        if (line.Contains("Office 19") || line.Contains("Office19"))
				        {
					        if (line.Contains("VL"))
					        {
						        Helper.Logger.Log("VL found: " + line);
						        isVL = true;
					        }
				        }
			        }
			        if (!isVL)
				        Helper.Logger.Log("VL is not found.");
			        return isVL;
		        }
		        catch (Exception exc)
		        {
			        if (exc != null) Helper.Logger.Log("IsOffice2019VL exception " + (exc.Message ?? ""));
		        }
		        return false;
	        }
            /// <summary>
            /// Turns the probe results into install decisions. With Office 2019 or 365 under a
            /// volume license, only the 32-bit 2016 database engine is scheduled, and only when it
            /// is missing. With an Office older than 2019 and neither 2019 nor 365, the user is
            /// asked whether to continue. Whenever Office lacks Access, another prompt follows, and
            /// an answer other than Yes to either prompt sets IsCanceled. Without Office, the 365
            /// runtime is scheduled unless it is already installed at the required version. Other
            /// branches only write log lines.
            /// </summary>
            private void GetAccessRuntime365Info()
            {
		        bool isOffice2019Installed, isMicrosoft365Installed, isOfficeWithoutAccess, isOfficePriorTo2019Installed;
		        isOffice2019Installed = isMicrosoft365Installed =
			        isOfficeWithoutAccess =
			        isOfficePriorTo2019Installed =
			        false;
		        isOfficeInstalled = IsOfficeInstalled(ref isOffice2019Installed, ref isOfficePriorTo2019Installed, ref isOfficeWithoutAccess, ref isMicrosoft365Installed);
		        // The license check starts an external script, so it runs only when Office 2019 or
		        // 365 was found; otherwise isOffice2019VL stays false.
		        if (isOfficeInstalled && (isOffice2019Installed || isMicrosoft365Installed))
		        {
			        isOffice2019VL = IsOffice2019VL(); // Office 19 with volume license has no access runtime
		        }

		        Helper.Logger.Log("Making decision concerning access runtime installation.");
		        if (isOfficeInstalled)
		        {
			        Helper.Logger.Log("Microsoft Office is installed.");
                    if (isOffice2019Installed || isMicrosoft365Installed)
			        {
                        if (isOffice2019Installed) Helper.Logger.Log("Microsoft Office 2019 is installed.");
                        else if (isMicrosoft365Installed) Helper.Logger.Log("Microsoft 365 is installed.");
				        if (isOffice2019VL)
				        {
					        Helper.Logger.Log("Microsoft Office 2019 VL is installed.");
					        if (isInstalledAccess) Helper.Logger.Log("Access runtime 2010 is installed.");
					        else Helper.Logger.Log("Access runtime 2010 is not installed.");
					        if (isAccessRuntime365Installed) Helper.Logger.Log("Access runtime 365 is installed.");
					        if (isAccessRuntime2016Installed) Helper.Logger.Log("Access runtime 2016 is installed.");
					        if (!isAccessRuntime365Installed) Helper.Logger.Log("Access runtime 365 is not installed, don't install Access runtime 365 because Microsoft Office is already installed.");
					        if (! isAccessRuntime2016Installed)
					        {
						        Helper.Logger.Log("Access runtime 2016 is not installed, not install Access runtime 2016 because Office is installed.");
					        }
					        if (! accessDatabaseEngine2016Class.isInstalled32)
					        {
						        Helper.Logger.Log("Access Database Engine 2016 (32 bit) is not installed, install Access Database Engine 2016 (32 bit).");
						        isToInstallDatabaseEngine2016 = true;
					        }
					        else Helper.Logger.Log("Access Database Engine 2016 (32 bit) is installed.");
				        }
				        else
				        {
					        Helper.Logger.Log("Microsoft Office 2019 VL is not installed.");
				        }
			        }
			        else
			        {
				        Helper.Logger.Log("Microsoft Office 2019 is not installed.");
				        Helper.Logger.Log("Microsoft 365 is not installed.");
				        if (isOfficePriorTo2019Installed)
				        {
					        // Reached only for Office without 2019 or 365 when an older version
					        // was recognised. Any answer other than Yes cancels.
					        if(!(Helper.Show(ConfigTexts.IDS_OFFICE_PRIOR_TO_2019, "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)) IsCanceled = true;
				        }
			        }
			        // Asked for every Office installation that lacks Access, 2019 and 365
			        // included, after any earlier prompt. Any answer other than Yes cancels.
			        if(isOfficeWithoutAccess && !(Helper.Show(ConfigTexts.IDS_OFFICE_WITHOUT_ACCESS, "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)) IsCanceled = true;
		        }
		        else
		        {
			        Helper.Logger.Log("Microsoft Office is not installed.");
			        if (isInstalledAccess) Helper.Logger.Log("Access runtime 2010 is installed.");
			        else Helper.Logger.Log("Access runtime 2010 is not installed.");
			        if (isAccessRuntime365Installed) Helper.Logger.Log("Access runtime 365 is installed.");
			        if (isAccessRuntime2016Installed) Helper.Logger.Log("Access runtime 2016 is installed.");
			        if (!isAccessRuntime365Installed)
			        {
				        Helper.Logger.Log("Access runtime 365 is not installed, install Access runtime 365.");
				        isToInstallAccessRuntime365 = true;
			        }
		        }
            }
		    /// <summary>
		    /// Reads the DisplayVersion of the runtime's Uninstall key through GetRegVal64 on a
		    /// 64-bit system and through GetRegVal otherwise. The runtime is accepted only at
		    /// 16.0.18526.20168 or newer, so that exact version passes and 16.0.17000.1 fails. A
		    /// version that System.Version cannot parse leaves the flag true, as it was set before
		    /// the parse.
		    /// </summary>
		    private bool IsAccessRuntime365Installed()
            {
                try
                {
                    string regPath	= @"Software\Microsoft\Windows\CurrentVersion\Uninstall\AccessRuntimeRetail - en-us";
                    string regVal	= "DisplayVersion";
                    string regRes;
                    bool isOk		= false;

                    // The variant depends on the operating system's bitness, so only one view is
                    // consulted for this key.
                    if (RegistryFunctions.Is64Bit())
                    {
                        isOk = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, regPath, regVal, out regRes);
                    }
                    else
                    {
                        isOk = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, regVal, out regRes);
                    }

                    if (isOk)
                    {
                        isAccessRuntime365Installed = true;
                        try
                        {
                            Version vExpected = new Version("16.0.18526.20168");
                            Version vFound = new Version(regRes);

                            isAccessRuntime365Installed = vFound >= vExpected;
                        }
                        catch
                        {
                        }
                    }
                    else isAccessRuntime365Installed = false;
                }
                catch (Exception oEx)
                {
                    Helper.Show("Access Runtime 365 Info: " + oEx.Message);
                    isAccessRuntime365Installed = false;
                }

                return isAccessRuntime365Installed;
            }
		    /// <summary>
		    /// Same scheme for the 2016 runtime, always read through GetRegVal, with 16.0.4288.1001
		    /// as the minimum version. An unparsable version again leaves the flag true.
		    /// </summary>
		    private bool IsAccessRuntime2016Installed()
            {
                try
                {
                    string regPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90160000-001C-0000-0000-0000000FF1CE}";
                    string regVal	= "DisplayVersion";
                    string regRes;

                    bool isOk		= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, regPath, regVal, out regRes);

                    if (isOk)
                    {
                        isAccessRuntime2016Installed = true;
                        try
                        {
                            Version vExpected = new Version("16.0.4288.1001");
                            Version vFound = new Version(regRes);

                            isAccessRuntime2016Installed = vFound >= vExpected;
                        }
                        catch
                        {
                        }
                    }
                    else isAccessRuntime2016Installed = false;
                }
                catch (Exception oEx)
                {
                    Helper.Show("Access Runtime 2016 Info: " + oEx.Message);
                    isAccessRuntime2016Installed = false;
                }

                return isAccessRuntime2016Installed;
            }
		    /// <summary>
		    /// Looks for msaccess.exe in the InstallRoot Path of the Office 14.0 Access key.
		    /// isInstalledAccess is true only when both the folder and the file exist, and then
		    /// sVersionAccess takes the file version. Returns false only after showing an exception
		    /// message.
		    /// </summary>
		    private bool GetAccessInfo()
            {
                try
                {
                    string RegPath = @"Software\Microsoft\Office\14.0\Access\InstallRoot";
                    string RegKey = "Path";
                    string sRegVal;

                    bool result = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegKey, out sRegVal);
                    if (result)
                    {
                        installPathAccess = sRegVal;

                        // A stored path whose folder no longer exists leaves isInstalledAccess
                        // false, although the path itself stays in installPathAccess.
                        if (System.IO.Directory.Exists(sRegVal))
                        {
                            string pgmName = System.IO.Path.Combine(sRegVal, "msaccess.exe");

                            if (System.IO.File.Exists(pgmName))
                            {
                                isInstalledAccess = true;
                                FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(pgmName);
                                sVersionAccess = FileVersion.FileVersion;
                            }
                            else
                            {
                                isInstalledAccess = false;
                            }
                            return true;
                        }
                        else isInstalledAccess = false;
                    }
                }
                catch (Exception oEx)
                {
                    Helper.Show("Access Runtime 2010 Info: " + oEx.Message);
                    return false;
                }
                return true;
			}
#endregion
        }

        /// <summary>
        /// Detects the 2010 database engine by the presence of a VersionMajor value in fixed
        /// Uninstall keys. The 32-bit key is read through GetRegVal and the 64-bit keys through
        /// GetRegVal64, with a second key tried after the first. With ReCheck, both flags are
        /// cleared when IsNotPatched finds either of two Installer product keys.
        /// </summary>
        public class AccessDatabaseEngine2010Class
        {
            public bool isInstalled32;
            public bool isInstalled64;

            public AccessDatabaseEngine2010Class()
            {
                isInstalled32 = false;
                isInstalled64 = false;
                this.GetAccessDatabaseEngineInfo(true);
            }

            /// <summary>
            /// Returns true when either product key exists under the classes root and false when
            /// neither does.
            /// </summary>
            public bool IsNotPatched()
            {
                RegistryKey oSubKey = RegistryFunctions.GetRegKey(RegistryFunctions.Regkind.ClassesRoot, @"Installer\Products\000041091D0090400100000000F01FEC");
                if (oSubKey == null) oSubKey = RegistryFunctions.GetRegKey(RegistryFunctions.Regkind.ClassesRoot, @"Installer\Products\000041091D0090400100010000F01FEC");
                return !(oSubKey == null);
            }

            /// <summary>
            /// Flags are only ever set to true here, so calling again with ReCheck false keeps
            /// earlier true results.
            /// </summary>
            public bool GetAccessDatabaseEngineInfo(bool ReCheck)
            {
                string RegPath;
                string RegVal;
                string sValue;
                bool blVal;

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-00D1-0409-0000-0000000FF1CE}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalled32 = true;
                }
                if (RegistryFunctions.Is64Bit())
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-00D1-0409-1000-1000000FF1DE}";
                    RegVal = "VersionMajor";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalled64 = true;
                    }
                    if (!isInstalled64)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-00D1-0409-1000-0000000FF1CE}";
                        RegVal = "VersionMajor";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalled64 = true;
                        }
                    }
                }

                // The constructor passes true, so the product-key test applies every time the
                // class is built.
                if (ReCheck)
                {
                    if (this.IsNotPatched())
                    {
                        isInstalled32 = isInstalled64 = false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Same detection for the 2016 engine, with one Uninstall key per bitness. The 64-bit key
        /// is checked only on a 64-bit system.
        /// </summary>
        public class AccessDatabaseEngine2016Class
        {
            public bool isInstalled32;
            public bool isInstalled64;

            public AccessDatabaseEngine2016Class()
            {
                isInstalled32 = false;
                isInstalled64 = false;
                this.GetAccessDatabaseEngineInfo(true);
            }

            public bool GetAccessDatabaseEngineInfo(bool ReCheck)
            {
                string RegPath;
                string RegVal;
                string sValue;
                bool blVal;

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90160000-00D1-0409-0000-0000000FF1CE}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalled32 = true;
                }
                if (RegistryFunctions.Is64Bit())
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{90160000-00D1-0409-1000-0000000FF1CE}";
                    RegVal = "VersionMajor";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalled64 = true;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Requires both VersionMajor and VersionMinor in the given GUID's Uninstall key and a
        /// version of at least 1.2. So 2.0 and 1.3 pass, while 1.1 and 0.9 fail. Missing values or
        /// non-numeric text give false.
        /// </summary>
        public class OPCLDServerClass
        {
            public static bool IsInstalled(string sGuid)
            {
                try
                {
                    string RegPath	= @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + sGuid;
                    string RegVal	= "VersionMajor";
                    string sValueMajor;
                    string sValueMinor;

                    bool isOk		= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMajor);
                    if (isOk)
                    {
                        RegVal = "VersionMinor";
                        isOk = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMinor);
                        if (isOk)
                        {
                            // Int32.Parse throws on non-numeric text, and the catch turns that
                            // into a false result.
                            int nMajor = Int32.Parse(sValueMajor);
                            int nMinor = Int32.Parse(sValueMinor);
                            if (nMajor < 1) return false;
                            if (nMajor > 1) return true;
                            if (nMinor >= 2) return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Checks the given GUID's Uninstall key through GetRegVal64 first and then through
        /// GetRegVal, accepting any major version of 1 or more. Each successful check also stores
        /// DisplayVersion in the static installedVersion, which IsToInstall compares against.
        /// </summary>
        public class BACnetStackServiceClass
        {
            /// <summary>
            /// Shared by all calls and all GUIDs. It holds the DisplayVersion from the most recent
            /// successful check and keeps it between calls.
            /// </summary>
            static public System.Version installedVersion = new System.Version(0, 0, 0, 0);
            public static bool IsInstalled(string sGuid)
            {
                // The 32-bit check runs only when the 64-bit one fails, so installedVersion
                // reflects whichever view answered.
                return (IsInstalled64(sGuid) || IsInstalled32(sGuid));
            }
            private static bool IsInstalled32(string sGuid)
            {
                try
                {
                    string RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + sGuid;
                    string RegVal = "VersionMajor";
                    string sValueMajor;
                    string sValueMinor;

                    bool isOk = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMajor);
                    if (isOk)
                    {
                        RegVal = "VersionMinor";
                        isOk = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMinor);
                        if (isOk)
                        {
                            int nMajor = Int32.Parse(sValueMajor);
                            int nMinor = Int32.Parse(sValueMinor);
                            if (nMajor < 1) return false;
                            String sDisplayVersion = "";
                            RegVal = "DisplayVersion";
                            isOk = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sDisplayVersion);
                            if (isOk)
                            {
                                // A DisplayVersion that System.Version cannot parse throws into
                                // the catch. This check then reports not installed even though the
                                // key exists.
                                installedVersion = new Version(sDisplayVersion);
                            }
                            return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
            private static bool IsInstalled64(string sGuid)
            {
                try
                {
                    string RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + sGuid;
                    string RegVal = "VersionMajor";
                    string sValueMajor;
                    string sValueMinor;

                    bool isOk = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMajor);
                    if (isOk)
                    {
                        RegVal = "VersionMinor";
                        isOk = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValueMinor);
                        if (isOk)
                        {
                            int nMajor = Int32.Parse(sValueMajor);
                            int nMinor = Int32.Parse(sValueMinor);
                            if (nMajor < 1) return false;
                            String sDisplayVersion = "";
                            RegVal = "DisplayVersion";
                            isOk = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sDisplayVersion);
                            if (isOk)
                            {
                                installedVersion = new Version(sDisplayVersion);
                            }
                            return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }

            public static bool IsToInstall(InstallableObject oI)
            {
                try
                {
                    if (!IsInstalled(oI.sGuid)) return true;
                    if (oI.sNewPgmVersion != null && oI.sNewPgmVersion.Length > 0 && installedVersion != null && installedVersion.Major > 0)
                    {
                        Version newPgmVersion = new Version(oI.sNewPgmVersion);
                        return newPgmVersion > installedVersion;
                    }
                }
                catch
                {
                }
                return true;
            }
        }

        /// <summary>
        /// Sets four flags from the presence of VersionMajor in fixed Uninstall keys. The base
        /// version uses one 32-bit and one 64-bit key. The 4.0 version tries two 32-bit and three
        /// 64-bit alternatives until one is found. 64-bit keys are read only on a 64-bit system.
        /// </summary>
        public class SQLServerCompactClass
        {
            public bool isInstalled32;
            public bool isInstalled64;
            public bool isInstalled32_40;
            public bool isInstalled64_40;
            public SQLServerCompactClass()
            {
                isInstalled32 = false;
                isInstalled64 = false;
                isInstalled32_40 = false;
                isInstalled64_40 = false;
                this.GetSQLServerCompactInfo();
            }

            private bool GetSQLServerCompactInfo()
            {
                string RegPath;
                string RegVal;
                string sValue;
                bool blVal;

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{3A9FC03D-C685-4831-94CF-4EDFD3749497}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalled32 = true;
                }
                if (RegistryFunctions.Is64Bit())
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{D4AD39AD-091E-4D33-BB2B-59F6FCB8ADC3}";
                    RegVal = "VersionMajor";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalled64 = true;
                    }
                }

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{2F141715-E144-48C0-8562-D193B7AB85BC}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalled32_40 = true;
                }
                if (!isInstalled32_40)
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{773AC1E4-5F27-4DF6-A932-7FDDE35C069D}";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalled32_40 = true;
                    }
                }
                
                if (RegistryFunctions.Is64Bit())
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{8424B163-D1E0-48B7-88A2-C7A61767B3D7}";
                    RegVal = "VersionMajor";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalled64_40 = true;
                    }
                    if (!isInstalled64_40)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{78909610-D229-459C-A936-25D92283D3FD}";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalled64_40 = true;
                        }
                    }
                    if (!isInstalled64_40)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{CB6AC71B-8836-4462-A2DB-A7F107F59A7B}";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalled64_40 = true;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The Uninstall key named com0com decides isInstalled. isToInstall is then true unless the
        /// key's integer Version value equals 33686016 exactly, so a missing Version, which leaves
        /// the field at 0, also asks for installation. Without the key both flags stay false.
        /// </summary>
        public class Com0comClass
        {
	        public bool isInstalled;
	        public bool isToInstall;
	        public int Version = 0;

            public Com0comClass()
            {
		        isToInstall = isInstalled = false;
                this.GetInfo();
            }

            private bool GetInfo()
            {
                string RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\com0com";
                string RegVal = "VersionMajor";
                string sValue;
                bool blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalled = true;
			        RegVal = "Version";
			        int nValue;
			        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out nValue);
			        if (blVal) Version = nValue;
                    isToInstall = (Version != 33686016);
                }
                return true;
            }
        }

        /// <summary>
        /// Sets one flag per runtime package by probing fixed Uninstall keys and trying
        /// alternatives in order until one exists. The 2013, 2015 x64 and 2019 x64 flags are
        /// checked only on a 64-bit system through GetRegVal64; the others use GetRegVal. When no
        /// 2015 key is found, the runtime servicing Version value can still set a 2015 flag if it
        /// is at least 14.0.24212.0.
        /// </summary>
        public class VCRedistClass
        {
            public bool isInstalledVC2008Redist;
            public bool isInstalledVC2010Redist;
            public bool isInstalledVC2012Redist;
            public bool isInstalledVC2013Redist;
            public bool isInstalledVC2015Redist;
            public bool isInstalledVC2015Redist_x64;
            public bool isInstalledVC2019Redist_x64;
            public VCRedistClass()
            {
                isInstalledVC2008Redist = false;
                isInstalledVC2010Redist = false;
                isInstalledVC2012Redist = false;
                isInstalledVC2013Redist = false;
                isInstalledVC2015Redist = false;
                isInstalledVC2015Redist_x64 = false;
                isInstalledVC2019Redist_x64 = false;
                this.GetVCRedistInfo();
            }

            private bool GetVCRedistInfo()
            {
                string RegPath;
                string RegVal;
                string sValue;
                bool blVal;

                // The 2008 and 2010 flags each accept either of two keys, tried in order through
                // GetRegVal.
                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{6AFCA4E1-9B78-3640-8F72-A7BF33448200}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalledVC2008Redist = true;
                }
                else
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{1F1C2DFC-2D24-3E06-BCB8-725134ADF989}";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalledVC2008Redist = true;
                    }
                }

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{196BB40D-1578-3D01-B289-BEFC77A11A1E}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalledVC2010Redist = true;
                }
                else
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}";
                    blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalledVC2010Redist = true;
                    }
                }
    		
                // 2012 is detected by a DisplayVersion value in a single key.
                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{8e70e4e1-06d7-470b-9f74-a51bef21088e}";
                RegVal = "DisplayVersion";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalledVC2012Redist = true;
                }

                if (RegistryFunctions.Is64Bit())
                {
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{929FBD26-9020-399B-9A7A-751D61F0B942}";
                    RegVal = "DisplayVersion";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalledVC2013Redist = true;
                    }
                    if (!isInstalledVC2013Redist)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{A749D8E6-B613-3BE3-8F5F-045C84EBA29B}";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalledVC2013Redist = true;
                        }
                    }
                    if (!isInstalledVC2013Redist)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{20C1086D-C843-36B1-B678-990089D1BD44}";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalledVC2013Redist = true;
                        }
                    }
                    if (!isInstalledVC2013Redist)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{ABB19BB4-838D-3082-BDA4-87C6604181A2}";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalledVC2013Redist = true;
                        }
                    }

                    // The 2019 x64 flag depends on a single key with no fallback.
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{662A0088-6FCD-45DD-9EA7-68674058AED5}";
                    RegVal = "DisplayVersion";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalledVC2019Redist_x64 = true;
                    }
    		
                    RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{FAAD7243-0141-3987-AA2F-E56B20F80E41}";
                    RegVal = "DisplayVersion";
                    blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                    if (blVal)
                    {
                        isInstalledVC2015Redist_x64 = true;
                    }
                    if (!isInstalledVC2015Redist_x64)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{65835E57-3712-4382-990A-8D39008A8E0B}";
                        RegVal = "DisplayVersion";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalledVC2015Redist_x64 = true;
                        }
                    }
                    if (!isInstalledVC2015Redist_x64)
                    {
                        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{F1B0FB3A-E0EA-47A6-9383-3650655403B0}";
                        RegVal = "DisplayVersion";
                        blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                        if (blVal)
                        {
                            isInstalledVC2015Redist_x64 = true;
                        }
                    }
                    try
                    {
                        if (!isInstalledVC2015Redist_x64)
                        {

                            RegPath = @"Software\Microsoft\DevDiv\VC\Servicing\14.0\RuntimeMinimum";
                            RegVal = "Version";
                            blVal = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                            if (blVal)
                            {
                                try
                                {
                                    char[] cc = ".".ToCharArray();
                                    string [] arrVers = sValue.Split(cc);
                                    if (arrVers.Length > 0)
                                    {

                                        // Pads the dotted value to four parts so System.Version
                                        // gets a build and a revision. 14.0.24215 becomes
                                        // 14.0.24215.0, which compares as newer than 14.0.24212.0.
                                        // The counter only bounds the loop.
                                        List<string> arrList = new List<string>(arrVers);
                                        int n = 0;
                                        while (arrList.Count < 4)
                                        {
                                            arrList.Add("0");
                                            if (++n > 4) break;
                                        }
                                        Version v = new Version(String.Join(".", arrList.ToArray()));
                                        if (v >= new Version("14.0.24212.0"))
                                        {
                                            isInstalledVC2015Redist_x64 = true;
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }

                }
    	        // The 2015 flag tries four keys in a nested chain and a fifth one separately, all
    	        // through GetRegVal, before the servicing-value fallback below.
    	        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{23daf363-3020-4059-b3ae-dc4ad39fed19}";
    	        RegVal = "DisplayVersion";
    	        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    	        if (blVal)
    	        {
    		        isInstalledVC2015Redist = true;
    	        }
    	        else
    	        {
    		        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{00CEB951-8363-32FB-859A-EA2CFAFCCB19}";
    		        RegVal = "DisplayVersion";
    		        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    		        if (blVal)
    		        {
    			        isInstalledVC2015Redist = true;
    		        }
    		        else
    		        {
    			        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{2e085fd2-a3e4-4b39-8e10-6b8d35f55244}";
    			        RegVal = "DisplayVersion";
    			        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    			        if (blVal)
    			        {
    				        isInstalledVC2015Redist = true;
    			        }
    			        else
    			        {
    				        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{37B55901-995A-3650-80B1-BBFD047E2911}";
    				        RegVal = "DisplayVersion";
    				        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    				        if (blVal)
    				        {
    					        isInstalledVC2015Redist = true;
    				        }
    			        }
    		        }
    	        }
    	        if (!isInstalledVC2015Redist)
    	        {
    		        RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{54E71599-88E8-4A50-8435-BE40755DB005}";
    		        RegVal = "DisplayVersion";
    		        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    		        if (blVal)
    		        {
    			        isInstalledVC2015Redist = true;
    		        }
    	        }
    	        try
    	        {
    		        if (!isInstalledVC2015Redist)
    		        {
    			        // Same padding and threshold as the x64 fallback, but read through
    			        // GetRegVal.
    			        RegPath = @"Software\Microsoft\DevDiv\VC\Servicing\14.0\RuntimeMinimum";
    			        RegVal = "Version";
    			        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
    			        if (blVal)
    			        {
    				        try
    				        {
    					        char[] cc = ".".ToCharArray();
    					        string[] arrVers = sValue.Split(cc);
    					        if (arrVers.Length > 0)
    					        {
    
    						        List<string> arrList = new List<string>(arrVers);
    						        int n = 0;
    						        while (arrList.Count < 4)
    						        {
    							        arrList.Add("0");
    							        if (++n > 4) break;
    						        }
    						        Version v = new Version(String.Join(".", arrList.ToArray()));
    						        if (v >= new Version("14.0.24212.0"))
    						        {
    							        isInstalledVC2015Redist = true;
    						        }
    					        }
    				        }
    				        catch { }
    			        }
    		        }
    	        }
    	        catch { }
                return true;
            }
        }

	    /// <summary>
	    /// The flag is true when the fixed Uninstall key has a VersionMajor value; the key's
	    /// presence is all that is checked.
	    /// </summary>
	    public class MSChartDotNet35Class
	    {
		    public bool isInstalledMSChartDotNet35;
            public MSChartDotNet35Class()
            {
                isInstalledMSChartDotNet35 = false;
                this.GetMSChartDotNet35Info();
            }

            private bool GetMSChartDotNet35Info()
            {
                string RegPath;
                string RegVal;
                string sValue;
                bool blVal;

                RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{41785C66-90F2-40CE-8CB5-1C94BFC97280}";
                RegVal = "VersionMajor";
                blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sValue);
                if (blVal)
                {
                    isInstalledMSChartDotNet35 = true;
                }
                return true;
            }
        }

	    /// <summary>
	    /// Finds install paths and file versions of the data-server and web-server parts using the
	    /// configured installable list and the suite's registry keys. Both checks run in the
	    /// constructor. An exception from either, such as a missing executable for FileVersionInfo,
	    /// shows a message and leaves the flags not yet assigned at false.
	    /// </summary>
	    public class CaseMonitorInfoClass
	    {
		    public bool isInstalledCMData = false;
		    public bool isInstalledCMWeb;

		    public string installPathCMData, installPathCMWeb;
		    public string sFileVersionCMData, sFileVersionCMWeb;

            public CaseMonitorInfoClass()
            {
                isInstalledCMData = false;
                isInstalledCMWeb = false;
                installPathCMData = "";
                installPathCMWeb = "";
                sFileVersionCMData = "";
                sFileVersionCMWeb = "";
                this.GetCaseMonitorInfo();
            }
            private bool GetCaseMonitorInfo()
            {
                try
                {
                    isInstalledCMData = this.IsInstalledCMData();
                    isInstalledCMWeb = this.IsInstalledCMWeb();
                }
                catch (Exception oEx)
                {
                    Helper.Show("CASE Monitor Info: " + oEx.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Runs only if the configuration lists the data server. It takes the first subkey
            /// under the product's suite registry key, reads InstallPathDataServer there, and
            /// stores the path and file version of IBSDataServer.exe. Once that parent key can be
            /// enumerated the result is true, even without any version read. False means the entry
            /// is not configured or the key cannot be enumerated.
            /// </summary>
            private bool IsInstalledCMData()
            {
                InstallableObject oI;
                for (int i = 0; i < cfg.installablePrograms.Count; i++)
                {
                    oI = cfg.installablePrograms[i];
                    if (oI.sInternalName == "CASEMonitorDataServer")
                    {
                        // We need the correct version of CASE-Monitor in order to determine the version of DataServer
                        string RegPath = @"Software\Talnodor\CASE\CASE-Monitor";
                        string[] sKeys;
                        if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out sKeys))
                        {
                            if (sKeys.GetLength(0) >= 1)
                            {
                                // Only the first subkey returned is used; any further version
                                // subkeys are not looked at.
                                string s = sKeys[0];
                                RegPath = System.IO.Path.Combine(RegPath, s);

                                string sInstallationspfad;
                                if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, "InstallPathDataServer", out sInstallationspfad))
                                {

                                    installPathCMData = System.IO.Path.Combine(sInstallationspfad, "IBSDataServer.exe");
                                    FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(installPathCMData);
                                    if (FileVersion != null)
                                    {
                                        sFileVersionCMData = FileVersion.FileVersion;
                                        return true;
                                    }
                                }
                            }
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Finds a configured entry whose installed record's display name contains the text. It
            /// then uses the first subkey of the same registry key to read InstallPathWebServer and
            /// the version of bin\IBS.dll. Returns true only when that version resource was read;
            /// otherwise it keeps scanning the remaining entries.
            /// </summary>
            private bool IsInstalledCMWeb()
            {
                InstalledObject oC;
                for (int i = 0; i < cfg.installablePrograms.Count; i++)
                {
                    InstallableObject oI = cfg.installablePrograms[i];
                    oC = oI.oInstalled;
                    if (oC.sMSDisplayName.IndexOf("CASE-Monitor Web") >= 0)
                    {
                        // We need the correct version of CASE-Monitor in order to determine the version of WebServer
                        string RegPath = @"Software\Talnodor\CASE\CASE-Monitor";
                        string[] sKeys;
                        if (RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out sKeys))
                        {
                            if (sKeys.GetLength(0) < 1) continue;
                            string s = sKeys[0];
                            RegPath = System.IO.Path.Combine(RegPath, s);

                            string sInstallationspfad;
                            if (RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, "InstallPathWebServer", out sInstallationspfad))
                            {
                                installPathCMWeb = System.IO.Path.Combine(sInstallationspfad, "bin\\IBS.dll");

                                FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(installPathCMWeb);
                                if (FileVersion != null)
                                {
                                    sFileVersionCMWeb = FileVersion.FileVersion;
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Finds the installed CorelDraw version and its config folder, first through the plain
        /// registry functions and then through the 64 ones, then checks for the suite's macro
        /// package. isInstalledCorelDraw requires a major version of 12 or higher.
        /// </summary>
        public class CorelDrawInfoClass
        {
            public int corelDrawVersion;
            public bool isInstalledCorelDraw;
            public bool isInstalledCorelMacros;
            public bool canBeInstalledCorelMacros;
            public string[] sCorelVersions;
            public string sCorelMacroVersion;
            public string sCorelInstallPath;
            public string sMacroDir;
            public CorelDrawInfoClass()
            {
                canBeInstalledCorelMacros = false;
                corelDrawVersion = 0;
                isInstalledCorelMacros = false;
                sCorelMacroVersion = "";
                sCorelVersions = null;
                sCorelInstallPath = "";
                sMacroDir = "";
                this.GetCorelDrawInfo();
            }

            private bool GetCorelDrawInfo()
            {
                try
                {
                    // The 64-bit search runs only when the first one returns false. The macro
                    // check is made only after one of the two searches succeeded.
                    if (this.CheckInstalledCorelDraw() || this.CheckInstalledCorelDraw64())
                    {
                        isInstalledCorelDraw = (corelDrawVersion >= 12);
                        isInstalledCorelMacros = this.CheckInstalledCorelMacros();
                    }
                }
                catch (Exception) { }
                return true;
            }

            /// <summary>
            /// Takes the first subkey whose lower-cased name starts with coreldraw. Among its
            /// version subkeys it picks the one with the highest numeric first part, so keys 17.0
            /// and 19.0 give corelDrawVersion 19 and key 19.0. That key's ConfigDir gives both
            /// folders: C:\App\Config yields macro folder C:\App\Draw\GMS, with every occurrence of
            /// Config replaced, and install path C:\App. Returns true only when ConfigDir is
            /// non-empty.
            /// </summary>
            private bool CheckInstalledCorelDraw()
            {
                string RegPath = "Software\\Corel";
                string[] subKeyList;
                string subKey = "";
                bool bResult = false;
                bResult = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out subKeyList);
                if (bResult)
                {
                    bResult = false;
                    int n = subKeyList.GetLength(0);
                    if (n >= 1)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            subKey = subKeyList[i].ToLower();
                            if (subKey.IndexOf("coreldraw") == 0)
                            {
                                bResult = true;
                                break;
                            }
                        }
                    }
                }
                if (!bResult) return false;

                RegPath = System.IO.Path.Combine(RegPath, subKey);

                string subKey2 = "";
                bResult = RegistryFunctions.EnumSubKeys(RegistryFunctions.Regkind.LocalMachine, RegPath, out sCorelVersions);
                if (bResult)
                {
                    int n = sCorelVersions.GetLength(0);
                    if (n >= 1)
                    {
                        int j = 0;
                        for (int i = 0; i < n; i++)
                        {
                            try
                            {
                                string[] v = sCorelVersions[i].Split('.');
                                if (v.Length > 0)
                                {
                                    int k = System.Convert.ToInt32(v[0]);
                                    if (k > j) { j = k; subKey2 = sCorelVersions[i]; }    // the highest version and its key
                                }
                            }
                            catch { }
                            // Rewritten after every key and ending at the highest first part
                            // found. Keys whose first part is not numeric are skipped by the
                            // catch.
                            corelDrawVersion = j;
                        }
                        string newRegPath = System.IO.Path.Combine(RegPath, subKey2);
                        bResult = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, newRegPath, "ConfigDir", out sCorelInstallPath);
                        if (sCorelInstallPath != null && sCorelInstallPath.Length > 0)
                        {
                            sMacroDir = sCorelInstallPath.Replace(@"Config", @"Draw\GMS");
                            sCorelInstallPath = System.IO.Path.GetDirectoryName(sCorelInstallPath);
                        }
                        else
                        {
                            return false; // We need the installation path...
                        }
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Same search through EnumSubKeys64 and GetRegVal64, writing the same fields as
            /// CheckInstalledCorelDraw.
            /// </summary>
            private bool CheckInstalledCorelDraw64()
            {
                string Path64 = "Software\\Corel";
                string[] subKeyList;
                string subKey = "";
                bool bResult = false;
                bResult = RegistryFunctions.EnumSubKeys64(RegistryFunctions.Regkind.LocalMachine, Path64, out subKeyList);
                if (bResult)
                {
                    int n = subKeyList.GetLength(0);
                    if (n >= 1)
                    {
                        bResult = false;
                        for (int i = 0; i < n; i++)
                        {
                            subKey = subKeyList[i].ToLower();
                            if (subKey.IndexOf("coreldraw") == 0)
                            {
                                bResult = true;
                                break;
                            }
                        }
                    }
                }
                if (!bResult) return false;

                Path64 = System.IO.Path.Combine(Path64, subKey);

                string subKey2 = "";
                bResult = RegistryFunctions.EnumSubKeys64(RegistryFunctions.Regkind.LocalMachine, Path64, out sCorelVersions);
                if (bResult)
                {
                    int n = sCorelVersions.GetLength(0);
                    if (n >= 1)
                    {
                        int j = 0;
                        for (int i = 0; i < n; i++)
                        {
                            try
                            {
                                string[] v = sCorelVersions[i].Split('.');
                                if (v.Length > 0)
                                {
                                    int k = System.Convert.ToInt32(v[0]);
                                    if (k > j) { j = k; subKey2 = sCorelVersions[i]; }    // the highest version and its key
                                }
                            }
                            catch { }
                            corelDrawVersion = j;
                        }
                        string newRegPath = System.IO.Path.Combine(Path64, subKey2);
                        bResult = RegistryFunctions.GetRegVal64(RegistryFunctions.Regkind.LocalMachine, newRegPath, "ConfigDir", out sCorelInstallPath);
                        if (sCorelInstallPath != null && sCorelInstallPath.Length > 0)
                        {
                            sMacroDir = sCorelInstallPath.Replace(@"Config", @"Draw\GMS");
                            sCorelInstallPath = System.IO.Path.GetDirectoryName(sCorelInstallPath);
                        }
                        else
                        {
                            return false; // We need the installation path...
                        }
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Builds its own Uninstall list and looks for one fixed display name. The macro file
            /// CASE_Corel.gms must exist in sMacroDir, and the first line of version.txt there
            /// supplies sCorelMacroVersion. Returns true only when that line is non-empty. Because
            /// GetCorelDrawInfo stores the return value, a macro file without a usable version.txt
            /// ends up reported as not installed.
            /// </summary>
            private bool CheckInstalledCorelMacros()
            {
                List<InstalledObject> installedProgramsListMsi = new List<InstalledObject>();
                GetInstalledProgramsListMsi(installedProgramsListMsi);
                foreach (InstalledObject prog in installedProgramsListMsi)
                {
                    if (prog.sMSDisplayName == "CASE Corel")
                    {
                        if (System.IO.File.Exists(System.IO.Path.Combine(this.sMacroDir, "CASE_Corel.gms")))
                        {
                            isInstalledCorelMacros = true;
                            if (System.IO.File.Exists(System.IO.Path.Combine(this.sMacroDir, "version.txt")))
                            {
                                System.IO.StreamReader file = System.IO.File.OpenText(System.IO.Path.Combine(this.sMacroDir, "version.txt"));
                                string line = "";
                                line = file.ReadLine();
                                file.Close();
                                if (!String.IsNullOrEmpty(line))
                                {
                                    sCorelMacroVersion = line;
                                    isInstalledCorelMacros = true;
                                    return true;
                                }
                                else
                                {
                                    sCorelMacroVersion = "0.0.0.0";
                                    isInstalledCorelMacros = false;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the interface DLL's file version from the system folder, turning 1, 2, 3, 4 into
        /// 1.2.3.4. isInstalledCaseBasis depends on whether the configured entry with a fixed GUID
        /// is in actuallyUninstallablePrograms. The finally block decides that even when the
        /// version lookup fails. It relies on UninstallableInfoClass having filled that list first.
        /// </summary>
        public class CaseBasisInfoClass
        {
            public string caseSuiteInterfaceDllVersion = "";
            public string caseBasisPackageVersion = "";
            public bool isInstalledCaseBasis = false;
            public CaseBasisInfoClass()
            {
                GetCaseBasisInfo();
            }

            private void GetCaseBasisInfo()
            {
                try
                {
                    string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                    string pgmPath = System.IO.Path.Combine(folder, "CaseSuiteInterface.Dll");
                    if (System.IO.File.Exists(pgmPath))
                    {
                        FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(pgmPath);
                        string version = FileVersion.FileVersion;
                        if (version == null) caseSuiteInterfaceDllVersion = "";
                        else caseSuiteInterfaceDllVersion = version.Replace(",", ".").Replace(" ", "");
                    }
                    else
                    {
                        caseSuiteInterfaceDllVersion = "";
                    }
                }
                catch (Exception) { caseSuiteInterfaceDllVersion = ""; }
                finally
                {
                    InstallableObject oI = cfg.GetInstallableObjectFromGuid("{E306DDD7-F69A-44D8-BBA1-FB904BDE787A}");
                    isInstalledCaseBasis = actuallyUninstallablePrograms.Contains(oI);
                    if (isInstalledCaseBasis) caseBasisPackageVersion = oI.sPackageVersion;
                    else caseBasisPackageVersion = "";
                }
            }
        }

        /// <summary>
        /// True when the current Windows identity, wrapped in a WindowsPrincipal, is in the
        /// built-in Administrators role.
        /// </summary>
        public class PermissionsInfoClass
        {
	        public bool isAdministrator;

	        public PermissionsInfoClass()
	        {
		        isAdministrator	= this.IsAdministrator();
	        }

	        private bool IsAdministrator()
	        {
		        System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
		        System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
		        return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
	        }
        }

        /// <summary>
        /// Collects processor speed and name, a speed factor from Benchmark, the system drive and
        /// the list of fixed drives, all inside the constructor.
        /// </summary>
        public class SystemInfoClass
        {
            public int processorSpeed;
	        public double powerFactor;
	        /// <summary>
	        /// Private input handed to Benchmark, kept apart from the public powerFactor that
	        /// Benchmark returns.
	        /// </summary>
	        double powerFactor2;
	        public string processorName;
	        public string systemDrive;
    	
	        public List<string> allDriveInfo = new List<string>();

	        /// <summary>
	        /// GetProcessorInfo must run first, because GetSpeedEstimate hands powerFactor2 to
	        /// Benchmark. powerFactor2 is then recomputed with the same formula from
	        /// processorSpeed.
	        /// </summary>
	        public SystemInfoClass ()
	        {
		        this.GetProcessorInfo();
		        this.GetSpeedEstimate();
		        powerFactor2		= Math.Sqrt(3000d/processorSpeed);
		        allDriveInfo		= GetDriveInfo();
	        }

	        private void GetSpeedEstimate()
	        {
		        Benchmark oBench		= new Benchmark(powerFactor2);
		        powerFactor				= oBench.GetPowerFactor();
	        }

	        /// <summary>
	        /// Reads ~MHz for CPU 0, with 3000 as the default. powerFactor2 is sqrt(3000/MHz), so
	        /// 1500 MHz gives about 1.41, 3000 gives 1 and 6000 about 0.71. The processor name
	        /// defaults to an empty string.
	        /// </summary>
	        private void GetProcessorInfo()
	        {
		        string RegPath;
		        string RegVal;
		        string sRegVal;
		        bool blVal;
		        int	n;
		        try
		        {
			        RegPath = @"Hardware\Description\System\CentralProcessor\0";
			        RegVal	= "~MHz";
			        blVal = RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out n);
			        // A missing value falls back to 3000 MHz, which gives a factor of exactly 1.
			        if (blVal) processorSpeed = n; else processorSpeed = 3000;

			        // Just for power intensive applications:
			        powerFactor2	= 3000d/processorSpeed; 
			        powerFactor2	= Math.Sqrt(powerFactor2);
		        }
		        catch (Exception)
		        {
			        // On any error the speed falls back to 3000 and both factors to 1.
			        processorSpeed	= 3000;
			        powerFactor		= 1;
			        powerFactor2	= 1;
		        }
		        try
		        {
			        RegPath			= @"Hardware\Description\System\CentralProcessor\0";
			        RegVal			= "ProcessorNameString";
			        blVal			= RegistryFunctions.GetRegVal(RegistryFunctions.Regkind.LocalMachine, RegPath, RegVal, out sRegVal);
			        if (blVal) processorName = sRegVal; else processorName = "";
		        }
		        catch (Exception)
		        {
			        processorName	= "";
		        }
	        }

	        /// <summary>
	        /// Sets systemDrive to the upper-case root of the system directory, so
	        /// C:\Windows\system32 gives C:\. It then appends each fixed drive root, in upper case,
	        /// to allDriveInfo and returns that same list. Entries are appended to the existing
	        /// list, which the constructor fills once.
	        /// </summary>
	        public List<string> GetDriveInfo()
	        {
		        // Get System Drive
		        systemDrive	= System.IO.Path.GetPathRoot(Environment.SystemDirectory + "/").ToUpper();

		        string[] logicalDrives = System.IO.Directory.GetLogicalDrives();
		        string sDrive;
		        foreach (string sd in logicalDrives)
		        {
			        sDrive = sd.ToUpper();
			        DriveInfo di = new DriveInfo(sDrive);
			        // Only fixed drives are listed; removable, network, optical and other drive
			        // types are left out.
			        if (DriveType.Fixed == di.DriveType) allDriveInfo.Add(sDrive);
		        }
		        return allDriveInfo;
	        }
        }

	    /// <summary>
	    /// Finds which configured programs are installed in a version the configuration knows and
	    /// stores them in the static actuallyUninstallablePrograms. From those it derives the
	    /// package versions present on the machine into actuallyAvailableVersions. The constructor
	    /// runs both steps in order, because the second reads the first's result.
	    /// </summary>
	    public class UninstallableInfoClass
	    {
    	
		    /// <summary>
		    /// Receives a fresh Uninstall list on every GetUninstallablePrograms call, since
		    /// GetInstalledProgramsListMsi clears it first.
		    /// </summary>
		    public List<InstalledObject> installedProgramsListMsi = new List<InstalledObject>();

        // Gets the list of all installed programs by using HKLM/../Uninstall of Windows Registry
        // Integrates installed CASE programs 

        public UninstallableInfoClass()
        {
            this.GetUninstallablePrograms();
            this.GetUninstallableVersions();
        }

	    /// <summary>
	    /// Matches each configured entry that has a GUID against the Uninstall list by exact GUID
	    /// string and attaches the found record as its oInstalled. Common programs are skipped
	    /// unless their internal name starts with CASEBasis. An entry whose new version equals the
	    /// installed display version is added. CASE-Suite entries also set packageVersion, and
	    /// other entries need that package version unless no sibling entry with the same GUID and
	    /// version belongs to it. An entry whose version differs is added only when no sibling with
	    /// the same GUID lists the installed version.
	    /// </summary>
	    public void GetUninstallablePrograms()
	    {
		    actuallyUninstallablePrograms.Clear();
    		
		    GetInstalledProgramsListMsi(installedProgramsListMsi);
    		
		    Dictionary<string,InstalledObject> guidInstalled = new Dictionary<string, InstalledObject>();
    		
		    // The first record per GUID wins, and later duplicates from the Uninstall list are
		    // ignored.
		    foreach (InstalledObject o in installedProgramsListMsi)
			    if (!guidInstalled.ContainsKey(o.sMSGuid)) guidInstalled.Add(o.sMSGuid, o);
    		
		    string packageVersion = "";

		    foreach (InstallableObject oI in CommonInfo.cfg.installablePrograms)
		    {
			    // Entries without a GUID cannot be matched against Uninstall keys and are ignored.
			    if (oI.sGuid == null || oI.sGuid.Length <= 0) continue;
    			
			    if (oI.kindOfFeature == InstallableObject.KindOfFeature.commonProgram && !oI.sInternalName.StartsWith("CASEBasis")) continue;
    			
			    // The dictionary lookup is case-sensitive, so the configured GUID must match the
			    // Uninstall key name letter for letter.
			    if (guidInstalled.ContainsKey(oI.sGuid))
			    {
				    // Entries with a matching GUID keep this installed record even when they are
				    // not added to the list below.
				    oI.oInstalled = guidInstalled[oI.sGuid];
				    // packageVersion comes from the most recent CASE-Suite entry matched so far,
				    // so results depend on CASE-Suite entries coming before the entries they
				    // govern in the configuration list. Example: after a suite entry with package
				    // 2.2 matched, a tool entry with package 2.2 is added. A tool entry with
				    // package 2.1 is then added only if no other entry for the same GUID and
				    // version belongs to 2.2.
				    if (oI.oInstalled.sMSDisplayVersion == oI.sNewPgmVersion)
				    {
					    if (oI.sRegistryName == "CASE-Suite")
					    {
						    packageVersion = oI.sPackageVersion;
						    actuallyUninstallablePrograms.Add(oI);
					    }
					    else
					    {
						    if (oI.sPackageVersion == packageVersion)
						    {
							    actuallyUninstallablePrograms.Add(oI);
						    }
						    else
						    {
							    bool blFound = false;
							    if (packageVersion.Length > 0)
							    {
								    foreach (InstallableObject oJ in CommonInfo.cfg.installablePrograms)
								    {
									    if (oJ.sGuid == null || oJ.sGuid.Length <= 0) continue;
        	    			
									    if (oJ.kindOfFeature == InstallableObject.KindOfFeature.commonProgram) continue;
									    if (oJ.sGuid == oI.sGuid && !ReferenceEquals(oJ, oI))
									    {
										    if (oI.oInstalled.sMSDisplayVersion == oJ.sNewPgmVersion)
										    {
											    if (oJ.sPackageVersion == packageVersion)
											    {
												    blFound		= true; // There is another entry with such a guid and version
												    break;			// in the current package version. Take the other one then.
											    }
										    }
									    }
								    }
							    }
							    if (!blFound)
							    {
								    actuallyUninstallablePrograms.Add(oI);
							    }
						    }
					    }
				    }
				    else
				    {
					    // Example: 1.4 is installed while this entry offers 1.5. If another entry
					    // with the same GUID offers 1.4, that one represents the installation and
					    // this one is skipped. If that sibling is a CASE-Suite entry, its package
					    // version also becomes packageVersion. With no such sibling, this entry is
					    // added as it is.
					    bool blFound2 = false;
					    foreach (InstallableObject oJ in CommonInfo.cfg.installablePrograms)
					    {
						    if (oJ.sGuid == null || oJ.sGuid.Length <= 0) continue;
    				
						    if (oJ.kindOfFeature == InstallableObject.KindOfFeature.commonProgram && !oI.sInternalName.StartsWith("CASEBasis")) continue;
						    if (oJ.sGuid == oI.sGuid && !ReferenceEquals(oJ, oI))
						    {
							    if (oI.oInstalled.sMSDisplayVersion == oJ.sNewPgmVersion)
							    {
								    if (oJ.sRegistryName == "CASE-Suite")
								    {
									    packageVersion	= oJ.sPackageVersion;
								    }
								    blFound2		= true;
								    break;
							    }
						    }
					    }
					    if (!blFound2)
					    {
						    actuallyUninstallablePrograms.Add(oI);
					    }
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// In the first pass, a program's package version is listed once when its GUID is not in
	    /// removeBeforeInstallList and occurs only once among the uninstallable programs. In the
	    /// second pass, for a GUID that occurs several times with none of its package versions
	    /// listed yet, the first unlisted one is added. Entries whose internal name starts with
	    /// CASESuite count only when their package version equals cfg.sPackageVersion. Example:
	    /// A(2.1), then B(2.2) and B'(2.1) sharing one GUID, give 2.1; B's GUID is covered by 2.1,
	    /// so 2.2 is not added.
	    /// </summary>
	    public void GetUninstallableVersions()
	    {
            actuallyAvailableVersions.Clear();

		    foreach (InstallableObject oI in actuallyUninstallablePrograms)
		    {
			    try
			    {
				    // Don't fill into the hands of those who don't own a license
				    if (oI.sInternalName.IndexOf("CASESuite") == 0)
				    {
					    if (oI.sPackageVersion != cfg.sPackageVersion) continue;
				    }
				    if (!actuallyAvailableVersions.Contains(oI.sPackageVersion))
				    {
					    // GUIDs listed in removeBeforeInstallList never contribute a package
					    // version in either pass.
					    if (!cfg.removeBeforeInstallList.ContainsKey(oI.sGuid))
					    {
						    List<InstallableObject> lI = actuallyUninstallablePrograms.FindAll(o => o.sGuid == oI.sGuid);
						    if (lI.Count <= 1)
						    {
							    actuallyAvailableVersions.Add(oI.sPackageVersion);
						    }
					    }
				    }
			    }
			    catch { }
		    }
		    foreach (InstallableObject oI in actuallyUninstallablePrograms)
		    {
			    try
			    {
				    // Don't fill into the hands of those who don't own a license
				    if (oI.sInternalName.IndexOf("CASESuite") == 0)
				    {
					    if (oI.sPackageVersion != cfg.sPackageVersion) continue;
				    }
				    if (!actuallyAvailableVersions.Contains(oI.sPackageVersion))
				    {
					    if (!cfg.removeBeforeInstallList.ContainsKey(oI.sGuid))
					    {
						    // Look for the proper package version...
						    List<InstallableObject> lI = actuallyUninstallablePrograms.FindAll(o => o.sGuid == oI.sGuid);
						    if (lI.Count > 1)
						    {
							    // There is more than one installed program with that guid. Look for more...
							    List<InstallableObject> lJ = lI.FindAll(o => actuallyAvailableVersions.Contains(o.sPackageVersion));
							    if (lJ.Count <= 0)
							    {
								    List<InstallableObject> lK = lI.FindAll(o => !actuallyAvailableVersions.Contains(o.sPackageVersion));
								    if (lK.Count > 0)
								    {
									    actuallyAvailableVersions.Add(lK[0].sPackageVersion);
								    }
							    }
						    }
					    }
				    }
			    }
			    catch { }
		    }
	    }
	    }
	}
}
