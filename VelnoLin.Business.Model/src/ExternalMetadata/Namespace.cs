using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.ChunkManagement.Contracts;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// One metadata namespace. The metadata of a target is one XML document per target and metadata type
    /// (/Collection/MetaData/&lt;the metadata object&gt;), stored through the chunk service under
    /// Metadata\&lt;first four characters of the target's Guid&gt;\&lt;target Guid&gt;\&lt;namespace&gt;\&lt;target key&gt;.&lt;metadata key&gt;.xml.
    /// The keys are those the namespace's typed metadata definitions give, else the target type's name and the
    /// metadata type's full name. The serializable streams of the metadata are chunks of their own next to the
    /// document (&lt;document name&gt;.&lt;place in the object&gt;.bin), named in its Streams element.
    /// </summary>
    public class Namespace : INamespace
    {
        /// <summary>The folder of the namespaces' metadata in the patient data.</summary>
        public const string MetadataFolder = "Metadata";

        private const string FileExtension = ".xml";

        private const string StreamExtension = ".bin";

        private readonly Func<IChunkService> _chunkService;
        private readonly ConcurrentDictionary<Tuple<Type, Type>, Tuple<string, string>> _typedMetadata = new ConcurrentDictionary<Tuple<Type, Type>, Tuple<string, string>>();

        public Namespace(string name, Func<IChunkService> chunkService)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A metadata namespace needs a name.", nameof(name));
            }

            Name = name;
            _chunkService = chunkService ?? throw new ArgumentNullException(nameof(chunkService));
        }

        public string Name { get; }

        /// <summary>
        /// Gives the metadata of the type for targets of the type its own keys.
        /// </summary>
        public void DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (metadataType == null) throw new ArgumentNullException(nameof(metadataType));

            _typedMetadata[Tuple.Create(targetType, metadataType)] = Tuple.Create(
                string.IsNullOrWhiteSpace(targetKey) ? targetType.Name : targetKey,
                string.IsNullOrWhiteSpace(metadataKey) ? metadataType.FullName : metadataKey);
        }

        /// <summary>
        /// Stores the metadata under its own (runtime) type; null stores nothing.
        /// </summary>
        public void StoreMetadataFor(object metadata, Type targetType, Guid targetGuid)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (metadata == null)
            {
                return;
            }

            var metadataType = metadata.GetType();
            var path = PathFor(targetGuid, targetType, metadataType);
            var chunkService = _chunkService();
            var formerPlaces = StreamPlacesAt(chunkService, path);

            var body = new XDocument();
            using (var writer = body.CreateWriter())
            {
                MetadataStreams.SerializerFor(metadataType).Serialize(writer, metadata);
            }

            // Each stream that is set is stored as a chunk of its own; the document names them.
            var streams = new XElement("Streams");
            foreach (var slot in MetadataStreams.SlotsOf(metadata))
            {
                var stream = slot.Value?.Stream;
                if (stream == null)
                {
                    continue;
                }

                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                chunkService.Save(StreamPath(path, slot.Place), stream);
                streams.Add(new XElement("SerializableStream", slot.Place));
            }

            var document = new XDocument(
                new XElement("Collection",
                    new XElement("MetaData",
                        new XAttribute("Namespace", Name),
                        new XAttribute("Target", targetGuid.ToString("D")),
                        new XAttribute("TargetType", targetType.FullName ?? targetType.Name),
                        new XAttribute("MetadataType", metadataType.FullName ?? metadataType.Name),
                        body.Root),
                    streams));

            using (var stream = new MemoryStream())
            {
                document.Save(stream);
                stream.Position = 0;
                chunkService.Save(path, stream);
            }

            // Streams of the former metadata that this one no longer has are removed.
            var places = new HashSet<string>(streams.Elements().Select(element => element.Value), StringComparer.Ordinal);
            foreach (var place in formerPlaces.Where(place => !places.Contains(place)))
            {
                var streamPath = StreamPath(path, place);
                if (chunkService.Exists(streamPath))
                {
                    chunkService.Delete(streamPath);
                }
            }
        }

        public object LoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            return TryLoadMetadataFor(targetGuid, targetType, metadataType)
                   ?? throw new KeyNotFoundException($"The namespace '{Name}' holds no '{metadataType?.Name}' for the '{targetType?.Name}' {targetGuid}.");
        }

        public object TryLoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (metadataType == null) throw new ArgumentNullException(nameof(metadataType));

            var path = PathFor(targetGuid, targetType, metadataType);
            var chunkService = _chunkService();
            if (!chunkService.Exists(path))
            {
                return null;
            }

            XDocument document;
            using (var stream = chunkService.Load(path))
            {
                if (stream == null)
                {
                    return null;
                }

                document = XDocument.Load(stream);
            }

            var root = document.Root?.Element("MetaData")?.Elements().FirstOrDefault();
            if (root == null)
            {
                return null;
            }

            object metadata;
            using (var reader = root.CreateReader())
            {
                metadata = MetadataStreams.SerializerFor(metadataType).Deserialize(reader);
            }

            var stored = new HashSet<string>(StreamPlacesOf(document), StringComparer.Ordinal);
            foreach (var slot in MetadataStreams.SlotsOf(metadata))
            {
                if (stored.Contains(slot.Place))
                {
                    slot.Value = new SerializableStream(chunkService.Load(StreamPath(path, slot.Place)));
                }
            }

            return metadata;
        }

        public bool HasMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (metadataType == null) throw new ArgumentNullException(nameof(metadataType));

            return _chunkService().Exists(PathFor(targetGuid, targetType, metadataType));
        }

        public bool HasMetadataFor<TTarget, TMetadata>(Guid targetGuid)
        {
            return HasMetadataFor(targetGuid, typeof(TTarget), typeof(TMetadata));
        }

        /// <summary>
        /// Deletes the stored metadata; gives the path of what was deleted (nothing when none was stored).
        /// </summary>
        public IEnumerable<string> DeleteMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (metadataType == null) throw new ArgumentNullException(nameof(metadataType));

            var path = PathFor(targetGuid, targetType, metadataType);
            var chunkService = _chunkService();
            if (!chunkService.Exists(path))
            {
                return new string[0];
            }

            var deleted = DeleteStreamsOf(chunkService, path);
            chunkService.Delete(path);
            deleted.Add(path);
            return deleted;
        }

        /// <summary>
        /// The folder of a target's metadata of every namespace, relative to the patient data.
        /// </summary>
        public static string TargetFolder(Guid targetGuid)
        {
            var guid = targetGuid.ToString("D");
            return Path.Combine(MetadataFolder, guid.Substring(0, 4), guid);
        }

        private static string StreamPath(string documentPath, string place)
        {
            return Path.ChangeExtension(documentPath, null) + "." + place + StreamExtension;
        }

        private static IEnumerable<string> StreamPlacesOf(XDocument document)
        {
            return document.Root?.Element("Streams")?.Elements("SerializableStream").Select(element => element.Value)
                   ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// The places of the streams the stored document names (none when there is no document).
        /// </summary>
        private static List<string> StreamPlacesAt(IChunkService chunkService, string documentPath)
        {
            if (!chunkService.Exists(documentPath))
            {
                return new List<string>();
            }

            using (var stream = chunkService.Load(documentPath))
            {
                return stream == null ? new List<string>() : StreamPlacesOf(XDocument.Load(stream)).ToList();
            }
        }

        /// <summary>
        /// Deletes the stream chunks the stored document names; gives their paths.
        /// </summary>
        private static List<string> DeleteStreamsOf(IChunkService chunkService, string documentPath)
        {
            var deleted = new List<string>();
            foreach (var place in StreamPlacesAt(chunkService, documentPath))
            {
                var streamPath = StreamPath(documentPath, place);
                if (chunkService.Exists(streamPath))
                {
                    chunkService.Delete(streamPath);
                    deleted.Add(streamPath);
                }
            }

            return deleted;
        }

        private string PathFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            var keys = _typedMetadata.TryGetValue(Tuple.Create(targetType, metadataType), out var defined)
                ? defined
                : Tuple.Create(targetType.Name, metadataType.FullName);
            return Path.Combine(TargetFolder(targetGuid), Name, keys.Item1 + "." + keys.Item2 + FileExtension);
        }
    }
}
