using System;

namespace VelnoLin.Tools.Extensions.Events.VideoCard
{
    /// <summary>
    /// The outcome of the start-up check of the station's graphics card.
    /// </summary>
    public class VideoCardCapabilityCheckedEventArgs : EventArgs
    {
        public VideoCardCapabilityCheckedEventArgs(bool isGraphicsCardSufficient)
        {
            IsGraphicsCardSufficient = isGraphicsCardSufficient;
        }

        /// <summary>
        /// Whether the graphics card meets the application's minimum requirements (render tier and dedicated memory).
        /// </summary>
        public bool IsGraphicsCardSufficient { get; }
    }
}

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Published once the station's graphics card has been checked.
    /// </summary>
    public class VideoCardCapabilityCheckedEvent : OwsCompositePresentationEvent<VideoCard.VideoCardCapabilityCheckedEventArgs>
    {
    }
}
