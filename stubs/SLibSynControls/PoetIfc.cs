// Stand-in for the CASE Suite's library importer SLibSynControls.dll, which the wizard's Done page loads
// from the installed CASE-Suite folder and calls through reflection (PropertyDialogDone.CallLibraryImport).
// It unpacks library zip files into the library folder; no UI.
// Results: 0 imported, -2 nothing to import (as a closed dialog), 1 error (text in GetLastErrorText).
using System;
using System.IO;
using System.IO.Compression;

namespace Talnodor.LibSynchronizer.SLibSynControls
{
    public class PoetIfc
    {
        private string lastError = "";

        public PoetIfc()
        {
        }

        // dialog form: imports every zip file in the source folder
        public int ImportLibrary(string libraryFolder, string sourceFolder)
        {
            lastError = "";
            if (!Directory.Exists(sourceFolder))
                return Error("library source folder not found: " + sourceFolder);
            string[] zips = Directory.GetFiles(sourceFolder, "*.zip");
            if (zips.Length == 0)
                return -2;
            Array.Sort(zips, StringComparer.Ordinal);
            foreach (string zip in zips)
                if (Extract(libraryFolder, zip) != 0)
                    return 1;
            return 0;
        }

        // silent form: imports one zip file of the source folder
        public int ImportLibrary(string libraryFolder, string sourceFolder, bool silent, string zipFile, bool showErrors)
        {
            lastError = "";
            return Extract(libraryFolder, Path.Combine(sourceFolder, zipFile));
        }

        public string GetLastErrorText()
        {
            return lastError;
        }

        private int Extract(string libraryFolder, string zipFile)
        {
            try
            {
                string root = Path.GetFullPath(libraryFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                using (ZipArchive archive = ZipFile.OpenRead(zipFile))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (!target.StartsWith(root))
                            return Error(zipFile + ": entry outside the library folder: " + entry.FullName);
                        if (entry.Name == "")
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                return Error("cannot import " + zipFile + ": " + e.Message);
            }
        }

        private int Error(string text)
        {
            lastError = text;
            return 1;
        }
    }
}
