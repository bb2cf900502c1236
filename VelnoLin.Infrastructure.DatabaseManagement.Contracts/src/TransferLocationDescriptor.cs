using System.IO;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// A file location a database backup is written to or restored from.
    /// </summary>
    public class TransferLocationDescriptor
    {
        public string Folder { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// <see cref="Folder"/> and <see cref="FileName"/> joined; just the file name when no folder is given.
        /// </summary>
        public string FullPath => string.IsNullOrEmpty(Folder) ? FileName : Path.Combine(Folder, FileName ?? string.Empty);
    }
}
