using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// Reads and deletes the stored media frames.
    /// </summary>
    public interface IMediaFrameDataService
    {
        /// <summary>The frames that show the medium with the given guid.</summary>
        IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid mediaBaseGuid);

        void Delete(int key);
    }
}
