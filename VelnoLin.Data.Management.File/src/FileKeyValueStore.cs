using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// The key-value store of the media share: an entry is the file
    /// Metadata.KeyValueStore\&lt;first four characters of the anchor Guid&gt;\&lt;anchor Guid&gt;\&lt;prefix&gt;\&lt;key&gt;
    /// on the share (the key may hold sub-folders, separated by / or \). Objects are stored as JSON, so an entry
    /// is read back into any class of the same shape.
    /// </summary>
    public class FileKeyValueStore : IKeyValueStore
    {
        /// <summary>The store's folder on the media share.</summary>
        public const string StoreFolder = "Metadata.KeyValueStore";

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly IMediaShare _mediaShare;

        public FileKeyValueStore(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        public Stream TryLoad(Guid anchorGuid, string prefix, string key)
        {
            var path = EntryPath(anchorGuid, prefix, key);
            return System.IO.File.Exists(path)
                ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)
                : null;
        }

        public T TryLoad<T>(Guid anchorGuid, string prefix, string key) where T : class, new()
        {
            using (var stream = TryLoad(anchorGuid, prefix, key))
            {
                if (stream == null)
                    return null;

                using (var reader = new JsonTextReader(new StreamReader(stream, Utf8)))
                {
                    return JsonSerializer.CreateDefault().Deserialize<T>(reader);
                }
            }
        }

        /// <summary>
        /// Stores the stream's content from its current position, replacing the entry.
        /// </summary>
        public void Save(Guid anchorGuid, string prefix, string key, Stream data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            MediaShareFiles.Replace(EntryPath(anchorGuid, prefix, key), data.CopyTo);
        }

        public void Save<T>(Guid anchorGuid, string prefix, string key, T value) where T : class, new()
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // A stream whose static type is a derived stream class binds here, not to the stream overload.
            if (value is Stream data)
            {
                Save(anchorGuid, prefix, key, data);
                return;
            }

            MediaShareFiles.Replace(EntryPath(anchorGuid, prefix, key), file =>
            {
                using (var writer = new StreamWriter(file, Utf8))
                {
                    JsonSerializer.CreateDefault().Serialize(writer, value);
                }
            });
        }

        /// <summary>
        /// Deletes the entry; an entry that is not there is no error.
        /// </summary>
        public void Delete(Guid anchorGuid, string prefix, string key)
        {
            var path = EntryPath(anchorGuid, prefix, key);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
        }

        private string EntryPath(Guid anchorGuid, string prefix, string key)
        {
            if (string.IsNullOrWhiteSpace(prefix) || prefix.IndexOfAny(new[] { '\\', '/' }) >= 0 || prefix.Trim().Trim('.').Length == 0)
                throw new ArgumentException($"The prefix '{prefix}' must be one folder name.", nameof(prefix));

            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("A key is needed.", nameof(key));

            var anchor = anchorGuid.ToString("D");
            var anchorFolder = Path.Combine(StoreFolder, anchor.Substring(0, 4), anchor, prefix);
            return MediaShareFiles.Combine(
                MediaShareFiles.Combine(_mediaShare.UncPath, anchorFolder, nameof(prefix)), key, nameof(key));
        }
    }
}
