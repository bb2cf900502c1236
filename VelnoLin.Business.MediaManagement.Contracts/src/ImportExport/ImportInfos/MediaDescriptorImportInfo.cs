using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A media descriptor as read from import data.
    /// </summary>
    public struct MediaDescriptorImportInfo
    {
        /// <summary>
        /// Being a struct, a copy holds its own field values, but Icon and DescriptorLocalizations
        /// stay shared references.
        /// </summary>
        public string LogicalName { get; set; }

        public MediaCategory Category { get; set; }

        public MediaClassification Classification { get; set; }

        public bool IsXRay { get; set; }

        public bool IsDisplayable { get; set; }

        public string ClassicTakeType { get; set; }

        public string DefaultAnatomicRegions { get; set; }

        public byte[] Icon { get; set; }

        public IEnumerable<MediaDescriptorLocalizationImportInfo> DescriptorLocalizations { get; set; }
    }
}
