using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Logging.Contracts
{
    /// <summary>
    /// Further names under which callers get and write to an <see cref="ILogger"/>; each one hands
    /// on to the matching member of the service or logger.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Gets the logger named after the runtime type of the given owner.
        /// </summary>
        public static ILogger GetLogger(this ILoggerService loggerService, object owner)
        {
            return loggerService.GetLogger(owner.GetType());
        }

        /// <summary>
        /// Gets the logger named after the given type.
        /// </summary>
        public static ILogger ForType(this ILoggerService loggerService, Type type)
        {
            return loggerService.GetLogger(type);
        }

        /// <summary>
        /// Finest detail, written at Debug level.
        /// </summary>
        public static void Finest(this ILogger logger, object message)
        {
            logger.Debug(message);
        }

        /// <summary>
        /// A severe failure with its exception, written at Error level.
        /// </summary>
        public static void SevereException(this ILogger logger, object message, Exception exception)
        {
            logger.Error(message, exception);
        }

        /// <summary>
        /// Debug with a format string.
        /// </summary>
        public static void DebugF(this ILogger logger, string format, params object[] args)
        {
            logger.DebugFormat(format, args);
        }

        public static void LogInformation(this ILogger logger, object message)
        {
            logger.Info(message);
        }

        public static void LogWarning(this ILogger logger, object message)
        {
            logger.Warn(message);
        }

        public static void LogError(this ILogger logger, object message)
        {
            logger.Error(message);
        }

        public static void LogError(this ILogger logger, object message, Exception exception)
        {
            logger.Error(message, exception);
        }

        /// <summary>
        /// Writes a warning unless the token is already cancelled.
        /// </summary>
        public static Task LogWarningAsync(this ILogger logger, object message, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }

            logger.Warn(message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes a warning with its exception unless the token is already cancelled.
        /// </summary>
        public static Task LogWarningAsync(this ILogger logger, object message, Exception exception, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }

            logger.Warn(message, exception);
            return Task.CompletedTask;
        }
    }
}
