using System;
using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Gives the stream of a file on disk; every call opens the file anew for reading.
    /// </summary>
    public class FileStreamProvider : IStreamProvider
    {
        public FileStreamProvider(string filepath)
        {
            if (string.IsNullOrEmpty(filepath)) throw new ArgumentException("A file path is required.", nameof(filepath));
            Filepath = filepath;
        }

        public string Filepath { get; }

        public string Filename => Path.GetFileName(Filepath);

        public string Extension => Path.GetExtension(Filepath);

        public Stream ProvideStream()
        {
            return new FileStream(Filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
