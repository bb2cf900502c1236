using System;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.PatientManagement
{
    /// <summary>
    /// Loggers for classes of the patient management that are not handed an
    /// <see cref="ILoggerService"/>: taken from the program's logger service (the one the
    /// bootstrapper starts with).
    /// </summary>
    internal static class LogProvider
    {
        /// <summary>
        /// The logger named after the type.
        /// </summary>
        public static ILogger GetLogger(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            return LoggerService.GetInstance().GetLogger(type);
        }
    }
}
