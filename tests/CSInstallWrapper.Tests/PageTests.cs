/*
 * Tests single wizard pages through their controls, found by name. It covers the Entry page's
 * language box, where the Path page takes its folders from and what its Next writes back, and how
 * the chosen profile shapes the task list on Confirm. Some tests change the thread's UI culture or
 * the current directory and restore them in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Microsoft.Win32;

using _HelperDll;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class PageTests
	{
		private static T Find<T>(Control page, string sName) where T : Control
		{
			// Searches nested controls and casts the result. A wrong name throws on [0], and a
			// wrong type throws on the cast.
			return (T)page.Controls.Find(sName, true)[0];
		}

		private static string[] Folders(Wrapper w)
		{
			// The program folder comes first and the library folder second, as shown in the Path
			// page's text boxes.
			return new string[] { Find<TextBox>(w.pdPath, "textEditorPath").Text, Find<TextBox>(w.pdPath, "textBoxPathLib").Text };
		}

		private static string Tasks(Wrapper w)
		{
			return string.Join(" ", w.installTasks.Select(o => o.sInternalName));
		}

		[Fact]
		public void ChoosingDeutschTurnsTheWizardGermanAndEnglishBack()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			TestCD.New();
			Wrapper w = TestCD.Start();
			try
			{
				ComboBox cbLanguage = Find<ComboBox>(w.pdEntry, "cbLanguage");
				Label labelWelcome = Find<Label>(w.pdEntry, "labelWelcome");
				Assert.Equal("Welcome to the installation of CASE Suite 5.3.", labelWelcome.Text);     // the config's Title
				// English is selected first, so choosing Deutsch is a real change of selection.
				cbLanguage.SelectedIndex = cbLanguage.Items.IndexOf("English");
				cbLanguage.SelectedIndex = cbLanguage.Items.IndexOf("Deutsch");
				// Choosing Deutsch also switches the packages' language switch to "/L1031", and
				// English switches it back to "/L1033".
				Assert.Equal("/L1031", w.sInstallLanguageCode);
				Assert.Equal(new[] { "Weiter >", "Abbrechen", "Installation von CASE Suite 5.3" }, new[] { w.ps.buttonNext.Text, w.ps.buttonCancel.Text, w.Text });
				Assert.StartsWith("Willkommen", labelWelcome.Text);
				cbLanguage.SelectedIndex = cbLanguage.Items.IndexOf("English");
				Assert.Equal("/L1033", w.sInstallLanguageCode);
				Assert.Equal(new[] { "Next >", "Cancel", "Installing CASE Suite 5.3" }, new[] { w.ps.buttonNext.Text, w.ps.buttonCancel.Text, w.Text });
				Assert.StartsWith("Welcome", labelWelcome.Text);
			}
			finally
			{
				TestCD.Close(w);
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void PathPageTakesTheParameterThenTheRegistryThenTheDefaultAndNextWritesTheRegistry()
		{
			string sKey = @"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE";
			string[] folders = { Path.Combine(TestCD.Root, "programs"), Path.Combine(TestCD.Root, "libraries") };
			string sDefaultLib = Path.Combine(TestCD.Root, "default-libraries");
			Wrapper w = null;
			try
			{
				// A LibraryRoot element is inserted before Banner to give the config a default
				// library folder.
				TestCD.New("<Banner>", "<LibraryRoot>" + sDefaultLib + "</LibraryRoot><Banner>");
				// These registry values must lose to the folders passed on the command line in the
				// first ToPath.
				Registry.SetValue(sKey, "InstallPath", "/old/programs");
				Registry.SetValue(sKey, "LibraryPath", "/old/libraries");
				w = TestCD.ToPath(TestCD.Folders());
				Assert.Equal(folders, Folders(w));
				TestCD.Next(w);
				Assert.Same(w.pdProfile, w.ps.actualPage);
				// Next on Path writes both folders to the registry and creates
				// Packages/LibraryImport under the library folder.
				Assert.Equal(folders, new[] { Registry.GetValue(sKey, "InstallPath", null), Registry.GetValue(sKey, "LibraryPath", null) });
				Assert.True(Directory.Exists(Path.Combine(folders[1], "Packages/LibraryImport")));
				TestCD.Close(w);
				// Without arguments, the folders come from the registry values that were just
				// written.
				w = TestCD.ToPath();
				Assert.Equal(folders, Folders(w));
				TestCD.Close(w);
				// After this fresh New the registry values are expected to be gone, so the
				// defaults apply: the config's LibraryRoot for the libraries and a folder ending
				// in a fixed name for the programs.
				TestCD.New("<Banner>", "<LibraryRoot>" + sDefaultLib + "</LibraryRoot><Banner>");
				Environment.CurrentDirectory = TestCD.Root;                                 // Mono: no Program Files, "\Talnodor" is relative
				w = TestCD.ToPath();
				Assert.EndsWith(@"\Talnodor", Folders(w)[0]);
				Assert.Equal(sDefaultLib, Folders(w)[1]);
			}
			finally
			{
				Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
				TestCD.Close(w);
			}
		}

		[Fact]
		public void ProfilesSelectTheirFeaturesAndConfirmAddsTheCommonProgramOneNeeds()
		{
			TestCD.New();
			Wrapper w = TestCD.ToPath(TestCD.Folders());
			try
			{
				TestCD.Next(w);
				// Standard has fixed features, so Next skips the Features page and shows the
				// extended options. Two more Nexts reach Confirm.
				Find<ListBox>(w.pdProfile, "listBoxProfiles").SelectedIndex = 0;             // Standard: fixed features
				TestCD.Next(w);
				Assert.Same(w.pdExtendedOptions, w.ps.actualPage);
				TestCD.Next(w);
				TestCD.Next(w);
				Assert.Same(w.pdConfirm, w.ps.actualPage);
				Assert.Equal("VC2015Redist CASESuite_5.3 HWC_5.3", Tasks(w));                  // CASE Suite needs VC2015Redist
				// Three Backs return to the Profile page.
				for (int i = 0; i < 3; i++)
					w.ps.PressButton(PropertySheet.Buttons.btBACK);
				Find<ListBox>(w.pdProfile, "listBoxProfiles").SelectedIndex = 1;             // Custom: #checkboxes
				TestCD.Next(w);
				Assert.Same(w.pdFeatures, w.ps.actualPage);
				foreach (CheckBox cb in Find<Panel>(w.pdFeatures, "panelFeatures").Controls)
					cb.Checked = cb.Text == "CASE Hardware Configurator";
				TestCD.Next(w);
				Assert.Same(w.pdConfirm, w.ps.actualPage);
				Assert.Equal("HWC_5.3", Tasks(w));                                              // needs no common program
			}
			finally
			{
				TestCD.Close(w);
			}
		}
	}
}
