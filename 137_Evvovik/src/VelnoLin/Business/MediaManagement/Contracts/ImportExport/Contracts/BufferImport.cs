using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    /// <summary>
    /// Represents data that has been imported from various buffers.
    /// </summary>
    public class BufferImport
    {
        private readonly Dictionary<string, byte[]> _descriptorIcons;
        private readonly IDictionary<string, Stream> _chunks;
        private readonly Dictionary<string, byte[]> _extensionMedia;
        private readonly Dictionary<string, byte[]> _extensionPreviews;
        private readonly Dictionary<string, byte[]> _unfilteredRasterImages;

        /// <summary>
        /// Creates a new instance of <see cref="BufferImport"/>.
        /// </summary>
        /// <param name="buffers"></param>
        /// <param name="chunks"></param>
        public BufferImport(
            IDictionary<string, byte[]> buffers,
            IDictionary<string, Stream> chunks)
        {
            // Each group is filtered separately from the same source, so a key that starts with
            // none of the prefixes is silently dropped. The source dictionaries are only read
            // here, never changed.
            _descriptorIcons = GetBuffersAndRemovePrefix(buffers, "DESCRIPTOR_ICON_");
            _chunks = GetBuffersAndRemovePrefix(chunks, "CHUNK_");
            _extensionMedia = GetBuffersAndRemovePrefix(buffers, "EXTENSION_MEDIA_");
            _extensionPreviews = GetBuffersAndRemovePrefix(buffers, "EXTENSION_PREVIEW_");
            _unfilteredRasterImages = GetBuffersAndRemovePrefix(buffers, "UNFILTERED_RASTER_IMAGE_");
        }

        /// <summary>
        /// Use to get the chunks for a specified media tag. The guid matches the media tag.
        /// </summary>
        /// <param name="targetGuid"></param>
        /// <returns></returns>
        public Dictionary<string, Stream> GetChunksForGuid(Guid targetGuid)
        {
            // Matching is a substring test on the key, not an equality test, so any chunk name
            // that contains the guid text anywhere qualifies. Guid.ToString() gives the lowercase
            // hyphenated form, so keys holding another casing or format of the guid are not
            // matched.
            return _chunks
                .Where(keyValuePair => keyValuePair.Key.Contains(targetGuid.ToString()))
                .ToDictionary(keyValuePair => keyValuePair.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Attempts to get the descriptor returned by the specified logical name.
        /// </summary>
        /// <param name="logicalName"></param>
        /// <returns></returns>
        public byte[] TryGetDescriptorIcon(string logicalName)
        {
            // Returns null for a missing name, and throws if the name is null, because Dictionary
            // rejects null keys.
            return !_descriptorIcons.ContainsKey(logicalName) ? null : _descriptorIcons[logicalName];
        }

        /// <summary>
        /// Attempts to get the unfiltered raster image with the specified guid.
        /// </summary>
        /// <param name="rasterImageGuid"></param>
        /// <returns></returns>
        public byte[] TryGetUnfilteredRasterImage(Guid rasterImageGuid) => _unfilteredRasterImages.TryGetNullableValue(rasterImageGuid.ToString());

        /// <summary>
        /// Attempts to get the media data belonging to an extension, typically a screenshot created by an extension. The
        /// returned value is the content of the media.
        /// </summary>
        /// <param name="mediaPath"></param>
        /// <returns></returns>
        public byte[] TryGetMediaForExtensionMedia(string mediaPath)
        {
            // The null check runs first because ContainsKey throws on a null key. A null path
            // therefore yields null instead of an exception.
            return mediaPath == null || !_extensionMedia.ContainsKey(mediaPath)
                ? null
                : _extensionMedia[mediaPath];
        }

        /// <summary>
        /// Attempts to get the preview belonging to an extension media, typically a screenshot created by an extension. The
        /// returned value is the content of the preview.
        /// </summary>
        /// <param name="previewPath"></param>
        /// <returns></returns>
        public byte[] TryGetPreviewForExtensionMedia(string previewPath)
        {
            return previewPath == null || !_extensionPreviews.ContainsKey(previewPath)
                ? null
                : _extensionPreviews[previewPath];
        }

        /// <summary>
        /// Keys are matched with the culture-sensitive StartsWith and only the prefix is stripped,
        /// so each group is keyed by the rest of the original name. Two different source keys
        /// cannot collide after stripping, because all of them share the same prefix. An empty
        /// source gives an empty dictionary, and a null key in the source throws.
        /// </summary>
        private static Dictionary<string, T> GetBuffersAndRemovePrefix<T>(IDictionary<string, T> buffers, string prefix)
        {
            return buffers
                .Where(keyValuePair => keyValuePair.Key.StartsWith(prefix))
                .ToDictionary(kvp => kvp.Key.Remove(0, prefix.Length), kvp => kvp.Value);
        }
    }
}
