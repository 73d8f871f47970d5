/*
 * Runs a Windows Forms installation wizard. The constructor opens a log file and reads the command
 * line into fields and the shared Parameters object. It then reads CSConfig.xml and builds a
 * property sheet of eleven pages. On Load it checks that the config was read, loads an optional
 * banner and prepares the installation according to the installation type. It then collects
 * installed programs, language folders and registry versions. Next it either resumes from
 * reboot.xml at the confirm page or starts at the entry page, stepping through the pages itself in
 * silent mode. Failures are recorded in the shared errorCondition field: AbortProcedure reacts to
 * it, HasToExit turns it into a process exit code, and DoClose ends the program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using _HelperDll;
using _ConfigFile;
using _CommonInfo;

namespace _CSInstallWrapper
{
	public partial class Wrapper : System.Windows.Forms.Form, ILogger
	{
		/// <summary>
		/// Created in the constructor from sConfigFilePath, which CommandLineArgs must have set
		/// first; the pages and Load read it from then on.
		/// </summary>
		public ConfigFileClass cfg;                             // Main configuration
		/// <summary>
		/// Set by CommandLineArgs, either from the -root:/-reboot: value or as the parent of the
		/// wrapper folder.
		/// </summary>
		public string sCaseSuiteFolder;                         // Current CD folder
		/// <summary>
		/// CommandLineArgs may set finishOnHelp. The constructor checks for that before resetting
		/// the field to noError, so from then on help mode is carried only by blShowHelpOnly.
		/// </summary>
		public ErrorCondition errorCondition;
		public FallbackCondition fallbackCondition;
		public bool blShowHelpOnly;
		public bool blSkipBonjour;
		public bool blWaitingBeforeBACstackService;
		/// <summary>
		/// Folder of the executable, with a trailing bin\debug\ or bin\release\ part removed;
		/// CSConfig.xml is looked up here.
		/// </summary>
		public string sWrapperFolder;                           // Case wrapper CD folder
		public bool bDebugging;
		public bool bDebuggingExt;
		public string sComputerUICulture;                       // The UICulture of the computer
		public string sInstallationUICulture;                   // The Language in which the install should be done
		public CommonInfo commonInfo;
		public string sInstalledLanguage;
		public string m_sInstallFolderPrograms;                 // The main destination folder for programs
		public string m_sInstallFolderLibraries;                // The main destination folder for libraries
		public bool bInstallSBALibrary;                         // Install Talnodor Building Application (SBA)
		public string sLibraryPath;
		/// <summary>
		/// Holds "/L1033", "/L1031" or "/L1036"; set for BACstack standalone installs and after a
		/// reboot from the chosen culture.
		/// </summary>
		public string sInstallLanguageCode;                     // Is the language code given as the first command line argument
		public bool licenseAccepted = false;                    // License has to be accepted by the user
		public bool needsDelayedReboot;                         // Set, if a delayed reboot is recommended
		public bool doDelayedReboot;                            // Should the delayed reboot be carried out
		public string sConfigFilePath;


		public CultureInfo m_UICulture;
		public CultureInfo m_SelectedCulture;
		public List<string> LangShortNames = new List<string>();
		public List<string> LangDisplayNames = new List<string>();
		public List<string> LangNativeNames = new List<string>();
		/// <summary>
		/// Starts as "iv", the two-letter name of the invariant culture; after a reboot it becomes
		/// sInstallationUICulture from reboot.xml.
		/// </summary>
		public string sActualCulture = "iv";
		/// <summary>
		/// Replaced by the LicenseLanguage element of reboot.xml when resuming after a reboot.
		/// </summary>
		public string sLicenseCulture = "iv";
		public string sInstallRole = "";
		/// <summary>
		/// HasToExit checks only nErrorsInstall: any value above zero after a successful finish
		/// gives exit code 1.
		/// </summary>
		public int nErrorsInstall = 0;                      // Sum of installation errors
		public int nErrorsUninstall = 0;                    // Sum of uninstallation errors
		public int nWarningsInstall = 0;                    // Sum of installation warnings
		public int nWarningsUninstall = 0;                  // Sun of uninstallation warnings


		/// <summary>
		/// The pages are shown either by instance or by the name string passed to their
		/// constructors, such as "pageEntry".
		/// </summary>
		public PropertySheet ps;
		public PropertyDialogEntry pdEntry;                     // Entry page (static page)
		public PropertyDialogLicense pdLicence;
		public PropertyDialogPath pdPath;
		public PropertyDialogProfile pdProfile;
		public PropertyDialogFeatures pdFeatures;
		public PropertyDialogExtendedOptions pdExtendedOptions;
		public PropertyDialogVersionManagement pdVersionManagement;
		public PropertyDialogConfirm pdConfirm;
		public PropertyDialogUninstall pdUninstall;
		public PropertyDialogInstall pdInstall;
		public PropertyDialogDone pdDone;

		/// <summary>
		/// Set only when the command line holds a -reboot: argument; Load then resumes from
		/// reboot.xml instead of starting at the entry page.
		/// </summary>
		private bool afterReboot;
		/// <summary>
		/// Opened in the constructor; the file is created anew and overwritten on each run.
		/// </summary>
		private StreamWriter lfWriter;
		/// <summary>
		/// Result of ReadConfigFile; if false, Load shows an error and aborts before any other
		/// preparation.
		/// </summary>
		private bool blConfigReadSuccess;

		public string m_sCaption = "Installation of CASE XXX";

		/// <summary>
		/// Native entry point taking a program ID and four int arrays, each marshalled as a pointer
		/// to its first element.
		/// </summary>
		[DllImport("CASESuiteInterface.dll")]
		private static extern int GetResources(int nProgID
												, [MarshalAs(UnmanagedType.LPArray)]
													int[] npPos1
													, [MarshalAs(UnmanagedType.LPArray)]
													int[] npPos2
													, [MarshalAs(UnmanagedType.LPArray)]
													int[] npPos3
													, [MarshalAs(UnmanagedType.LPArray)]
													int[] npPos4);

		/// <summary>
		/// Win32 call that writes the short (8.3) form of a path into shortPath, whose capacity
		/// must be given as shortPathLength.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);

		private Dictionary<string, ToolsShortcut> toolsHashTable = new Dictionary<string, ToolsShortcut>();

		// For the installation of the MSI packages
		public List<InstallableObject> uninstallTasks = new List<InstallableObject>();     // List of packages to uninstall
		/// <summary>
		/// After a reboot it is rebuilt from the programs that reboot.xml marks with an
		/// InstallMode.
		/// </summary>
		public List<InstallableObject> installTasks = new List<InstallableObject>();        // List of packages to install

		public Color talnodorBlue = Color.FromArgb(107, 148, 169);

		private bool _blCleanOfficeRegistry;
		public List<string> actuallyKeptVersions = new List<string>();
		/// <summary>
		/// Filled during Load by GetPackageVersionFromRegistry, after the installed programs have
		/// been read.
		/// </summary>
		public List<string> packageVersionsFromRegistry = new List<string>();

		/// <summary>
		/// Returns the form itself, so each page constructor and the property sheet get the same
		/// instance.
		/// </summary>
		public Wrapper wrapper
		{
			get
			{
				return this;
			}
		}

		private System.ComponentModel.IContainer components;


		// Now comes the code for the C# version
		public Wrapper()
		{
			// Registered before anything else runs, so Helper routines called during startup
			// already log through this form.
			Helper.Logger = this;
			// Runs before InitializeComponent, so the copied satellite resource files are in place
			// before the form's components are created.
			this.Prepare4thLanguages();
			this.InitializeComponent();
			
			// Example: under a roaming profile this becomes
			// <AppData>\Talnodor\CSWrapper\InstallLog.txt; the folder is created if it is missing.
			string sLogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Talnodor\CSWrapper\InstallLog.txt");
			if (!Directory.Exists(Path.GetDirectoryName(sLogFile)))
            {
				Directory.CreateDirectory(Path.GetDirectoryName(sLogFile));
            }
			lfWriter = new StreamWriter(sLogFile);
			// OpenLog must follow the creation of lfWriter, because Log writes through it.
			OpenLog();
			Log("Start of installation");

			bDebuggingExt = false;
			bDebugging = false;
			// Must run before ReadConfigFile, because it sets sConfigFilePath, the setup folders
			// and Parameters.
			CommandLineArgs();
			if (errorCondition == ErrorCondition.finishOnHelp)
			{
				this.Visible = false;
				blShowHelpOnly = true;
			}

			cfg = new ConfigFileClass(bDebugging);
			blConfigReadSuccess = cfg.ReadConfigFile(sConfigFilePath);
			if (blConfigReadSuccess)
            {
				// A BACstack standalone install always runs in en-US with the English language
				// code, whatever the computer's culture is.
				if (cfg.installationType == ConfigFileClass.InstallationType.standalone && cfg.standaloneType == ConfigFileClass.StandaloneType.stdBacStack)
                {
					Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");
					sInstallLanguageCode = "/L1033";
				}
			}

			// Property pages for the installation dialogue
			ps = new PropertySheet(wrapper);
			// The name strings given here are the keys that ShowPage("pageEntry") and similar
			// calls use.
			pdEntry = new PropertyDialogEntry("pageEntry", wrapper);
			pdLicence = new PropertyDialogLicense("pageLicense", wrapper);
			pdPath = new PropertyDialogPath("pagePath", wrapper);
			pdProfile = new PropertyDialogProfile("pageProfile", wrapper);
			pdFeatures = new PropertyDialogFeatures("pageFeatures", wrapper);
			pdExtendedOptions = new PropertyDialogExtendedOptions("pageExtendedOptions", wrapper);
			pdVersionManagement = new PropertyDialogVersionManagement("pageVersionManagement", wrapper);
			pdConfirm = new PropertyDialogConfirm("pageConfirm", wrapper);
			pdUninstall = new PropertyDialogUninstall("pageUninstall", wrapper);
			pdInstall = new PropertyDialogInstall("pageInstall", wrapper);
			pdDone = new PropertyDialogDone("pageDone", wrapper);

			// Reset after the help check on purpose; later steps set their own conditions on this
			// clean state.
			errorCondition = ErrorCondition.noError;
			fallbackCondition = FallbackCondition.noFallback;
			sComputerUICulture = CultureInfo.CurrentUICulture.ToString();

			ps.AddPage(pdEntry);
			ps.AddPage(pdLicence);
			ps.AddPage(pdPath);
			ps.AddPage(pdProfile);
			ps.AddPage(pdFeatures);
			ps.AddPage(pdExtendedOptions);
			ps.AddPage(pdVersionManagement);
			ps.AddPage(pdConfirm);
			ps.AddPage(pdUninstall);
			ps.AddPage(pdInstall);
			ps.AddPage(pdDone);

			// Texts first follow the computer's UI culture; after a reboot Load switches them to
			// the stored installation culture.
			SetAllTextsToSelectedLanguage(sComputerUICulture);

			// In silent mode the form stays hidden, and Load steps through the pages with
			// GoThroughPages.
			if (Parameters.Silent)
			{
				this.Visible = false;
			}
		}

		/// <summary>
		/// Prepare currently used language if this is a 4th one.
		/// This is needed because WinForms would ignore such languages and change to some
		/// similar ones (e.g. ru --> ro, vi --> kk).
		/// </summary>
		private void Prepare4thLanguages()
        {
			// The outer catch covers a missing translations folder, since GetDirectories throws
			// when the folder does not exist; in that case nothing is copied.
			try
			{
				string sTempPath = Path.GetTempPath();

				// Copy 4th language files from translations so that WinForme cann start in this language
				string s4thLanguages = Path.Combine(sTempPath, @"national translations\CASE-Suite 4.1\_translations");
				// Each subfolder is named after a culture, such as vi-vn, and may hold a
				// translated resource assembly.
				foreach (string subDir in Directory.GetDirectories(s4thLanguages))
				{
					try
					{
						string s4thLanguage = subDir.ToLower();
						// subDir is e.g. <temp>\national translations\CASE-Suite 4.1\_translations\vi-vn

						// Prepare folder fur copying
						string sLanguage = Path.GetFileName(s4thLanguage);
						// Find file for copying
						string sSourcePath = Path.Combine(s4thLanguages, s4thLanguage);
						sSourcePath = Path.Combine(sSourcePath, @"csinstallwrapper\csinstallwrapper.resources.dll");
						if (File.Exists(sSourcePath))
                        {
							// Find destination folder
							string sDestPath = Path.Combine(sTempPath, Path.Combine(@"CS-Wrapper", sLanguage));
							sDestPath = Path.Combine(sDestPath, @"csinstallwrapper.resources.dll");
							if (!Directory.Exists(Path.GetDirectoryName(sDestPath)))
							{
								Directory.CreateDirectory(Path.GetDirectoryName(sDestPath));
							}
							// Copy the file
							File.Copy(sSourcePath, sDestPath, true);
                        }
                    }
					catch (Exception ex)
                    {
						// The inner catch lets a failure in one language folder leave the others
						// to be copied.
						DebugTrace(ex.Message);
                    }
                }
            }
			catch (Exception ex)
            {
				DebugTrace(ex.Message);
            }
        }

		private void Wrapper_Load(object sender, System.EventArgs e)
		{
			// Without a valid config nothing else can run: abortImmediately makes AbortProcedure
			// call DoClose, and HasToExit sets exit code 1.
			if (!blConfigReadSuccess)
			{
				Helper.Show(WrapperTexts.IDS_ERROR_IN_CONFIGFILE, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				errorCondition = ErrorCondition.abortImmediately;
				AbortProcedure();
				return;
			}
			Log("Version " + cfg.sVersionName);
			Log("Verbose mode: " + cfg.verboseMode.ToString());

			// Example: config path d:\cd\wrapper\CSConfig.xml and banner banner.png give
			// d:\cd\wrapper\data\banner.png.
			string sBannerPath = "";
			if (!string.IsNullOrEmpty(cfg.sBanner))
			{
				try
				{
					// banner.png
					sBannerPath = Path.GetDirectoryName(sConfigFilePath);
					sBannerPath = Path.Combine(sBannerPath, @"data");
					sBannerPath = Path.Combine(sBannerPath, cfg.sBanner);
					pdEntry.panelDialogs.BackgroundImageLayout = ImageLayout.Stretch;
					// The image is loaded twice, once for each page. A load failure only shows a
					// message, and installation continues without the banner.
					pdEntry.panelDialogs.BackgroundImage = Image.FromFile(sBannerPath);
					pdDone.panelDialogs.BackgroundImageLayout = ImageLayout.Stretch;
					pdDone.panelDialogs.BackgroundImage = Image.FromFile(sBannerPath);
				}
				catch (Exception ex)
				{
					Helper.Show("Error loading banner: " + sBannerPath + "; " + ex.Message);
				}
			}

			commonInfo = new CommonInfo(cfg);
			// Setting launchCondition does not leave Load; the rest of the preparation still runs.
			if (commonInfo.IsCanceled)
			{
				errorCondition = ErrorCondition.launchCondition;
			}
			// Any installation type other than standalone or programs is treated as a patch
			// installation.
			if (cfg.installationType == ConfigFileClass.InstallationType.standalone)
			{
				if (!PrepareStandAloneInstallation())
				{
					errorCondition = ErrorCondition.launchCondition;
				}
			}
			else if (cfg.installationType == ConfigFileClass.InstallationType.programs)
			{
				PrepareSuiteInstallation();
			}
			else
			{
				PrepareSuitePatchInstallation();
			}

			// From here on, debugging is decided by the config file alone.
			bDebugging = false;
			if (cfg.showDebugInfo)
			{
				bDebugging = true;
			}

			// The registry consistency check is skipped only for the BACstack standalone install.
			if (!(cfg.installationType == ConfigFileClass.InstallationType.standalone && cfg.standaloneType == ConfigFileClass.StandaloneType.stdBacStack))
			{
				CheckRegistryConsistency();
			}


			commonInfo.GetInstalledCSPrograms(blSkipBonjour);

			GetLanguageSubDirs();

			GetPackageVersionFromRegistry();

			// In help mode Load stops here, after the data has been gathered but before any page
			// is shown.
			if (blShowHelpOnly)
			{
				return;
			}

			if (this.afterReboot)
			{
				try
				{
					// A resumed installation treats the license as accepted, since it was accepted
					// before the reboot.
					licenseAccepted = true;
					XmlDocument rebootDoc = new XmlDocument();
					string fullPath = Path.Combine(System.IO.Path.GetTempPath(), "reboot.xml");
					rebootDoc.Load(@fullPath);
					// All selections are cleared first, so that only programs given an InstallMode
					// in reboot.xml end up selected.
					cfg.installablePrograms.ForEach(delegate(InstallableObject o) { o.isSelected = false; });
					ReadRebootFile(rebootDoc);
					sActualCulture = sInstallationUICulture;
					// Throws if reboot.xml gave no valid culture name; the catch below then shows
					// the entry page with launchCondition set.
					CultureInfo locCulture = new CultureInfo(sInstallationUICulture);
					Thread.CurrentThread.CurrentUICulture = locCulture;
					// A specific culture such as fr-FR is reduced to its neutral parent fr, and
					// that LCID is compared with the German and French constants; any other
					// language gives /L1033.
					int nCLCID = (locCulture.IsNeutralCulture ? locCulture : locCulture.Parent).LCID;
					sInstallLanguageCode = nCLCID == WrapperConstants.CLCID_GERMAN ? "/L1031" : nCLCID == WrapperConstants.CLCID_FRENCH ? "/L1036" : "/L1033";
					SetAllTextsToSelectedLanguage(sInstallationUICulture);
					installTasks = cfg.installablePrograms.FindAll(delegate(InstallableObject o) { return o.isSelected; });
					// Resumes directly at the confirm page, with the selections from reboot.xml as
					// the install tasks.
					ps.ShowPage(pdConfirm);
				}
				catch (Exception ex)
				{
					// The message text holds a placeholder that is filled with the exception
					// message.
					string s = WrapperTexts.IDS_ERROR_IN_REBOOTFILE;
					Helper.Show(string.Format(s, ex.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
					errorCondition = ErrorCondition.launchCondition;
					ps.ShowPage("pageEntry");
				}
			}
			else
			{
				ps.ShowPage("pageEntry");
				if (Parameters.Silent)
				{ 
					ps.GoThroughPages();
				}
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled only into DEBUG
		/// builds.
		/// </summary>
		[Conditional("DEBUG")]
		private void CheckDebugMode()
		{
			bDebugging = true;
		}

		// and read the command line arguments
		private void CommandLineArgs()
		{
			// args[0] is the executable path, so parsing starts at index 1.
			string[] args = Environment.GetCommandLineArgs();
			bool isRoot = false;
			if (args.Length >= 2)
			{
				for (int i = 1; i < args.Length; i++)
				{
					string sPar = args[i];
					// Slash switches are compared in lower case, but the dash forms below are
					// compared exactly, so their case matters.
					if (sPar.ToLower() == "/skipbonjour")
					{
						Log("Bonjour installation is skipped by user.");
						blSkipBonjour = true;
					}
					else if (sPar.ToLower() == "/bacnetservicetimeout")
					{
						Log("Timeout before BACstack Service Installation is switched on by user.");
						blWaitingBeforeBACstackService = true;
					}
					else if (sPar.ToLower() == "/help")
					{
						// /help implies silent mode and stops parsing any further arguments.
						Parameters.Silent = true;
						blShowHelpOnly = true;
						errorCondition = ErrorCondition.finishOnHelp;
						break;
					}
					else if (sPar.ToLower() == "/s")
					{
						Parameters.Silent = true;
						// A lone /s with no other argument is treated like /help.
						if (args.Length == 2)
						{
							blShowHelpOnly = true;
							errorCondition = ErrorCondition.finishOnHelp;
							break;
						}
						else
						{
							// Leave for another parameter
						}
					}
					else
					{
						// Example: "/softdir=C:\x" splits at '=' into "/softdir" and "C:\x".
						// "-root:D:\cd" splits at the first ':' and keeps the colon, giving
						// "-root:" and "D:\cd". With neither character, IndexOf is -1, so sLeft is
						// empty, no branch matches, and the argument is ignored.
						string sLeft;
						string sRight;
						int nPos = sPar.IndexOf('=');
						if (nPos >= 0)
						{
							sLeft = sPar.Substring(0, nPos);
							sRight = sPar.Substring(nPos + 1);
						}
						else
						{
							nPos = sPar.IndexOf(':');
							sLeft = sPar.Substring(0, nPos + 1);
							sRight = sPar.Substring(nPos + 1);
						}
						// Because of the '=' split, /sourcelib, /lang and the other slash options
						// only match in the form "/name=value".
						if (sLeft.ToLower() == "/sourcelib")
						{
							char[] charsToTrim = { '"' };
							if (sRight != null && sRight.Length > 0)
							{
								Parameters.LibrarySource = sRight.Trim(charsToTrim);
							}
						}
						else if (sLeft.ToLower() == "/showdir")
						{
							if (sRight != null && sRight.Length > 0)
							{
								if (sRight.ToLower() == "true")
								{
									Parameters.ShowFolderSelection = true;
								}
							}
						}
						else if (sLeft.ToLower() == "/softdir")
						{
							if (sRight != null && sRight.Length > 0)
							{
								Parameters.DestinationRootFolder = sRight;
							}
						}
						else if (sLeft.ToLower() == "/libdir")
						{
							if (sRight != null && sRight.Length > 0)
							{
								Parameters.LibraryDestinationRootFolder = sRight;
							}
						}
						else if (sLeft.ToLower() == "/installlib")
						{
							if (sRight.ToLower() == "false")
							{
								Parameters.InstallLibraries = false;
							}
						}
						else if (sLeft.ToLower() == "/showsummary")
						{
							if (sRight.ToLower() == "false")
							{
								Parameters.ShowSummary = false;
							}
						}
						else if (sLeft.ToLower() == "/showprogress")
						{
							if (sRight.ToLower() == "false")
							{
								Parameters.ShowProgress = false;
							}
						}
						else if (sLeft.ToLower() == "/eula")
						{
							if (sRight.ToLower() == "agree")
							{
								Parameters.ShowLicenseAgreement = false;
							}
						}
						else if (sLeft.ToLower() == "/runconflict")
						{
							Parameters.SetRunConflict(sRight);
						}
						else if (sLeft.ToLower() == "/profile")
						{
							Parameters.SetProfile(sRight);
						}
						else if (sLeft == "-root:" || sLeft == "-reboot:")
						{
							if (sLeft == "-reboot:")
							{
								this.afterReboot = true;
							}
							sConfigFilePath = Application.ExecutablePath.ToLower();
							// Get programs folder
							string sExe = Path.GetFileName(sConfigFilePath);
							// Example: d:\cd\wrapper\cswrapper.exe gives the folder
							// d:\cd\wrapper\, with a trailing backslash.
							sWrapperFolder = sConfigFilePath.Replace(sExe, "");
							sWrapperFolder = sWrapperFolder.Replace(@"bin\debug\", "");
							sWrapperFolder = sWrapperFolder.Replace(@"bin\release\", "");
							if (sRight.StartsWith("\""))                 // The root folder for the programs
							{
								sRight = sRight.Substring(1);
							}
							if (sRight.EndsWith("\""))
							{
								sRight = sRight.Substring(0, sRight.Length - 1);
							}
							// A bare drive such as "D:" becomes "D:\" so that it names the drive
							// root.
							if (sRight.Length == 2 && sRight[1] == ':')
							{
								sRight = sRight + @"\";
							}
							sCaseSuiteFolder = sRight;
							sCaseSuiteFolder = sCaseSuiteFolder.Replace(@"\.\", @"\");
							// For "D:\cd" this gives "D:\"; for a drive root, GetDirectoryName
							// returns null.
							sLibraryPath = Path.GetDirectoryName(sCaseSuiteFolder);
							// And the configuration file
							sConfigFilePath = Path.Combine(sWrapperFolder, "CSConfig.xml");
							isRoot = true;
							continue;
						}
						else if (sLeft == "-LibraryRootFolder:")
						{
							try
							{
								if (sRight != null && sRight.Length > 0)
								{
									Parameters.LibraryDestinationRootFolder = sRight;
								}
							}
							catch { }
							continue;
						}
						else if (sLeft == "-LibraryZipFile:")
						{
							try
							{
								if (sRight != null && sRight.Length > 0)
								{
									Parameters.LibraryZipFile = sRight;
								}
							}
							catch { }
							continue;
						}
						else if (sLeft == "-LibraryByLanguage:")
						{
							try
							{
								// Only yes, y or ja (in any case) switch this on; any other value
								// leaves the default.
								if (sRight.ToLower() == "yes" || sRight.ToLower() == "y" || sRight.ToLower() == "ja")
								{
									Parameters.LibraryByLanguage = true;
								}
							}
							catch { }
							continue;
						}
						else if (sLeft == "-Silent:")
						{
							if (sRight != null && (sRight.ToLower() == "yes" || sRight.ToLower() == "y" || sRight.ToLower() == "ja"))
							{
								Parameters.Silent = true;
							}
							continue;
						}
						else if (sLeft == "-ShowErrors:")
						{
							if (sRight != null && (sRight.ToLower() == "no" || sRight.ToLower() == "n" || sRight.ToLower() == "nein"))
							{
								Parameters.ShowErrors = false;
							}
							continue;
						}
						else if (sLeft == "-ShowLicenseAgreement:")
						{
							if (sRight != null && (sRight.ToLower() == "no" || sRight.ToLower() == "n" || sRight.ToLower() == "nein"))
							{
								Parameters.ShowLicenseAgreement = false;
							}
							continue;
						}
						else if (sLeft == "-Language:" || sLeft == "/lang")
						{
							if (sRight != null && sRight.Length > 0)
							{
								// "system" stands for the two-letter language of the installed OS
								// UI culture.
								if (sRight.ToLower() == "system")
								{
									sRight = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
								}
								try
								{
									// A specific culture is replaced by its neutral parent, so
									// de-CH is stored as de. An unknown name throws, and
									// Parameters.Language stays unchanged.
									CultureInfo ci = new CultureInfo(sRight);
									if (!ci.IsNeutralCulture)
									{
										ci = ci.Parent;
									}
									Parameters.Language = ci.Name;
								}
								catch { }
							}
							continue;
						}
						else if (sLeft == "-DestinationRootFolder:")
						{
							// The destination root folder
							if (sRight != null && sRight.Length > 0)
							{
								Parameters.DestinationRootFolder = sRight;
							}
							continue;
						}
						else if (sLeft == "-LicenseCheck:")
						{
							// Switch off the license check
							if (sRight != null)
							{
								if (sRight.ToLower() == "no" || sRight.ToLower() == "n" || sRight.ToLower() == "nein")
								{
									Parameters.DoLicenseCheck = false;
								}
							}
							continue;
						}
					}
				}
			}
			// Without -root: the folders come from the executable's location. Example:
			// d:\cd\wrapper\cswrapper.exe gives wrapper folder d:\cd\wrapper, suite folder d:\cd,
			// library path d:\ and config d:\cd\wrapper\CSConfig.xml.
			if (args.Length <= 1 || !isRoot)
			{
				// Command line starting from command file (executable)
				sConfigFilePath = Application.ExecutablePath.ToLower();
				// Get programs folder
				string sExe = Path.GetFileName(sConfigFilePath);
				sWrapperFolder = sConfigFilePath.Replace(sExe, "");
				sWrapperFolder = sWrapperFolder.Replace(@"bin\debug\", "");
				// Unlike the -root: branch, this removes the whole wrapper\bin\release\ part,
				// which takes a release build back to the project's parent folder.
				sWrapperFolder = sWrapperFolder.Replace(@"wrapper\bin\release\", "");
				if (sWrapperFolder.EndsWith(@"\"))
				{
					sWrapperFolder = sWrapperFolder.Substring(0, sWrapperFolder.Length - 1);
				}
				int nPos = sWrapperFolder.LastIndexOf(@"\");
				sCaseSuiteFolder = sWrapperFolder.Substring(0, nPos);
				sCaseSuiteFolder = sCaseSuiteFolder.Replace(@"\.\", @"\");
				sLibraryPath = Path.GetDirectoryName(sCaseSuiteFolder);
				// And the configuration file
				sConfigFilePath = Path.Combine(sWrapperFolder, "CSConfig.xml");
				isRoot = true;
			}
			// Help mode asks the application to exit and skips the command line check below.
			if (blShowHelpOnly)
			{
				Application.Exit();
				return;
			}
			if (!isRoot)
			{
				Helper.Show(WrapperTexts.IDS_WRONG_COMMAND_LINE);
			}

		}

		/// <summary>
		/// Rebuilds the selections from reboot.xml and always returns true; malformed XML or
		/// missing nodes throw to the catch in Load. Within each Program element, Name must come
		/// before InstallLanguage and InstallMode, because those are applied to the object that
		/// Name looked up. Elements for unknown program names are ignored.
		/// </summary>
		private bool ReadRebootFile(XmlDocument rebootDoc)
		{
			// Reading the reboot.xml to get the data for the next installation round
			XmlElement docRoot = rebootDoc.DocumentElement;
			string nameRoot = docRoot.Name;
			// The absolute path "/" plus the root name selects the document element itself.
			XmlNode rootNode = docRoot.SelectSingleNode(@"/" + nameRoot);
			int n = rootNode.ChildNodes.Count;
			InstallableObject ins = null;
			for (int j = 0; j < n; j++)
			{
				XmlNode xmlPar = rootNode.ChildNodes[j];
				string nameChild = xmlPar.Name;
				switch (nameChild)
				{
					case "InstallFolder":
						this.m_sInstallFolderPrograms = xmlPar.InnerText;
						break;
					case "InstallLanguage":
						this.sInstallationUICulture = xmlPar.InnerText;
						break;
					case "LicenseLanguage":
						this.sLicenseCulture = xmlPar.InnerText;
						break;
					case "Program":
						ins = null;
						for (int k = 0; k < xmlPar.ChildNodes.Count; k++)
						{
							XmlNode pPar = xmlPar.ChildNodes[k];
							string pName = pPar.Name;
							switch (pName)
							{
								case "Name":
									ins = cfg.GetInstallableObjectFromInternalName(pPar.InnerText);
									break;
								case "InstallLanguage":
									if (ins != null)
									{
										ins.sInstallLanguage = pPar.InnerText;
									}
									break;
								case "InstallMode":
									if (ins != null)
									{
										// A recognised program with any InstallMode becomes
										// selected, even if the mode is not one of the four cases;
										// in that case its current mode is kept.
										ins.isSelected = true;
										switch (pPar.InnerText)
										{
											// "#installed" is resumed as "#keep", so a program
											// that was already present is not installed again.
											case "#installed":
												ins.isAlreadyInstalled = true;
												ins.sInstallMode = "#keep";
												break;
											case "#new":
												ins.isAlreadyInstalled = false;
												ins.sInstallMode = "#new";
												break;
											case "#keep":
												ins.isAlreadyInstalled = true;
												ins.sInstallMode = "#keep";
												break;
											case "#repair":
												ins.isAlreadyInstalled = true;
												ins.sInstallMode = "#repair";
												break;
											default:
												break;
										}
									}
									break;
								default:
									break;
							}

						}
						break;
					default:
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets Environment.ExitCode from errorCondition and reports whether the program should
		/// end. For finishSuccess, install errors win over fallbacks: zero errors with
		/// fallbackOnInstallFolder gives 3, while one or more errors gives 1. Conditions that are
		/// not listed, such as noError, return false and leave the exit code unchanged.
		/// </summary>
		public bool HasToExit()
		{
			if (this.errorCondition == ErrorCondition.finishOnHelp)
			{
				System.Environment.ExitCode = 0;
				return true;
			}
			if (this.errorCondition == ErrorCondition.finishSuccess)
			{
				if (this.nErrorsInstall > 0)
				{
					System.Environment.ExitCode = 1;
				}
				else if (this.fallbackCondition == FallbackCondition.fallbackOnInstallFolder)
				{
					System.Environment.ExitCode = 3;
				}
				else if (this.fallbackCondition == FallbackCondition.fallbackOnLibraryFolder)
				{
					System.Environment.ExitCode = 4;
				}
				else
				{
					System.Environment.ExitCode = 0;
				}
				return true;
			}
			if (this.errorCondition == ErrorCondition.launchCondition)
			{
				System.Environment.ExitCode = 40;
				return true;
			}
			if (this.errorCondition == ErrorCondition.abortImmediately)
			{
				System.Environment.ExitCode = 1;
				return true;
			}
			if (this.errorCondition == ErrorCondition.userBeforeInstall)
			{
				System.Environment.ExitCode = 98;
				return true;
			}
			if (this.errorCondition == ErrorCondition.changeCD)
			{
				System.Environment.ExitCode = 97;
				return true;
			}
			if (this.errorCondition == ErrorCondition.cannotStopCSProcesses)
			{
				System.Environment.ExitCode = 2;
				return true;
			}
			if (this.errorCondition == ErrorCondition.cannotFallbackLibraryDestinationFolder)
			{
				System.Environment.ExitCode = 51;
				return true;
			}
			if (this.errorCondition == ErrorCondition.cannotFallbackProgramsDestinationFolder)
			{
				System.Environment.ExitCode = 50;
				return true;
			}
			if (this.errorCondition == ErrorCondition.cannotImportLibraries)
			{
				System.Environment.ExitCode = 5;
				return true;
			}
			return false;
		}

		#region Abort procedures

		/// <summary>
		/// Acts on errorCondition and returns true when the caller should stop. For
		/// userBeforeInstall, answering Yes closes through DoClose while the condition still gives
		/// exit code 98. The field is reset to noError afterwards, and false is returned. For
		/// userDuringInstall and userDuringUninstall, Yes returns true without closing and keeps
		/// the condition.
		/// </summary>
		public bool AbortProcedure()
		{
			switch (errorCondition)
			{
				case ErrorCondition.abortImmediately:
					Log("Severe error; installation aborted");
					DoClose();
					break;
				case ErrorCondition.launchCondition:
					Log("Launch condition not met or error in config file; installation aborted");
					// Both navigation buttons are disabled, so the done page is the last one the
					// user can reach.
					ps.buttonBack.Enabled = false;
					ps.buttonNext.Enabled = false;
					ps.ShowPage(pdDone);
					return true;
				case ErrorCondition.userBeforeInstall:
					if (Parameters.Silent)
					{
						Log("Aborted by user before installing");
						DoClose();
						return true;
					}
					if (DialogResult.Yes == Helper.Show(WrapperTexts.IDS_ASK_CANCEL_INSTALLATION, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						// terminate installation
						Log("Aborted by user before installing");
						DoClose();
					}
					errorCondition = ErrorCondition.noError;
					break;
				case ErrorCondition.userDuringInstall:
					if (Parameters.Silent)
					{
						Log("Aborted by user during installation");
						DoClose();
						return true;
					}
					if (DialogResult.Yes == Helper.Show(WrapperTexts.IDS_ASK_CANCEL_INSTALLATION, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						// terminate installation
						Log("Aborted by user during installation");
						return true;
					}
					errorCondition = ErrorCondition.noError;
					return false;
				case ErrorCondition.userDuringUninstall:
					if (Parameters.Silent)
					{
						Log("Aborted by user during uninstallation");
						DoClose();
						return true;
					}
					if (DialogResult.Yes == Helper.Show(WrapperTexts.IDS_ASK_CANCEL_INSTALLATION, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						// terminate installation
						Log("Aborted by user during uninstallation");
						return true;
					}
					errorCondition = ErrorCondition.noError;
					return false;
				case ErrorCondition.changeCD:
					if (Parameters.Silent)
					{
						Log("Aborted by need to change CD");
						DoClose();
						return true;
					}
					if (DialogResult.Yes == Helper.Show(WrapperTexts.IDS_ASK_CANCEL_INSTALLATION, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						// terminate installation
						Log("Aborted by user when asked to change CD");
						DoClose();
						return true;
					}
					errorCondition = ErrorCondition.noError;
					return false;
				case ErrorCondition.cannotStopCSProcesses:
					// The three remaining conditions close at once; HasToExit maps them to exit
					// codes 2, 51 and 50.
					DoClose();
					return true;
				case ErrorCondition.cannotFallbackLibraryDestinationFolder:
					DoClose();
					return true;
				case ErrorCondition.cannotFallbackProgramsDestinationFolder:
					DoClose();
					return true;
			}
			return false;
		}

		/// <summary>
		/// Closes only when HasToExit accepts the current condition, so the exit code is always set
		/// before the form closes.
		/// </summary>
		public void DoClose()
		{
			try
			{
				if (HasToExit())
				{
					Close();                                        // Mono's Application.Exit raises no FormClosed (the log stays open)
					Application.Exit();
				}
			}
			catch (Exception ex)
			{
				// Any failure while closing is shown to the user instead of being thrown to the
				// caller.
				Helper.Show("Cannot close the Application: " + ex.Message);
			}
		}
		#endregion
	}
}
