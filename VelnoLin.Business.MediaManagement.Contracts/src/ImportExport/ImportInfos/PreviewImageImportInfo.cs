using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// The preview image of an imported medium and the extension of its format.
    /// </summary>
    public sealed class PreviewImageImportInfo
    {
        public PreviewImageImportInfo(string extension, Stream mediaPreviewImage)
        {
            Extension = extension;
            MediaPreviewImage = mediaPreviewImage;
        }

        public string Extension { get; }

        public Stream MediaPreviewImage { get; }
    }
}
