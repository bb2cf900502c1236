/*
 * Exposes the private tag bytes of a Dicom file as a read-only stream, reading the file only on
 * the first Read call and serving all later reads from an in-memory copy.
 */
using VelnoLin.Tools.MediaFileIO;
using System.IO;
using System.Linq;


namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// Reads private tags from a Dicom image at <see cref="_path"/> into a memory stream.
    /// </summary>
    internal class DicomPrivateTagStream : ReadOnlyStreamBase
    {
        private readonly string _path;
        private MemoryStream _memStream;

        public DicomPrivateTagStream(string path)
        {
            _path = path;
            _memStream = null;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // The file is opened once; a null private data result becomes an empty array, so Read
            // then returns 0.
            if (_memStream == null)
            {
                byte[] data;
                using (var dr = new DicomReader(_path))
                {
                    data = (byte[])dr.PrivRawDataArray() ?? new byte[0];
                }

                _memStream = new MemoryStream(data);
            }

            return _memStream.Read(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            _memStream?.Dispose();
            _memStream = null;
        }
    }
}
