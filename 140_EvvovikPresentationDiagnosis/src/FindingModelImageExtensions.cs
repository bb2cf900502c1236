using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Presentation.Diagnosis
{
    internal static class FindingModelImageExtensions
    {
        extension(IFindingModel finding)
        {
            /// <summary>
            /// The picture of the medium the finding was written in: the one of its saved view focus, else the one
            /// of the medium it is written for; null if there is none.
            /// </summary>
            public BitmapSource Image =>
                (finding.ViewFocus as ViewFocusState)?.MediaBaseModel?.PreviewImage
                ?? (finding.AssociatedMediaBaseModel as IMediaBaseModel)?.PreviewImage;
        }
    }
}
