using System;
using System.Linq;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.PatientManagement.Internal
{
    /// <summary>
    /// Logging an exception and telling the user about it.
    /// </summary>
    internal static class ExceptionReportingExtensions
    {
        /// <summary>
        /// The logger an exception is to be written to: none (null) for a cancellation, which is
        /// intended and no error; otherwise the given logger.
        /// </summary>
        public static ILogger ResolveLogger(this Exception exception, ILogger logger)
        {
            if (exception is OperationCanceledException)
            {
                return null;
            }

            return logger;
        }

        /// <summary>
        /// Writes an error unless the token is cancelled. The texts among the arguments make the
        /// message; the first exception among them is logged with it.
        /// </summary>
        public static void LogError(this ILogger logger, CancellationToken cancellationToken, params object[] args)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var exception = args?.OfType<Exception>().FirstOrDefault();
            var message = string.Join(" ", (args ?? new object[0]).Where(arg => arg != null && !(arg is Exception)));
            if (exception == null)
            {
                logger.Error(message);
            }
            else
            {
                logger.Error(message, exception);
            }
        }

        /// <summary>
        /// The message shown to the user for a failed action: the patient management text of
        /// <paramref name="resourceName"/> in the current UI language. Without such a text, the
        /// exception's own message is told for the <paramref name="context"/> instead.
        /// </summary>
        public static string GetLocalizedErrorMessageFromResource(this Exception exception, string context, string resourceName)
        {
            var message = string.IsNullOrEmpty(resourceName) ? null : Resources.Properties.Resources.ResourceManager.GetString(resourceName, Resources.Properties.Resources.Culture);
            if (!string.IsNullOrEmpty(message))
            {
                return message;
            }

            return string.IsNullOrEmpty(context) ? exception?.Message : $"{context}: {exception?.Message}";
        }
    }
}
