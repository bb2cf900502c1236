using System.IO;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// The content of a media file and the extension that tells its format.
    /// </summary>
    public interface IMediaData
    {
        Stream Data { get; }

        /// <summary>
        /// The file extension, with its leading dot (".dcm").
        /// </summary>
        string Extension { get; }
    }
}
