using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Business.Model.MediaBaseDescriptor
{
    /// <summary>
    /// Creates the storage info of a medium to be stored from its record and content.
    /// </summary>
    public interface IMediaStorageInfoFactory
    {
        /// <param name="mediaBaseDto">The record of the medium.</param>
        /// <param name="mediaContent">The original file.</param>
        /// <param name="mediaFileExtension">The extension of the original file, with its dot.</param>
        /// <param name="previewContent">The preview; null for none.</param>
        /// <param name="previewFileExtension">The extension of the preview, with its dot.</param>
        IMediaStorageInfo Create(MediaBaseDto mediaBaseDto, Stream mediaContent, string mediaFileExtension, Stream previewContent, string previewFileExtension);
    }

    /// <summary>
    /// Creates storage infos that hold the record and streams given to them.
    /// </summary>
    public class MediaStorageInfoFactory : IMediaStorageInfoFactory
    {
        public IMediaStorageInfo Create(MediaBaseDto mediaBaseDto, Stream mediaContent, string mediaFileExtension, Stream previewContent, string previewFileExtension)
        {
            if (mediaBaseDto == null)
                throw new ArgumentNullException(nameof(mediaBaseDto));
            if (mediaContent == null)
                throw new ArgumentNullException(nameof(mediaContent));

            var preview = previewContent == null ? null : new MediaData(previewContent, previewFileExtension);
            return new MediaStorageInfo(mediaBaseDto, new MediaData(mediaContent, mediaFileExtension), preview);
        }

        private sealed class MediaData : IMediaData
        {
            public MediaData(Stream data, string extension)
            {
                Data = data;
                Extension = extension;
            }

            public Stream Data { get; }

            public string Extension { get; }
        }

        /// <summary>A storage info whose parts are all known from the start; disposing it disposes its streams.</summary>
        private sealed class MediaStorageInfo : IMediaStorageInfo
        {
            private readonly MediaBaseDto _mediaBaseDto;

            public MediaStorageInfo(MediaBaseDto mediaBaseDto, IMediaData original, IMediaData preview)
            {
                _mediaBaseDto = mediaBaseDto;
                OriginalMediaData = original;
                PreviewMediaData = preview;
            }

            public IMediaData OriginalMediaData { get; }

            public IMediaData PreviewMediaData { get; }

            public Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken) => Task.FromResult(_mediaBaseDto);

            public Task<IMediaData> GetOriginalMediaAsync(CancellationToken cancellationToken) => Task.FromResult(OriginalMediaData);

            public Task<IMediaData> TryGetPreviewMediaAsync(CancellationToken cancellationToken) => Task.FromResult(PreviewMediaData);

            public void Dispose()
            {
                OriginalMediaData.Data?.Dispose();
                PreviewMediaData?.Data?.Dispose();
            }
        }
    }
}
