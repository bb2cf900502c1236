using System;
using VelnoLin.Fundamentals.Logging.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Fundamentals.Logging.Log4net
{
    /// <summary>
    /// This is an <see cref="ILogger"/> implementation using log4net's <see cref="log4net.ILog"/> as the base.
    /// </summary>
    public class LoggerAdapter : ILogger
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerAdapter"/> class.
        /// </summary>
        public LoggerAdapter(log4net.ILog log)
        {
            // The wrapped logger is stored through the public Log property, so a later assignment
            // to Log redirects every call made through this adapter.
            Log = log;
        }

        #region ILogger Members
        /// <summary>
        /// Backing field for Log; nothing here checks it for null, so a null logger fails only on
        /// the first call that reads Log.
        /// </summary>
        private log4net.ILog log;

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>The log.</value>
        public log4net.ILog Log
        {
            get { return log; }
            set { log = value; }
        }

        /// <summary>
        /// Gets a value indicating whether Debug is Enabled.
        /// </summary>
        public bool IsDebugEnabled
        {
            // The level checks pass straight through to log4net, so they report the configured
            // level and say nothing about encryption.
            get { return Log.IsDebugEnabled; }
        }

        /// <summary>
        /// Whether Error is Enabled.
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return Log.IsErrorEnabled; }
        }

        /// <summary>
        /// Whether Info is Enabled.
        /// </summary>
        public bool IsInfoEnabled
        {
            get { return Log.IsInfoEnabled; }
        }

        /// <summary>
        /// Whether Warn is Enabled.
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return Log.IsWarnEnabled; }
        }

        /// <summary>
        /// Debug with an exception.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            // The message is turned into text and encrypted before log4net sees it, so appenders
            // and layouts only ever receive the encrypted string. A null message throws on
            // ToString before anything is logged. The exception is passed unencrypted, so its text
            // reaches the appenders as it is.
            Log.Debug(Encrypt(message.ToString()), exception);
        }

        /// <summary>
        /// Debug.
        /// </summary>
        public void Debug(object message)
        {
            Log.Debug(Encrypt(message.ToString()));
        }

        /// <summary>
        /// Debug Format with custom arguments.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            // Formatting happens here rather than in log4net, because the finished text has to
            // exist before it can be encrypted. A malformed format string or a missing argument
            // throws a FormatException in this method, not inside log4net.
            Log.Debug(Encrypt(string.Format(provider, format, args)));
        }

        /// <summary>
        /// Debug Format with 3 arguments.
        /// </summary>
        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            // The formatted text is built and encrypted even when Debug is disabled; callers that
            // want to skip that cost should test IsDebugEnabled first.
            Log.Debug(Encrypt(string.Format(format, arg0, arg1, arg2)));
        }

        /// <summary>
        /// Debug Format with 2 arguments.
        /// </summary>
        public void DebugFormat(string format, object arg0, object arg1)
        {
            Log.Debug(Encrypt(string.Format(format, arg0, arg1)));
        }

        /// <summary>
        /// Debug Format with a single argument.
        /// </summary>
        public void DebugFormat(string format, object arg0)
        {
            Log.Debug(Encrypt(string.Format(format, arg0)));
        }

        /// <summary>
        /// Debug Format with a array of arguments.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            // The params overload formats and encrypts the same way as the fixed-argument
            // overloads, so all DebugFormat calls produce the same kind of output.
            Log.Debug(Encrypt(string.Format(format, args)));
        }

        /// <summary>
        /// Error with an exception.
        /// </summary>
        public void Error(object message, Exception exception)
        {
            // Error, Info and Warn follow the same rule as Debug: encrypt the text, and pass any
            // exception through as it is.
            Log.Error(Encrypt(message.ToString()), exception);
        }

        /// <summary>
        /// Error.
        /// </summary>
        public void Error(object message)
        {
            Log.Error(Encrypt(message.ToString()));
        }

        /// <summary>
        /// Error Format with custom arguments.
        /// </summary>
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            Log.Error(Encrypt(string.Format(provider, format, args)));
        }

        /// <summary>
        /// Error Format with 3 arguments.
        /// </summary>
        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            Log.Error(Encrypt(string.Format(format, arg0, arg1, arg2)));
        }

        /// <summary>
        /// Error Format with 2 arguments.
        /// </summary>
        public void ErrorFormat(string format, object arg0, object arg1)
        {
            Log.Error(Encrypt(string.Format(format, arg0, arg1)));
        }

        /// <summary>
        /// Error Format with a single argument.
        /// </summary>
        public void ErrorFormat(string format, object arg0)
        {
            Log.Error(Encrypt(string.Format(format, arg0)));
        }

        /// <summary>
        /// Error Format with a array of arguments.
        /// </summary>
        public void ErrorFormat(string format, params object[] args)
        {
            Log.Error(Encrypt(string.Format(format, args)));
        }

        /// <summary>
        /// Info with an exception.
        /// </summary>
        public void Info(object message, Exception exception)
        {
            Log.Info(Encrypt(message.ToString()), exception);
        }

        /// <summary>
        /// Info.
        /// </summary>
        public void Info(object message)
        {
            Log.Info(Encrypt(message.ToString()));
        }

        /// <summary>
        /// Info Format with custom arguments.
        /// </summary>
        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            Log.Info(Encrypt(string.Format(provider, format, args)));
        }

        /// <summary>
        /// Info Format with 3 arguments.
        /// </summary>
        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            Log.Info(Encrypt(string.Format(format, arg0, arg1, arg2)));
        }

        /// <summary>
        /// Info Format with 2 arguments.
        /// </summary>
        public void InfoFormat(string format, object arg0, object arg1)
        {
            Log.Info(Encrypt(string.Format(format, arg0, arg1)));
        }

        /// <summary>
        /// Info Format with a single argument.
        /// </summary>
        public void InfoFormat(string format, object arg0)
        {
            Log.Info(Encrypt(string.Format(format, arg0)));
        }

        /// <summary>
        /// Info Format with a array of arguments.
        /// </summary>
        public void InfoFormat(string format, params object[] args)
        {
            Log.Info(Encrypt(string.Format(format, args)));
        }

        /// <summary>
        /// Warn with an exception.
        /// </summary>
        public void Warn(object message, Exception exception)
        {
            Log.Warn(Encrypt(message.ToString()), exception);
        }

        /// <summary>
        /// Warn.
        /// </summary>
        public void Warn(object message)
        {
            Log.Warn(Encrypt(message.ToString()));
        }

        /// <summary>
        /// Warn Format with custom arguments.
        /// </summary>
        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            Log.Warn(Encrypt(string.Format(provider, format, args)));
        }

        /// <summary>
        /// Warn Format with 3 arguments.
        /// </summary>
        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            Log.Warn(Encrypt(string.Format(format, arg0, arg1, arg2)));
        }

        /// <summary>
        /// Warn Format with 2 arguments.
        /// </summary>
        public void WarnFormat(string format, object arg0, object arg1)
        {
            Log.Warn(Encrypt(string.Format(format, arg0, arg1)));
        }

        /// <summary>
        /// Warn Format with a single argument.
        /// </summary>
        public void WarnFormat(string format, object arg0)
        {
            Log.Warn(Encrypt(string.Format(format, arg0)));
        }

        /// <summary>
        /// Warn Format with a array of arguments.
        /// </summary>
        public void WarnFormat(string format, params object[] args)
        {
            Log.Warn(Encrypt(string.Format(format, args)));
        }

        #endregion

        /// <summary>
        /// This is the only place this class calls LogEncryptor, so every method here sends exactly
        /// one encrypted string per call to log4net.
        /// </summary>
        private string Encrypt(string message)
        {
            return LogEncryptor.EncryptMessage(message);
        }
    }
}
