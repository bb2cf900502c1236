using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A data filter that refers to other media frames (linked frames) by their guid.
    /// </summary>
    public interface IDDAwareRasterImageSource : IRasterImageSource
    {
        /// <summary>
        /// The guids of the frames this filter refers to, in the order they were set.
        /// </summary>
        IList<Guid> LinkedFrames { get; }

        /// <summary>
        /// Adds a reference to the frame with the given guid.
        /// </summary>
        void SetFrameReference(Guid frameGuid);
    }
}
