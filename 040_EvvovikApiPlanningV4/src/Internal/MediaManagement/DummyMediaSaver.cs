using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Wrapper saver which see functionality to Actately load and modifiy a media model
    /// Used by our own model, not accessible by outside.
    /// </summary>
    internal class DummyMediaSaver : IMediaBaseModelSaver
    {
        /// <summary>
        /// Saving always yields an empty memory stream, so nothing from the model is written
        /// through this saver.
        /// </summary>
        public DummyMediaSaver(string supportedFileType)
        {
            SupportedFileType = supportedFileType;
        }

        /// <inheritdoc />
        public string SupportedFileType { get; }

        /// <summary>
        /// Not Implemented
        /// </summary>
        public Stream Save(IMediaBaseModel model) => new MemoryStream();
    }
}
