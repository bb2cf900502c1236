namespace VelnoLin.Fundamentals.Logging.Log4net.Extensions
{
    /// <summary>
    /// What <see cref="AsyncForwardingAppenderHotSwap"/> does with events once its queue holds
    /// GrowLimit events.
    /// </summary>
    public enum GrowType
    {
        /// <summary>
        /// Drops further events and reports the overflow once through the error handler, until the
        /// queue has drained to half the limit.
        /// </summary>
        Drop,

        /// <summary>
        /// Drops further events silently.
        /// </summary>
        Skip
    }
}
