using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Writes a volume of its file type.
    /// </summary>
    public interface IVolumeSaver
    {
        string SupportedFileType { get; }

        void Save(string virtualPath, IVolumeModel volumeModel);
    }
}
