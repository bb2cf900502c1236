/*
 * Reads decompressed data by copying from one frame stream at a time, pulled from the strategy,
 * until the request is filled; a null frame ends the stream.
 */
using System.IO;
using VelnoLin.Tools.MediaFileIO;

namespace CompressionStream.Streams;

public class DecompressVolumeStream : ReadOnlyStreamBase
{
    private readonly ISliceDecompressionStrategy _strategy;

    public DecompressVolumeStream(ISliceDecompressionStrategy strategy)
    {
        _strategy = strategy;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // Serves the current frame's leftover bytes first, or none before the first frame.
        var totalBytesRead = _decompressedStream?.Read(buffer, offset, count) ?? 0;

        while (totalBytesRead < count)
        {
            _decompressedStream = _strategy.DecompressNextFrame();

            if (_decompressedStream == null)
            {
                return totalBytesRead;
            }

            totalBytesRead += _decompressedStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
        }

        return totalBytesRead;
    }

    private Stream _decompressedStream;
}
