/*
 * Holds a media descriptor's settings as plain settable properties, with its per-culture names
 * nested as a list of localization entries.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class MediaDescriptorImExport
    {
        public string LogicalName { get; set; }

        public MediaCategory Category { get; set; }

        public MediaClassification Classification { get; set; }

        public string DefaultAnatomicRegions { get; set; }

        public bool IsDisplayable { get; set; }

        public bool IsXRay { get; set; }

        public string ClassicTakeType { get; set; }

        public string IconPath { get; set; }

        /// <summary>
        /// The list starts null unless assigned, so readers must check before iterating.
        /// </summary>
        public System.Collections.Generic.List<MediaDescriptorLocalizationImExport> DescriptorLocalizations { get; set; }
    }
}
