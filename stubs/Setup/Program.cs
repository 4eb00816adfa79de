// Setup step that stands in for a Windows machine with Word installed: Mono's registry is
// file-backed and empty, so this registers the keys the programs read and creates the AppData
// folder that their logs are written to.
using System;
using System.IO;
using Microsoft.Win32;

namespace Setup
{
    static class Program
    {
        static void Main()
        {
            Registry.ClassesRoot.CreateSubKey(@"Word.Application\CurVer").SetValue("", "Word.Application.14");
            using (RegistryKey ndp = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
            {
                ndp.CreateSubKey("CDF");
                ndp.CreateSubKey(@"v4\Full").SetValue("Install", 1);
            }
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MAXQDA11"));
            Console.WriteLine("Registered Word.Application and the .NET Framework keys");
        }
    }
}
