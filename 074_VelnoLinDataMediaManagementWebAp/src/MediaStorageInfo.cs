/*
 * Wraps a multipart reader and serves the media DTO, the original media and an optional preview
 * through lazy getters that each ask the reader once and cache the result in a field. Later calls
 * return the cached value until it is cleared. Dispose drops the reader, so calls that are not yet
 * cached must come before Dispose.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    /// <summary>
    ///     A MediaStorageInfo that's read from a serialized multipart request.
    /// </summary>
    internal sealed partial class MediaStorageInfo : IMediaStorageInfo
    {
        private MediaBaseDto _mediaBaseDto;
        private IMediaData _originalMediaData;
        private IMediaData? _previewMediaData;
        /// <summary>
        /// Nullable only so Dispose can clear it; the getters use it with a null-forgiving
        /// operator.
        /// </summary>
        private MediaStorageInfoMultipartReader? _mediaStorageInfoMultipartReader;

        /// <summary>
        ///     Creates a new instance of <see cref="MediaStorageInfo"/>.
        /// </summary>
        /// <param name="mediaStorageInfoMultipartReader">The reader doing the parsing.</param>
        public MediaStorageInfo(MediaStorageInfoMultipartReader mediaStorageInfoMultipartReader)
        {
            _mediaStorageInfoMultipartReader = mediaStorageInfoMultipartReader ?? throw new ArgumentNullException(nameof(mediaStorageInfoMultipartReader));
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _mediaBaseDto = null!;
            _mediaStorageInfoMultipartReader = null;
        }

        /// <inheritdoc />
        public async Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken)
        {
            // The null-coalescing assignment stores the first awaited result, so later calls skip
            // the reader.
            return _mediaBaseDto ??= await _mediaStorageInfoMultipartReader!.GetMediaDtoAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<IMediaData> GetOriginalMediaAsync(CancellationToken cancellationToken)
        {
            return _originalMediaData ??= await _mediaStorageInfoMultipartReader!.GetOriginalMediaAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<IMediaData?> TryGetPreviewMediaAsync(CancellationToken cancellationToken)
        {
            // Null means either not yet read or no preview found, so a missing preview is
            // requested again on every call.
            if (_previewMediaData == null)
            {
                var readerResult = await _mediaStorageInfoMultipartReader!.TryGetPreviewMedia(cancellationToken).ConfigureAwait(false);
                _previewMediaData = readerResult;

                if (_previewMediaData != null)
                {
                    // Once a preview exists, the cached original is dropped, so the next
                    // GetOriginalMediaAsync goes back to the reader.
                    _originalMediaData = null!;
                }
            }

            return _previewMediaData;
        }
    }
}
