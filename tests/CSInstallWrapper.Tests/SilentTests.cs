/*
 * Tests runs without user input: the silent switch, launch conditions, broken configs, standalone
 * CDs and patches. Each test checks the exit code, the install log in the application-data folder,
 * and the files and registry values left behind. Text and DoneText read the wizard's resource
 * strings and the Done label by reflection, so the asserts follow the language in use. Silent
 * starts a run, keeps its exit code and closes the wizard, for runs where the Wrapper itself is
 * not inspected. Two tests drive the interactive wizard and set Parameters.Silent midway, so
 * questions get answered and messages are logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Microsoft.Win32;

using _HelperDll;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class SilentTests
	{
		/// <summary>
		/// The test root's programs folder, where the packages put their files.
		/// </summary>
		private static string Programs = Path.Combine(TestCD.Root, "programs");

		// The wizard's own text, in the language it shows now
		private static string Text(string sId)
		{
			// Each text is a non-public static property of WrapperTexts. An unknown id makes
			// GetProperty return null, and the test then fails on GetValue.
			return (string)typeof(Wrapper).Assembly.GetType("_CSInstallWrapper.WrapperTexts").GetProperty(sId, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		// What the Done page says, also after the wizard has closed (and so emptied) its window
		private static string DoneText(Wrapper w)
		{
			// labelSuccess is a private field of PropertyDialogDone, so it is read by reflection.
			return ((Label)typeof(PropertyDialogDone).GetField("labelSuccess", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w.pdDone)).Text;
		}

		internal static string Log()
		{
			// The whole log is read each time, and the asserts search it with Contains.
			return File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Talnodor\CSWrapper\InstallLog.txt"));
		}

		private static void Package(string sName, string sVersion)
		{
			// Records an installed 5.3 package with the given name and version, for the standalone
			// and patch checks to find.
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\_CASE-Package\5.3", "Name", sName);
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\_CASE-Package\5.3", "Version", sVersion);
		}

		// Started silently: the run is over when Start returns; its exit code
		private static int Silent(params string[] args)
		{
			Wrapper w = TestCD.Start(args);
			// The exit code is taken before Close, so the value belongs to this run.
			int nExitCode = Environment.ExitCode;
			TestCD.Close(w);
			return nExitCode;
		}

		[Fact]
		public void SilentInstallOfAProfileInstallsItsProgramsAndEndsWithZero()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard"));
			try
			{
				Assert.Equal(Wrapper.ErrorCondition.finishSuccess, w.errorCondition);
				Assert.Equal(0, Environment.ExitCode);
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Suite/CASESuite.exe")));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC/CASE_HWC.exe")));
				Assert.False(Directory.Exists(Path.Combine(TestCD.Root, "programs/CASE-Docu")));       // not in the profile
				Assert.Equal("5.3.0.1", Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\_CASE-Package\5.3", "Version", null));
				Assert.Equal("{6a1f0e55-5353-4c0d-8c35-ca5e53000001}", Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\CASE-Suite\5.3", "ProductCode", null));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "libraries/Components/example-library.txt")));   // library import
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void SilentRunEndsWithAnErrorWhereAPageWouldWait()
		{
			TestCD.New();
			// Without /eula=agree the run stops on the licence page with 98. Custom with no
			// feature checked stops on the features page, also with 98.
			Assert.Equal(98, Silent(TestCD.Folders("-Silent:yes")));                  // licence not agreed
			Assert.Contains("Silent installation stopped on pageLicense", Log());
			Assert.Equal(98, Silent(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Custom")));   // no feature checked
			Assert.Contains("Silent installation stopped on pageFeatures", Log());
			// The config file is a file, so no folder can be created below it.
			string sNoFolder = Path.Combine(TestCD.Folder, "wrapper/CSConfig.xml/x");   // cannot be created
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE", "LibraryPath", sNoFolder);
			// With only the library path unusable the run ends with 51. With the program path
			// unusable too it ends with 50, so the program folder is checked first.
			Assert.Equal(51, Silent("-Silent:yes", "/eula=agree", "-DestinationRootFolder:" + Programs));
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE", "InstallPath", sNoFolder);
			Assert.Equal(50, Silent("-Silent:yes", "/eula=agree"));
			Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Suite")));
		}

		[Fact]
		public void RunConflictThatNamesNoChoiceEndsTheRunWhileAWatchedProgramRuns()
		{
			TestCD.New();
			string sProgram = Path.Combine(TestCD.Root, "msaccess");                 // the Path page watches MS Access in every config
			// A copy of /bin/sleep is saved under the watched name and started for 60 seconds.
			File.Copy("/bin/sleep", sProgram, true);
			Process p = Process.Start(sProgram, "60");
			// The watchdog kills the process after 20 seconds, so the test can never wait longer
			// than that.
			System.Threading.Timer watchdog = new System.Threading.Timer(delegate { try { p.Kill(); } catch (Exception) { } }, null, 20000, System.Threading.Timeout.Infinite);   // a page that loops goes on once it ends
			try
			{
				// "/runconflict=later" names none of the choices, so the run ends with 2 and
				// installs nothing.
				Assert.Equal(2, Silent(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard", "/runconflict=later")));
				Assert.Contains("CASE-Suite processes are running. Abort the installation.", Log());
				Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Suite")));
			}
			finally
			{
				watchdog.Dispose();
				if (!p.HasExited)
					p.Kill();
				p.Dispose();
			}
		}

		[Fact]
		public void CancelEndsBeforeInstallingWith98AndDuringInstallingAfterTheRunningPackage()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders("/eula=agree", "/profile=Standard"));
			// Silent is set only after Start, so the pages before this point ran interactively.
			Parameters.Silent = true;                                                 // answers the question with Yes
			w.ps.PressButton(PropertySheet.Buttons.btCANCEL);
			Assert.Equal(Wrapper.ErrorCondition.userBeforeInstall, w.errorCondition);
			Assert.Equal(98, Environment.ExitCode);
			TestCD.Close(w);

			w = TestCD.Start(TestCD.Folders("/eula=agree", "/profile=Standard"));
			Timer timer = new Timer();
			// The timer polls until the Install page shows, stops itself and presses Cancel once.
			timer.Tick += delegate
			{
				if (w.ps.actualPage == w.pdInstall)
				{
					timer.Stop();
					w.ps.PressButton(PropertySheet.Buttons.btCANCEL);                  // while the first package installs
				}
			};
			timer.Start();
			Parameters.Silent = true;
			try
			{
				// GoThroughPages runs the rest of the wizard. The first package, VC2015Redist,
				// completes, and the suite is never started.
				w.ps.GoThroughPages();
				Assert.True(Directory.Exists(Path.Combine(Programs, "VC2015Redist")));
				Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Suite")));
				Assert.Equal(Text("IDS_CANCEL_DEFINITIVE"), DoneText(w));
			}
			finally
			{
				timer.Dispose();
				TestCD.Close(w);
			}
		}

		[Fact]
		public void UnmetLaunchConditionShowsItsMessageAndEndsCancelledWith40()
		{
			// Replacing AdminRights with IE6+ makes a launch condition fail before anything is
			// installed.
			TestCD.New("<Name>AdminRights</Name>", "<Name>IE6+</Name>");
			Wrapper w = TestCD.Start(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard"));
			try
			{
				Assert.Equal(40, Environment.ExitCode);
				Assert.Same(w.pdDone, w.ps.actualPage);
				Assert.Equal(Text("IDS_CANCEL_DEFINITIVE"), DoneText(w));
				Assert.Contains(Text("IDS_IE6_REQUIRED"), Log());
				Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Suite")));
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void BrokenConfigShowsTheMessageAndEndsWith1()
		{
			// Both ways of breaking the config end with 1 and log the config-error text.
			TestCD.New("<Title>CASE Suite 5.3</Title>", "<Titel>CASE Suite 5.3</Titel>");
			Assert.Equal(1, Silent(TestCD.Folders("-Silent:yes", "/eula=agree")));
			Assert.Contains(Text("IDS_ERROR_IN_CONFIGFILE"), Log());
			TestCD.New("<MajorVersion>5</MajorVersion>", "");
			Assert.Equal(1, Silent(TestCD.Folders("-Silent:yes", "/eula=agree")));
			Assert.Contains(Text("IDS_ERROR_IN_CONFIGFILE"), Log());
		}

		[Fact]
		public void StandaloneInstallsThePreselectedProgramsIntoTheProgramFolderUnlessASuitePackageIsInstalled()
		{
			// Replacing #programs with #cdStandalone turns the CD into a standalone one.
			TestCD.New("#programs", "#cdStandalone");
			Wrapper w = TestCD.Start(TestCD.Folders());
			try
			{
				foreach (string sOption in new string[] { "rbInstallCS", "rbExploreCD", "rbExploreDocu", "rbCASEInteractive" })
					Assert.False(w.pdEntry.Controls.Find(sOption, true)[0].Visible);
				TestCD.Next(w);
				// The licence is accepted by checking rbAccept through WizardTests.Check.
				WizardTests.Check(w.pdLicence, "rbAccept");
				TestCD.Next(w);
				Assert.False(w.pdPath.Controls.Find("textBoxPathLib", true)[0].Visible);
				TestCD.Next(w);
				Assert.Same(w.pdConfirm, w.ps.actualPage);
				// Next on Path writes the program folder as InstallPath under the _Standalone key.
				Assert.Equal(Programs, Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\_Standalone", "InstallPath", null));
				Parameters.Silent = true;                                                 // from here on messages are logged, not shown
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				Assert.True(File.Exists(Path.Combine(Programs, "CASE-Suite/CASESuite.exe")));
				Assert.True(File.Exists(Path.Combine(Programs, "CASE-Tools/CASE-HWC/CASE_HWC.exe")));
				Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Docu")));     // not preselected
			}
			finally
			{
				TestCD.Close(w);
			}

			TestCD.New("#programs", "#cdStandalone");
			// Once a package is recorded as installed, the standalone run refuses, logs its
			// message and installs nothing.
			Package("5.3 SR1", "5.3.0.1");
			Assert.NotEqual(0, Silent(TestCD.Folders("-Silent:yes", "/eula=agree")));
			Assert.Contains(Text("IDS_NO_STANDALONE_INSTALL"), Log());
			Assert.False(Directory.Exists(Path.Combine(Programs, "CASE-Suite")));
		}

		[Fact]
		public void PatchNeedsTheMatchingPackageVersionAndNoNewerOne()
		{
			TestCD.New("<InstallType>#programs</InstallType>", "<InstallType>#programpatch</InstallType><TargetVersion>5.3</TargetVersion>");
			// Without a 5.3 package the patch ends with 1, and the message carries the target
			// version in brackets.
			Assert.Equal(1, Silent(TestCD.Folders("-Silent:yes", "/eula=agree")));
			Assert.Contains(Text("IDS_NO_CORRESPONDING_PACKAGEVERSION") + " (5.3)", Log());
			Package("5.3", "5.3.0.9");
			Assert.Equal(1, Silent(TestCD.Folders("-Silent:yes", "/eula=agree")));
			Assert.Contains(Text("IDS_NEWER_VERSION_INSTALLED"), Log());
			Package("5.3 Patch 1", "5.3.0.0");
			Wrapper w = TestCD.Start(TestCD.Folders());
			Assert.Equal(Wrapper.ErrorCondition.noError, w.errorCondition);
			Assert.Same(w.pdEntry, w.ps.actualPage);
			TestCD.Close(w);
		}
	}
}
