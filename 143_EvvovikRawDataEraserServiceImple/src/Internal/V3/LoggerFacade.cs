using System;
using Evvovik.Api.RawDataEraser.V3;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V3
{
    /// <summary>
    /// Hands the plug-in's log lines to the host logger it was built with.
    /// </summary>
    internal class LoggerFacade : ILoggerFacade
    {
        private readonly ILogger _logger;

        public LoggerFacade(ILogger logger)
        {
            _logger = logger;
        }

        public void Info(string message)
        {
            _logger.Info(message);
        }

        public void Warn(string message)
        {
            _logger.Warn(message);
        }

        public void Error(string message, Exception exception)
        {
            _logger.Error(message, exception);
        }
    }
}
