/*
 * Drives the wizard through its pages to Install and Done using the test CD's packages. It then
 * checks the files, registry values and exit codes the run leaves. ToConfirm brings a started
 * wizard to the Confirm page, where the next Next starts the installation. Some tests first break
 * a package, by writing an invalid package.xml or deleting setup.exe, or change an install mode
 * before that Next. RegistryAfterInstallOfAToolAndAProgram instead calls
 * UpdateRegistryAfterInstall directly, with the folders set by hand. Every test closes its Wrapper
 * in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Microsoft.Win32;

using _ConfigFile;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class InstallTests
	{
		private const string CASE = @"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\";

		// Entry, licence accepted, folders (libraries only with the suite, whose importer they need), the Custom
		// profile, these features checked: on the Confirm page
		private static Wrapper ToConfirm(params string[] features)
		{
			Wrapper w = TestCD.ToPath(TestCD.Folders("/profile=Custom"));
			((CheckBox)Find(w.pdPath, "checkBoxInstallSBALib")).Checked = Array.IndexOf(features, "CASESuite_5.3") >= 0;
			// Two steps: Path to Profile, then Profile, where /profile has chosen Custom, to
			// Features.
			TestCD.Next(w);
			TestCD.Next(w);
			foreach (CheckBox cb in Find(w.pdFeatures, "panelFeatures").Controls)
				cb.Checked = Array.IndexOf(features, ((InstallableObject)cb.Tag).sInternalName) >= 0;
			TestCD.Next(w);
			Assert.Same(w.pdConfirm, w.ps.actualPage);
			return w;
		}

		private static Control Find(Control page, string sName)
		{
			// Searches nested controls as well. An unknown name throws on [0] instead of returning
			// null.
			return page.Controls.Find(sName, true)[0];
		}

		private static InstallableObject Task(Wrapper w, string sName)
		{
			// Returns null when no program has that internal name.
			return w.cfg.installablePrograms.Find(o => o.sInternalName == sName);
		}

		[Fact]
		public void InstallPageRunsEachPackageAndDoneClosesWithZero()
		{
			TestCD.New();
			Wrapper w = ToConfirm("CASESuite_5.3", "HWC_5.3", "CASE-Docu_5.3");
			try
			{
				// Next on Confirm runs every selected package.
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);                            // no error: on by itself
				foreach (ListViewItem item in ((ListView)Find(w.pdInstall, "listViewCase")).Items)
					if (item.SubItems[0].Text == "")
						Assert.Equal(Color.LightGreen, item.SubItems[1].BackColor);
				foreach (InstallableObject o in w.installTasks)
					Assert.NotNull(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\" + o.sGuid, "DisplayName", null));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Docu/manual.txt")));      // the MSI
				Assert.Equal(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC/CASE_HWC.exe"), Registry.GetValue(CASE + @"Tools\CASE-HWC\5.3", "InstallPath", null));
				Assert.True(w.commonInfo.GetInstallDetails(@"Software\Talnodor\CASE", Task(w, "CASESuite_5.3")));
				// After the run a reboot file exists in the temporary folder, but no RunOnce entry
				// named CSWrapper.
				Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "reboot.xml")));
				Assert.Null(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\RunOnce", "CSWrapper", null));
				Assert.False(Find(w.pdInstall, "labelPleaseWait").Visible);
				Assert.True(Find(w.pdDone, "labelReboot").Visible && Find(w.pdDone, "checkBoxNoRestart").Visible);   // VC2015Redist: delayed
				Assert.Contains(w.cfg.sInstallationTitle, Find(w.pdDone, "labelThanks").Text);
				// Next on Done ends the run with exit code 0 and leaves doDelayedReboot set.
				TestCD.Next(w);
				Assert.Equal(0, Environment.ExitCode);
				Assert.True(w.doDelayedReboot);
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void FailingPackageTurnsRedAndEndsWithOne()
		{
			TestCD.New();
			// A package.xml that is only an opening tag makes the HWC package fail.
			File.WriteAllText(Path.Combine(TestCD.Folder, "packages/hwc/package.xml"), "<Package>");
			Wrapper w = ToConfirm("HWC_5.3");
			try
			{
				TestCD.Next(w);
				Assert.Same(w.pdInstall, w.ps.actualPage);                         // waits for Next
				ListViewItem row = ((ListView)Find(w.pdInstall, "listViewCase")).Items[1];
				Assert.Equal(Color.Red, row.SubItems[1].BackColor);
				Assert.EndsWith("(67)", row.SubItems[2].Text);                      // the installer's exit code
				Assert.Equal(1, w.nErrorsInstall);
				// A failed package writes no ProductCode into its version key.
				Assert.Null(Registry.GetValue(CASE + @"Tools\CASE-HWC\5.3", "ProductCode", null));
				TestCD.Next(w);
				// After an error, the Done text points to the instlogs folder and no reboot notice
				// is shown.
				Assert.Contains("instlogs", Find(w.pdDone, "labelSuccess").Text);
				Assert.False(Find(w.pdDone, "labelReboot").Visible);
				TestCD.Next(w);
				// One failed package is enough to end the run with 1.
				Assert.Equal(1, Environment.ExitCode);
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void MissingPackageFileAsksForTheCDAndCancelEndsWith97()
		{
			TestCD.New();
			File.Delete(Path.Combine(TestCD.Folder, "packages/hwc/setup.exe"));
			// A Windows Forms timer ticks on the UI thread, so it also fires while the change-CD
			// dialog's modal loop runs inside Start. Every 200 ms it looks for that dialog among
			// the open forms and presses its Cancel.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f is DlgChangeCD)
					{
						((DlgChangeCD)f).buttonCancel.PerformClick();
						break;
					}
			};
			timer.Start();
			// The deleted setup.exe makes the silent run ask for the CD, and the timer cancels
			// that question.
			Wrapper w = TestCD.Start(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard"));
			timer.Stop();
			try
			{
				Assert.Equal(Wrapper.ErrorCondition.changeCD, w.errorCondition);
				Assert.Equal(97, Environment.ExitCode);
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void InstallModesKeepNewAndRepair()
		{
			TestCD.New();
			Wrapper w = ToConfirm("HWC_5.3", "CASE-Docu_5.3");
			string sManual = Path.Combine(TestCD.Root, "programs/CASE-Docu/manual.txt");
			try
			{
				// The install mode is changed after Confirm and before Next. A #keep package is
				// not run, yet its row turns green.
				Task(w, "HWC_5.3").sInstallMode = "#keep";
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				Assert.Equal(Color.LightGreen, ((ListView)Find(w.pdInstall, "listViewCase")).Items[1].SubItems[1].BackColor);
				Assert.False(Directory.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools")));     // kept: not run
				Assert.True(File.Exists(sManual));                                                   // #new
			}
			finally
			{
				TestCD.Close(w);
			}
			// The manual is removed so the check at the end shows that the repair run wrote it
			// again.
			File.Delete(sManual);
			w = ToConfirm("CASE-Docu_5.3");
			try
			{
				Task(w, "CASE-Docu_5.3").sInstallMode = "#repair";                 // as a resumed installation sets it
				// Uninstall tasks are cleared so nothing is uninstalled before the repair.
				w.uninstallTasks.Clear();
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				Assert.True(File.Exists(sManual));
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void RegistryAfterInstallOfAToolAndAProgram()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders());
			try
			{
				// The folders are set directly, so the registry values can be compared as the
				// short paths "/p" and "/l".
				w.m_sInstallFolderPrograms = "/p";
				w.m_sInstallFolderLibraries = "/l";
				InstallableObject hwc = Task(w, "HWC_5.3");
				InstallableObject suite = Task(w, "CASESuite_5.3");
				// A 5.2 entry with the suite's GUID is added, and 5.2 counts as both kept and
				// available. The suite's Package value therefore lists "5.2;5.3", the older one
				// first.
				w.cfg.installablePrograms.Add(new InstallableObject { sInternalName = "CASESuite_5.2", sPackageVersion = "5.2", sGuid = suite.sGuid });
				w.actuallyKeptVersions.Add("5.2");                                  // an older package of the suite is kept
				_CommonInfo.CommonInfo.actuallyAvailableVersions.Add("5.2");
				Assert.True(w.UpdateRegistryAfterInstall(hwc));
				Assert.True(w.UpdateRegistryAfterInstall(suite));
				Assert.Equal("5.2;5.3", Registry.GetValue(CASE + @"CASE-Suite\5.3", "Package", null));
				Assert.Equal("/p", Registry.GetValue(CASE + @"_CASE-Package\5.3", "InstallPath", null));
				Assert.Equal("/l", Registry.GetValue(CASE + @"_CASE-Package\5.3", "LibraryPath", null));
				// For a tool, WorkingDirectory is its folder under CASE-Tools and InstallPath is
				// the executable inside that folder.
				Assert.Equal("/p/CASE-Tools/CASE-HWC", Registry.GetValue(CASE + @"Tools\CASE-HWC\5.3", "WorkingDirectory", null));
				Assert.Equal("/p/CASE-Tools/CASE-HWC/CASE_HWC.exe", Registry.GetValue(CASE + @"Tools\CASE-HWC\5.3", "InstallPath", null));
				Assert.Equal("CASE Hardware Configurator", Registry.GetValue(CASE + @"Tools\CASE-HWC\5.3", "Name", null));
				Assert.Equal("/p/CASE-Suite", Registry.GetValue(CASE + @"CASE-Suite\5.3", "InstallPath", null));
				// Keys for the library manager and the library browser are written together with
				// the suite and carry the suite's product code and package.
				Assert.Equal("{6a1f0e55-5353-4c0d-8c35-ca5e53000001}", Registry.GetValue(CASE + @"CASE-Library-Manager\5.3", "ProductCode", null));
				Assert.Equal("5.3", Registry.GetValue(CASE + @"CASE-Library-Browser\5.3", "Package", null));
				// only registered, and a higher package holds the program: the higher key takes this package too
				Registry.SetValue(CASE + @"Tools\CASE-HWC\5.4", "ProductCode", hwc.sGuid);
				w.packageVersionsFromRegistry.Add("5.4");
				hwc.doRegistryOnly = true;
				Assert.True(w.UpdateRegistryAfterInstall(hwc));
				// Here the higher version comes first: the 5.4 key, already holding HWC's product
				// code, now lists "5.4;5.3".
				Assert.Equal("5.4;5.3", Registry.GetValue(CASE + @"Tools\CASE-HWC\5.4", "Package", null));
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void BuilderPackageIsATrustedLocationAndMacroSecurityStaysOn()
		{
			const string Security = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\14.0\Access\Security";
			// Changing HWC's registry name to CASE-Builder makes the HWC package be handled as the
			// builder.
			TestCD.New("<RegistryName>CASE-HWC</RegistryName>", "<RegistryName>CASE-Builder</RegistryName>");
			Wrapper w = ToConfirm("HWC_5.3");
			try
			{
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				// The trusted-location path is the HWC install folder. The key name keeps the
				// literal text %root%.
				Assert.Equal(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC"), Registry.GetValue(Security + @"\Trusted Locations\CASEBuilderLocation%root%CASE-HWC", "Path", null));
				Assert.Equal(2, Registry.GetValue(Security, "VBAWarnings", null));          // with notification, not all macros
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void RegistryConsistencyDeletesVersionKeysOfProgramsThatAreGone()
		{
			TestCD.New();
			// The suite's version key points to a folder that exists with its executable, while
			// HWC's InstallPath points into a folder that does not exist.
			string sSuite = Path.Combine(TestCD.Root, "programs/CASE-Suite");
			Directory.CreateDirectory(sSuite);
			File.WriteAllText(Path.Combine(sSuite, "CASESuite.exe"), "");
			Registry.SetValue(CASE + @"_CASE-Package\5.3", "Version", "5.3.0.1");
			Registry.SetValue(CASE + @"CASE-Suite\5.3", "ProductCode", "{6a1f0e55-5353-4c0d-8c35-ca5e53000001}");
			Registry.SetValue(CASE + @"CASE-Suite\5.3", "InstallPath", sSuite);
			Registry.SetValue(CASE + @"Tools\CASE-HWC\5.3", "ProductCode", "{7b2e1f66-5353-4d1e-9d46-ca5e53000002}");
			Registry.SetValue(CASE + @"Tools\CASE-HWC\5.3", "InstallPath", Path.Combine(TestCD.Root, "programs/gone/CASE_HWC.exe"));
			// Tools\Other has a product code this config does not know, and CASE-Old has only an
			// InstallPath.
			Registry.SetValue(CASE + @"Tools\Other\1.0", "ProductCode", "{00000000-0000-0000-0000-000000000001}");
			Registry.SetValue(CASE + @"CASE-Old\1.0", "InstallPath", sSuite);
			Wrapper w = TestCD.Start(TestCD.Folders());                          // Wrapper_Load checks the registry
			try
			{
				Assert.NotNull(Registry.GetValue(CASE + @"_CASE-Package\5.3", "Version", null));
				Assert.NotNull(Registry.GetValue(CASE + @"CASE-Suite\5.3", "ProductCode", null));
				Assert.NotNull(Registry.GetValue(CASE + @"Tools\Other\1.0", "ProductCode", null));      // not of this config
				// The whole CASE-HWC key is deleted, not just its 5.3 subkey.
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE\Tools\CASE-HWC"));  // folder gone
				Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE\CASE-Old"));      // no ProductCode
			}
			finally
			{
				TestCD.Close(w);
			}
		}
	}
}
