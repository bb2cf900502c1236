using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;
using System.IO;
using Evvovik.MediaImExport.FileImport.Directory;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    /// <summary>
    /// Generator for streams of files.
    /// </summary>
    public partial class DirectoryStreamProvider : IDirectoryStreamProvider, IStreamProvider
    {
        private readonly string _filepath;

        private readonly SeriesPathsHolder _seriesPathsHolder;

        /// <summary>Gets Filepath to a single file.</summary>
        public string Filepath
        {
            get => _filepath;
        }

        /// <summary>Gets The series path holder.</summary>
        public SeriesPathsHolder SeriesPathsHolder
        {
            get => _seriesPathsHolder;
        }

        /// <summary>
        /// Provides the stream to read from
        /// </summary>
        /// <returns>The file to stream.</returns>
        public Stream ProvideStream()
        {
            // Each call opens a new read stream; the caller owns it and must dispose it.
            return File.OpenRead(Filepath);
        }
    }
}
