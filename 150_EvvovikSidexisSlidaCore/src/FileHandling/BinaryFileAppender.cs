/*
 * Appends byte arrays to a file that the base constructor opens in append mode through
 * OpenFileExclusive, writing through the stream the base class keeps.
 */
namespace Evvovik.Sidexis.SlidaCore.FileHandling
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class BinaryFileAppender : BinaryFileHandler
    {
        public BinaryFileAppender(string fullFileNameName, Encoding encoding, int maxOpenTries) : base(fullFileNameName, encoding, maxOpenTries)
        {
        }

        protected override FileStream OpenFileExclusive()
        {
            return File.Open(fullFileName, FileMode.Append, FileAccess.Write);
        }
    
        public void AppendByteList(List<byte[]> byteList)
        {
            // leaveOpen true lets Close dispose only the writer, so the shared stream stays open
            // for later appends.
            using (var binaryWriter = new BinaryWriter(fileStream, encoding, true))
            {
                byteList.ForEach(binaryWriter.Write);
                binaryWriter.Flush();
                binaryWriter.Close();
            }
        }
    }
}
