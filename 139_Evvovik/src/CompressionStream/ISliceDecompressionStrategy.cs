/*
 * Declares a contract that yields each decompressed frame as its own stream.
 */
using System.IO;

namespace CompressionStream
{
    public interface ISliceDecompressionStrategy
    {
        Stream DecompressNextFrame();
    }
}
