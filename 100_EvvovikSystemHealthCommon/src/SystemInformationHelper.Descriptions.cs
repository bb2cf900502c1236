using System.Collections.Generic;

namespace Evvovik.SystemHealth.Common
{
    /// <summary>
    ///     The readable descriptions of the system information keys, shown beside the values and
    ///     written to the log.
    /// </summary>
    public static partial class SystemInformationHelper
    {
        /// <summary>
        /// The collection initializer calls Add, so two keys with the same value throw here. That
        /// surfaces as a TypeInitializationException on the first use of the class.
        /// </summary>
        static SystemInformationHelper()
        {
            // Each key constant needs its own entry here to have a description.
            _systemInformationDescriptionDictionary = new Dictionary<string, string>
            {
                { MachineNameKey, "Machine name" },
                { CpuTypeKey, "CPU type" },
                { CpuUtilizationKey, "CPU utilization" },
                { DBServerNameKey, "Database server name" },
                { DBDataPathKey, "Database data path" },
                { DBLogPathKey, "Database log path" },
                { DBTempPathKey, "Database temp path" },
                { OsLastUpdateKey, "Last OS update" },
                { OsVersionKey, "OS version" },
                { IsNorvalinLoadedKey, "Norvalin suite loaded" },
                { CalendarKey, "Calendar" },
                { LanguageKey, "Language" },
                { NumberFormatKey, "Number format" },
                { TotalStartupTimeKey, "Total startup time" },
                { ModulesTotalStartupTimeKey, "Modules total startup time" },
                { CoreModulesStartupTimeKey, "Core modules startup time" },
                { ExtensionModulesStartupTimeKey, "Extension modules startup time" },
                { ApiExtensionsStartupTimeKey, "API extensions startup time" },
                { MainWindowStartupTimeKey, "Main window startup time" },
                { IsPDataRemoteKey, "PData is remote" },
                { IsSPDataRemoteKey, "Secure PData is remote" },
                { IsRaidInUseKey, "RAID in use" },
                { IsVirtualMachineKey, "Virtual machine" },
                { PageFileSizeKey, "Page file size" },
                { RamSizeKey, "RAM size" },
                { VirtualMemorySizeKey, "Virtual memory size" },
                { RamUtilizationKey, "RAM utilization" }
            };
        }
    }
}
