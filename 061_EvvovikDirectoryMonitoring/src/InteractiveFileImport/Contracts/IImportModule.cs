using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// Reads media from a stream for import, independent of the selection source.
    /// </summary>
    public interface IImportModule
    {
        /// <summary>
        /// Requests the file filter of the Plugin responsible to read media in file surrounding of the selection of file source.
        /// </summary>
        /// <returns>The file filter of the over all transcode plugin.</returns>
        string GetFileImportFilter();

        /// <summary>
        /// Gets a request to collect all files for a given filename and/or source stream. The import robot should not have any knowledge of Evvovik certain <see cref="ISchema"/>.
        /// </summary>
        /// <param name="token">The cancel token to cancel the collection.</param>
        /// <param name="filename">The filename should only be used to filter the files. Not for locating or reading.</param>
        /// <param name="stream">The stream form which the media should be imported.</param>
        /// <returns>A collection of all gathered files ready to import.</returns>
        IList<IMediaImportItem> GatherImportItems(CancellationToken token, string filename, Stream stream);
    }
}
