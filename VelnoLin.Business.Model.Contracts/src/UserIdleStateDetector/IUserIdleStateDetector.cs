namespace VelnoLin.Business.Model.Contracts.UserIdleStateDetector
{
    /// <summary>
    /// Whether the user works with the station (input within the idle time) or has left it idle.
    /// </summary>
    public enum UserIdleDetectionState
    {
        Active,
        Inactive
    }

    /// <summary>
    /// Watches the user's input and publishes <see cref="Events.UserIdleStateChangedEvent"/> whenever the user becomes
    /// idle (no input for the idle time) or active again.
    /// </summary>
    public interface IUserIdleStateDetector
    {
        /// <summary>
        /// The state last detected.
        /// </summary>
        UserIdleDetectionState DetectionState { get; }
    }
}
