/*
 * Holds two import switches, importing duplicates and deleting files, under a fixed type key with
 * notification relevance turned off.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Import.Contracts
{
    public class ImportConfiguration : IVersionableSidexisConfiguration
    {
        public bool ImportDuplicates { get; set; }

        public bool DeleteFiles { get; set; }

        public string TypeIdentifier => "ImportConfiguration";
        public bool IsRelevantForNotification => false;
    }
}
