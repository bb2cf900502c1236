using System;

namespace VelnoLin.Fundamentals.Logging.Contracts
{
    /// <summary>
    /// A named logger of the program. Instances are handed out by <see cref="ILoggerService"/>.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// These flags let callers skip formatting when the level is off; there is no Fatal level
        /// here.
        /// </summary>
        bool IsDebugEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        /// <summary>
        /// The exception is logged along with the message.
        /// </summary>
        void Debug(object message, Exception exception);

        void Debug(object message);

        /// <summary>
        /// The provider controls how the format arguments are rendered.
        /// </summary>
        void DebugFormat(IFormatProvider provider, string format, params object[] args);

        /// <summary>
        /// Up to three arguments have fixed overloads; more go through the params overload.
        /// </summary>
        void DebugFormat(string format, object arg0, object arg1, object arg2);

        void DebugFormat(string format, object arg0, object arg1);

        void DebugFormat(string format, object arg0);

        void DebugFormat(string format, params object[] args);

        void Error(object message, Exception exception);

        void Error(object message);

        void ErrorFormat(IFormatProvider provider, string format, params object[] args);

        void ErrorFormat(string format, object arg0, object arg1, object arg2);

        void ErrorFormat(string format, object arg0, object arg1);

        void ErrorFormat(string format, object arg0);

        void ErrorFormat(string format, params object[] args);

        void Info(object message, Exception exception);

        void Info(object message);

        void InfoFormat(IFormatProvider provider, string format, params object[] args);

        void InfoFormat(string format, object arg0, object arg1, object arg2);

        void InfoFormat(string format, object arg0, object arg1);

        void InfoFormat(string format, object arg0);

        void InfoFormat(string format, params object[] args);

        void Warn(object message, Exception exception);

        void Warn(object message);

        void WarnFormat(IFormatProvider provider, string format, params object[] args);

        void WarnFormat(string format, object arg0, object arg1, object arg2);

        void WarnFormat(string format, object arg0, object arg1);

        void WarnFormat(string format, object arg0);

        void WarnFormat(string format, params object[] args);
    }
}
