using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Business.Import;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    /// <summary>
    /// Hands chunks that a load result holds as bytes to the importers, which read them as streams.
    /// </summary>
    internal static class SafeModelImportersExtensions
    {
        public static void ImportChunksSafe(this ISafeModelImporters importers, IDictionary<string, byte[]> relevantChunks,
            IDictionary<Guid, IMediaBaseModel> mbmsByOldGuid, IReadOnlyCollection<ExtensionMediaImportInfo> extensionMedia)
        {
            // Each stream is a read-only MemoryStream over the chunk's own array, and it keeps the
            // chunk's key, so the importers see the same names.
            var streams = relevantChunks.ToDictionary(chunk => chunk.Key, chunk => (Stream)new MemoryStream(chunk.Value, false));
            try
            {
                importers.ImportChunksSafe(streams, mbmsByOldGuid, extensionMedia);
            }
            finally
            {
                // Disposed in finally so the streams are released even when an import throws.
                foreach (var stream in streams.Values)
                    stream.Dispose();
            }
        }
    }
}
