using System.IO;

namespace CompressionStream
{
    /// <summary>
    /// Defines a strategy with which
    /// uncompressed byte slices can be
    /// added in order to be compressed.
    /// Once the compression is done, an according
    /// compression sink (the container for the compression results)
    /// can be supplied.
    /// </summary>
    public interface ISliceCompressionStrategy
    {
        /// <summary>
        /// Compresses the next frame and adds it to the compression sink.
        /// </summary>
        /// <param name="uncompressedSource"></param>
        /// <param name="compressionSink"></param>
        void CompressNextFrame(byte[] uncompressedSource, MemoryStream compressionSink);
    }
}
