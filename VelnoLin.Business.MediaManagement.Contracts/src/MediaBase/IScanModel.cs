using System.Windows.Media.Imaging;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A scan: the root of the images or volumes taken in one acquisition.
    /// </summary>
    public interface IScanModel : IMediaBaseModelRoot
    {
        BitmapSource Preview { get; set; }

        bool IsPreviewDirty { get; }

        void InvalidatePreviewImage();

        void RefreshPreviewState();

        void RenderPreview();
    }
}
