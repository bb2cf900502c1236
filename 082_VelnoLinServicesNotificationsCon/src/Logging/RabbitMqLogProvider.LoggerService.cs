/*
 * Forwards EasyNetQ's internal logging to the application's logging service. The static Instance
 * is built when the class is first used, and its constructor fetches one logger named "EasyNetQ".
 * Every Logger delegate that GetLogger hands out writes to that same target. EasyNetQ calls the
 * delegate with no message to ask whether a level is enabled, or with a message to write it.
 */
using System;
using EasyNetQ.Logging;
using EasyNetQ.Logging.LogProviders;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using LogLevel = EasyNetQ.Logging.LogLevel;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Logging
{
    /// <summary>
    /// Log provider forwarding EasyNetQ logs to the application logger.
    /// It needs to be set up globally as the LogProvider as early as possible.
    /// </summary>
    public class RabbitMqLogProvider : LogProviderBase

    {
        /// <summary>
        ///  Rabbit MQ Log Provider
        /// </summary>
        public static RabbitMqLogProvider Instance = new RabbitMqLogProvider();

        public RabbitMqLogProvider() 
        {
            _logger = LoggerService.GetInstance().GetLogger("EasyNetQ");
        }

        /// <summary>
        /// The name argument is ignored; each call returns a new delegate over LogMessage, and all
        /// of them share the one logger.
        /// </summary>
        public override Logger GetLogger(string name)
        {
            return new Logger(LogMessage);
        }


        private bool LogMessage(LogLevel logLevel, Func<string> messageFunc, Exception exc, params object[] formatParams)
        {
            // A null message is only a query for whether the level is enabled. Trace is answered
            // with the Debug setting and Fatal with the Error setting, and any other level yields
            // false.
            if (messageFunc == null)
            {
                if (logLevel == LogLevel.Debug)
                    return _logger.IsDebugEnabled;

                if (logLevel == LogLevel.Trace)
                    return _logger.IsDebugEnabled;

                if (logLevel == LogLevel.Info)
                    return _logger.IsInfoEnabled;

                if (logLevel == LogLevel.Warn)
                    return _logger.IsWarnEnabled;

                if (logLevel == LogLevel.Error)
                    return _logger.IsErrorEnabled;

               return logLevel == LogLevel.Fatal && _logger.IsErrorEnabled;
            }

            try
            {
                // Placeholders in the message are filled from formatParams, and the out value is
                // discarded.
                var message = LogMessageFormatter.FormatStructuredMessage(messageFunc(), formatParams, out _);

                if (logLevel == LogLevel.Debug || logLevel == LogLevel.Trace)
                {
                    _logger.DebugFormat(message);
                }
                else if (logLevel == LogLevel.Info)
                {
                    _logger.InfoFormat(message);
                }
                else if (logLevel == LogLevel.Warn)
                {
                    _logger.WarnFormat(message);
                }
                else if (logLevel == LogLevel.Error || logLevel == LogLevel.Fatal)
                {
                    // Only Error and Fatal pass the exception on; at every other level exc is
                    // dropped.
                    _logger.ErrorFormat(message, exc);
                }

            }
            catch(Exception)
            {
                // Ignore as something bad might have happened with the logging.
            }

            // Once a message has been handled, false is returned whether or not a branch ran.
            return false;
        }

        private ILogger _logger;

    }
}
