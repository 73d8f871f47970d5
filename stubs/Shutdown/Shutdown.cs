// Stand-in for Windows' shutdown.exe: records the restart request (time and arguments, e.g. "/r /t 0")
// as one line appended to the file named by CSWRAPPER_SHUTDOWN_LOG (default: shutdown.log in the
// temporary folder), exits 0 and restarts nothing.
using System;
using System.IO;

namespace Shutdown
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string log = Environment.GetEnvironmentVariable("CSWRAPPER_SHUTDOWN_LOG");
            if (string.IsNullOrEmpty(log))
                log = Path.Combine(Path.GetTempPath(), "shutdown.log");
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " shutdown " + string.Join(" ", args);
            File.AppendAllText(log, line + Environment.NewLine);
            Console.WriteLine(line);
            return 0;
        }
    }
}
