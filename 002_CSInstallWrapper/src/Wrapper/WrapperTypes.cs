using System;

namespace _CSInstallWrapper
{
	/// <summary>
	/// What to do with a program that is to be installed (PropertyDialogInstall.DoInstall).
	/// </summary>
	public enum RetVal
	{
		notFound,
		keepOldAndSkipNew,
		deinstallOldAndInstallNew,
		repair
	}

	public class ToolsShortcut
	{
	}

	public static class WrapperConstants
	{
		public const int CLCID_GERMAN = 0x07;           // CultureInfo.LCID of the neutral culture "de"
		public const int CLCID_FRENCH = 0x0C;           // CultureInfo.LCID of the neutral culture "fr"
	}
}
