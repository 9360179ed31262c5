/*
 * Reads machine details from the HKLM registry hive. RetrieveComputerModel returns the
 * manufacturer and version pair, or null on any failure. FriendlyOSName builds an OS name through
 * HKLM_GetString and falls back to an empty string.
 */
using System;
using Microsoft.Win32;

namespace ZalroDex.Utility
{
    /// <summary>
    /// Computer Properties
    /// </summary>
    public static class ComputerProperties
    {
        /// <summary>
        /// Retrieves the computer model from the registry
        /// </summary>
        /// <returns>The model name</returns>
        public static Tuple<string, string> RetrieveComputerModel()
        {
            try
            {
                // Each OpenSubKey returns null when the subkey is missing, so the next call throws
                // and the catch returns null.
                RegistryKey localMachineRegistryKey = Registry.LocalMachine;
                localMachineRegistryKey = localMachineRegistryKey.OpenSubKey("SYSTEM", false);
                localMachineRegistryKey = localMachineRegistryKey.OpenSubKey("HardwareConfig", false);
                localMachineRegistryKey = localMachineRegistryKey.OpenSubKey("Current", false);

                // A missing value makes GetValue return null, and ToString then throws into the
                // same catch.
                string systemManufacturer = localMachineRegistryKey.GetValue("SystemManufacturer").ToString();
                string systemVersion = localMachineRegistryKey.GetValue("SystemVersion").ToString();

                return new Tuple<string, string>(systemManufacturer, systemVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when the key can't be opened or reading throws.
        /// </summary>
        private static string HKLM_GetString(string path, string key)
        {
            try
            {
                var rk = Registry.LocalMachine.OpenSubKey(path);
                if (rk == null) return "";
                return (string)rk.GetValue(key);
            }
            catch
            {
                return "";
            }
        }

        public static string FriendlyOSName()
        {
            try
            {
                String ProductName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
                String CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");

                if (ProductName != "")
                {
                    // For example, "Windows 7 Professional" with CSDVersion "Service Pack 1"
                    // becomes "Microsoft Windows 7 Professional Service Pack 1".
                    return (ProductName.StartsWith("Microsoft") ? "" : "Microsoft ") + ProductName +
                           (CSDVersion != "" ? " " + CSDVersion : "");
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
