namespace Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon
{
    /// <summary>
    /// Where token processing reports what it did and what went wrong.
    /// </summary>
    public interface ISlidaLogger
    {
        void LogInfo(string message);

        void LogWarn(string message);

        void LogError(string message);
    }
}
