/*
 * Copies a stream fully into memory, writes those bytes to a file under c:\temp named from the
 * DTO's Guid, Name and an extension, and returns the memory copy rewound. When the data is
 * compressed, DecompressAndDump dumps the raw bytes as "compressed", then gunzips them and dumps
 * the result as "decompressedData".
 */
using System;
using System.IO;
using System.IO.Compression;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;
// These tools are intended for debugging the decompression of images.

namespace Evvovik.MediaStorage.Load
{
    public abstract class CompressionDebugTools
    {
        public static System.IO.MemoryStream DecompressAndDump(MediaBaseDto mediaBaseDto, bool isCompressed, Stream serverStream)
        {
                Stream inStream;
            if (isCompressed)
                inStream = new GZipStream(LoadStreamAndDump(mediaBaseDto, serverStream, "compressed")
                    , CompressionMode.Decompress);
            else
                inStream = serverStream;

            return LoadStreamAndDump(mediaBaseDto, inStream, "decompressedData");
        }

        public static MemoryStream LoadStreamAndDump(MediaBaseDto mediaBaseDto, Stream inStream, string extension)
        {
            var memoryStream = new MemoryStream();
            inStream.CopyTo(memoryStream);
            // Rewinds after filling, so the file gets every byte.
            memoryStream.Position = 0;
            using (var fileStream = File.Open(string.Format(@"c:\temp\{0}-{1}.{2}", mediaBaseDto.Guid, mediaBaseDto.Name, extension),
                FileMode.Create, FileAccess.ReadWrite))
            {
                memoryStream.CopyTo(fileStream);
                fileStream.Close();
            }

            // The file copy left the position at the end; rewinding lets callers read from the
            // start.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
