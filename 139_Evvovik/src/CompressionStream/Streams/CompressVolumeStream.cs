/*
 * Produces a compressed byte stream from an uncompressed volume by cutting it into slice-sized
 * pieces, compressing them in parallel and handing them out in their original order. On the first
 * Read, one reader thread fills pooled byte arrays with slices and queues each one together with
 * an output MemoryStream taken from a second pool. Compression threads consume that queue, store
 * each finished frame in a dictionary keyed by its index, and return the input array to its pool.
 * Read drains the dictionary in index order, gives each spent output stream back to its pool, and
 * waits on a shared signal while the next index is not ready yet.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using VelnoLin.Tools.MediaFileIO;

namespace CompressionStream.Streams;

/// <summary>
/// This stream will take maximum of NumberOfPreloadedSlices (default: 8) uncompressed slices into that buffer.
/// It will also take maximum of NumberOfOutputBuffers (default: 8) of compressed slices as output buffer.
/// It will start NumberOfCompressionThreads (default: 4) threads for compressing the slices and one reading thread.
/// This means a total of sliceSize * (NumberOfOutputBuffers + NumberOfPreloadedSlice + NumberOfCompressionThreads) is needed in the worst case, but normaly alot less.
/// </summary>
public partial class CompressVolumeStream : ReadOnlyStreamBase
{
    /// <summary>
    /// Compression threads can finish out of order, so Read looks up the next expected index here.
    /// </summary>
    private readonly ConcurrentDictionary<int, MemoryStream> _preloadedFrames;
    /// <summary>
    /// Set after each stored frame and whenever a compression thread exits; Read and
    /// StartPreloadingFrames wait on it.
    /// </summary>
    private readonly AutoResetEvent _newDictionaryEntrySignal;
    private readonly BlockingCollection<(int frameIndex, byte[] uncompressedFramedata, MemoryStream compressedFrameData)> _uncompressedFrames;
    private readonly CompressVolumeStreamParameters _parameters;
    /// <summary>
    /// Take blocks the reader once every output stream is in use, until Read returns one.
    /// </summary>
    private readonly BlockingCollection<MemoryStream> _writeBuffersPool;
    /// <summary>
    /// A compression thread returns each array after compressing it, which limits how far reading
    /// runs ahead.
    /// </summary>
    private readonly BlockingCollection<byte[]> _readBuffersPool;
    private readonly ISliceCompressionStrategy _strategy;

    private readonly Stream _uncompressedVolume;
    private readonly int _sliceSize;

    private void StartPreloadingFrames(int numberOfThreads)
    {
        // Set before any thread starts, so later Read calls do not start a second set of threads.
        _initialized = true;
        var readerThread = new Thread((_)=>LoadFunc());
        readerThread.Name = "ReaderThread";
        readerThread.Start();

        for (var i = 0; i < numberOfThreads; i++)
        {
            var compressionThread = new Thread(CompressionFunc);
            compressionThread.Name = string.Format("CompressionThread{0}", i);
            compressionThread.Start();
        }

        // Holds the first Read until some frame has been stored or a compression thread has
        // exited.
        _newDictionaryEntrySignal.WaitOne();
    }

    private void LoadFunc()
    {
        for (var i = 0; i < _parameters.NumberOfOutputBuffers; i++)
        {
            var compressedFrameData = new MemoryStream(_sliceSize);
            // GetCurrentCompressedStream puts a stream back into this same state, full length at
            // position 0, before pooling it again.
            compressedFrameData.SetLength(compressedFrameData.Capacity);
            _writeBuffersPool.Add(compressedFrameData);
        }

        for (var i = 0; i < _parameters.NumberOfPreloadedSlices; i++)
        {
            _readBuffersPool.Add(new byte[_sliceSize]);
        }

        var frameIndex = 0;
        while (true)
        {
            // Both Take calls block until buffers come back, so the reader never holds more slices
            // than the pools contain.
            var uncompressedFrameData = _readBuffersPool.Take();
            var memoryStream = _writeBuffersPool.Take();

            var bytesRead = 0;
            int chunkRead;
            // Stream.Read may return fewer bytes than requested, so this loops until the slice is
            // full or the input is exhausted.
            while (bytesRead < uncompressedFrameData.Length &&
                   (chunkRead = _uncompressedVolume.Read(uncompressedFrameData, bytesRead, uncompressedFrameData.Length - bytesRead)) > 0)
            {
                bytesRead += chunkRead;
            }

            // CompleteAdding lets the compression threads' consuming loops finish once the queue
            // is empty.
            if (bytesRead == 0)
            {
                _uncompressedFrames.CompleteAdding();
                _uncompressedVolume.Dispose();
                break;
            }

            // Indices start at 0 and rise by one per slice, which is the order Read expects.
            _uncompressedFrames.Add((frameIndex++, uncompressedFrameData, memoryStream));
        }
    }

    private void CompressionFunc(object o)
    {
        Interlocked.Increment(ref _runningCompressionThreads);
        foreach (var (frameIndex, uncompressedFrameData, compressedFrameData) in _uncompressedFrames.GetConsumingEnumerable())
        {
            _strategy.CompressNextFrame(uncompressedFrameData, compressedFrameData);
            // Rewinds so Read consumes the frame from its first byte.
            compressedFrameData.Position = 0;

            _preloadedFrames[frameIndex] = compressedFrameData;
            _newDictionaryEntrySignal.Set();

            _readBuffersPool.Add(uncompressedFrameData);
        }
        Interlocked.Decrement(ref _runningCompressionThreads);

        // Wakes a Read that is waiting for a frame that will never arrive, so it sees the lowered
        // thread count.
        _newDictionaryEntrySignal.Set();
    }

    private int _currentCompressedFrameIndex;
    private MemoryStream _currentCompressedStream;

    private int _runningCompressionThreads;
    private bool _initialized;

    /// <summary>
    /// Fills the buffer across frame boundaries and returns fewer than count only at the end; for
    /// example, with 30 bytes left, a request for 100 returns 30 and the next call returns 0.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!_initialized)
        {
            StartPreloadingFrames(_parameters.NumberOfCompressionThreads);
        }

        var totalBytesRead = 0;

        while (totalBytesRead < count)
        {
            _currentCompressedStream = GetCurrentCompressedStream();

            if (_currentCompressedStream == null)
            {
                return totalBytesRead;
            }

            totalBytesRead += _currentCompressedStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
        }

        return totalBytesRead;
    }

    private MemoryStream GetCurrentCompressedStream()
    {
        // A partly read frame keeps being served.
        if (_currentCompressedStream != null && _currentCompressedStream.Position != _currentCompressedStream.Length)
        {
            return _currentCompressedStream;
        }

        // A finished frame is reset and pooled, so the reader can reuse it.
        if (_currentCompressedStream != null)
        {
            _currentCompressedStream.SetLength(_currentCompressedStream.Capacity);
            _currentCompressedStream.Position = 0;
            _writeBuffersPool.Add(_currentCompressedStream);
        }

        while(true)
        {
            if (_preloadedFrames.ContainsKey(_currentCompressedFrameIndex))
            {
                _preloadedFrames.TryRemove(_currentCompressedFrameIndex, out var compressedDataStream);
                _currentCompressedFrameIndex++;
                return compressedDataStream;
            }

            // With no compression thread running and no frame stored for this index, the stream
            // has ended.
            if(_runningCompressionThreads == 0 && !_preloadedFrames.ContainsKey(_currentCompressedFrameIndex))
            {
                return null;
            }

            // After each wake-up the loop checks the dictionary and the thread count again.
            _newDictionaryEntrySignal.WaitOne();
        }
    }
}
