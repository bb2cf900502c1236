using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// Writes what the SLIDA token processing reports into the station's log.
    /// </summary>
    public class SlidaLogger : ISlidaLogger
    {
        private readonly ILogger _logger;

        public SlidaLogger(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public void LogInfo(string message)
        {
            _logger.Info(message);
        }

        public void LogWarn(string message)
        {
            _logger.Warn(message);
        }

        public void LogError(string message)
        {
            _logger.Error(message);
        }
    }
}
