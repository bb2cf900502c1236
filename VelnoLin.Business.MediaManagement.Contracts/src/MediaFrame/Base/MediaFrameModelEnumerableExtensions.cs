using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Wraps a single frame into a sequence of that one frame.
    /// </summary>
    public static class MediaFrameModelEnumerableExtensions
    {
        public static IEnumerable<IMediaFrameModel> AsEnumerable(this IMediaFrameModel frame)
        {
            yield return frame;
        }
    }
}
