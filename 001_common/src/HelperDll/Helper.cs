using System;
using System.Windows.Forms;

namespace _HelperDll
{
	/// <summary>
	/// Messages to the user. In silent mode no window is opened: the text goes to the log
	/// and the affirmative answer is returned.
	/// </summary>
	public static class Helper
	{
		public static ILogger Logger;

		public static void Show(string sText)
		{
			Show(sText, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static DialogResult Show(string sText, string sCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (!Parameters.Silent)
				return MessageBox.Show(sText, sCaption, buttons, icon);

			if (Logger != null)
				Logger.Log(sText);
			if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
				return DialogResult.Yes;
			return DialogResult.OK;
		}
	}
}
