using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// An extension medium (file attached to another medium) as read from generic import data.
    /// </summary>
    public class ExtensionMediaImportInfo
    {
        public Guid Guid { get; set; }

        public Guid? NewGuid { get; set; }

        public Guid? Parent { get; set; }

        public string DescriptorLogicalName { get; set; }

        public MediaDescriptorImportInfo? DescriptorInfo { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string OriginalFilePath { get; set; }

        public string OriginalPreviewFilePath { get; set; }

        public byte[] FileContent { get; set; }

        public byte[] PreviewFileContent { get; set; }

        public string FileType { get; set; }
    }
}
