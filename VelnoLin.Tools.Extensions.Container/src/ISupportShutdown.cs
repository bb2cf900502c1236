namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// A component that must stop its work when the application shuts down. Shutdown calls
    /// <see cref="BeginStopNotificationAndEvents"/> on all such components first (stop starting new work), then
    /// <see cref="EndStopNotificationAndEvents"/> on all of them (wait for running work, release resources).
    /// </summary>
    public interface ISupportShutdown
    {
        void BeginStopNotificationAndEvents();

        void EndStopNotificationAndEvents();
    }
}
