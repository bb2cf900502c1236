#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Threading;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.Extensions;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;

#endregion

namespace Evvovik.SystemHealth.Common
{
    /// <summary>
    ///     Helper class to retrieve system information
    /// </summary>
    public static partial class SystemInformationHelper
    {
        #region Private Static Fields

        /// <summary>
        ///     Key for the Machine Name entry
        /// </summary>
        public static string MachineNameKey = "MachineName";

        /// <summary>
        ///     Key for the Cpu type entry
        /// </summary>
        public static string CpuTypeKey = "CpuType";

        /// <summary>
        ///     Key for the Cpu utilization entry
        /// </summary>
        public static string CpuUtilizationKey = "CpuUtilization";

        /// <summary>
        ///     Key for the database server name entry
        /// </summary>
        public static string DBServerNameKey = "DBServerName";

        /// <summary>
        ///     Key for the database data files path entry
        /// </summary>
        public static string DBDataPathKey = "DBDataPath";

        /// <summary>
        ///     Key for the database log files path entry
        /// </summary>
        public static string DBLogPathKey = "DBLogPath";

        /// <summary>
        ///     Key for the database temp path entry
        /// </summary>
        public static string DBTempPathKey = "DBTempPath";

        /// <summary>
        ///     Key for the Last OS update entry
        /// </summary>
        public static string OsLastUpdateKey = "OsLastUpdate";

        /// <summary>
        ///     Key for the OS Version entry
        /// </summary>
        public static string OsVersionKey = "OSVersion";

        /// <summary>
        ///     Key for the is norvalin loaded entry
        /// </summary>
        public static string IsNorvalinLoadedKey = "isNorvalinLoaded";

        /// <summary>
        ///     Key for the Calendar entry
        /// </summary>
        public static string CalendarKey = "Calendar";

        /// <summary>
        ///     Key for the Language entry
        /// </summary>
        public static string LanguageKey = "Language";

        /// <summary>
        ///     Key for the Number format entry
        /// </summary>
        public static string NumberFormatKey = "NumberFormat";

        /// <summary>
        ///     Key for the Total startup time entry
        /// </summary>
        public static string TotalStartupTimeKey = "TotalStartupTime";

        /// <summary>
        ///     Key for the Modules total startup time entry
        /// </summary>
        public static string ModulesTotalStartupTimeKey = "ModulesTotalStartupTime";

        /// <summary>
        ///     Key for the Core modules startup time entry
        /// </summary>
        public static string CoreModulesStartupTimeKey = "CoreModulesStartupTime";

        /// <summary>
        ///     Key for the Extension modules startup time entry
        /// </summary>
        public static string ExtensionModulesStartupTimeKey = "ExtensionModulesStartupTime";

        /// <summary>
        ///     Key for the API Extensions startup time entry
        /// </summary>
        public static string ApiExtensionsStartupTimeKey = "ApiExtensionsStartupTime";

        /// <summary>
        ///     Key for the main Application Window startup time entry
        /// </summary>
        public static string MainWindowStartupTimeKey = "MainWindowStartupTime";

        /// <summary>
        ///     Key for the PData remote (KPS) flag
        /// </summary>
        public static string IsPDataRemoteKey = "IsPDataRemote";

        /// <summary>
        ///     Key for the SPData remote (KPS) flag
        /// </summary>
        public static string IsSPDataRemoteKey = "IsSPDataRemote";

        /// <summary>
        ///     Key for the RAID hardware in use check
        /// </summary>
        public static string IsRaidInUseKey = "IsRaidInUse";

        /// <summary>
        ///     Key for the virtual machine check
        /// </summary>
        public static string IsVirtualMachineKey = "IsVirtualMachine";

        /// <summary>
        ///     Key for the Page file size entry
        /// </summary>
        public static string PageFileSizeKey = "PageFileSize";

        /// <summary>
        ///     Key for the RAM size entry
        /// </summary>
        public static string RamSizeKey = "RamSize";

        /// <summary>
        ///     Key for the Virtual Memory size entry
        /// </summary>
        public static string VirtualMemorySizeKey = "VirtualMemorySize";

        /// <summary>
        ///     Key for the Ram utilization entry
        /// </summary>
        public static string RamUtilizationKey = "RamUtilization";

        /// <summary>
        ///     Dictionary that translates keys to readable descriptions and tool tips
        /// </summary>
        private static Dictionary<string, string> _systemInformationDescriptionDictionary;

        /// <summary>
        ///     The wmic cmd
        /// </summary>
        private static readonly string Wmic = $@"{Environment.SystemDirectory}\wbem\wmic.exe";

        #endregion Private Static Fields

        #region Public Static Methods

        /// <summary>
        ///     Executes a WMIC instruction.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static string ExecuteWmicCmd(string cmd)
        {
            // wmic.exe is resolved under the system directory rather than through PATH. When it is
            // missing, this throws instead of returning empty output, so every caller, including
            // CheckIsVm and GetLastWinUpdateInfo, fails with it.
            if (!File.Exists(Wmic)) throw new Exception("wmic is not available on this computer! Cannot collect system information!");
            return ExecuteCmd(Wmic + " " + cmd);
        }

        /// <summary>
        /// Executes generic cmd
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static string ExecuteCmd(string cmd)
        {
            // Runs the command through "cmd.exe /c", so pipes and built-ins such as "| find" in
            // the command string are interpreted by the shell. Only standard output is captured;
            // standard error is not redirected.
            var result = "";
            var process = new Process();
            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c " + cmd,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.GetEncoding(850)
            };
            process.StartInfo = startInfo;
            process.Start();
            // The output must be read to the end before WaitForExit. Waiting first can block
            // forever once the child fills the redirected pipe buffer and stalls on its next
            // write.
            result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            return result;
        }


        /// <summary>
        ///     Gets the server name and operating system version
        /// </summary>
        public static ServerSystemInformation GetServerSystemInformation(string pDataPath, string pDataSecPath, DiskWarningConfiguration diskSpaceThresholdConfig, RamWarningConfiguration ramUtilizationThresholdConfig)
        {
            // Each collector runs in turn and any exception propagates. For example, CheckIsVm
            // throws when wmic.exe is absent, and then no partial result is returned.
            var osInfo = GetOsInfo();
            var isVirtualMachine = CheckIsVm();
            var pageFileSize = GetPageFileSize();
            var isRaidInUse = CheckIsRaid();
            var ramUtilization = GetRamUtilization(ramUtilizationThresholdConfig);

            // Null when no duration was recorded under this action name.
            var startupInformation = GetActionDuration("SidexisRestService.Startup");
            var info = new ServerSystemInformation
            {
                MachineName = GetMachineName(),
                Calendar = osInfo[CalendarKey]?.ToString(),
                OsVersion = osInfo[OsVersionKey]?.ToString(),
                Language = osInfo[LanguageKey]?.ToString(),
                NumberFormat = osInfo[NumberFormatKey]?.ToString(),
                IsPDataRemote = !LocalPathInfoProvider.PathIsLocal(pDataPath, true),
                IsSPDataRemote = !LocalPathInfoProvider.PathIsLocal(pDataSecPath, true),
                RamSize = (ulong?)osInfo[RamSizeKey],
                VirtualMemorySize = (ulong?)osInfo[VirtualMemorySizeKey],
                RamUtilization = ramUtilization.usage,
                RamUtilizationHealthState = ramUtilization.state,
                CpuType = osInfo[CpuTypeKey]?.ToString(),
                PageFileSize = pageFileSize,
                IsVirtualMachine = isVirtualMachine,
                IsRaidInUse = isRaidInUse,
                TotalStartupTime = startupInformation
            };
            info.HardDisks = GetStorageInfo();
            info.Partitions = GetPartitionInfo(pDataPath, pDataSecPath, diskSpaceThresholdConfig);
            return info;
        }

        /// <summary>
        ///     Returns the (host) machine name
        /// </summary>
        /// <returns></returns>
        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        ///     Gets tool tip text from system information dictionary
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static string GetDescription(this string key)
        {
            if (!_systemInformationDescriptionDictionary.ContainsKey(key))
                throw new ArgumentException("The argument key has an invalid value " + key + ".");
            return _systemInformationDescriptionDictionary[key];
        }

        /// <summary>
        ///     Get OS information
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetOsInfo()
        {
            var oq = new ObjectQuery("select * from Win32_OperatingSystem");
            var searcher = new ManagementObjectSearcher(oq);
            var osInfo = searcher.Get().Cast<ManagementObject>().FirstOrDefault();

            var cpuInfo = new ManagementObjectSearcher("select * from Win32_Processor").Get().Cast<ManagementObject>().FirstOrDefault();

            var dic = new Dictionary<string, object>();

            // Every text field falls back to "n.a." when no Win32_OperatingSystem instance is
            // returned, so the composed strings are always present.
            var os = osInfo != null ? osInfo["Caption"] as string : "n.a.";
            os = os != null ? os.Trim() : "n.a.";
            var osVersion = osInfo != null ? osInfo["Version"] as string : "n.a.";
            var osArchitecture = osInfo != null ? osInfo["OSArchitecture"] as string : "n.a.";
            var osBuildNumber = osInfo != null ? osInfo["BuildNumber"] as string : "n.a.";

            var osversionInfo = $"{os} {osArchitecture}{Environment.NewLine}Version: {osVersion}{Environment.NewLine}Build Number: {osBuildNumber}";
            dic.Add(OsVersionKey, osversionInfo);

            // OSLanguage holds a numeric LCID, which is turned into a culture name such as
            // "en-US". A code that CultureInfo does not recognise throws CultureNotFoundException
            // rather than falling back to "n.a.".
            var language = int.TryParse(osInfo?["OSLanguage"]?.ToString(), out var languageCode) ? new CultureInfo(languageCode).Name : "n.a.";
            dic.Add(LanguageKey, language);

            var installedOsUiCulture = CultureInfo.InstalledUICulture;
            var currentCulture = CultureInfo.CurrentUICulture;
            // int.MaxValue is formatted with "N" so that the group and decimal separators of both
            // cultures can be compared side by side. "Current" is the current UI culture, not the
            // current formatting culture.
            var numberFormatCurrent = int.MaxValue.ToString("N", currentCulture);
            var numberFormatInstalled = int.MaxValue.ToString("N", installedOsUiCulture);

            var numberFormat = $"Current format example:\t{numberFormatCurrent}{Environment.NewLine}Installed OS format example:\t{numberFormatInstalled}";
            dic.Add(NumberFormatKey, numberFormat);


            var dateformatInstalled = DateTime.Now.ToString(installedOsUiCulture);
            var dateFormatCurrent = DateTime.Now.ToString(currentCulture);
            var calendar = $"Current format example:\t{dateFormatCurrent}{Environment.NewLine}Installed OS format example:\t{dateformatInstalled}";
            dic.Add(CalendarKey, calendar);

            // The direct cast throws if Name is not a string. Only the first processor instance is
            // reported.
            var cpu = cpuInfo != null ? (string)cpuInfo["Name"] : "n.a.";
            dic.Add(CpuTypeKey, cpu);

            // WMI reports this size in kilobytes; multiplying by 1024 gives bytes. For example,
            // 16,777,216 KB becomes 17,179,869,184 bytes. The value stays null when the OS
            // instance is missing.
            var ram = (ulong?)osInfo?["TotalVisibleMemorySize"] * 1024;
            dic.Add(RamSizeKey, ram);

            var virtualMemorySize = (ulong?)osInfo?["TotalVirtualMemorySize"] * 1024;
            dic.Add(VirtualMemorySizeKey, virtualMemorySize);

            return dic;
        }

        /// <summary>
        ///     Returns CPU utilization in %.
        /// </summary>
        /// <returns></returns>
        public static double GetCpuUtilization()
        {
            var cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            // The first NextValue of a rate counter always returns 0. A second sample taken after
            // the one-second sleep yields the real percentage, so this call blocks the thread for
            // about a second.
            cpuCounter.NextValue();
            Thread.Sleep(1000);
            return Convert.ToDouble(cpuCounter.NextValue());
        }

        /// <summary>
        ///     Returns RAM utilization in %.
        /// </summary>
        /// <returns></returns>
        public static (double usage, EnumSystemHealthState state) GetRamUtilization(RamWarningConfiguration configuration)
        {
            var utilizationPercent = 0.0;

            var win32OSQuery = new ObjectQuery("select FreePhysicalMemory, TotalVisibleMemorySize from Win32_OperatingSystem");
            var win32OsSearcher = new ManagementObjectSearcher(win32OSQuery);

            var win32OsCollection = win32OsSearcher.Get().Cast<ManagementObject>();
            var win32Os = win32OsCollection.FirstOrDefault();

            var totalVisibleRamMemoryInKb = (ulong?)win32Os?["TotalVisibleMemorySize"];
            var freePhysicalRamMemoryInKb = (ulong?)win32Os?["FreePhysicalMemory"];

            // Example: a total of 8,000,000 KB with 2,000,000 KB free gives (8,000,000 −
            // 2,000,000) / 8,000,000 × 100 = 75 %. When WMI returns nothing, the usage stays 0 and
            // the state is Green.
            if (totalVisibleRamMemoryInKb != null && freePhysicalRamMemoryInKb != null)
                utilizationPercent = (totalVisibleRamMemoryInKb.Value - freePhysicalRamMemoryInKb.Value) / Convert.ToDouble(totalVisibleRamMemoryInKb.Value) * 100;

            var ramUtilizationHealthState = EnumSystemHealthState.Green;
            // Red is checked after Yellow, so it overrides Yellow when both thresholds are
            // reached. The comparisons are inclusive (>=).
            if (utilizationPercent >= configuration.YellowThresholdInPercent) ramUtilizationHealthState = EnumSystemHealthState.Yellow;
            if (utilizationPercent >= configuration.RedThresholdInPercent) ramUtilizationHealthState = EnumSystemHealthState.Red;

            return (utilizationPercent, ramUtilizationHealthState);
        }

        /// <summary>
        ///     Returns last Windows update install info
        /// </summary>
        /// <returns></returns>
        public static string GetLastWinUpdateInfo()
        {
            string execResult = ExecuteWmicCmd("qfe list full /format:csv");

            var winUpdateInfoList = new List<WinUpdateInfo>();
            // The first non-empty line is the CSV header and is skipped.
            foreach (var line in execResult.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Skip(1))
            {
                var split = line.Trim().Split(',');
                // Rows are kept only if they have exactly 12 fields, which matches the column
                // layout indexed below. A field containing a comma changes the count and drops the
                // row.
                if (split.Length != 12) continue;

                // Dates are parsed as month/day/year in the invariant culture. Rows with any other
                // date text, or with an empty HotFixID, are ignored.
                var hotfixResult = DateTime.TryParseExact(split[8].Trim(), "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var hotfixDate);
                var hotFixId = split[5].Trim();
                if (!hotfixResult || string.IsNullOrWhiteSpace(hotFixId)) continue;

                var winUpdateInfo = new WinUpdateInfo
                {
                    InstalledOn = hotfixDate,
                    HotFixId = hotFixId,
                    Caption = split[1].Trim(),
                    Description = split[3].Trim(),
                    InstalledBy = split[7].Trim()
                };

                winUpdateInfoList.Add(winUpdateInfo);
            }

            // This picks the newest install date. Among entries with the same date, the first one
            // in the wmic output wins, because OrderByDescending is a stable sort.
            var lastHotfix = winUpdateInfoList.OrderByDescending(hf => hf.InstalledOn).FirstOrDefault();
            if (lastHotfix == null) return "n.a.";

            return $"HotFixID:\t{lastHotfix.HotFixId}{Environment.NewLine}" +
                   $"InstalledOn:\t{lastHotfix.InstalledOn.ToShortDateString()}{Environment.NewLine}" +
                   $"Description:\t{lastHotfix.Description}{Environment.NewLine}" +
                   $"Caption:\t{lastHotfix.Caption}{Environment.NewLine}" +
                   $"InstalledBy:\t{lastHotfix.InstalledBy}";
        }

        /// <summary>
        ///     Get storage information
        /// </summary>
        /// <returns></returns>
        public static List<StorageInfo> GetStorageInfo()
        {
            var storageInfoList = new List<StorageInfo>();
            var query = @"SELECT MediaType, Model, Size, TotalSectors, Status, MediaLoaded FROM Win32_DiskDrive";
            var searcher = new ManagementObjectSearcher(query);
            foreach (var disk in searcher.Get().Cast<ManagementObject>())
            {
                // Only fixed disks are listed, so removable and external media entries are
                // skipped. A disk without a MediaType value is skipped as well.
                if (disk["MediaType"]?.ToString() != "Fixed hard disk media") continue;
                var model = disk["Model"] as string;
                var size = disk["Size"] as ulong?;
                // Spaces are removed from the WMI status text so it can be matched to the
                // EnumDiskState member names, ignoring case. Anything that does not match becomes
                // Unknown.
                var status = (disk["Status"] as string)?.Replace(" ", string.Empty);
                var mediaLoaded = disk["MediaLoaded"] as bool?;
                var diskState = Enum.TryParse(status, true, out EnumDiskState parsedDiskState) ? parsedDiskState : EnumDiskState.Unknown;
                var diskStorageInfo = new StorageInfo
                {
                    Name = model,
                    Size = size,
                    DiskState = diskState,
                    MediaLoaded = mediaLoaded ?? false
                };
                storageInfoList.Add(diskStorageInfo);
            }

            return storageInfoList;
        }


        /// <summary>
        ///     Get partition information
        /// </summary>
        /// <returns></returns>
        public static List<PartitionInfo> GetPartitionInfo(string pDataPath = null, string pDataSecPath = null, DiskWarningConfiguration diskSpaceThesholdConfig = null)
        {
            var partInfoList = new List<PartitionInfo>();
            // Used to flag the drive that holds this assembly. When no drive letter is found,
            // IsUsedForInstallation stays false on every partition.
            var installationDriveLetter = LocalPathInfoProvider.TryGetDriveLetterFromLocalPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            foreach (var drive in DriveInfo.GetDrives())
                if (drive.DriveType == DriveType.Fixed)
                {
                    var partInfo = new PartitionInfo
                    {
                        Drive = drive.Name,
                        TotalDiskSpace = (ulong?)drive.TotalSize,
                        FreeDiskSpace = (ulong?)drive.TotalFreeSpace,
                        IsUsedForInstallation = false,
                        IsUsedForPData = false,
                        IsUsedForSPData = false
                    };

                    if (!string.IsNullOrWhiteSpace(installationDriveLetter)) partInfo.IsUsedForInstallation = installationDriveLetter.Equals(drive.Name, StringComparison.InvariantCultureIgnoreCase);
                    if (!string.IsNullOrWhiteSpace(pDataPath))
                    {
                        // PData and SPData paths are resolved for every drive, so a single path
                        // can mark at most one drive whose Name equals its drive letter.
                        var pDataLocalPath = LocalPathInfoProvider.TryGetLocalPath(pDataPath);
                        if (!string.IsNullOrWhiteSpace(pDataLocalPath))
                        {
                            var pDataDriveLetter = LocalPathInfoProvider.TryGetDriveLetterFromLocalPath(pDataLocalPath);
                            partInfo.IsUsedForPData = pDataDriveLetter.Equals(drive.Name, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(pDataSecPath))
                    {
                        var pDataSecLocalPath = LocalPathInfoProvider.TryGetLocalPath(pDataSecPath);
                        if (!string.IsNullOrWhiteSpace(pDataSecLocalPath))
                        {
                            var pDataSecDriveLetter = LocalPathInfoProvider.TryGetDriveLetterFromLocalPath(pDataSecLocalPath);
                            partInfo.IsUsedForSPData = pDataSecDriveLetter.Equals(drive.Name, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }

                    if (diskSpaceThesholdConfig != null)
                    {
                        // Integer division truncates toward whole gigabytes (1 GB = 2^30 bytes).
                        // For example, 1.9 GB free counts as 1, which can push a partition below a
                        // threshold early.
                        var freeDisSpaceInGb = partInfo.FreeDiskSpace / 1073741824ul;
                        // Red is tested first, so it wins when free space is below both
                        // thresholds. The comparisons are strict (<). Without a configuration, the
                        // health state is left at its default.
                        partInfo.FreeDiskSpaceHealthState = freeDisSpaceInGb < diskSpaceThesholdConfig.RedThresholdInGB
                            ? EnumSystemHealthState.Red
                            : freeDisSpaceInGb < diskSpaceThesholdConfig.YellowThresholdInGB ? EnumSystemHealthState.Yellow : EnumSystemHealthState.Green;
                    }

                    partInfoList.Add(partInfo);
                }

            return partInfoList;
        }

        /// <summary>
        ///     checks if the OS is a virtual machine
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsVm()
        {
            var result = false;
            // wmic output is piped through find, so only lines containing "Product=" are returned,
            // in the form "Product=<value>".
            var query = @"baseboard list full | find ""Product=""";
            var queryExecResult = ExecuteWmicCmd(query);
            var qeTrimmed = queryExecResult.Trim();
            var split = qeTrimmed.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            for (var i = 0; i < split.Length; i++)
            {
                // Lines that do not split into exactly one name and one value are skipped. This
                // includes values that themselves contain "=", and empty values.
                var splitLine = split[i].Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitLine.Length != 2) continue;

                var aKey = splitLine[1].Trim();
                // Detection relies only on an exact match of the baseboard product text against
                // the strings below. Any other product name, including one that differs only in
                // case, counts as physical hardware.
                if (aKey == "440BX Desktop Reference Platform")
                {
                    result = true;
                    break;
                }

                if (aKey == "VirtualBox")
                {
                    result = true;
                    break;
                }

                if (aKey == "Virtual Machine")
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        ///     Gets the pagefile size.
        /// </summary>
        /// <returns></returns>
        public static ulong GetPageFileSize()
        {
            using (var srchPageFile = new ManagementObjectSearcher("SELECT AllocatedBaseSize FROM Win32_PageFileUsage"))
            {
                // Only the first page file instance is reported. AllocatedBaseSize is in megabytes
                // and is converted to bytes, so 2048 MB becomes 2,147,483,648. Returns 0 when
                // there is no page file.
                foreach (var objItem in srchPageFile.Get()) return (ulong)(uint)objItem.GetPropertyValue("AllocatedBaseSize") * 1024 * 1024;
            }
            return 0;
        }

        /// <summary>
        ///     Checks if RAID hardware is in use.
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsRaid()
        {
            // This reads the Storage WMI namespace, not root\cimv2. It needs the Windows Storage
            // Management API to be available on the machine.
            var storageEnums = new ManagementClass(@"\\.\ROOT\Microsoft\Windows\Storage:MSFT_Disk").GetInstances();
            foreach (ManagementObject disk in storageEnums)
            {
                // Disks that do not report a BusType are skipped and never count as RAID.
                var busType = (ushort?)disk["BusType"];
                int? busNum = null;
                const int raidBusNum = 8;
                if (busType.HasValue)
                {
                    busNum = busType.Value;
                }
                else
                {
                    continue;
                }

                // If any disk belongs to the RAID bus type, RAID is used
                if (busNum == raidBusNum) return true;
            }
            return false;
        }

        /// <summary>
        ///     Get the duration of a performance measured action
        /// </summary>
        /// <param name="actionName"></param>
        /// <returns>Time Span</returns>
        public static TimeSpan? GetActionDuration(string actionName)
        {
            return Performance.GetActionDuration(actionName);
        }

        /// <summary>
        /// Formats unsigned long filesize to human readable string
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns>String in readable format</returns>
        public static string FormatFileSize(this ulong? bytes)
        {
            if (!bytes.HasValue)
                return "n.a.";

            var sizes = new[] { "Bytes", "KB", "MB", "GB", "TB", "PB" };
            var unit = 0;
            decimal value = bytes.Value;
            // The loop divides by 1024 only while the rounded quotient is above 1, which means at
            // least 1.5 in the next unit (Math.Round rounds halves to even). For example, 1536
            // bytes gives "1.5 KB", while 1024 bytes stays "1,024.0 Bytes". Division stops at PB.
            while ((Math.Round(value / 1024)) > 1 && unit < (sizes.Length - 1))
            {
                value /= 1024;
                unit += 1;
            }
            // "n1" uses the current culture's separators and always prints one decimal place.
            return String.Format("{0:n1} {1}", value, sizes[unit]);
        }

        #endregion Public Static Methods
    }
}
