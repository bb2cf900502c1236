/*
 * Flat transfer record for one extension media item, holding its Guid, optional parent and root
 * Guids, descriptor name, display name, creation time, file paths and file type.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ExtensionMediaBaseModelImExport
    {
        public Guid Guid { get; set; }
        public Guid? Parent { get; set; }
        public Guid Root { get; set; }
        public string DescriptorLogicalName { get; set; }
        public string Name { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public string FilePath { get; set; }
        public string PreviewFilePath { get; set; }
        public string FileType { get; set; }
    }
}
