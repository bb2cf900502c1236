using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Extensions;

namespace Evvovik.Sidexis.SlidaCore.FileHandling
{
    /// <summary>
    /// Provides exclusive read/write access to slida file.
    /// </summary>
    public class BinaryFileOverwriter : BinaryFileHandler
    {
        public BinaryFileOverwriter(string fullFileNameName, Encoding encoding, int maxOpenTries) : base(fullFileNameName, encoding, maxOpenTries)
        {
        }

        protected override FileStream OpenFileExclusive()
        {
            // FileMode.Open throws if the file is missing. The base constructor has already
            // created it.
            return File.Open(fullFileName, FileMode.Open, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Returns list of bytes each representing a line in slida file.
        /// </summary>
        public List<byte[]> ReadByteLines()
        {
            List<byte[]> byteLines;

            using (var binaryReader = new BinaryReader(fileStream, encoding, true))
            {
                // The length comes from the file on disk. Reading starts at the stream's current
                // position.
                var fileInfo = new FileInfo(fullFileName);
                var length = fileInfo.Length;
                byteLines = binaryReader
                    .ReadBytes((int) length)
                    .Split(encoding.GetBytes(Environment.NewLine),ArrayExtensions.ArraySplitOptions.PreserveDelimiter);
            }

            return byteLines;
        }

        /// <summary>
        /// Empties file and overwrites it with the given byte lines.
        /// </summary>
        public void OverWriteByteLines(List<byte[]> byteLines)
        {
            if (byteLines == null) throw new ArgumentNullException(nameof(byteLines));

            //reset position of file stream to 0
            fileStream.Position = 0;

            //empty file by resetting file length to 0
            fileStream.SetLength(0);
        
            // No separators are added, so each line must carry its own newline bytes. An empty
            // list leaves the file empty.
            using (var binaryWriter = new BinaryWriter(fileStream, encoding, true))
            {
                foreach (var byteLine in byteLines)
                {
                    binaryWriter.Write(byteLine);
                }
            }
        }
    }
}
