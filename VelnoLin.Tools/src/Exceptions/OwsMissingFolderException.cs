using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when a required folder does not exist; <see cref="FolderPath"/> holds the folder looked for.
    /// </summary>
    [Serializable]
    public class OwsMissingFolderException : OwsBaseException
    {
        public OwsMissingFolderException()
        {
        }

        public OwsMissingFolderException(string message) : base(message)
        {
        }

        public OwsMissingFolderException(string message, string folderPath) : base(message)
        {
            // Only this constructor sets FolderPath; the others leave it null, so Message adds
            // nothing to the base message.
            FolderPath = folderPath;
        }

        public OwsMissingFolderException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsMissingFolderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the key that GetObjectData writes; renaming either side loses the path on
            // deserialization.
            FolderPath = info.GetString(nameof(FolderPath));
        }

        /// <summary>The path of the missing folder, or null.</summary>
        public string FolderPath { get; }

        /// <summary>
        /// For example, message "Not found" with path "data" reads "Not found (Folder 'data')".
        /// </summary>
        public override string Message =>
            string.IsNullOrEmpty(FolderPath) ? base.Message : base.Message + " (Folder '" + FolderPath + "')";

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(FolderPath), FolderPath);
        }
    }
}
