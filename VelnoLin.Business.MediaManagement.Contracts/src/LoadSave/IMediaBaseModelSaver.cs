using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Writes a medium into a stream of its file type.
    /// </summary>
    public interface IMediaBaseModelSaver
    {
        string SupportedFileType { get; }

        Stream Save(IMediaBaseModel model);
    }
}
