using System;

namespace Evvovik.Api.Common.V2.CoreServices
{
    /// <summary>
    /// Represents a logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">The format arguments.</param>
        void Debug(string message, params object[] args);

        /// <summary>
        /// Logs a debug message with an exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Debug(string message, Exception exception);

        /// <summary>
        /// Logs an info message with an exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Info(string message, Exception exception);

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">The format arguments.</param>
        void Info(string message, params object[] args);

        /// <summary>
        /// Logs a warning with an exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Warn(string message, Exception exception);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">The format arguments.</param>
        void Warn(string message, params object[] args);

        /// <summary>
        /// Logs an error with an exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Error(string message, Exception exception);

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message">The message format.</param>
        /// <param name="args">The format arguments.</param>
        void Error(string message, params object[] args);
    }
}
