
namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Finds the loader or saver for a file type.
    /// </summary>
    public interface ILoaderSaverLocator
    {
        IVolumeLoader GetVolumeLoader(string fileType);

        IVolumeSaver GetVolumeSaver(string fileType);

        IMediaBaseModelLoader GetLoader(string fileType);

        IMediaBaseModelSaver GetSaver(string fileType);
    }
}
