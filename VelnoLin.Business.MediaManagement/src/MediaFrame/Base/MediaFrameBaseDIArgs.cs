using System;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The services every media frame model takes, bundled so that the container makes frames
    /// (and frame subclasses only pass this on to their base).
    /// </summary>
    public class MediaFrameBaseDIArgs
    {
        public MediaFrameBaseDIArgs(Func<IProgressSequence> progressSequenceFactory)
        {
            ProgressSequenceFactory = progressSequenceFactory ?? throw new ArgumentNullException(nameof(progressSequenceFactory));
        }

        /// <summary>Makes the progress a frame reports long work (loading, rendering) through.</summary>
        public Func<IProgressSequence> ProgressSequenceFactory { get; }
    }
}
