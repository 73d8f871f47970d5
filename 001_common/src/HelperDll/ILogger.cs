using System;

namespace _HelperDll
{
	/// <summary>
	/// Receiver of the log lines written through Helper.Logger (the Wrapper form).
	/// </summary>
	public interface ILogger
	{
		void Log(string logMessage);
	}
}
