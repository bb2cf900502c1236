using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Reads a medium of its file type from a stream.
    /// </summary>
    public interface IMediaBaseModelLoader
    {
        string SupportedFileType { get; }

        void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports);
    }
}
