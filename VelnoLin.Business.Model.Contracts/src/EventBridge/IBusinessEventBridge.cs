namespace VelnoLin.Business.Model.Contracts.EventBridge
{
    /// <summary>
    /// Brings the notification service's news into the business layer's events (<see cref="Events.ConnectionStateChangedEvent"/>)
    /// in a process that has no shell adapter doing so (the options manager). Started before the notification managers,
    /// so the first connection is seen too.
    /// </summary>
    public interface IBusinessEventBridge
    {
        /// <summary>
        /// Starts passing the news on; a bridge already started stays as it is.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops passing the news on.
        /// </summary>
        void Stop();
    }
}
