using System;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// The outcome of an attached (acquired) raster image: the new image, its scan and, when the
    /// patient selection is to follow, the patient.
    /// </summary>
    public class RasterImageAcquiredInfo
    {
        /// <summary>Null when the patient selection is not to change.</summary>
        public PatientInfo PatientInfo { get; set; }

        public MediaInfo RasterImageSummary { get; set; }

        public Guid ScanGuid { get; set; }
    }
}
