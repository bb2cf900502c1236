using VelnoLin.Business.Model.Contracts.Configuration;

namespace CompressionStream.Streams;

public class CompressVolumeStreamParameters : IVersionableConfiguration
{
    private int _numberOfCompressionThreads;

    /// <summary>
    /// Defaults: 4 threads, 8 preloaded slices, 8 output buffers.
    /// </summary>
    public CompressVolumeStreamParameters()
    {
        NumberOfCompressionThreads = 4;
        NumberOfPreloadedSlices = 8;
        NumberOfOutputBuffers = 8;
    }
    /// <summary>
    /// How many threads will be doing compression at the same time.
    /// </summary>
    public int NumberOfCompressionThreads
    {
        get => _numberOfCompressionThreads;
        set
        {
            _numberOfCompressionThreads = value;
        }
    }
    /// <summary>
    /// The maximum of uncompressed slices stored inside an uncompressed buffer.
    /// </summary>
    public int NumberOfPreloadedSlices { get; set; }
    /// <summary>
    /// The maximum number of compressed slice sized buffers that can exist
    /// </summary>
    public int NumberOfOutputBuffers { get; set; }
    /// <summary>
    /// A string how the calling code may choose to handle the stream
    /// </summary>
    public string TypeIdentifier { get => nameof(CompressVolumeStreamParameters); }
}
