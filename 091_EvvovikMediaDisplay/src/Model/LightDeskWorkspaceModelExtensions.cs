/*
 * Answers whether a light-desk frame is in viewset mode by asking the workspace model once and
 * storing the answer on the frame's nullable flag, so later calls read it back.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Model
{
    public static class LightDeskWorkspaceModelExtensions
    {
        public static bool IsFrameInViewsetModeCached(this ILightDeskWorkspaceModel lightDeskWorkspaceModel, ILightDeskMediaFrameViewModel lightdeskframe)
        {
            // A stored false also counts as cached, so only null leads to a query.
            if (lightdeskframe.IsFrameInViewsetMode.HasValue == false)
            {
                // The cast throws unless InnerViewModel implements IViewModel<IMediaFrameModel>.
                bool isFrameInViewsetMode = lightDeskWorkspaceModel.IsFrameInViewsetMode(((IViewModel<IMediaFrameModel>)lightdeskframe.InnerViewModel).Model);

                lightdeskframe.IsFrameInViewsetMode = isFrameInViewsetMode;

                return isFrameInViewsetMode;
            }

            return lightdeskframe.IsFrameInViewsetMode.Value;
        }
    }
}
