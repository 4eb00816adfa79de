/*
 * Finds the product's install folder in the 64-bit local machine registry view, keyed by the
 * executing assembly's major and minor version, and caches it for later reads.
 */
using System;
using System.Reflection;

using Microsoft.Win32;

namespace ZenviNix.Core
{
    public static class ZenviNixGlobalProperties
    {
        private static string _LocalExePath;

        public static string LocalExePath
        {
            get
            {
                // The path is computed on the first read only. Assigning a path through the setter
                // skips the registry, and assigning null makes the next read look it up again.
                if (_LocalExePath == null)
                {
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    _LocalExePath = GetLocalExePathForVersion(assembly.GetName().Version);
                }

                return _LocalExePath;
            }

            set
            {
                _LocalExePath = value;
            }
        }

        public static string GetLocalExePathForVersion(Version version)
        {
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var registryKey = localKey.OpenSubKey("SOFTWARE\\Midanex\\BCMax", false))
            {
                if (registryKey != null)
                {
                    var defaultInstallLocation = registryKey.GetValue("InstallLocation", "C:\\BCMax").ToString();
                    // Version 3.2 looks for a value named "InstallLocation_3_2". Without it, the
                    // general InstallLocation value is used, and without that, the fixed default
                    // folder.
                    var fullVersionKeyName = string.Format("InstallLocation_{0}_{1}", version.Major, version.Minor);
                    return registryKey.GetValue(fullVersionKeyName, defaultInstallLocation).ToString();
                }

                return "C:\\BCMax";
            }
        }
    }
}
