namespace VelnoLin.Presentation.Provisioning
{
    /// <summary>
    /// The outcome of verifying the environment (server, installation) a station runs in.
    /// </summary>
    public class EnvironmentVerificationResult
    {
        public EnvironmentVerificationResult(bool isValid, string localizedReason)
        {
            IsValid = isValid;
            LocalizedReason = localizedReason;
        }

        /// <summary>
        /// Whether the station can work in the environment.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Why the environment is not valid, in the user's language; null when it is valid.
        /// </summary>
        public string LocalizedReason { get; }
    }
}
