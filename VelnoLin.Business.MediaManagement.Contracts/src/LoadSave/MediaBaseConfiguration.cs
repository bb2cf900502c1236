using System;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// How media of one kind are stored: the payload type and the file extension of the stored data.
    /// </summary>
    public class MediaBaseConfiguration
    {
        public Type PayloadType { get; set; }

        public string StorageFileExtension { get; set; }
    }
}
