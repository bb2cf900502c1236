namespace Evvovik.Installation.Common.Attributes
{
    /// <summary>
    /// The loggers of the installation programs; <see cref="InjectLoggerAttribute"/> names the one a constructor parameter gets.
    /// </summary>
    public enum LoggerType
    {
        /// <summary>The logger the container hands out when none is named.</summary>
        Default,
        Provisioning,
        Persistent,
        Console,
        Verbose,
        Debug,
        CommandHandler,
        EngineJobLogger,
        SilentImplicitLogger
    }
}
