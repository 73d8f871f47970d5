using System;
using System.Diagnostics;

namespace _CSInstallWrapper
{
	public partial class Wrapper
	{
		public enum ErrorCondition
		{
			noError,
			abortImmediately,
			launchCondition,
			finishOnHelp,
			finishSuccess,
			userBeforeInstall,
			userDuringInstall,
			userDuringUninstall,
			changeCD,
			cannotStopCSProcesses,
			cannotFallbackLibraryDestinationFolder,
			cannotFallbackProgramsDestinationFolder,
			cannotImportLibraries
		}

		public enum FallbackCondition
		{
			noFallback,
			fallbackOnInstallFolder,
			fallbackOnLibraryFolder
		}

		/// <summary>
		/// Restarts the computer (shutdown.exe of the host); this program ends with it.
		/// </summary>
		public void DoReboot()
		{
			Log("Restart of the computer");
			try
			{
				Process.Start("shutdown.exe", "/r /t 0").WaitForExit();
			}
			catch (Exception ex)
			{
				Log("Restart failed: " + ex.Message);
				return;
			}
			CloseLog();
			Environment.Exit(Environment.ExitCode);
		}

		// What these two steps changed is not known: they only leave their trace in the log.
		public void ApplyCS52Patch1()
		{
			Log("ApplyCS52Patch1: nothing to change");
		}

		public void CheckSUpdate()
		{
			Log("CheckSUpdate: nothing to change");
		}
	}
}
