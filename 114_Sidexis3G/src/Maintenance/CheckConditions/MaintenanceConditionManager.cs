using System;
using System.IO;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Sidexis3G.Maintenance.CheckConditions
{
    /// <summary>
    /// Whether a software update check is skipped, and why.
    /// </summary>
    public class SkipCheckResult
    {
        public static readonly SkipCheckResult DoNotSkip = new SkipCheckResult(false, null);

        public SkipCheckResult(bool skipCheck, string skipReason)
        {
            SkipCheck = skipCheck;
            SkipReason = skipReason;
        }

        public bool SkipCheck { get; }

        public string SkipReason { get; }
    }

    /// <summary>
    /// The conditions under which the client does not look for software updates: nobody would see an update
    /// (silent mode), or the update tool is not installed beside the client (no "XG" folder).
    /// </summary>
    public abstract class MaintenanceConditionManager
    {
        public static SkipCheckResult CanSkipUpdateCheck()
        {
            if (ApplicationMode.IsSilent)
            {
                return new SkipCheckResult(true, "Application runs in silent mode");
            }

            var updateToolFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XG");
            if (!Directory.Exists(updateToolFolder))
            {
                return new SkipCheckResult(true, $"Update tool folder '{updateToolFolder}' does not exist");
            }

            return SkipCheckResult.DoNotSkip;
        }
    }
}
