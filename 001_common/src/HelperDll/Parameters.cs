using System;

namespace _HelperDll
{
	/// <summary>
	/// The settings given on the command line (Wrapper.CommandLineArgs), read by the pages.
	/// </summary>
	public static class Parameters
	{
		public static bool Silent = false;
		public static string Language = "";
		public static bool InstallLibraries = true;
		public static string LibraryZipFile = "";
		public static string LibrarySource = "";
		public static bool LibraryByLanguage = false;
		public static bool ShowErrors = true;
		public static bool ShowLicenseAgreement = true;
		public static bool ShowFolderSelection = false;
		public static string DestinationRootFolder = "";
		public static string LibraryDestinationRootFolder = "";
		public static bool ShowSummary = true;
		public static bool ShowProgress = true;
		public static bool DoLicenseCheck = true;
		public static string RunConflict = "";           // ask, kill or abort
		public static string Profile = "";               // profile preselected on the profile page

		public static void SetRunConflict(string sConflict)
		{
			RunConflict = sConflict.Trim('"').ToLower();
		}

		public static void SetProfile(string sProfile)
		{
			Profile = sProfile.Trim('"');
		}
	}
}
