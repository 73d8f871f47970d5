/*
 * Puts a white 60-pixel header with a bold title label above the base page and moves the inherited
 * panelDialogs down to y 60 with height 250, so header and content together fill 500 by 310.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Wizard page with a header showing the title of the page (labelTitle1).
	/// </summary>
	public class PropertyPageInfo : PropertyPageEmpty
	{
		protected Panel panelHeader;
		protected Label labelTitle1;

		public PropertyPageInfo()
		{
			labelTitle1 = new Label();
			labelTitle1.Location = new Point(20, 20);
			labelTitle1.Size = new Size(460, 24);
			labelTitle1.Font = new Font(labelTitle1.Font, FontStyle.Bold);
			panelHeader = new Panel();
			panelHeader.Name = "panelHeader";
			panelHeader.BackColor = Color.White;
			panelHeader.Location = new Point(0, 0);
			panelHeader.Size = new Size(500, 60);
			panelHeader.Controls.Add(labelTitle1);
			panelDialogs.Location = new Point(0, 60);
			panelDialogs.Size = new Size(500, 250);
			Controls.Add(panelHeader);
		}
	}
}
