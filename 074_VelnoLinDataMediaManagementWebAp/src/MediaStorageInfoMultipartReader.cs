using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    /// <summary>
    /// Reads a multipart section initiated by a <see cref="MediaStorageInfo"/> class
    /// </summary>
    internal class MediaStorageInfoMultipartReader
    {
        /// <summary>
        /// Sections come from a single forward-only stream; _readSections records how many have
        /// been consumed: 0 for none, 1 after the dto, 2 after the original, 3 after the preview.
        /// </summary>
        readonly MultipartReader _multipartReader;
        readonly ISerializer _serializer;
        int _readSections;

        /// <summary>
        /// Creates an instance of <see cref="MediaStorageInfoMultipartReader"/>
        /// </summary>
        /// <param name="multipartReader">The reader to extract the sections from</param>
        /// <param name="serializer">The serializer used to read the <see cref="MediaBaseDto"/></param>
        /// <exception cref="ArgumentNullException"></exception>
        public MediaStorageInfoMultipartReader(MultipartReader multipartReader, ISerializer serializer)
        {
            _multipartReader = multipartReader ?? throw new ArgumentNullException(nameof(multipartReader));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        /// <summary>
        /// Reads the section of the multipart containing the <see cref="MediaBaseDto"/>.
        /// The section must be the first section of the multipart and can only be read once
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <returns>The <see cref="MediaBaseDto"/></returns>
        public async Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken)
        {
            // If we already have read the whole body, the user is doing something wrong
            if (_readSections != 0)
                throw new InvalidOperationException("The section containing the MediaBaseDto has already been read and cannot be read again");

            // MultipartReader is forward-only: each call moves past the previous section, so the
            // dto has to come from the first one.
            var section = await _multipartReader.ReadNextSectionAsync(cancellationToken).ConfigureAwait(false);

            if (section == null)
                throw new InvalidOperationException("Could not read the MediaBaseDto from the multipart section");

            // Counted before the header checks, so a malformed first section still consumes the
            // dto step and a second call throws instead of reading the next section.
            _readSections++;

            if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition))
                throw new InvalidOperationException("Could not read the MediaBaseDto from the multipart section");

            if (!MultipartRequestHelper.HasFormDataContentDisposition(contentDisposition))
                throw new InvalidOperationException("Could not read the MediaBaseDto from the multipart section");

            var key = contentDisposition.Name;
            // Form names may be quoted, for example "MediaDto", so quotes are removed before
            // comparing.
            key = HeaderUtilities.RemoveQuotes(key);

            // The section containing the dto must have the key equals to "MediaDto"
            if (key.Value != "MediaDto")
                throw new InvalidOperationException("Could not read the MediaBaseDto from the multipart section");

            // The dto is deserialized from the section body synchronously, before the next section
            // is read.
            return _serializer.Deserialize<MediaBaseDto>(section.Body);
        }

        /// <summary>
        /// Reads the section of the multipart containing the original media data.
        /// The section must be the second section of the multipart and can only be read once
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <returns>The <see cref="MediaData"/></returns>
        public async Task<IMediaData> GetOriginalMediaAsync(CancellationToken cancellationToken)
        {
            // Sections can only be read forward, so reading the original before the dto would take
            // the wrong section from the stream.
            if (_readSections == 0)
                throw new InvalidOperationException("The section containing the MediaBaseDto must be read fist before reading the section containing the original media");

            // If we already have read the both body, the user is doing something wrong
            if (_readSections > 1)
                throw new InvalidOperationException("The section containing the original media has already been read and cannot be read again");

            // A null result covers no section left, an unparsable header, a non-file section or
            // the wrong key; all end the same way here, and the counter has already moved on when
            // a section was consumed.
            var originalData = await ReadFileContentAsync(cancellationToken, "OriginalMediaData");

            if (originalData == null)
                throw new InvalidOperationException("Could not read the original media data from the multipart section");

            return originalData;
        }

        /// <summary>
        /// Try to read the section of the multipart containing the preview media data.
        /// The section must be the third and last section of the multipart and can only be read once
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <returns>The <see cref="MediaData"/>. If no preview is available or it could not be read null is returned</returns>
        public async Task<IMediaData> TryGetPreviewMedia(CancellationToken cancellationToken)
        {
            if (_readSections == 0)
                throw new InvalidOperationException("The section containing the MediaBaseDto must be read fist before reading the section containing the preview media");

            // The preview is the third section; reading it early would consume the original media
            // section instead.
            if (_readSections == 1)
                throw new InvalidOperationException("The section containing the original media must be read fist before reading the section containing the preview media");

            // If we already have read all body, the user is doing something wrong
            if (_readSections > 2)
                throw new InvalidOperationException("The section containing the preview media has already been read and cannot be read again");

            // Every failure here, including cancellation, becomes null, so a missing preview and a
            // broken one look the same to the caller.
            try
            {
                // Reaching this point means _readSections is exactly 2; once a section is consumed
                // it becomes 3 and later calls throw.
                return await ReadFileContentAsync(cancellationToken, "PreviewMediaData");
            }
            catch
            {
                return null;
            }
        }

        async Task<MediaData> ReadFileContentAsync(CancellationToken cancellationToken, string sectionKey)
        {
            var section = await _multipartReader.ReadNextSectionAsync(cancellationToken).ConfigureAwait(false);

            if (section == null)
                return null;

            // Counted as soon as a section is consumed, before validation, so a rejected section
            // still moves the order forward and cannot be retried.
            _readSections++;

            if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition))
                return null;

            if (!MultipartRequestHelper.HasFileContentDisposition(contentDisposition))
                return null;

            var key = contentDisposition.Name;
            key = HeaderUtilities.RemoveQuotes(key);
            // The file name goes to MediaData with any surrounding quotes removed, for example
            // "a.jpg" becomes a.jpg.
            var fileName = contentDisposition.FileName;
            fileName = HeaderUtilities.RemoveQuotes(fileName);

            // The section containing the specified data must have the given key
            if (key.Value == sectionKey)
            {
                // The stream and the filename is extracted from the section, because MediaData takes ownership
                // over the stream and is dependant on the filename.
                return new MediaData(section.Body, fileName.Value);
            }

            // A file section with a different key is still consumed and counted.
            return null;
        }
    }
}
