/*
 * Serves reads from a volume stream that a background thread fills ahead of time. The thread reads
 * into a fixed pool of reusable byte arrays and queues each filled one as a MemoryStream. Read
 * drains those streams in order and hands each array back to the pool once it is fully read. At
 * most NumberOfPreloadedBuffers arrays exist, and the loader blocks while all of them are in use.
 */
using System.Collections.Concurrent;
using System.IO;
using VelnoLin.Tools.MediaFileIO;

namespace CompressionStream.Streams
{
    public class PreloadingStream : ReadOnlyStreamBase
    {
        private readonly Stream _uncompressedVolume;
        private readonly PreloadingStreamParameters _parameters;
        private readonly BlockingCollection<byte[]> _preloadBuffersPool;
        private readonly BlockingCollection<MemoryStream> _preloadedStreams;
       
        private bool _initialized;
        private MemoryStream _currentCompressedStream;

        public PreloadingStream(Stream uncompressedVolume, PreloadingStreamParameters parameters)
        {
            _uncompressedVolume = uncompressedVolume;
            _parameters = parameters;
            _preloadBuffersPool = new BlockingCollection<byte[]>();
            _preloadedStreams = new BlockingCollection<MemoryStream>();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!_initialized)
            {
                StartPreloadingFrames();
            }

            int readSum = 0;
            // Keeps pulling from successive preloaded streams until count bytes are copied. Fewer
            // bytes are returned only after the loader has finished and the queue is empty.
            while (readSum < count)
            {
                _currentCompressedStream = GetCurrentCompressedStream(_currentCompressedStream);
                if (_currentCompressedStream == null)
                {
                    return readSum;
                }
                readSum += _currentCompressedStream.Read(buffer, offset + readSum, count - readSum);
            }

            return readSum;
        }

        private void StartPreloadingFrames()
        {
            _initialized = true;
            var thread = new System.Threading.Thread(LoadFunc);
            thread.Name = "PreloadingThread";
            thread.Start();
        }

        
        private void LoadFunc()
        {
            
            for (int i = 0; i < _parameters.NumberOfPreloadedBuffers; i++)
            {
                _preloadBuffersPool.Add(new byte[_parameters.SizeOfPreloadedBuffers]);
            }

            while (true)
            {
                var buffer = _preloadBuffersPool.Take();
                var size = _uncompressedVolume.Read(buffer, 0,buffer.Length);
                
                // A zero-byte read ends the volume. Completing the queue lets the reader see
                // IsCompleted once the remaining streams have been taken.
                if (size == 0)
                {
                    _preloadedStreams.CompleteAdding();
                    return;
                }
                    // publiclyVisible is true so that GetBuffer can later return this same array
                    // to the pool. The stream's length is only the size actually read.
                    var stream = new MemoryStream(buffer, 0, size, false, true);
                    
                _preloadedStreams.Add(stream);
            }
        }

        private MemoryStream GetCurrentCompressedStream(MemoryStream currentCompressedStream)
        {
            
            if (currentCompressedStream != null)
            {
                if (currentCompressedStream.Position != _currentCompressedStream.Length)
                {
                    return currentCompressedStream;
                }
                _preloadBuffersPool.Add(currentCompressedStream.GetBuffer());
            }

            MemoryStream stream = null;
            while (true)
            {
                if (_preloadedStreams.IsCompleted)
                {
                    return stream;
                }

                if (stream != null)
                {
                    return stream;
                }

                // Waits up to one second per try, so the loop notices completion even when no
                // stream arrives. Null is returned only after completion when nothing was taken.
                _preloadedStreams.TryTake(out stream, 1000);
            }
        }
    }
}
