// Stand-in for Windows Installer (msiexec.exe) and for an InstallShield-style package setup.exe.
// It does an installer's work on the example's package files (example/cd/packages, a small XML format
// of the example's own): it lays the package's files into a folder and registers the product under
// HKLM\Software\Microsoft\Windows\CurrentVersion\Uninstall\<ProductCode>; "/x<ProductCode>" removes both.
//   as msiexec (started as msiexec.exe or Installer.exe): /i <package file> | /i <ProductCode> (repair)
//                 | /x <ProductCode>; /q, /quiet, /passive, /L* <file> and the like are accepted and ignored.
//   as setup.exe (any other name): installs the package.xml beside itself into INSTALLDIR, taken from
//                 /v"... INSTALLDIR=\"<dir>\" ..." (or the form Mono's argument splitting leaves of it).
// Without INSTALLDIR a package installs into its <DefaultFolder>: a registry value plus a sub-folder.
// Exit codes reach the caller cut to 8 bits, so they stay below 256:
// 0 success, 67 (= 1603 cut) the package cannot be read or installed, 69 (= 1605 cut) unknown product,
// 87 invalid command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;

namespace Installer
{
    internal static class Program
    {
        private const string UninstallRoot = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        private const int ExitFailure = 67;
        private const int ExitUnknownProduct = 69;
        private const int ExitBadArguments = 87;

        private static int Main(string[] args)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix
                    && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
                    return Fail(ExitFailure, "MONO_REGISTRY_PATH is not set; refusing to write the machine's registry");

                string exe = Assembly.GetEntryAssembly().Location;
                string name = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
                if (name == "msiexec" || name == "installer")
                    return RunAsMsiexec(args);

                string package = Path.Combine(Path.GetDirectoryName(exe), "package.xml");
                return Install(package, GetProperty(string.Join(" ", args), "INSTALLDIR"));
            }
            catch (Exception e)
            {
                return Fail(ExitFailure, e.Message);
            }
        }

        private static int RunAsMsiexec(string[] args)
        {
            string action = null;
            string target = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i].ToLowerInvariant();
                if (a.Length < 2 || (a[0] != '/' && a[0] != '-'))
                    continue;
                string verb = a.Substring(1, 1);
                if ((verb == "i" || verb == "x") && action == null && (a.Length == 2 || a[2] == '{'))
                {
                    action = verb;
                    target = a.Length > 2 ? args[i].Substring(2) : (i + 1 < args.Length ? args[++i] : null);
                }
            }
            if (action == null || string.IsNullOrEmpty(target))
                return Fail(ExitBadArguments, "usage: msiexec /i <package file> | /i <ProductCode> | /x <ProductCode> [options]");

            if (action == "x")
                return Uninstall(target);
            string installDir = GetProperty(string.Join(" ", args), "INSTALLDIR");
            if (!target.StartsWith("{"))
                return Install(Path.GetFullPath(target), installDir);

            // repair: install the recorded package again into its recorded folder
            string keyName = FindProductKey(target);
            if (keyName == null)
                return Fail(ExitUnknownProduct, "product not installed: " + target);
            string package, folder;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                package = (string)key.GetValue("PackageFile", "");
                folder = (string)key.GetValue("InstallLocation", "");
            }
            return Install(package, string.IsNullOrEmpty(installDir) ? folder : installDir);
        }

        private static int Install(string packageFile, string installDir)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(packageFile);
            }
            catch (Exception e)
            {
                return Fail(ExitFailure, "cannot read package " + packageFile + ": " + e.Message);
            }
            XmlElement root = doc.DocumentElement;
            string code = Text(root, "ProductCode");
            string displayName = Text(root, "DisplayName");
            string displayVersion = Text(root, "DisplayVersion");
            if (root.Name != "Package" || code == "" || displayName == "" || displayVersion == "")
                return Fail(ExitFailure, "not a package (Package with ProductCode, DisplayName, DisplayVersion): " + packageFile);

            string folder = string.IsNullOrEmpty(installDir) ? GetDefaultFolder(root) : installDir;
            if (string.IsNullOrEmpty(folder))
                return Fail(ExitFailure, "no INSTALLDIR given and no default folder for " + packageFile);
            folder = Path.GetFullPath(folder);

            if (FindProductKey(code) != null)
                Uninstall(code);

            string packageDir = Path.GetDirectoryName(packageFile);
            Directory.CreateDirectory(folder);
            List<string> files = new List<string>();
            foreach (XmlNode node in root.SelectNodes("File"))
            {
                string target = Path.Combine(folder, Path.GetFileName(node.InnerText.Trim()));
                File.Copy(Path.Combine(packageDir, node.InnerText.Trim()), target, true);
                files.Add(target);
            }

            string sep = Path.DirectorySeparatorChar.ToString();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallRoot + @"\" + code))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayVersion", displayVersion);
                key.SetValue("InstallLocation", folder.EndsWith(sep) ? folder : folder + sep);
                key.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"));
                key.SetValue("InstallSource", packageDir + sep);
                key.SetValue("UninstallString", "MsiExec.exe /X" + code);
                // the stand-in's own values, read by repair and uninstall
                key.SetValue("PackageFile", packageFile);
                key.SetValue("InstalledFiles", files.ToArray(), RegistryValueKind.MultiString);
            }
            Console.WriteLine("Installed " + displayName + " " + displayVersion + " (" + code + ") into " + folder);
            return 0;
        }

        private static int Uninstall(string code)
        {
            string keyName = FindProductKey(code);
            if (keyName == null)
                return Fail(ExitUnknownProduct, "product not installed: " + code);
            string[] files;
            string location;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                files = key.GetValue("InstalledFiles", new string[0]) as string[] ?? new string[0];
                location = ((string)key.GetValue("InstallLocation", "")).TrimEnd('/', '\\');
            }
            foreach (string file in files)
            {
                if (File.Exists(file))
                    File.Delete(file);
                // remove the folders that became empty, up to and including the install folder
                string dir = Path.GetDirectoryName(file);
                while (!string.IsNullOrEmpty(dir) && location != "" && dir.StartsWith(location)
                       && Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                {
                    Directory.Delete(dir);
                    dir = Path.GetDirectoryName(dir);
                }
            }
            Registry.LocalMachine.DeleteSubKeyTree(keyName);
            Console.WriteLine("Removed " + code);
            return 0;
        }

        // the path of the product's Uninstall key, product code compared case-insensitively; null when absent
        private static string FindProductKey(string code)
        {
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(UninstallRoot))
            {
                if (root == null)
                    return null;
                foreach (string name in root.GetSubKeyNames())
                    if (string.Equals(name, code.Trim(), StringComparison.OrdinalIgnoreCase))
                        return UninstallRoot + @"\" + name;
            }
            return null;
        }

        // <DefaultFolder Key="Software\..." Value="InstallPath">sub-folder</DefaultFolder>, as an MSI's AppSearch would find it
        private static string GetDefaultFolder(XmlElement root)
        {
            XmlElement node = root.SelectSingleNode("DefaultFolder") as XmlElement;
            if (node == null)
                return null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(node.GetAttribute("Key")))
            {
                string value = key == null ? null : key.GetValue(node.GetAttribute("Value")) as string;
                return string.IsNullOrEmpty(value) ? null : Path.Combine(value, node.InnerText.Trim());
            }
        }

        // NAME=value, NAME="value" or NAME=\"value\" anywhere in the joined command line
        private static string GetProperty(string commandLine, string name)
        {
            int i = commandLine.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
            if (i < 0)
                return null;
            string rest = commandLine.Substring(i + name.Length + 1);
            bool escaped = rest.StartsWith("\\\"");
            if (escaped)
                rest = rest.Substring(1);
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                string value = end < 0 ? rest.Substring(1) : rest.Substring(1, end - 1);
                return escaped && value.EndsWith("\\") ? value.Substring(0, value.Length - 1) : value;
            }
            int stop = rest.IndexOfAny(new[] { ' ', '\t', '"' });
            return stop < 0 ? rest : rest.Substring(0, stop);
        }

        private static string Text(XmlElement root, string name)
        {
            XmlNode node = root.SelectSingleNode(name);
            return node == null ? "" : node.InnerText.Trim();
        }

        private static int Fail(int code, string message)
        {
            Console.Error.WriteLine("Installer: " + message);
            return code;
        }
    }
}
