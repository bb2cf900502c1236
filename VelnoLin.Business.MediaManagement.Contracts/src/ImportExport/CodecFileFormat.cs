using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// A file format a codec reads or writes.
    /// </summary>
    public sealed class CodecFileFormat
    {
        public CodecFileFormat(Guid key, string name, string supportedFormatExtension)
        {
            Key = key;
            Name = name;
            SupportedFormatExtension = supportedFormatExtension;
        }

        public Guid Key { get; }

        public string Name { get; }

        /// <summary>
        /// The file extension including the dot, e.g. ".stl".
        /// </summary>
        public string SupportedFormatExtension { get; }
    }
}
