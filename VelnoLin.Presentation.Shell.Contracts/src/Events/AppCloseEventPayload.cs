namespace VelnoLin.Presentation.Shell.Contracts.Events
{
    /// <summary>
    /// Payload of <see cref="ShellEvents.AppCloseRequest"/>: tells subscribers whether the close is
    /// requested because the server is down, rather than as an ordinary close.
    /// </summary>
    public class AppCloseEventPayload
    {
        public AppCloseEventPayload(bool isS4ServerDown)
        {
            IsS4ServerDown = isS4ServerDown;
        }

        public bool IsS4ServerDown { get; }
    }
}
