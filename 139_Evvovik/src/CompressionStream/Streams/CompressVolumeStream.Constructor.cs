using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace CompressionStream.Streams;

/// <summary>The constructor: slices are read from the uncompressed volume one slice (X * Y voxels) at a time.</summary>
public partial class CompressVolumeStream
{
    public CompressVolumeStream(VolumeHeader volumeHeader, Stream uncompressedVolume, ISliceCompressionStrategy strategy, CompressVolumeStreamParameters parameters)
    {
        _uncompressedVolume = uncompressedVolume;
        _strategy = strategy;
        _parameters = parameters ?? new CompressVolumeStreamParameters();
        _sliceSize = (int)volumeHeader.SliceSizeInBytes;

        _preloadedFrames = new ConcurrentDictionary<int, MemoryStream>();
        _newDictionaryEntrySignal = new AutoResetEvent(false);
        _uncompressedFrames = new BlockingCollection<(int frameIndex, byte[] uncompressedFramedata, MemoryStream compressedFrameData)>();
        _writeBuffersPool = new BlockingCollection<MemoryStream>();
        _readBuffersPool = new BlockingCollection<byte[]>();
    }
}
