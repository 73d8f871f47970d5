/*
 * Walks the interactive wizard with the Custom profile, checking which page each Next and Back
 * shows. Check is the shared helper the other tests use to select a radio button by its control
 * name.
 */
using System;
using System.Windows.Forms;
using Xunit;

using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class WizardTests
	{
		/// <summary>
		/// The search reaches nested controls; [0] or the cast throws if no radio button of that
		/// name exists.
		/// </summary>
		public static void Check(Control page, string sName)
		{
			((RadioButton)page.Controls.Find(sName, true)[0]).Checked = true;
		}

		[Fact]
		public void NextWalksThePagesAndBackReturnsTheWayTaken()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders("/profile=Custom"));
			try
			{
				Assert.Same(w.pdEntry, w.ps.actualPage);
				TestCD.Next(w);
				Assert.Same(w.pdLicence, w.ps.actualPage);
				// Next stays disabled until the licence is accepted, and pressing it anyway keeps
				// the wizard on the same page.
				Assert.False(w.ps.buttonNext.Enabled);
				TestCD.Next(w);
				Assert.Same(w.pdLicence, w.ps.actualPage);                        // not accepted: stays
				Check(w.pdLicence, "rbAccept");
				TestCD.Next(w);
				Assert.Same(w.pdPath, w.ps.actualPage);
				TestCD.Next(w);
				Assert.Same(w.pdProfile, w.ps.actualPage);
				TestCD.Next(w);
				Assert.Same(w.pdFeatures, w.ps.actualPage);                       // Custom: check boxes
				w.ps.PressButton(PropertySheet.Buttons.btBACK);
				Assert.Same(w.pdProfile, w.ps.actualPage);
				TestCD.Next(w);
				// Every feature box is checked before going on to Confirm.
				foreach (CheckBox cb in w.pdFeatures.Controls.Find("panelFeatures", true)[0].Controls)
					cb.Checked = true;
				TestCD.Next(w);
				Assert.Same(w.pdConfirm, w.ps.actualPage);
				w.ps.PressButton(PropertySheet.Buttons.btBACK);
				Assert.Same(w.pdFeatures, w.ps.actualPage);
				// Two Backs from Features pass Profile and end on Path, the way Next came.
				w.ps.PressButton(PropertySheet.Buttons.btBACK);
				w.ps.PressButton(PropertySheet.Buttons.btBACK);
				Assert.Same(w.pdPath, w.ps.actualPage);
			}
			finally
			{
				TestCD.Close(w);
			}
		}
	}
}
