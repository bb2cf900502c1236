using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Result of a frame registration run: the pose found for each registered frame.
    /// </summary>
    public class MediaFrameRegistrationResult
    {
        public MediaFrameRegistrationResult(IEnumerable<Tuple<IMediaFrameModel, Pose3D>> framePoses)
        {
            FramePoses = (framePoses ?? Enumerable.Empty<Tuple<IMediaFrameModel, Pose3D>>()).ToList();
        }

        /// <summary>
        /// Each registered frame with the pose that aligns it to the reference.
        /// </summary>
        public IReadOnlyList<Tuple<IMediaFrameModel, Pose3D>> FramePoses { get; }
    }
}
