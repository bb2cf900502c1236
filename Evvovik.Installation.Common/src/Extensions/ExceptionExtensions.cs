using System;
using System.Globalization;
using System.Text;

namespace Evvovik.Installation.Common.Extensions
{
    /// <summary>
    /// Turns exceptions into log lines.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message (formatted with <paramref name="args"/>) followed by the type and message of the exception
        /// and of each inner exception, and the stack trace of the outermost one.
        /// </summary>
        public static string ToLogMessage(this Exception exception, string message = null, params object[] args)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(message))
            {
                sb.AppendLine(args != null && args.Length > 0 ? string.Format(CultureInfo.InvariantCulture, message, args) : message);
            }

            if (exception == null)
            {
                return sb.ToString().TrimEnd();
            }

            for (var current = exception; current != null; current = current.InnerException)
            {
                sb.AppendLine($"{current.GetType().FullName}: {current.Message}");
            }

            if (!string.IsNullOrEmpty(exception.StackTrace))
            {
                sb.AppendLine(exception.StackTrace);
            }

            return sb.ToString().TrimEnd();
        }
    }
}
