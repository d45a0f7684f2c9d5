/*
 * Finds installed programs by scanning Windows uninstall registry keys for entries whose
 * DisplayName starts with the given name. It reads three places: the 64-bit path under
 * LocalMachine and CurrentUser, and the Wow6432Node path under LocalMachine. The local function
 * adds each match to dbList, which it captures, and duplicates are removed with Distinct only
 * after all three reads.
 */
using System;
using ZalvaZa;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace DrataRa.Utilities
{
    public static class InstalledProgramUtility
    {
        public static List<winspiroApplicationInfo> CheckAppInstallations(string programName)
        {
            #region Variables
            string keyStringLocalMachine64 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string keyStringLocalMachine32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

            var internalProgramName = programName;

            var dbList = new List<winspiroApplicationInfo>();
            #endregion

            ReadKeyInformation(keyStringLocalMachine64, RegistryHive.LocalMachine, internalProgramName);
            ReadKeyInformation(keyStringLocalMachine64, RegistryHive.CurrentUser, internalProgramName);
            ReadKeyInformation(keyStringLocalMachine32, RegistryHive.LocalMachine, internalProgramName);

            // Distinct relies on winspiroApplicationInfo's own equality to decide what counts as a
            // duplicate.
            return dbList.Distinct().ToList();


            #region Local Methods

            void ReadKeyInformation(string address, RegistryHive hive, string CheckprogramName)
            {
                #region Treat follow programs
                // On a 64-bit OS the 64-bit view is opened, so the Wow6432Node path has to be read
                // explicitly to reach 32-bit entries.
                var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var hklm = RegistryKey.OpenBaseKey(hive, registryView))
                {
                    using (var key = hklm.OpenSubKey(address))
                    {
                        // A missing uninstall key adds nothing for that hive.
                        if (key == null)
                        {
                            return;
                        }

                        // Get list of program names that may match with 
                        var applicationKeysWithUninstallEntry = key.GetSubKeyNames().Select(keyName => key.OpenSubKey(keyName));
                        // Each opened subkey is disposed after it is inspected.
                        foreach (var subkey in applicationKeysWithUninstallEntry)
                        using (subkey)
                        {
                            var displayName = subkey.GetValue("DisplayName") as string;
                            // Entries without a string DisplayName are skipped. The prefix match
                            // is case-sensitive, so "Foo 3.1" matches "Foo" but not "foo".
                            if (displayName != null && displayName.StartsWith(internalProgramName))
                            {
                                var appName = subkey.GetValue("DisplayName").ToString();
                                // Missing location, date or version values become null.
                                var appPath = subkey.GetValue("InstallLocation")?.ToString();
                                var appDate = subkey.GetValue("InstallDate")?.ToString();
                                var appVersion = subkey.GetValue("DisplayVersion")?.ToString();

                                dbList.Add(new winspiroApplicationInfo(appName, appPath, appDate, appVersion));
                            }
                        }
                    }
                }
                #endregion
            }

            #endregion

        }
    }
}
