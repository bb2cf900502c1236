using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// What loading one imported medium produced: the created media tree and the data to import along with it.
    /// </summary>
    public sealed class MediaLoadResult
    {
        private readonly List<OrderImportInfo> _orders;

        private readonly List<FindingImportInfo> _findings;

        private readonly List<OrderImportInfoExtended> _extendedOrders = new List<OrderImportInfoExtended>();

        private readonly List<ExtensionMediaImportInfo> _extensionMedia = new List<ExtensionMediaImportInfo>();

        private readonly List<AcquisitionInfoPatchImportInfo> _acquisitionInfoPatches = new List<AcquisitionInfoPatchImportInfo>();

        private readonly List<ViewsetImportInfo> _viewsets = new List<ViewsetImportInfo>();

        private readonly Dictionary<string, byte[]> _relevantChunks = new Dictionary<string, byte[]>();

        /// <param name="createdMediaBaseModelTree">The root of the created media tree.</param>
        /// <param name="orders">The orders to create, or null for none.</param>
        /// <param name="findings">The findings to create, or null for none.</param>
        public MediaLoadResult(IMediaBaseModel createdMediaBaseModelTree, IEnumerable<OrderImportInfo> orders, IEnumerable<FindingImportInfo> findings)
        {
            CreatedMediaBaseModelTree = createdMediaBaseModelTree;
            _orders = orders?.ToList() ?? new List<OrderImportInfo>();
            _findings = findings?.ToList() ?? new List<FindingImportInfo>();
        }

        public IMediaBaseModel CreatedMediaBaseModelTree { get; }

        public IReadOnlyCollection<OrderImportInfo> Orders => _orders;

        public IReadOnlyCollection<FindingImportInfo> Findings => _findings;

        public IReadOnlyCollection<OrderImportInfoExtended> ExtendedOrders => _extendedOrders;

        public IReadOnlyCollection<ExtensionMediaImportInfo> ExtensionMedia => _extensionMedia;

        public IReadOnlyCollection<AcquisitionInfoPatchImportInfo> AcqisitionInfoPatches => _acquisitionInfoPatches;

        public IReadOnlyCollection<ViewsetImportInfo> Viewsets => _viewsets;

        /// <summary>
        /// The chunks (by chunk path) of the media and extension media that are imported.
        /// </summary>
        public IDictionary<string, byte[]> RelevantChunks => _relevantChunks;

        /// <summary>
        /// Adds the data read from generic import data. Null arguments add nothing; a chunk path given twice keeps its first content.
        /// </summary>
        public void AddGenxData(IEnumerable<OrderImportInfoExtended> generatedOrders, IEnumerable<FindingImportInfo> generatedFindings, IEnumerable<ExtensionMediaImportInfo> generatedExtensionMedia, IEnumerable<AcquisitionInfoPatchImportInfo> generatedAcquisitionInfos, IEnumerable<ViewsetImportInfo> viewsetInfos, IDictionary<string, byte[]> generatedChunks)
        {
            if (generatedOrders != null) _extendedOrders.AddRange(generatedOrders);
            if (generatedFindings != null) _findings.AddRange(generatedFindings);
            if (generatedExtensionMedia != null) _extensionMedia.AddRange(generatedExtensionMedia);
            if (generatedAcquisitionInfos != null) _acquisitionInfoPatches.AddRange(generatedAcquisitionInfos);
            if (viewsetInfos != null) _viewsets.AddRange(viewsetInfos);
            if (generatedChunks != null)
            {
                foreach (var chunk in generatedChunks)
                {
                    if (!_relevantChunks.ContainsKey(chunk.Key))
                        _relevantChunks.Add(chunk.Key, chunk.Value);
                }
            }
        }

        /// <summary>
        /// Same as the other overload for chunks given as streams: each stream is read from its current
        /// position to its end and kept as the chunk's content; a null stream is kept as null.
        /// </summary>
        public void AddGenxData(IEnumerable<OrderImportInfoExtended> generatedOrders, IEnumerable<FindingImportInfo> generatedFindings, IEnumerable<ExtensionMediaImportInfo> generatedExtensionMedia, IEnumerable<AcquisitionInfoPatchImportInfo> generatedAcquisitionInfos, IEnumerable<ViewsetImportInfo> viewsetInfos, IDictionary<string, Stream> generatedChunks)
        {
            Dictionary<string, byte[]> chunks = null;
            if (generatedChunks != null)
            {
                chunks = new Dictionary<string, byte[]>();
                foreach (var chunk in generatedChunks)
                    chunks[chunk.Key] = ReadToEnd(chunk.Value);
            }

            AddGenxData(generatedOrders, generatedFindings, generatedExtensionMedia, generatedAcquisitionInfos, viewsetInfos, chunks);
        }

        private static byte[] ReadToEnd(Stream stream)
        {
            if (stream == null)
                return null;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Combines the result of a parent with the result of its children: the media tree is the first one's
        /// (or the second one's when the first has none), all other data of both is kept.
        /// </summary>
        public static MediaLoadResult Merge(MediaLoadResult first, MediaLoadResult second)
        {
            if (first == null) return second;
            if (second == null) return first;
            var merged = new MediaLoadResult(first.CreatedMediaBaseModelTree ?? second.CreatedMediaBaseModelTree, first._orders.Concat(second._orders), first._findings.Concat(second._findings));
            foreach (var part in new[] { first, second })
                merged.AddGenxData(part._extendedOrders, null, part._extensionMedia, part._acquisitionInfoPatches, part._viewsets, part._relevantChunks);
            return merged;
        }
    }
}
