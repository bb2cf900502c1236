namespace VelnoLin.Fundamentals.Logging.Contracts
{
    /// <summary>
    /// The minimum level of a log repository.
    /// </summary>
    public enum LogLevel
    {
        None,
        Debug,
        Info,
        Warn,
        Error
    }
}
