/*
 * Tests the wizard's command-line handling. Each test prepares a fresh test CD with TestCD.New and
 * starts a Wrapper with arguments through TestCD.Start. It then checks what was parsed into the
 * static Parameters and into the Wrapper's own fields, and ends with TestCD.Close. The help
 * switches are checked in a separate mono process that must exit on its own. HasToExit is driven
 * by setting errorCondition, fallbackCondition and nErrorsInstall by hand and reading
 * Environment.ExitCode after each call. The last test writes a reboot file into the temporary
 * folder and resumes an installation from it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

using _HelperDll;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class CommandLineTests
	{
		[Fact]
		public void TheSwitchesSetTheirParameters()
		{
			TestCD.New();
			// The slash form is normalised, as the asserts below show. Quotes around a value are
			// dropped, "Kill" becomes "kill", "de-DE" is cut to "de", and a switch without a
			// value, like /skipbonjour, turns its flag on.
			Wrapper w = TestCD.Start("/skipbonjour", "/BACnetServiceTimeout", "/sourcelib=\"/x/lib.zip\"", "/showdir=true", "/softdir=/p", "/libdir=/l",
				"/installlib=false", "/eula=agree", "/runconflict=Kill", "/profile=\"Custom\"", "/lang=de-DE");
			Assert.True(w.blSkipBonjour && w.blWaitingBeforeBACstackService && Parameters.ShowFolderSelection);
			// Both "/installlib=false" and "/eula=agree" end as false, because agreeing in advance
			// hides the licence page. Silent stays false since no silent switch was given.
			Assert.False(Parameters.InstallLibraries || Parameters.ShowLicenseAgreement || Parameters.Silent);
			Assert.Equal(new string[] { "/x/lib.zip", "/p", "/l", "kill", "Custom", "de" },
				new string[] { Parameters.LibrarySource, Parameters.DestinationRootFolder, Parameters.LibraryDestinationRootFolder, Parameters.RunConflict, Parameters.Profile, Parameters.Language });
			TestCD.Close(w);

			// The dash form "-Name:value" reads "nein" and "n" as false and "ja" as true, and cuts
			// "fr-CH" to "fr". The unknown /unknown and -Unknown:x do not stop the start.
			w = TestCD.Start("-DestinationRootFolder:/p2", "-LibraryRootFolder:/l2", "-LibraryZipFile:/z.zip", "-LibraryByLanguage:ja", "-ShowErrors:nein",
				"-ShowLicenseAgreement:n", "-Language:fr-CH", "/unknown", "-Unknown:x");
			Assert.True(Parameters.LibraryByLanguage);
			Assert.False(Parameters.ShowErrors || Parameters.ShowLicenseAgreement);
			Assert.Equal(new string[] { "/p2", "/l2", "/z.zip", "fr" },
				new string[] { Parameters.DestinationRootFolder, Parameters.LibraryDestinationRootFolder, Parameters.LibraryZipFile, Parameters.Language });
			// Even with unknown switches the wizard opens normally, on its first page.
			Assert.Same(w.pdEntry, w.ps.actualPage);
			TestCD.Close(w);
		}

		[Fact]
		public void HelpEndsWithoutTheWizard()
		{
			// The executable is taken from the test's output folder, so the built
			// CSInstallWrapper.exe must lie beside the test assembly.
			string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CSInstallWrapper.exe");
			// Upper case, the short "/s", and a help switch that follows another switch in the
			// same string must all end the run like /help.
			foreach (string sArgs in new string[] { "/help", "/s", "-root:/x /HELP" })
			{
				Process p = Process.Start(new ProcessStartInfo("mono", "\"" + sExe + "\" " + sArgs) { UseShellExecute = false });
				// A run still alive after 30 seconds is killed and counts as a failure, so a help
				// run that waits cannot block the other tests.
				bool blEnded = p.WaitForExit(30000);
				if (!blEnded)
					p.Kill();
				Assert.True(blEnded && p.ExitCode == 0, sArgs);
			}
		}

		[Fact]
		public void HasToExitGivesTheExitCodeOfTheCondition()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders());
			try
			{
				Wrapper.ErrorCondition[] conditions = { Wrapper.ErrorCondition.finishOnHelp, Wrapper.ErrorCondition.launchCondition, Wrapper.ErrorCondition.abortImmediately,
					Wrapper.ErrorCondition.userBeforeInstall, Wrapper.ErrorCondition.changeCD, Wrapper.ErrorCondition.cannotStopCSProcesses,
					Wrapper.ErrorCondition.cannotFallbackLibraryDestinationFolder, Wrapper.ErrorCondition.cannotFallbackProgramsDestinationFolder,
					Wrapper.ErrorCondition.cannotImportLibraries };
				// The codes match the conditions by index: finishOnHelp 0, launchCondition 40,
				// abortImmediately 1, userBeforeInstall 98, changeCD 97, cannotStopCSProcesses 2,
				// library fallback 51, programs fallback 50 and cannotImportLibraries 5.
				int[] codes = { 0, 40, 1, 98, 97, 2, 51, 50, 5 };
				for (int i = 0; i < conditions.Length; i++)
				{
					w.errorCondition = conditions[i];
					Assert.True(w.HasToExit());
					Assert.Equal(codes[i], Environment.ExitCode);
				}
				// These three conditions let the run go on, so HasToExit returns false and the
				// exit code is left unchecked.
				foreach (Wrapper.ErrorCondition condition in new Wrapper.ErrorCondition[] { Wrapper.ErrorCondition.noError, Wrapper.ErrorCondition.userDuringInstall, Wrapper.ErrorCondition.userDuringUninstall })
				{
					w.errorCondition = condition;
					Assert.False(w.HasToExit());
				}
				// finished: install errors before a fallback folder, then the program folder before the library folder
				w.errorCondition = Wrapper.ErrorCondition.finishSuccess;
				w.nErrorsInstall = 1;
				w.fallbackCondition = Wrapper.FallbackCondition.fallbackOnInstallFolder;
				// Each HasToExit call overwrites Environment.ExitCode, so the code is copied out
				// before the next change. The expected order is: one install error with a
				// program-folder fallback gives 1, the same fallback without errors 3, a library
				// fallback 4, and no fallback 0.
				int[] finished = new int[4];
				w.HasToExit();
				finished[0] = Environment.ExitCode;
				w.nErrorsInstall = 0;
				w.HasToExit();
				finished[1] = Environment.ExitCode;
				w.fallbackCondition = Wrapper.FallbackCondition.fallbackOnLibraryFolder;
				w.HasToExit();
				finished[2] = Environment.ExitCode;
				w.fallbackCondition = Wrapper.FallbackCondition.noFallback;
				w.HasToExit();
				finished[3] = Environment.ExitCode;
				Assert.Equal(new int[] { 1, 3, 4, 0 }, finished);
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void ResumeAfterARebootInstallsTheRecordedProgramsInTheRecordedLanguage()
		{
			TestCD.New();
			string sPrograms = Path.Combine(TestCD.Root, "programs");
			string sRebootFile = Path.Combine(Path.GetTempPath(), "reboot.xml");
			// The reboot file records the programs folder, German as install and licence language,
			// and one install mode for each program: #keep, #installed and #new.
			File.WriteAllText(sRebootFile, "<CSWrapperRebootFile><InstallFolder>" + sPrograms + "</InstallFolder><InstallLanguage>de</InstallLanguage><LicenseLanguage>de</LicenseLanguage>"
				+ "<Program><Name>VC2015Redist</Name><InstallMode>#keep</InstallMode></Program><Program><Name>CASESuite_5.3</Name><InstallMode>#installed</InstallMode></Program>"
				+ "<Program><Name>HWC_5.3</Name><InstallMode>#new</InstallMode></Program></CSWrapperRebootFile>");
			// A resumed run switches the thread's UI culture to the recorded language, so the old
			// culture is saved here and restored in finally.
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			// Starting with -reboot skips the earlier pages and opens on Confirm, already in
			// German.
			Wrapper w = TestCD.Start("-reboot:" + TestCD.Folder);
			try
			{
				Assert.Same(w.pdConfirm, w.ps.actualPage);
				Assert.Equal("Weiter >", w.ps.buttonNext.Text);
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				// Only the program recorded as #new is run and leaves its executable behind.
				Assert.True(File.Exists(Path.Combine(sPrograms, "CASE-Tools/CASE-HWC/CASE_HWC.exe")));
				Assert.False(File.Exists(Path.Combine(sPrograms, "CASE-Suite/CASESuite.exe")));     // kept as installed
				Assert.False(Directory.Exists(Path.Combine(sPrograms, "CASE-Docu")));               // not recorded
				Assert.Contains("<InstallLanguage>de</InstallLanguage>", File.ReadAllText(sRebootFile));   // a further restart resumes alike
			}
			finally
			{
				TestCD.Close(w);
				Thread.CurrentThread.CurrentUICulture = culture;
			}
			// The log is read only after Close, once the whole resumed run has written to it.
			Assert.Contains("/L1031 /s", SilentTests.Log());                                     // the packages in the recorded language
		}
	}
}
