using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using _HelperDll;
using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	/// <summary>
	/// A copy of the example CD in a fresh lower-case folder and an empty registry; the wizard started on it
	/// with a command line, as CSInstallWrapper.exe in the CD's wrapper folder is started.
	/// </summary>
	static class TestCD
	{
		/// <summary>
		/// Resolved in the running Mono runtime. It sets the arguments that
		/// Environment.GetCommandLineArgs returns, which the Wrapper constructor then reads.
		/// </summary>
		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		/// <summary>
		/// Parent folder of the test registry, e.g. MONO_REGISTRY_PATH=/tmp/t/registry gives
		/// /tmp/t. Without the variable this is "/", which New refuses.
		/// </summary>
		public static string Root = Path.GetDirectoryName(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "/etc");
		public static string Folder;                                   // the CD: <Folder>/wrapper/CSConfig.xml

		public static string Example
		{
			get
			{
				// Walks up from the test binaries to the folder holding example/cd. If none
				// exists, s becomes null and Path.Combine throws.
				string s = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(s, "example/cd")))
					s = Path.GetDirectoryName(s);
				return Path.Combine(s, "example");
			}
		}

		/// <summary>
		/// A fresh CD from the example; with a text, the config is the example's with that replacement.
		/// </summary>
		public static string New(string sFind = null, string sReplace = null)
		{
			// New deletes registry keys and folders below Root, so this check must come first.
			if (!Root.StartsWith("/tmp/"))
				throw new InvalidOperationException("the tests need their own registry: run them with test.runsettings");
			// With false, a missing Software key is no error, as on a first run.
			Registry.LocalMachine.DeleteSubKeyTree("Software", false);
			Environment.CurrentDirectory = Root;                           // the Install page went into a package folder
			// Each folder is recreated empty, so files from an earlier test can't satisfy an
			// assertion.
			foreach (string sDir in new string[] { Path.GetTempPath(), Path.Combine(Root, "programs"), Path.Combine(Root, "libraries"), Path.Combine(Root, "cd"), Path.Combine(Root, "CASE-Suite-Libraries") })
			{
				if (Directory.Exists(sDir))
					Directory.Delete(sDir, true);
				Directory.CreateDirectory(sDir);
			}
			Folder = Path.Combine(Root, "cd");
			Copy(Path.Combine(Example, "cd"), Folder);
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			// Every package folder with a package.xml gets the test Installer.exe as its
			// setup.exe.
			foreach (string sPackage in Directory.GetFiles(Path.Combine(Folder, "packages"), "package.xml", SearchOption.AllDirectories))
				File.Copy(Path.Combine(sBin, "Installer.exe"), Path.Combine(Path.GetDirectoryName(sPackage), "setup.exe"));
			File.Copy(Path.Combine(sBin, "SLibSynControls.dll"), Path.Combine(Folder, "packages/casesuite/SLibSynControls.dll"));
			Copy(Path.Combine(Example, "CASE-Suite-Libraries"), Path.Combine(Root, "CASE-Suite-Libraries"));
			// msiexec.exe and shutdown.exe of the host: the stand-ins on PATH
			string sPath = Path.Combine(Root, "bin");
			Directory.CreateDirectory(sPath);
			foreach (string[] s in new string[][] { new string[] { "msiexec.exe", "Installer.exe" }, new string[] { "shutdown.exe", "shutdown.exe" } })
			{
				// The script runs the named assembly under mono and passes on all arguments.
				File.WriteAllText(Path.Combine(sPath, s[0]), "#!/bin/sh\nexec mono \"" + Path.Combine(sBin, s[1]) + "\" \"$@\"\n");
				// The chmod has to finish before any test starts the script.
				Process.Start("chmod", "+x \"" + Path.Combine(sPath, s[0]) + "\"").WaitForExit();
			}
			// Prepended once per process. Later calls find it at the front already.
			if (!Environment.GetEnvironmentVariable("PATH").StartsWith(sPath))
				Environment.SetEnvironmentVariable("PATH", sPath + ":" + Environment.GetEnvironmentVariable("PATH"));
			if (sFind != null)
			{
				string sConfig = Path.Combine(Folder, "wrapper/CSConfig.xml");
				string sText = File.ReadAllText(sConfig);
				// If the text is missing, this throws rather than running the test on the
				// unchanged example config.
				if (!sText.Contains(sFind))
					throw new ArgumentException(sFind);
				// Every occurrence is replaced, not only the first.
				File.WriteAllText(sConfig, sText.Replace(sFind, sReplace));
			}
			return Folder;
		}

		/// <summary>
		/// Copies recursively. The destination must not hold these files, since File.Copy doesn't
		/// overwrite.
		/// </summary>
		private static void Copy(string sSource, string sDest)
		{
			Directory.CreateDirectory(sDest);
			foreach (string sFile in Directory.GetFiles(sSource))
				File.Copy(sFile, Path.Combine(sDest, Path.GetFileName(sFile)));
			foreach (string sDir in Directory.GetDirectories(sSource))
				Copy(sDir, Path.Combine(sDest, Path.GetFileName(sDir)));
		}

		/// <summary>
		/// The wizard, started with -root: on the CD and these arguments, its window shown.
		/// </summary>
		public static Wrapper Start(params string[] args)
		{
			// Parameters is static and all tests share one process, so each start resets it;
			// otherwise a previous test's arguments would carry over.
			Parameters.Silent = false;
			Parameters.Language = "";
			Parameters.InstallLibraries = true;
			Parameters.LibraryZipFile = "";
			Parameters.LibrarySource = "";
			Parameters.LibraryByLanguage = false;
			Parameters.ShowErrors = true;
			Parameters.ShowLicenseAgreement = true;
			Parameters.ShowFolderSelection = false;
			Parameters.DestinationRootFolder = "";
			Parameters.LibraryDestinationRootFolder = "";
			Parameters.RunConflict = "";
			Parameters.Profile = "";
			((System.Collections.IDictionary)typeof(PropertyDialogFeatures).GetField("dictChecked", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();   // a new process has no check box states
			// Set by the previous run. Reset so this run's result stands alone.
			Environment.ExitCode = 0;

			string[] argv = new string[args.Length + 2];
			argv[0] = Path.Combine(Folder, "wrapper/csinstallwrapper.exe");
			argv[1] = "-root:" + Folder;
			args.CopyTo(argv, 2);
			mono_runtime_set_main_args(argv.Length, argv);
			Wrapper w = new Wrapper();
			w.Show();
			// Handles the queued messages so the first page is up before the caller acts.
			Application.DoEvents();
			return w;
		}

		/// <summary>
		/// The usual folder arguments: programs and libraries below the test folder.
		/// </summary>
		public static string[] Folders(params string[] args)
		{
			string[] argv = new string[args.Length + 2];
			argv[0] = "-DestinationRootFolder:" + Path.Combine(Root, "programs");
			argv[1] = "-LibraryRootFolder:" + Path.Combine(Root, "libraries");
			args.CopyTo(argv, 2);
			return argv;
		}

		/// <summary>
		/// The wizard started and gone on to the Path page, the licence accepted.
		/// </summary>
		public static Wrapper ToPath(params string[] args)
		{
			Wrapper w = Start(args);
			Next(w);
			WizardTests.Check(w.pdLicence, "rbAccept");
			Next(w);
			Xunit.Assert.Same(w.pdPath, w.ps.actualPage);
			return w;
		}

		public static void Next(Wrapper w)
		{
			w.ps.PressButton(PropertySheet.Buttons.btNEXT);
			Application.DoEvents();
		}

		public static void Close(Wrapper w)
		{
			w.CloseLog();                                                  // Mono: Application.Exit raises no FormClosed
			w.Close();
			w.Dispose();
			Environment.ExitCode = 0;
		}
	}
}
