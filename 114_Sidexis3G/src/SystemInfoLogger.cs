/*
 * Writes application startup details to a logger in two stages: first a banner with title, build
 * date and version, then a system info block read from WMI on a background task. The background
 * step takes the first Win32_OperatingSystem and Win32_Processor instances and passes each one to
 * a formatter. Each formatter turns its instance into lines of text and puts "n.a." or 0 in place
 * of missing values. Both formatters catch any exception and return what they built plus the stack
 * trace, so the other section and the final log call still run. Both sections go out together as
 * one Info entry between underscore rulers.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;

namespace Sidexis3G
{
    /// <summary>
    /// Has only static members and is never instantiated; callers use it through the type name.
    /// </summary>
    internal abstract class SystemInfoLogger
    {
        /// <summary>
        /// Write logs containing the os name incl. version, language and os architecture.
        /// </summary>
        internal static void LogStartupInformationAsync(ILogger logger)
        {
            // The banner is logged on the caller's thread before any WMI work starts, so it always
            // comes first.
            logger.Info($"{Environment.NewLine}***********************************************************{Environment.NewLine}****  Application starting up...{Environment.NewLine}****  Title: {ApplicationInfo.Title}{Environment.NewLine}****  BuildDate: {ApplicationInfo.BuildDate}{Environment.NewLine}****  Version: {ApplicationInfo.Version}{Environment.NewLine}***********************************************************{Environment.NewLine}");
            // The WMI queries can be slow, so they run on a thread-pool task and the caller does
            // not wait for them. The task is discarded, so the system info entry may appear after
            // later log lines. An exception thrown inside the task is not seen by the caller.
            _ = Task.Run(() => LogAdditionalStartupInformation(logger));
        }

        internal static void LogAdditionalStartupInformation(ILogger logger)
        {
            // FirstOrDefault yields null when a query returns no instance; both formatters handle
            // null with a fixed "not available" text.
            ManagementObject os = new ManagementObjectSearcher("select * from Win32_OperatingSystem").Get().Cast<ManagementObject>().FirstOrDefault();
            ManagementObject cpu = new ManagementObjectSearcher("select * from Win32_Processor").Get().Cast<ManagementObject>().FirstOrDefault();

            var entriesLine = new StringBuilder();
            entriesLine.AppendLine("System info");
            entriesLine.AppendLine("_______________________________________________________________________________");
            // Each formatter returns a string instead of logging it, so both results end up in the
            // single Info call below.
            entriesLine.Append(SafelyLogOsInformation(os));
            entriesLine.Append(SafelyLogHardwareInformation(cpu));
            entriesLine.AppendLine("_______________________________________________________________________________");

            logger.Info(entriesLine.ToString());
        }

        /// <summary>
        /// Writes basic information about the os, e.g. version, cpu architecture at logger startup.
        /// </summary>
        internal static string SafelyLogOsInformation(ManagementObject os)
        {
            var osEntry = new StringBuilder();
            string osEntryString;

            try
            {
                // Every property read below is inside the try, so a bad cast or lookup ends up in
                // the catch.
                if (os != null)
                {
                    string caption = os["Caption"] as string;
                    string osName = caption?.Trim() ?? "n.a.";
                    osEntry.AppendLine("OS Name: " + osName);

                    string osVersion = os["Version"] as string;
                    osEntry.AppendLine("OS Version: " + (osVersion ?? "n.a."));

                    string osArchitecture = os["OSArchitecture"] as string;
                    osEntry.AppendLine("OS Architecture: " + (osArchitecture ?? "n.a."));

                    osEntry.AppendLine("OS Build-no: " + (os["BuildNumber"] as string ?? "n.a."));
                    osEntry.AppendLine("OS Locale: " + (os["Locale"] as string ?? "n.a."));

                    string osLanguage = "n.a.";
                    var osLanguageCode = (uint?)os["OSLanguage"];
                    // A null code gives an empty string from ToString, TryParse fails, and the
                    // language stays "n.a.". A code that is not a known culture makes the
                    // CultureInfo constructor throw, and the catch handles it.
                    if (int.TryParse(osLanguageCode.ToString(), out int languageCode))
                    {
                        CultureInfo cultureInfo = new CultureInfo(languageCode);
                        osLanguage = cultureInfo.Name;
                    }

                    osEntry.AppendLine("OS Language: " + osLanguage);
                    osEntry.AppendLine("OS CodeSet: " + (os["CodeSet"] as string ?? "n.a."));

                    string osStatus = os["Status"] as string;
                    osEntry.AppendLine("OS System Status: " + (osStatus ?? "n.a."));

                    // WMI stores the boot time as a DMTF datetime string, which the converter
                    // turns into a DateTime; "F" formats it as the current culture's full date and
                    // time.
                    var lastBootUpTime = ManagementDateTimeConverter.ToDateTime(os.Properties["LastBootUpTime"].Value.ToString());
                    osEntry.AppendLine($"OS Last Reboot: {lastBootUpTime:F}");

                    var totalVisibleMemorySize = (ulong?)os["TotalVisibleMemorySize"];
                    // The value is divided by 1024 twice with integer division, so fractions are
                    // dropped: 16777216 becomes 16GB, and 8000000 becomes 7812 and then 7GB. A
                    // missing value shows as 0GB.
                    var totalVisibleMemorySizeGb = totalVisibleMemorySize.HasValue ? totalVisibleMemorySize.Value / 1024 / 1024 : 0;
                    osEntry.AppendLine($"Total Visible Memory: {totalVisibleMemorySizeGb}GB");

                    var freePhysicalMemory = (ulong?)os["FreePhysicalMemory"];
                    var freePhysicalMemoryGb = freePhysicalMemory.HasValue ? freePhysicalMemory.Value / 1024 / 1024 : 0;
                    osEntry.AppendLine($"Free Physical Memory: {freePhysicalMemoryGb}GB");

                    var totalVirtualMemorySize = (ulong?)os["TotalVirtualMemorySize"];
                    var totalVirtualMemorySizeGb = totalVirtualMemorySize.HasValue ? totalVirtualMemorySize.Value / 1024 / 1024 : 0;
                    osEntry.AppendLine($"Total Virtual Memory: {totalVirtualMemorySizeGb}GB");

                    var freeVirtualMemorySize = (ulong?)os["FreeVirtualMemory"];
                    var freeVirtualMemorySizeGb = freeVirtualMemorySize.HasValue ? freeVirtualMemorySize.Value / 1024 / 1024 : 0;
                    osEntry.AppendLine($"Free Virtual Memory: {freeVirtualMemorySizeGb}GB");

                    osEntryString = osEntry.ToString();
                }
                else
                {
                    osEntryString = "OS Information not available.";
                }
            }
            catch (Exception ex)
            {
                // Lines appended before the failure stay in the builder, so the result holds the
                // partial section followed by the error line. Only the stack trace is recorded,
                // not the exception message.
                osEntry.AppendLine("[ERROR] Log OsInformation failed: " + ex.StackTrace);
                osEntryString = osEntry.ToString();
            }

            return osEntryString;
        }

        /// <summary>
        /// Writes basic information about the cpu at logger startup.
        /// </summary>
        internal static string SafelyLogHardwareInformation(ManagementObject cpu)
        {
            var cpuEntry = new StringBuilder();
            string cpuEntryString;

            try
            {
                if (cpu != null)
                {
                    string manufacturer = cpu["Manufacturer"] as string;
                    cpuEntry.AppendLine("CPU Manufacturer: " + (manufacturer ?? "n.a."));

                    string cpuName = (string)cpu["Name"];
                    cpuEntry.AppendLine("CPU Name: " + (cpuName ?? "n.a."));

                    string cpuDescription = (string)cpu["Caption"];
                    cpuEntry.AppendLine("CPU Description: " + (cpuDescription ?? "n.a."));

                    // Every CPU value is cast to uint?, so a null property gives null instead of
                    // throwing. A value of another type throws InvalidCastException, which the
                    // catch below handles.
                    var numberOfCores = (uint?)cpu["NumberOfCores"];
                    cpuEntry.AppendLine($"CPU Cores: {numberOfCores}");

                    var numberOfLogicalProcessors = (uint?)cpu["NumberOfLogicalProcessors"];
                    cpuEntry.AppendLine($"CPU Logical Processors: {numberOfLogicalProcessors ?? 0}");

                    var maxClockSpeed = (uint?)cpu["MaxClockSpeed"];
                    cpuEntry.AppendLine($"CPU Core Speed (MHz): {maxClockSpeed ?? 0}");

                    var extClock = (uint?)cpu["ExtClock"];
                    cpuEntry.AppendLine($"CPU Bus Speed (MHz): {extClock ?? 0}");

                    var l2CacheSize = (uint?)cpu["L2CacheSize"];
                    cpuEntry.AppendLine($"CPU L2 Cache: {l2CacheSize ?? 0}kB");

                    var l3CacheSize = (uint?)cpu["L3CacheSize"];
                    // The L3 size is divided once by 1024 with integer division: 6144 gives 6MB,
                    // and anything below 1024, such as 512, gives 0MB.
                    var l3CacheSizeMb = l3CacheSize.HasValue ? l3CacheSize.Value / 1024 : 0;
                    cpuEntry.AppendLine($"CPU L3 Cache: {l3CacheSizeMb}MB");

                    cpuEntryString = cpuEntry.ToString();
                }
                else
                {
                    cpuEntryString = "CPU Information not available.";
                }
            }
            catch (Exception ex)
            {
                // Like the OS formatter, this keeps the lines already built and adds the stack
                // trace, so the caller always gets a string.
                cpuEntry.AppendLine("[ERROR] Log CPU Information failed: " + ex.StackTrace);
                cpuEntryString = cpuEntry.ToString();
            }

            return cpuEntryString;
        }
    }
}
