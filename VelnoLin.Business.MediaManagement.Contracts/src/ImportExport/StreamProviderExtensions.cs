using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Builds the stream providers of files to import.
    /// </summary>
    public static class StreamProviderExtensions
    {
        /// <summary>
        /// One file stream provider per path, in the given order. Paths are not checked for
        /// existence, so a missing file is reported by the import that reads it.
        /// </summary>
        public static IEnumerable<IStreamProvider> BuildStreamProviders(this IEnumerable<string> files)
        {
            if (files == null) throw new ArgumentNullException(nameof(files));
            return files.Select(file => (IStreamProvider)new FileStreamProvider(file));
        }
    }
}
