namespace VelnoLin.Shell.Contracts
{
    /// <summary>
    /// Input of the close-application workflow.
    /// </summary>
    public class CloseApplicationPayload
    {
        public CloseApplicationPayload(bool isS4ServerDown)
        {
            IsS4ServerDown = isS4ServerDown;
        }

        /// <summary>
        /// Whether the application closes because the server is down.
        /// </summary>
        public bool IsS4ServerDown { get; }
    }
}
