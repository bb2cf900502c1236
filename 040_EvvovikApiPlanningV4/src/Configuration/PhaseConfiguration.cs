namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// The phase an extension's workspace is shown in: its title and icon in the phase bar.
    /// </summary>
    public sealed class PhaseConfiguration
    {
        /// <param name="phaseDisplayName">The title of the phase.</param>
        /// <param name="phaseIconResourceKey">An absolute (pack) URI of the phase icon.</param>
        public PhaseConfiguration(string phaseDisplayName, string phaseIconResourceKey)
        {
            PhaseDisplayName = phaseDisplayName;
            PhaseIconResourceKey = phaseIconResourceKey;
        }

        public string PhaseDisplayName { get; }

        public string PhaseIconResourceKey { get; }
    }
}
