/*
 * Serializable versionable configuration that caps import item counts. The constructor sets
 * defaults of 100 non-volume items and 5 volume items; both limits can be changed.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System;
    using VelnoLin.Business.Model.Contracts.Configuration;

    [Serializable]
    public class ImportLimitConfiguration : IVersionableConfiguration
    {
        public ImportLimitConfiguration()
        {
            MaxNonVolumeItemsCount = 100;
            MaxVolumeItemsCount = 5;
        }

        public string TypeIdentifier => "ImportLimitConfiguration";

        public int MaxNonVolumeItemsCount { get; set; }

        public int MaxVolumeItemsCount { get; set; }
    }
}
