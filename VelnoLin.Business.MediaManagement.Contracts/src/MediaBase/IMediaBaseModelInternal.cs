using System;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The writable view of a medium used inside the media management.
    /// </summary>
    public interface IMediaBaseModelInternal : IMediaBaseModel
    {
        new Guid Guid { get; set; }

        MediaBaseDto MediaBase { get; }

        new MediaState State { get; set; }

        new bool? WasCreatedOnSite { get; set; }

        event Action Updated;
    }
}
