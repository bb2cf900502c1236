using System;
using System.IO;
using Microsoft.Win32;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Facts about the machine the process runs on.
    /// </summary>
    public static class SystemEnvironment
    {
        private const string CryptographyKey = @"SOFTWARE\Microsoft\Cryptography";
        private const string MachineGuidValue = "MachineGuid";
        private const string MachineIdFile = "/etc/machine-id";

        /// <summary>
        /// The unique identifier of this machine: the MachineGuid Windows sets up at installation (read from the
        /// 64-bit registry view, so a 32-bit process gets the same value), or the machine-id elsewhere. It stays
        /// the same across restarts and differs between machines.
        /// </summary>
        /// <exception cref="InvalidOperationException">The machine has no identifier.</exception>
        public static string GetMachineUid()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                using (var key = baseKey.OpenSubKey(CryptographyKey))
                {
                    var machineGuid = key?.GetValue(MachineGuidValue) as string;
                    if (!string.IsNullOrWhiteSpace(machineGuid))
                    {
                        return machineGuid.Trim();
                    }
                }
            }
            else if (File.Exists(MachineIdFile))
            {
                var machineId = File.ReadAllText(MachineIdFile).Trim();
                if (machineId.Length > 0)
                {
                    return machineId;
                }
            }

            throw new InvalidOperationException("The identifier of this machine could not be read.");
        }
    }
}
