/*
 * Extension methods on ILogger write health data as Info lines. A performance measurement becomes
 * one formatted line. Server or client system information becomes an indented block, where each
 * line pairs a key's description from SystemInformationHelper with the matching value. The server
 * block then adds storage and partition sections, nested one level deeper by repeating the
 * two-space indent. Nothing is buffered, so lines are written in exactly the order the calls below
 * make them.
 */
using Evvovik.SystemHealth.Contracts;


using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.SystemHealth.Common;

/// <summary>
/// Provides helper methods for logging specific Evvovik information
/// </summary>
public static class LoggerHelper
{
    /// <summary>
    /// Logs passed <see cref="PerformanceInfo"/>
    /// </summary>
    public static void LogPerformanceInfo(this ILogger logger, PerformanceInfo performanceInfo)
    {
        // Builds "<MeasurementType> <Description>: <info> <ResultState>" with the middle part
        // delegated to PerformanceInfoHelper.GetInfo, so the whole measurement ends up on a single
        // line.
        logger.Info(string.Format("{0} {1}: {2} {3}",
                performanceInfo.MeasurementType.ToString(),
                performanceInfo.Description,
                PerformanceInfoHelper.GetInfo(performanceInfo),
                performanceInfo.ResultState));
    }

    /// <summary>
    /// Logs passed <see cref="ServerSystemInformation"/>
    /// </summary>
    public static void LogServerSystemInformation(this ILogger logger, ServerSystemInformation systemInformation)
    {
        // The same two-space indent is handed to the storage and partition helpers, which use it
        // once for a section heading and twice for its details, giving a two-level layout under
        // the "Server" heading.
        string idention = "  ";
        logger.Info("Server");
        logger.Info(idention + SystemInformationHelper.MachineNameKey.GetDescription() + ": " + systemInformation.MachineName);
        logger.Info(idention + SystemInformationHelper.CpuTypeKey.GetDescription() + ": " + systemInformation.CpuType);
        // The "n2" format gives two decimals with the current culture's separators, so a
        // utilization of 7.5 prints as "7.50 %"; RAM utilization below uses the same format.
        logger.Info(idention + SystemInformationHelper.CpuUtilizationKey.GetDescription() + ": " + systemInformation.CpuUtilization.ToString("n2") + " %");
        logger.Info(idention + SystemInformationHelper.CalendarKey.GetDescription() + ": " + systemInformation.Calendar);
        logger.Info(idention + SystemInformationHelper.DBServerNameKey.GetDescription() + ": " + systemInformation.DBServerName);
        logger.Info(idention + SystemInformationHelper.DBDataPathKey.GetDescription() + ": " + systemInformation.DBDataPath);
        logger.Info(idention + SystemInformationHelper.DBLogPathKey.GetDescription() + ": " + systemInformation.DBLogPath);
        logger.Info(idention + SystemInformationHelper.DBTempPathKey.GetDescription() + ": " + systemInformation.DBTempPath);
        logger.Info($"{idention}{SystemInformationHelper.IsPDataRemoteKey.GetDescription()}: {systemInformation.IsPDataRemote}");
        logger.Info($"{idention}{SystemInformationHelper.IsSPDataRemoteKey.GetDescription()}: {systemInformation.IsSPDataRemote}");
        logger.Info($"{idention}{SystemInformationHelper.IsRaidInUseKey.GetDescription()}: {systemInformation.IsRaidInUse}");
        logger.Info($"{idention}{SystemInformationHelper.IsVirtualMachineKey.GetDescription()}: {systemInformation.IsVirtualMachine}");
        logger.Info(idention + SystemInformationHelper.LanguageKey.GetDescription() + ": " + systemInformation.Language);
        // A missing startup time prints "n.a." instead of an empty value; otherwise 75.5 seconds
        // prints as "00:01:15,50". The hh specifier shows only the hours component, so the days of
        // a span of one day or longer are not printed.
        logger.Info($"{idention}{SystemInformationHelper.ModulesTotalStartupTimeKey.GetDescription()}: {systemInformation.TotalStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        logger.Info(idention + SystemInformationHelper.NumberFormatKey.GetDescription() + ": " + systemInformation.NumberFormat);
        logger.Info(idention + SystemInformationHelper.OsLastUpdateKey.GetDescription() + ": " + systemInformation.OsLastUpdate);
        logger.Info(idention + SystemInformationHelper.OsVersionKey.GetDescription() + ": " + systemInformation.OsVersion);
        // Sizes go through FormatFileSize, so they appear in that helper's readable form rather
        // than as raw numbers.
        logger.Info(idention + SystemInformationHelper.PageFileSizeKey.GetDescription() + ": " + ((ulong?)systemInformation.PageFileSize).FormatFileSize());
        logger.Info(idention + SystemInformationHelper.RamSizeKey.GetDescription() + ": " + systemInformation.RamSize.FormatFileSize());
        logger.Info(idention + SystemInformationHelper.RamUtilizationKey.GetDescription() + ": " + systemInformation.RamUtilization.ToString("n2") + " %");
        logger.Info(idention + SystemInformationHelper.VirtualMemorySizeKey.GetDescription() + ": " + systemInformation.VirtualMemorySize.FormatFileSize());
        // All storage entries are logged before any partition, each in its own section that starts
        // at the single indent level.
        systemInformation.HardDisks.ForEach(hardDisc => logger.LogStorageInfo(hardDisc, idention));
        systemInformation.Partitions.ForEach(partition => logger.LogPartitionInfo(partition, idention));
    }

    /// <summary>
    /// Writes the storage name as a heading at one indent level and its state, size and media flag
    /// at two. These labels are literal strings, not key descriptions, so they are not produced by
    /// the key descriptions that the main blocks use.
    /// </summary>
    private static void LogStorageInfo(this ILogger logger, StorageInfo storageInfo, string idention)
    {
        logger.Info(idention + "Storage: " + storageInfo.Name);
        logger.Info(idention + idention + "DiskState" + ": " + storageInfo.DiskState);
        logger.Info(idention + idention + "Size: " + storageInfo.Size.FormatFileSize());
        logger.Info(idention + idention + "MediaLoaded" + ": " + storageInfo.MediaLoaded);
    }

    /// <summary>
    /// Same two-level layout as the storage section, with literal labels. The free-space line also
    /// carries its health state after a comma, so the size and its assessment stay on one line.
    /// </summary>
    private static void LogPartitionInfo(this ILogger logger, PartitionInfo partitionInfo, string idention)
    {
        logger.Info(idention + "Partition: " + partitionInfo.Drive);
        logger.Info($"{idention}{idention}TotalDiskSpace: {partitionInfo.TotalDiskSpace.FormatFileSize()}");
        logger.Info($"{idention}{idention}FreeDiskSpace: {partitionInfo.FreeDiskSpace.FormatFileSize()}, {partitionInfo.FreeDiskSpaceHealthState}");
        logger.Info($"{idention}{idention}IsUsedForInstallation: {partitionInfo.IsUsedForInstallation}");
        logger.Info($"{idention}{idention}IsUsedForPData: {partitionInfo.IsUsedForPData}");
        logger.Info($"{idention}{idention}IsUsedForSPData: {partitionInfo.IsUsedForSPData}");
    }

    /// <summary>
    /// Logs passed <see cref="ClientSystemInformation"/>
    /// </summary>
    public static void LogClientSystemInformation(this ILogger logger, ClientSystemInformation systemInformation)
    {
        // The client block has no CPU utilization, database, memory or disk entries. It does log
        // five separate startup timings, and each of them uses the same "n.a." fallback and time
        // format as the server total.
        string idention = "  ";
        logger.Info("Client");
        logger.Info(idention + SystemInformationHelper.MachineNameKey.GetDescription() + ": " + systemInformation.MachineName);
        logger.Info(idention + SystemInformationHelper.CpuTypeKey.GetDescription() + ": " + systemInformation.CpuType);
        logger.Info(idention + SystemInformationHelper.CalendarKey.GetDescription() + ": " + systemInformation.Calendar);
        logger.Info(idention + SystemInformationHelper.LanguageKey.GetDescription() + ": " + systemInformation.Language);
        logger.Info($"{idention}{SystemInformationHelper.CoreModulesStartupTimeKey.GetDescription()}: {systemInformation.CoreModulesStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        logger.Info($"{idention}{SystemInformationHelper.ExtensionModulesStartupTimeKey.GetDescription()}: {systemInformation.ExtensionModulesStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        logger.Info($"{idention}{SystemInformationHelper.ApiExtensionsStartupTimeKey.GetDescription()}: {systemInformation.ApiExtensionsStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        // The client total comes from ModulesTotalStartupTime, while the server line with the same
        // key description reads TotalStartupTime.
        logger.Info($"{idention}{SystemInformationHelper.ModulesTotalStartupTimeKey.GetDescription()}: {systemInformation.ModulesTotalStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        logger.Info($"{idention}{SystemInformationHelper.MainWindowStartupTimeKey.GetDescription()}: {systemInformation.MainWindowStartupTime?.ToString(@"hh\:mm\:ss\,ff") ?? "n.a."}");
        logger.Info($"{idention}{SystemInformationHelper.IsNorvalinLoadedKey.GetDescription()}: {systemInformation.IsNorvalinSuiteLoaded}");
        logger.Info(idention + SystemInformationHelper.NumberFormatKey.GetDescription() + ": " + systemInformation.NumberFormat);
        logger.Info(idention + SystemInformationHelper.OsLastUpdateKey.GetDescription() + ": " + systemInformation.OsLastUpdate);
        logger.Info(idention + SystemInformationHelper.OsVersionKey.GetDescription() + ": " + systemInformation.OsVersion);
    }
}
