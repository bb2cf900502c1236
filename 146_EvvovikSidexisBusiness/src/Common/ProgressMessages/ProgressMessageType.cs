namespace Evvovik.Sidexis.Business.Common.ProgressMessages
{
    /// <summary>
    /// Contains the message types for the progress messages
    /// </summary>
    public enum ProgressMessageType
    {
        /// <summary>
        /// A progress message that announces the start of a long running progress.
        /// </summary>
        ProgressStart,

        /// <summary>
        /// A progress message that signals the end of a long running progress.
        /// </summary>
        ProgressEnd,

        /// <summary>
        /// A progress message that indicates the current status of a long running progress.
        /// </summary>
        ProgressChanged,
    }
}
