/*
 * Versioned configuration holding a single scan dialog option, whether its timer is enabled, under
 * its own type identifier and never relevant for notification.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor
{
    public class LorveLorScanDialogConfiguration : IVersionableSidexisConfiguration
    {
        public string TypeIdentifier { get { return "LorveLorScanDialogConfiguration"; } }

        public bool IsRelevantForNotification { get { return false; } }

        public bool IsTimerEnabled { get; set; }
    }
}
