namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
    using System;
    using System.Collections.Generic;

    public interface IVolumeExporter : IMediaFileExporter
    {
        /// <summary>
        /// Feedback by <see cref="VolumeExportResult"/>.
        /// </summary>
        /// <param name="volumeGuid">Which media to export</param>
        /// <param name="volumeExportDescriptors">Chosen target directory and the media name for each export</param>
        IEnumerable<VolumeExportResult> Export(
            Guid volumeGuid,
            IEnumerable<IVolumeExportDescriptor> volumeExportDescriptors);
    }
}
