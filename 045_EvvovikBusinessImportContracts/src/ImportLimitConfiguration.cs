/*
 * Configuration for import item-count limits, kept separately for volume and non-volume items,
 * with defaults set in the constructor.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Import.Contracts
{
    [Serializable]
    public class ImportLimitConfiguration : VelnoLin.Business.Model.Contracts.Configuration.IVersionableSidexisConfiguration
    {
        public ImportLimitConfiguration()
        {
            // These defaults hold only until the setters overwrite them; no range is enforced.
            MaxNonVolumeItemsCount = 32;
            MaxVolumeItemsCount = 2;
        }
        public string TypeIdentifier => "ImportLimitConfiguration";

        public bool IsRelevantForNotification => false;

        public int MaxNonVolumeItemsCount { get; set; }

        public int MaxVolumeItemsCount { get; set; }
    }
}
