namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// !!! Don't use for new implementations. Refactoring candidate
    /// </summary>
    [System.Obsolete("!!! Don't use for new implementations. Refactoring candidate")]
    public enum RequeryTimeSpan
    {
        /// <summary>
        /// Members carry implicit values zero upward, so reordering changes stored numbers.
        /// </summary>
        Never,
        OneSecond,
        TwoSeconds,
        FiveSeconds,
        TenSeconds,
        ThirtySeconds,
        OneMinute
    }
}
