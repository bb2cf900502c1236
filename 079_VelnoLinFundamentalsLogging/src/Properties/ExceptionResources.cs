namespace VelnoLin.Fundamentals.Logging.Properties
{
    /// <summary>
    /// Messages of the exceptions thrown by the log service and its providers.
    /// </summary>
    internal static class ExceptionResources
    {
        /// <summary>
        /// Reported when a provider object is not a LogProvider.
        /// </summary>
        internal static string InvalidProviderType => "The provider must be of type LogProvider.";

        internal static string MissingProvider => "No provider was given.";

        internal static string LogService_ProviderSettingsMissingInConfigurationFile => "The log service settings are missing in the configuration file.";

        internal static string LogService_InvalidProviderSettingsInConfigurationFile => "The log service settings in the configuration file hold no valid providers.";

        internal static string LogService_UnableToLoadDefaultProvider => "Unable to load the default log provider.";

        /// <summary>
        /// The range quoted is that of System.Diagnostics.TraceLevel, Off (0) through Verbose (4).
        /// </summary>
        internal static string TraceProvider_GetLogger_Exception_Message => "The log level must be a defined System.Diagnostics.TraceLevel value (0 to 4).";
    }
}
