using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Loads and stores volume data.
    /// </summary>
    public interface IVolumeService
    {
        Stream LoadVolume(string virtualPath, int volumeID, CompressionMode compressionMode);

        Stream LoadXGVolume(string volumePath, int volumeID, CompressionMode compressionMode);

        string TryGetVolumeMainPath(string virtualPath, string fileType);

        string GetXGFbpParamsXml(string volumePath);

        /// <summary>Writes the uploaded voxel data as the volume file of its volume model.</summary>
        void SaveVolume(VolumeUploadMessage volumeUploadMessage);
    }
}
