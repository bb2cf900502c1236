using System;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Says from which to which state the user's idle state changed.
    /// </summary>
    public class UserIdleStateChangedEventArgs : EventArgs
    {
        public UserIdleStateChangedEventArgs(UserIdleDetectionState oldDetectionState, UserIdleDetectionState newDetectionState)
        {
            OldDetectionState = oldDetectionState;
            NewDetectionState = newDetectionState;
        }

        public UserIdleDetectionState OldDetectionState { get; }

        public UserIdleDetectionState NewDetectionState { get; }
    }

    /// <summary>
    /// Published by the <see cref="IUserIdleStateDetector"/> when the user becomes idle or active again.
    /// </summary>
    public class UserIdleStateChangedEvent : OwsCompositePresentationEvent<UserIdleStateChangedEventArgs>
    {
    }
}
