using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Presentation.Model.Contracts
{
    /// <summary>Published when the anatomic regions assigned to a medium changed.</summary>
    public class AnatomicRegionChangedEvent : OwsCompositePresentationEvent<AnatomicRegionChangedEventArgs>
    {
    }

    /// <summary>Names the medium whose anatomic regions changed.</summary>
    public class AnatomicRegionChangedEventArgs : EventArgs
    {
        public AnatomicRegionChangedEventArgs(IMediaBaseModel media, Guid mediaGuid)
        {
            Media = media;
            MediaGuid = mediaGuid;
        }

        public IMediaBaseModel Media { get; }

        public Guid MediaGuid { get; }
    }
}
