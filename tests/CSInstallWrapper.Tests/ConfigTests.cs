/*
 * Tests ConfigFileClass and CommonInfo on two kinds of input. One is the example configuration of
 * the test CD, the other is copies of it that each break one piece of text. The private Messages
 * logger takes the place of Helper.Logger for the length of a test, so logged errors can be
 * searched as one string. The previous logger is put back in finally. CommonInfo is given
 * uninstall entries written into the registry beforehand, and its results are read from its static
 * lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Microsoft.Win32;

using _HelperDll;
using _ConfigFile;
using _CommonInfo;

namespace CSInstallWrapper.Tests
{
	public class ConfigTests
	{
		/// <summary>
		/// Collects every logged message, one per line, so a test can search the whole output with
		/// Assert.Contains.
		/// </summary>
		private class Messages : ILogger
		{
			public string sText = "";

			public void Log(string sMessage)
			{
				sText += sMessage + "\n";
			}
		}

		/// <summary>
		/// Reads a config that is meant to parse. A false result fails the test right here instead
		/// of in a later, less clear assert.
		/// </summary>
		private static ConfigFileClass Read(string sConfig)
		{
			ConfigFileClass cfg = new ConfigFileClass(false);
			Assert.True(cfg.ReadConfigFile(sConfig));
			return cfg;
		}

		private static string Example
		{
			get
			{
				return Path.Combine(TestCD.Example, "cd/wrapper/CSConfig.xml");
			}
		}

		[Fact]
		public void ReadConfigFileTakesTheExampleWithItsNamesPerLanguage()
		{
			ConfigFileClass cfg = Read(Example);
			Assert.Equal("5.3", cfg.sPackageVersion);
			Assert.Equal("CASE Suite 5.3", cfg.sInstallationTitle);
			Assert.Equal(ConfigFileClass.InstallationType.programs, cfg.installationType);
			// Only the launch conditions marked as selected are compared, in the order of the
			// config.
			Assert.Equal(new[] { "XP+", "AdminRights" }, cfg.knownLaunchConditions.Where(l => l.isSelected).Select(l => l.sInternalName));
			Assert.Equal(new[] { "VC2015Redist", "CASESuite_5.3", "HWC_5.3", "CASE-Docu_5.3" }, cfg.installablePrograms.Select(o => o.sInternalName));
			InstallableObject oCommon = cfg.installablePrograms[0];
			Assert.Equal(InstallableObject.KindOfFeature.commonProgram, oCommon.kindOfFeature);
			// The common program is neither shown in the feature tree nor selected. It is added
			// only through another program's commonPgmList.
			Assert.False(oCommon.showInTree || oCommon.isSelected);
			Assert.Equal(new[] { "VC2015Redist" }, cfg.GetInstallableObjectFromInternalName("CASESuite_5.3").commonPgmList);
			InstallableObject oHwc = cfg.GetInstallableObjectFromGuid("{7b2e1f66-5353-4d1e-9d46-ca5e53000002}");
			Assert.True(oHwc.isSelected && oHwc.isTool);
			Assert.Equal("CASE Hardware-Konfigurator", oHwc.GetDisplayName("de"));
			Assert.Equal("CASE Hardware Configurator", oHwc.GetDisplayName("fr"));      // no French name: English
			Assert.Equal(new[] { "Standard", "Custom" }, cfg.profileList.Select(p => p.sInternalName));
			Assert.True(cfg.profileList[0].isPreselected);
			// Profile names are looked up by language, the same way as display names.
			Assert.Equal("Benutzerdefinierte Installation", cfg.profileList[1].GetProfileName("de"));
			Assert.Equal("#checkboxes", cfg.profileList[1].sSelectionMode);
			Assert.Equal(new[] { "#allFeatures" }, cfg.profileList[1].profileFeatureList);
		}

		[Fact]
		public void ReadConfigFileRefusesABrokenConfigWithItsMessage()
		{
			Messages messages = new Messages();
			ILogger logger = Helper.Logger;
			Helper.Logger = messages;
			// With Silent set, config errors are logged through Helper.Logger instead of shown.
			// Both settings are reset in finally so later tests see the normal setup.
			Parameters.Silent = true;
			try
			{
				// Each row holds the text to replace in the config, its replacement, and a part
				// the logged message must contain. The four rows cover a misspelt tag, a removed
				// version, an unknown common program, and a profile named like a feature.
				foreach (string[] s in new string[][] {
					new string[] { "<Title>CASE Suite 5.3</Title>", "<Titel>CASE Suite 5.3</Titel>", "Titel" },
					new string[] { "<MajorVersion>5</MajorVersion>", "", "version number is missing" },
					new string[] { "<Name>VC2015Redist</Name>", "<Name>VC2099Redist</Name>", "unknown Common Program: VC2099Redist" },
					new string[] { "<Name>Custom</Name>", "<Name>HWC_5.3</Name>", "einmalig" } })   // a profile named like a feature
				{
					TestCD.New(s[0], s[1]);
					// The collected text is cleared for each row, so an assert sees only the
					// messages of its own row.
					messages.sText = "";
					Assert.False(new ConfigFileClass(false).ReadConfigFile(Path.Combine(TestCD.Folder, "wrapper/CSConfig.xml")));
					Assert.Contains(s[2], messages.sText);
				}
			}
			finally
			{
				Parameters.Silent = false;
				Helper.Logger = logger;
			}
		}

		[Fact]
		public void CommonInfoFindsTheInstalledPackageAndTheWindowsVersion()
		{
			TestCD.New();
			string sGuid = "{6a1f0e55-5353-4c0d-8c35-ca5e53000001}";
			string sKey = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\" + sGuid;
			Registry.SetValue(sKey, "DisplayName", "CASE Suite");
			Registry.SetValue(sKey, "DisplayVersion", "5.3.0.1");
			// The uninstall entry is written under the suite's GUID, so CommonInfo finds it as the
			// installed package of this config.
			Registry.SetValue(sKey, "UninstallString", "MsiExec.exe /X" + sGuid);
			ILogger logger = Helper.Logger;
			Helper.Logger = new Messages();
			try
			{
				ConfigFileClass cfg = Read(Example);
				CommonInfo commonInfo = new CommonInfo(cfg);
				Assert.True(commonInfo.osInfo.isXPPlus);                                    // kernel32 stand-in: Windows 10
				List<InstalledObject> installed = new List<InstalledObject>();
				Assert.True(CommonInfo.GetInstalledProgramsListMsi(installed));
				InstalledObject oInstalled = installed.First(o => o.sMSGuid == sGuid);
				Assert.Equal("5.3.0.1", oInstalled.sMSDisplayVersion);
				// The uninstall string, written as "MsiExec.exe /X", is expected back in lower
				// case.
				Assert.Equal("msiexec.exe /x" + sGuid, oInstalled.sMSUninstallString);
				// Only the suite's GUID has an entry, so the suite is the single uninstallable
				// program and 5.3 the single available version.
				Assert.Equal(new[] { cfg.installablePrograms[1] }, CommonInfo.actuallyUninstallablePrograms);
				Assert.Equal(new[] { "5.3" }, CommonInfo.actuallyAvailableVersions);        // what Version management lists
			}
			finally
			{
				Helper.Logger = logger;
			}
		}
	}
}
