using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// A medium to be stored: its record, its original file and optionally a preview.
    /// </summary>
    public interface IMediaStorageInfo : IDisposable
    {
        /// <summary>
        /// The original file once it has been read, else null.
        /// </summary>
        IMediaData OriginalMediaData { get; }

        /// <summary>
        /// The preview once it has been read, else null.
        /// </summary>
        IMediaData PreviewMediaData { get; }

        Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken);

        Task<IMediaData> GetOriginalMediaAsync(CancellationToken cancellationToken);

        /// <summary>
        /// The preview, or null when the medium comes without one.
        /// </summary>
        Task<IMediaData> TryGetPreviewMediaAsync(CancellationToken cancellationToken);
    }
}
