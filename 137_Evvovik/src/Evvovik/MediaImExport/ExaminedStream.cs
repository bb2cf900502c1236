/*
 * Holds a media description, a directory stream provider and its import data source together, so
 * the values examined while choosing an import stream travel as one read-only unit.
 */
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.GenericImExport;


namespace Evvovik.MediaImExport
{
    /// <summary>
    /// Container used when examining what stream to use for import
    /// </summary>
    internal class ExaminedStream
    {
        private readonly MediaInfo mediaInfo;
        private readonly IDirectoryStreamProvider stream;
        private readonly ImportDataSource importDataSource;


        /// <summary>
        /// Arguments are stored as given with no null checks, so each property returns exactly what
        /// was passed here.
        /// </summary>
        public ExaminedStream(MediaInfo mediaInfo, IDirectoryStreamProvider stream, ImportDataSource importDataSource)
        {
            this.mediaInfo = mediaInfo;
            this.stream = stream;
            this.importDataSource = importDataSource;
        }

        public MediaInfo MediaInfo => this.mediaInfo;
        public IDirectoryStreamProvider Stream => this.stream;
        public ImportDataSource ImportDataSource => this.importDataSource;
    }
}
