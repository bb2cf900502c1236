using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>Where an uploaded volume goes: its path within the media share and the id of its volume model.</summary>
    public class FileMetaData
    {
        public string virtualPath { get; set; }

        public int key { get; set; }
    }

    /// <summary>A volume sent to the media service for saving: its target and its raw voxel data.</summary>
    public class VolumeUploadMessage
    {
        public FileMetaData Metadata { get; set; }

        public Stream VoxelData { get; set; }
    }
}
