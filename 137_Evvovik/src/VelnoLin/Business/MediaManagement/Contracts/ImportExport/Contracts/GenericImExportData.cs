/*
 * Top-level container for an import or export payload: a version tag plus one list per record
 * kind.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class GenericImExportData
    {
        public string VersionTag { get; set; }

        /// <summary>
        /// None of these lists has an initializer, so each stays null until a caller assigns it.
        /// </summary>
        public List<MediaBaseModelImExport> MediaBaseModels { get; set; }

        public List<MediaDescriptorImExport> MediaDescriptors { get; set; }

        public List<ExtensionMediaBaseModelImExport> ExtensionMediaBaseModels { get; set; }

        public List<UserImExport> Users { get; set; }

        public List<FindingImExport> Findings { get; set; }

        public List<OrderImExport> Orders { get; set; }

        public List<ViewsetImExport> Viewsets { get; set; }

        public List<AcquisitionInfoPatchImExport> AcquisitionInfoPatches { get; set; }
    }
}
