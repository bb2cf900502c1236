/*
 * Holds the preloading settings, which default to three buffers of 2,000,000 bytes, about 6 MB
 * read ahead at most.
 */
namespace CompressionStream.Streams
{
    public class PreloadingStreamParameters
    {
        public PreloadingStreamParameters()
        {
            SizeOfPreloadedBuffers = 2000000;
            NumberOfPreloadedBuffers = 3;
        }

        public int SizeOfPreloadedBuffers { get; set; }
        public int NumberOfPreloadedBuffers { get; set; }
    }
}
