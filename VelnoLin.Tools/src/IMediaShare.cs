namespace VelnoLin.Tools
{
    /// <summary>
    /// The media share (PData): the network share the media files are stored on.
    /// </summary>
    public interface IMediaShare
    {
        /// <summary>
        /// The share's UNC path (\\host\share).
        /// </summary>
        string UncPath { get; }

        /// <summary>
        /// The folder on the share where acquisitions keep their temporary data.
        /// </summary>
        string GetAcquisitionTempDirectory();
    }
}
