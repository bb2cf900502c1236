using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    public sealed partial class MediaFrameVolProjectionMapper
    {
        /// <summary>
        /// Gives the destination the display focus an earlier view of its own type left (saved by
        /// SaveDisplayFocus under that type's name); without one the destination keeps its focus.
        /// </summary>
        private void SetDisplayFocus(IMediaFrameVolProjection dest)
        {
            var displayFocus = _propertyStore.GetRemainingProperty<SimpleRay3D?>(dest, "DisplayFocus_" + dest.GetType().Name);
            if (displayFocus.HasValue)
            {
                dest.SetDisplayFocus(displayFocus.Value);
            }
        }
    }
}
