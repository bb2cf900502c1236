using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Finds the frames of a layout among frames restored from a session, by frame kind and
    /// frame type, so a layout provider can take them over instead of creating new ones.
    /// </summary>
    public static class RestoredFrames
    {
        /// <summary>
        /// The first frame of kind <typeparamref name="T"/> whose frame type passes
        /// <paramref name="isWantedType"/> (any type when null), or null. The panorama inspector
        /// only matches when it is asked for by its own kind.
        /// </summary>
        public static T Find<T>(IEnumerable<IMediaFrameModel> frames, Func<MFType, bool> isWantedType = null)
            where T : class, IMediaFrameModel
        {
            if (frames == null)
            {
                return null;
            }

            var candidates = frames.OfType<T>();
            if (typeof(T) != typeof(IMediaFramePanoramaInspectorModel))
            {
                candidates = candidates.Where(frame => !(frame is IMediaFramePanoramaInspectorModel));
            }

            return candidates.FirstOrDefault(frame => isWantedType == null || isWantedType(frame.GetMFType()));
        }
    }
}
