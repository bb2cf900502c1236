using System.Collections.Generic;
using System.IO;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Runtime.Other
{
    /// <summary>
    /// Key-value storage of an extension's data, kept with a medium (the anchor).
    /// </summary>
    public interface IStorageService
    {
        /// <summary>
        /// The stream stored under <paramref name="key"/>, or null.
        /// </summary>
        Stream TryLoadStream(MediaInfo anchorMedia, string key);

        /// <summary>
        /// The object stored under <paramref name="key"/>, or null.
        /// </summary>
        T TryLoad<T>(MediaInfo anchorMedia, string key) where T : class, new();

        void SaveStream(MediaInfo anchorMedia, string key, Stream stream);

        void Save<T>(MediaInfo anchorMedia, string key, T value) where T : class, new();

        void Delete(MediaInfo anchorMedia, string key);

        /// <summary>
        /// The keys stored with that medium.
        /// </summary>
        IEnumerable<string> GetKeysFor(MediaInfo anchorMedia);
    }
}
