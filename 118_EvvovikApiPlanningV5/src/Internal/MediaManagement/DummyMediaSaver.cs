using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.IO;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Dummy media saver. Save method will always return an empty memory stream.
    /// </summary>
    internal class DummyMediaSaver : IMediaBaseModelSaver
    {
        private readonly string _supportedFileType;

        /// <summary>
        /// The type is stored as given, with no check for null or empty.
        /// </summary>
        public DummyMediaSaver(string supportedFileType)
        {
            _supportedFileType = supportedFileType;
        }

        public string SupportedFileType => _supportedFileType;

        /// <summary>
        /// The model is ignored, so every call returns a new, empty, writable stream positioned at
        /// zero; callers own and should dispose it.
        /// </summary>
        public Stream Save(IMediaBaseModel model)
        {
            return new MemoryStream();
        }
    }
}
