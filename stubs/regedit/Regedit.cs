// Stand-in for the Windows program regedit, as the launcher starts it: "regedit /s <file.reg>"
// imports a .reg file (keys, string values and dword values) into the registry that Mono keeps.
using System;
using System.IO;
using Microsoft.Win32;

namespace TgStubs
{
    static class Regedit
    {
        static int Main(string[] args)
        {
            RegistryKey key = null;
            foreach (string arg in args)
            {
                if (arg.Equals("/s", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (string raw in File.ReadAllLines(arg.Trim().Trim('"')))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        key?.Close();
                        key = OpenRoot(line.Substring(1, line.Length - 2));
                    }
                    else if (key != null && line.StartsWith("\"") && line.Contains("="))
                    {
                        int eq = line.IndexOf("\"=") + 1;
                        string name = line.Substring(1, eq - 2);
                        string value = line.Substring(eq + 1);
                        // Only dword: values and quoted string values are written in this stub;
                        // regedit also imports hex: values and @ default values, which this stub
                        // skips.
                        if (value.StartsWith("dword:"))
                            key.SetValue(name, Convert.ToInt32(value.Substring(6), 16), RegistryValueKind.DWord);
                        else
                            key.SetValue(name, value.Trim('"').Replace("\\\\", "\\"), RegistryValueKind.String);
                    }
                }
                key?.Close();
                key = null;
            }
            return 0;
        }

        // "HKEY_LOCAL_MACHINE\SOFTWARE\..." -> the sub key, created when missing
        static RegistryKey OpenRoot(string path)
        {
            int cut = path.IndexOf('\\');
            string root = path.Substring(0, cut);
            RegistryKey hive = root == "HKEY_CURRENT_USER" ? Registry.CurrentUser
                : root == "HKEY_CLASSES_ROOT" ? Registry.ClassesRoot : Registry.LocalMachine;
            return hive.CreateSubKey(path.Substring(cut + 1));
        }
    }
}
