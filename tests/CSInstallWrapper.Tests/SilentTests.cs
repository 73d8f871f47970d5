using System;
using System.IO;
using Xunit;
using Microsoft.Win32;

using _CSInstallWrapper;

namespace CSInstallWrapper.Tests
{
	public class SilentTests
	{
		[Fact]
		public void SilentInstallOfAProfileInstallsItsProgramsAndEndsWithZero()
		{
			TestCD.New();
			Wrapper w = TestCD.Start(TestCD.Folders("-Silent:yes", "/eula=agree", "/profile=Standard"));
			try
			{
				Assert.Equal(Wrapper.ErrorCondition.finishSuccess, w.errorCondition);
				Assert.Equal(0, Environment.ExitCode);
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Suite/CASESuite.exe")));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "programs/CASE-Tools/CASE-HWC/CASE_HWC.exe")));
				Assert.False(Directory.Exists(Path.Combine(TestCD.Root, "programs/CASE-Docu")));       // not in the profile
				Assert.Equal("5.3.0.1", Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\_CASE-Package\5.3", "Version", null));
				Assert.Equal("{6a1f0e55-5353-4c0d-8c35-ca5e53000001}", Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Talnodor\CASE\CASE-Suite\5.3", "ProductCode", null));
				Assert.True(File.Exists(Path.Combine(TestCD.Root, "libraries/Components/example-library.txt")));   // library import
			}
			finally
			{
				TestCD.Close(w);
			}
		}
	}
}
