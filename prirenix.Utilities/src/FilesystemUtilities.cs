/*
 * Stand-alone file-system helpers: trimming one leading dot from an extension, searching the
 * Windows Uninstall registry keys for an application name, and reading the free space on a
 * directory's drive; none of them keeps state.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace prirenix.Utilities
{
    public static class FilesystemUtilities
    {
        public static string FileExtensionWithoutDot(string extension)
        {
            // Only one dot is removed: "..txt" gives ".txt", "txt" comes back as it is, and a null
            // extension throws.
            return extension.StartsWith(".") ? extension.Substring(1) : extension;
        }

        /// <summary>
        /// True when an Uninstall entry, machine-wide or the user's own, has a DisplayName
        /// holding the application name.
        /// </summary>
        public static bool IsApplicationInstalled(string applicationName, StringComparison comparison)
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // The machine-wide key is searched before the user's, and the first match ends the
            // search; a root without the Uninstall key is skipped.
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = root.OpenSubKey(uninstall))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                        {
                            // A subkey that was listed but is gone when opened gives null, and a
                            // DisplayName that is missing or not a string is skipped.
                            string displayName = subKey?.GetValue("DisplayName") as string;
                            // A name found anywhere in DisplayName counts, not only an exact
                            // match.
                            if (displayName != null && displayName.IndexOf(applicationName, comparison) >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Bytes free to the user on the drive that holds the directory.
        /// </summary>
        public static ulong GetDirectoryFreeSpace(DirectoryInfo directory)
        {
            return (ulong)new DriveInfo(directory.Root.FullName).AvailableFreeSpace;
        }
    }
}
