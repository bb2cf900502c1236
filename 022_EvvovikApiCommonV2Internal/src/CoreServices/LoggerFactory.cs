using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using ApiLogger = Evvovik.Api.Common.V2.CoreServices.ILogger;
using ApiLoggerFactory = Evvovik.Api.Common.V2.CoreServices.ILoggerFactory;

namespace Evvovik.Api.Common.V2.Internal.CoreServices
{
    /// <summary>
    /// Hands add-ons loggers of the application's logging service, named as they ask.
    /// </summary>
    internal class LoggerFactory : ApiLoggerFactory
    {
        private readonly ILoggerService _loggerService;

        public LoggerFactory(ILoggerService loggerService)
        {
            _loggerService = loggerService ?? throw new ArgumentNullException(nameof(loggerService));
        }

        public ApiLogger GetLogger(string name)
        {
            return new Logger(_loggerService.GetLogger(name));
        }

        public ApiLogger GetLogger(string name, string repositoryName)
        {
            return new Logger(_loggerService.GetLogger(name, repositoryName));
        }
    }

    /// <summary>
    /// The API logger over an application logger; messages with arguments are formatted the
    /// String.Format way, messages without arguments are logged as they are.
    /// </summary>
    internal class Logger : ApiLogger
    {
        private readonly ILogger _inner;

        public Logger(ILogger inner)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public void Debug(string message, params object[] args)
        {
            if (HasArguments(args)) _inner.DebugFormat(message, args); else _inner.Debug(message);
        }

        /// <summary>
        /// A call with one Exception argument binds here rather than to the params overload, so the
        /// exception is not read as a format argument.
        /// </summary>
        public void Debug(string message, Exception exception)
        {
            _inner.Debug(message, exception);
        }

        public void Info(string message, Exception exception)
        {
            _inner.Info(message, exception);
        }

        public void Info(string message, params object[] args)
        {
            if (HasArguments(args)) _inner.InfoFormat(message, args); else _inner.Info(message);
        }

        public void Warn(string message, Exception exception)
        {
            _inner.Warn(message, exception);
        }

        public void Warn(string message, params object[] args)
        {
            if (HasArguments(args)) _inner.WarnFormat(message, args); else _inner.Warn(message);
        }

        public void Error(string message, Exception exception)
        {
            _inner.Error(message, exception);
        }

        public void Error(string message, params object[] args)
        {
            if (HasArguments(args)) _inner.ErrorFormat(message, args); else _inner.Error(message);
        }

        /// <summary>
        /// With no arguments the message is logged as is, so "{x}" in it is never read as a
        /// placeholder. An explicit null array counts as none.
        /// </summary>
        private static bool HasArguments(object[] args)
        {
            return args != null && args.Length > 0;
        }
    }
}
