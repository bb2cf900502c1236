using System.IO;
using Evvovik.MediaImExport.FileImport.Directory;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    /// <summary>The constructor and the file name parts of the provided file.</summary>
    public partial class DirectoryStreamProvider
    {
        public DirectoryStreamProvider(string filepath, SeriesPathsHolder seriesPathsHolder)
        {
            _filepath = filepath;
            _seriesPathsHolder = seriesPathsHolder;
        }

        public string Filename => Path.GetFileName(Filepath);

        public string Extension => Path.GetExtension(Filepath);
    }
}
