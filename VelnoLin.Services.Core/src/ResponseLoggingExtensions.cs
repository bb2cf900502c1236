using System;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Services.Core
{
    public static class ResponseLoggingExtensions
    {
        /// <summary>
        /// Writes the hints of <paramref name="response"/> to <paramref name="logger"/>, each at the level of its
        /// category, and the error descriptor of a failed response as an error.
        /// </summary>
        public static void Log(this ILogger logger, IResponse response)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (response == null)
            {
                logger.Warn("No response to log.");
                return;
            }

            foreach (var hint in response.Hints)
            {
                switch (hint.Category)
                {
                    case HintCategory.Error:
                        logger.Error(hint.Message);
                        break;
                    case HintCategory.Warning:
                        logger.Warn(hint.Message);
                        break;
                    default:
                        logger.Info(hint.Message);
                        break;
                }
            }

            if (!response.Succeeded && response.ErrorDescriptor != null)
            {
                logger.Error($"Error {response.ErrorDescriptor}");
            }
        }
    }
}
