using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Stores media together with their files.
    /// </summary>
    public interface IMediaStorageDataService
    {
        /// <summary>
        /// Stores the medium record, its original file and its optional preview; returns the record as stored.
        /// </summary>
        Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageDto, CancellationToken cancellationToken);

        /// <summary>
        /// Stores the preview image of the medium and returns where it was stored.
        /// </summary>
        Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid, CancellationToken cancellationToken);
    }
}
