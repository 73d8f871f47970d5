using System;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	static class Program
	{
		/// <summary>
		/// Runs the installation wizard; the exit code tells how the installation ended.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Only help asked for (/help, or /s alone): nothing to install
			if (Array.Exists(args, s => s.ToLower() == "/help") || (args.Length == 1 && args[0].ToLower() == "/s"))
				return 0;

			Application.EnableVisualStyles();
			Wrapper wrapper = new Wrapper();
			Application.Run(wrapper);
			if (wrapper.doDelayedReboot)
				wrapper.DoReboot();
			return Environment.ExitCode;
		}
	}
}
