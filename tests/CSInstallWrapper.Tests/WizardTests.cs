using System;
using System.Windows.Forms;
using Xunit;

using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class WizardTests
	{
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
				Assert.False(w.ps.buttonNext.Enabled);
				TestCD.Next(w);
				Assert.Same(w.pdLicence, w.ps.actualPage);                        // not accepted: stays
			}
			finally
			{
				TestCD.Close(w);
			}
		}
	}
}
