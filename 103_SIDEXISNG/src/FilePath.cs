using System;
using System.IO;

namespace SIDEXISNG
{
    /// <summary>
    /// Represents a file path and allows to conveniently access file system elements.
    /// </summary>
    public class FilePath
    {
        private readonly string completePath;

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="filepath">Complete path to file or folder.</param>
        public FilePath(string filepath)
        {
            completePath = filepath;
        }

        /// <summary>
        /// The complete path used to initialize this instance.
        /// </summary>
        public string CompletePath
        {
            get { return completePath; }
        }

        /// <summary>
        /// File name as it can be identified in the last part of <see cref="CompletePath" />.
        /// </summary>
        public string FileName
        {
            get
            {
                return Path.GetFileName(CompletePath);
            }
        }

        /// <summary>
        /// File extension as provided by .NET Path.GetExtension.
        /// </summary>
        public string FileExtension
        {
            get
            {
                // GetExtension keeps the leading dot and gives an empty string for a name without
                // an extension. Lower-casing lets callers compare extensions case-insensitively.
                return (Path.GetExtension(CompletePath) ?? string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Opens the file read-only with FileShare.Read, so other readers may share it but no
        /// writer can open it meanwhile. The caller owns and must dispose the returned stream.
        /// </summary>
        public Stream VerifyReadableStream(bool createIfNotExisting = false)
        {
            if (File.Exists(CompletePath))
            {
                return File.Open(CompletePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }

            if (createIfNotExisting)
            {
                // OpenOrCreate creates an empty file when it is missing. Reading it at once yields
                // no data, since the stream is read-only.
                return File.Open(CompletePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
            }

            // Without createIfNotExisting a missing file is an error rather than a null return.
            throw new ArgumentException("File '" + CompletePath + "' does not exist.");
        }
    }
}
