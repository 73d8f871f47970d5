/*
 * Runs the wizard a second time over a registry that already holds an installed package, either
 * left by a silent first run or written directly, and checks which uninstall and install tasks the
 * Version management page builds and which files and registry entries remain afterwards. Each test
 * starts from TestCD.New, which empties the test registry and folders, so tests share only
 * TestCD's static state. Every wizard is closed in a finally block through TestCD.Close before the
 * next one starts. Rows sets the radio buttons of each version row, and Names turns a task list
 * into one string for exact comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Microsoft.Win32;

using _ConfigFile;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	/// <summary>
	/// A second run on an installed example: version management, uninstall and the CASE registry after it.
	/// </summary>
	public class UninstallTests
	{
		/// <summary>
		/// Full key names as Registry.GetValue and SetValue take them, starting with the hive;
		/// Uninstall ends in a backslash so a product code can be appended directly.
		/// </summary>
		private const string CASE = @"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE";
		private const string Uninstall = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\";
		/// <summary>
		/// Product codes used as Uninstall subkey names; the first test finds Suite53 and Hwc53
		/// gone after removing a real silent install, so they match what the example packages
		/// write.
		/// </summary>
		private const string Suite53 = "{6a1f0e55-5353-4c0d-8c35-ca5e53000001}", Hwc53 = "{7b2e1f66-5353-4d1e-9d46-ca5e53000002}", Hwc52 = "{7b2e1f66-5252-4d1e-9d46-ca5e52000002}";
		/// <summary>
		/// Arguments for an unattended run: the two test folders, silent mode, licence agreed and
		/// the Standard profile. They are built once, when the class loads, from TestCD.Root.
		/// </summary>
		private static readonly string[] Silent = TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard");

		/// <summary>
		/// The example with an older package 5.2 of the hardware configurator, in the Standard profile.
		/// </summary>
		private static void NewWith52()
		{
			// Adds a 5.2 feature just before the closing Features tag; TestCD.New throws
			// ArgumentException if that text, with its two leading spaces, is not in the config.
			// The feature shares RegistryName, InstallPath and CDPath with the 5.3 configurator.
			TestCD.New("  </Features>", "<Feature><Name>HWC_5.2</Name><PackageVersion>5.2</PackageVersion><Guid>" + Hwc52 + "</Guid><DisplayName Lang=\"en\">CASE HWC 5.2</DisplayName><RegistryName>CASE-HWC</RegistryName><IsTool>yes</IsTool><InstallPath>%root%CASE-HWC</InstallPath><CDPath>packages/hwc/setup.exe</CDPath><Version>5.2.0.0</Version></Feature></Features>");
			string sConfig = Path.Combine(TestCD.Folder, "wrapper/CSConfig.xml");
			// Lists HWC_5.2 in every profile that lists HWC_5.3, so a silent Standard run installs
			// both; unlike TestCD.New, a missing match leaves the file unchanged without an error.
			File.WriteAllText(sConfig, File.ReadAllText(sConfig).Replace("<ProfileFeature>HWC_5.3</ProfileFeature>", "<ProfileFeature>HWC_5.3</ProfileFeature><ProfileFeature>HWC_5.2</ProfileFeature>"));
		}

		/// <summary>
		/// What an installer leaves under Uninstall for a product.
		/// </summary>
		private static void Product(string sGuid, string sVersion)
		{
			// Seeds a product as installed without running any setup; later asserts read
			// DisplayName or DisplayVersion to tell whether the wizard removed it.
			Registry.SetValue(Uninstall + sGuid, "DisplayName", "Product " + sVersion);
			Registry.SetValue(Uninstall + sGuid, "DisplayVersion", sVersion);
			Registry.SetValue(Uninstall + sGuid, "UninstallString", "MsiExec.exe /X" + sGuid);
		}

		/// <summary>
		/// A second, interactive run of the wizard, gone on to the Version management page.
		/// </summary>
		private static Wrapper ToVersionManagement()
		{
			// With no extra arguments, Folders gives only the two folder arguments, so this run is
			// interactive.
			Wrapper w = TestCD.ToPath(TestCD.Folders());
			for (int i = 0; i < 3; i++)
				TestCD.Next(w);                                           // Profile, Extended options, Version management
			Assert.Same(w.pdVersionManagement, w.ps.actualPage);
			return w;
		}

		/// <summary>
		/// The rows of Version management, newest first: 1 Keep, 2 Remove, 3 Install.
		/// </summary>
		private static Control.ControlCollection Rows(Wrapper w, params int[] choices)
		{
			// The search reaches nested controls, and [0] throws if the panel is missing. In each
			// row, child 0 is the label, then 1 Keep, 2 Remove and 3 Install.
			Control.ControlCollection rows = w.pdVersionManagement.Controls.Find("panelVersions", true)[0].Controls;
			// choices[i] sets row i; rows beyond the given choices keep their defaults. For
			// example, Rows(w, 2, 1) checks Remove in the first row and Keep in the second.
			for (int i = 0; i < choices.Length; i++)
				((RadioButton)rows[i].Controls[choices[i]]).Checked = true;
			return rows;
		}

		/// <summary>
		/// Names in list order, with registry-only tasks marked, for example
		/// "CASESuite_5.3(registry) HWC_5.3"; an empty list gives "", so two lists can be
		/// concatenated and compared with "".
		/// </summary>
		private static string Names(List<InstallableObject> tasks)
		{
			return string.Join(" ", tasks.ConvertAll(o => o.sInternalName + (o.doRegistryOnly ? "(registry)" : "")));
		}

		[Fact]
		public void ASecondRunReinstallsTheInstalledVersionAndRemoveLeavesNoTrace()
		{
			TestCD.New();
			// The first silent run installs the example, so the second silent run finds it already
			// installed.
			TestCD.Close(TestCD.Start(Silent));
			Wrapper w = TestCD.Start(Silent);                               // Install for the installed version
			try
			{
				Assert.Equal(Wrapper.ErrorCondition.finishSuccess, w.errorCondition);
				// Before reinstalling, the second run puts the installed version's products into
				// uninstallTasks.
				Assert.Equal("CASESuite_5.3 HWC_5.3", Names(w.uninstallTasks));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC/CASE_HWC.exe")));
				Assert.Equal("5.3 SR1", Registry.GetValue(CASE + @"\_CASE-Package\5.3", "Name", null));
			}
			finally
			{
				TestCD.Close(w);
			}
			w = ToVersionManagement();
			try
			{
				// Only 5.3 is installed, so there is a single row. Two Nexts pass through the
				// Uninstall page to Done.
				Assert.Equal(1, Rows(w, 2).Count);                          // Remove
				TestCD.Next(w);
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
			}
			finally
			{
				TestCD.Close(w);
			}
			Assert.Null(Registry.GetValue(Uninstall + Suite53, "DisplayName", null));
			Assert.Null(Registry.GetValue(Uninstall + Hwc53, "DisplayName", null));
			Assert.False(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Suite/CASESuite.exe")));
			Assert.False(Directory.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC")));
			// OpenSubKey would return null and throw here if the key itself were deleted, so this
			// checks that the key stays but has no subkeys left.
			Assert.Empty(Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE").GetSubKeyNames());
		}

		[Fact]
		public void VersionManagementBuildsTheTasksOfKeepRemoveAndInstallOverTwoInstalledVersions()
		{
			NewWith52();
			// Products and package names are written straight into the registry, so both versions
			// look installed although no files exist.
			Product(Suite53, "5.3.0.1");
			Product(Hwc53, "5.3.0.0");
			Product(Hwc52, "5.2.0.0");
			Registry.SetValue(CASE + @"\_CASE-Package\5.3", "Name", "5.3 SR1");
			Registry.SetValue(CASE + @"\_CASE-Package\5.2", "Name", "5.2");
			Wrapper w = ToVersionManagement();
			try
			{
				Control.ControlCollection rows = Rows(w);
				// Newest version first; each label joins the suite name with the Name value of its
				// package key.
				Assert.Equal(new string[] { "CASE-Suite 5.3 SR1", "CASE-Suite 5.2" }, new string[] { rows[0].Controls[0].Text, rows[1].Controls[0].Text });
				Assert.True(((RadioButton)rows[0].Controls[3]).Checked && rows[0].Controls[2].Enabled);   // the CD's version: Install, Remove
				Assert.True(((RadioButton)rows[1].Controls[1]).Checked);          // older ones: Keep, no Install
				Assert.False(rows[1].Controls[3].Visible);
				// Calling OnPageLeave directly rebuilds the task lists without leaving the page,
				// so several choices can be checked in turn. Keeping both versions builds no task
				// at all.
				Rows(w, 1, 1);
				w.pdVersionManagement.OnPageLeave();
				Assert.Equal("", Names(w.uninstallTasks) + Names(w.installTasks));
				Rows(w, 2, 1);                                              // the suite program stays for the kept 5.2
				w.pdVersionManagement.OnPageLeave();
				// With 5.2 kept, the suite's 5.3 product only loses its registry part, the 5.3
				// configurator is fully uninstalled, and nothing is reinstalled.
				Assert.Equal("CASESuite_5.3(registry) HWC_5.3", Names(w.uninstallTasks));
				Assert.Equal("", Names(w.installTasks));
				Assert.Equal(new List<string> { "5.2" }, w.actuallyKeptVersions);
				// Install 5.3 and remove 5.2: every installed product is uninstalled, 5.2 first,
				// then both 5.3 products are reinstalled, and no version stays kept.
				Rows(w, 3, 2);
				w.pdVersionManagement.OnPageLeave();
				Assert.Equal("HWC_5.2 CASESuite_5.3 HWC_5.3", Names(w.uninstallTasks));
				Assert.Equal("CASESuite_5.3 HWC_5.3", Names(w.installTasks));
				Assert.Empty(w.actuallyKeptVersions);
			}
			finally
			{
				TestCD.Close(w);
			}
		}

		[Fact]
		public void UninstallRemovesAProductThroughTheInstallerAndTrimsTheReferencesOfAKeptVersion()
		{
			NewWith52();
			TestCD.Close(TestCD.Start(Silent));
			Product(Hwc52, "5.2.0.0");
			Registry.SetValue(CASE + @"\_CASE-Package\5.2", "Name", "5.2");
			// Package lists the package versions a program serves, separated by semicolons.
			Registry.SetValue(CASE + @"\CASE-Suite\5.3", "Package", "5.3;5.2");  // the suite program serves 5.2 too
			Wrapper w = ToVersionManagement();
			try
			{
				Rows(w, 2, 1);                                              // Remove 5.3, keep 5.2
				TestCD.Next(w);
				TestCD.Next(w);
				Assert.Same(w.pdDone, w.ps.actualPage);
				Assert.Equal("CASESuite_5.3(registry) HWC_5.3", Names(w.uninstallTasks));
				// Every uninstall entry's status cell must be green.
				foreach (ListViewItem item in ((ListView)w.pdUninstall.Controls.Find("listViewUninstall", true)[0]).Items)
					Assert.Equal(System.Drawing.Color.LightGreen, item.SubItems[1].BackColor);
			}
			finally
			{
				TestCD.Close(w);
			}
			Assert.Null(Registry.GetValue(Uninstall + Hwc53, "DisplayName", null));
			Assert.False(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC/CASE_HWC.exe")));
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE\Tools"));   // its key alone: deleted
			Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Suite/CASESuite.exe")));
			Assert.Equal("5.2", Registry.GetValue(CASE + @"\CASE-Suite\5.3", "Package", null));   // listed with 5.2: kept
			// Only the kept package's key remains under _CASE-Package.
			Assert.Equal(new string[] { "5.2" }, Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE\_CASE-Package").GetSubKeyNames());
		}

		[Fact]
		public void AProgramRegisteredForAHigherPackageIsOnlyAddedToItsPackageList()
		{
			TestCD.New();
			Product(Hwc53, "5.3.0.0");
			string sHwc = Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC");
			Directory.CreateDirectory(sHwc);
			Registry.SetValue(CASE + @"\_CASE-Package\5.4", "Name", "5.4");
			// The configurator is registered under package 5.4 with the 5.3 product code and an
			// existing, empty install folder.
			Registry.SetValue(CASE + @"\Tools\CASE-HWC\5.4", "ProductCode", Hwc53);
			Registry.SetValue(CASE + @"\Tools\CASE-HWC\5.4", "InstallPath", sHwc);
			Wrapper w = TestCD.Start(Silent);
			try
			{
				Assert.Equal(Wrapper.ErrorCondition.finishSuccess, w.errorCondition);
				// FindAll picks the configurator out of the full list; registry-only means its
				// setup is skipped.
				Assert.Equal("HWC_5.3(registry)", Names(w.installTasks.FindAll(o => o.sInternalName == "HWC_5.3")));
			}
			finally
			{
				TestCD.Close(w);
			}
			Assert.False(File.Exists(Path.Combine(sHwc, "CASE_HWC.exe")));                  // its setup did not run
			// 5.3 is appended to the existing 5.4 entry's list, and no 5.3 key is created beside
			// it.
			Assert.Equal("5.4;5.3", Registry.GetValue(CASE + @"\Tools\CASE-HWC\5.4", "Package", null));
			Assert.Equal(new string[] { "5.4" }, Registry.LocalMachine.OpenSubKey(@"Software\Talnodor\CASE\Tools\CASE-HWC").GetSubKeyNames());
		}

		[Fact]
		public void AFailedUninstallIsShownAndCancelStopsAfterTheRunningEntry()
		{
			TestCD.New();
			Product(Suite53, "5.3.0.1");
			Product(Hwc53, "5.3.0.0");
			Registry.SetValue(Uninstall + Suite53, "UninstallString", "MsiExec.exe /X{00000000-0000-0000-0000-000000000000}");   // unknown to the installer
			Registry.SetValue(CASE + @"\_CASE-Package\5.3", "Name", "5.3 SR1");
			Wrapper w = ToVersionManagement();
			// A Windows Forms timer ticks only while messages are processed, so it fires while the
			// uninstall runs inside the wizard's own event handling.
			Timer timer = new Timer();
			try
			{
				Rows(w, 2);
				TestCD.Next(w);
				_HelperDll.Parameters.Silent = true;                        // the question whether to cancel is answered Yes
				timer.Tick += delegate
				{
					// Cancel is pressed only while the Uninstall page is shown and not yet
					// cancelled, so later ticks do nothing.
					if (w.ps.actualPage == w.pdUninstall && w.errorCondition != Wrapper.ErrorCondition.userDuringUninstall)
						w.ps.PressButton(PropertySheet.Buttons.btCANCEL);
				};
				timer.Interval = 100;
				timer.Start();
				// This Next starts the uninstall and returns once the wizard has reached Done.
				TestCD.Next(w);
				Assert.Equal(Wrapper.ErrorCondition.userDuringUninstall, w.errorCondition);
				Assert.Same(w.pdDone, w.ps.actualPage);
				// Only the first entry failed, and its status cell is red.
				Assert.Equal(1, w.nErrorsUninstall);
				Assert.Equal(System.Drawing.Color.Red, ((ListView)w.pdUninstall.Controls.Find("listViewUninstall", true)[0]).Items[0].SubItems[1].BackColor);
			}
			finally
			{
				timer.Dispose();
				TestCD.Close(w);
			}
			Assert.Equal("5.3.0.0", Registry.GetValue(Uninstall + Hwc53, "DisplayVersion", null));       // not uninstalled after the cancel
		}
	}
}
