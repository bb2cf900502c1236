/*
 * Adapts the Microsoft.Extensions.Logging logger interface onto a Fundamentals.Logging.Contracts
 * logger, which has four levels (Debug, Info, Warn, Error) instead of six. Log calls IsEnabled
 * first, so both methods share one mapping: Trace folds into Debug and Critical folds into Error.
 * Scopes are not tracked, and BeginScope hands back a disposable that does nothing.
 */
using System;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace VelnoLin.Tools.Extensions.WebApi.Logging;

/// <inheritdoc />
public class OwsLogger : ILogger
{
    private readonly Fundamentals.Logging.Contracts.ILogger _owsLogger;

    /// <inheritdoc />
    public OwsLogger(Fundamentals.Logging.Contracts.ILogger owsLogger)
    {
        // A null wrapped logger is rejected here, so no later member needs to check it.
        _owsLogger = owsLogger ?? throw new ArgumentNullException(nameof(owsLogger));
    }

    /// <inheritdoc />
    public IDisposable BeginScope<TState>(TState state)
    {
        // return a dummy, no-op implementation
        return new NoDisposable();
    }

    /// <inheritdoc />
    public bool IsEnabled(LogLevel logLevel)
    {
        // Each framework level reads the flag of the level it is written at, so enabling debug in
        // the wrapped logger turns on both Trace and Debug; None is always reported as disabled.
        switch (logLevel)
        {
            case LogLevel.Trace:
            case LogLevel.Debug:
                return _owsLogger.IsDebugEnabled;
            case LogLevel.Information:
                return _owsLogger.IsInfoEnabled;
            case LogLevel.Warning:
                return _owsLogger.IsWarnEnabled;
            case LogLevel.Error:
            case LogLevel.Critical:
                return _owsLogger.IsErrorEnabled;
            case LogLevel.None:
                return false;
            default:
                throw new ArgumentOutOfRangeException(nameof(logLevel));
        }
    }

    /// <inheritdoc />
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
        Func<TState, Exception, string> formatter)
    {
        // The enablement check comes before the formatter call, so no message is built for a
        // disabled level; an unrecognised level throws ArgumentOutOfRangeException from IsEnabled.
        if (!IsEnabled(logLevel))
            return;

        if (formatter is null)
            throw new ArgumentNullException(nameof(formatter));

        var message = formatter(state, exception);

        // An entry is dropped only when it has neither text nor an exception; an empty message
        // that carries an exception is still written.
        if (string.IsNullOrEmpty(message) && exception is null)
            return;

        switch (logLevel)
        {
            case LogLevel.Trace:
            case LogLevel.Debug:
                _owsLogger.Debug(message, exception);
                break;
            case LogLevel.Information:
                _owsLogger.Info(message, exception);
                break;
            case LogLevel.Warning:
                _owsLogger.Warn(message, exception);
                break;
            case LogLevel.Error:
            case LogLevel.Critical:
                _owsLogger.Error(message, exception);
                break;
            case LogLevel.None:
                break;
            default:
                _owsLogger.Warn($"Encountered unknown log level {logLevel}, writing out as Info.");
                _owsLogger.Info(message, exception);
                break;
        }
    }

    /// <summary>
    /// BeginScope returns this type, whose Dispose has nothing to release.
    /// </summary>
    private sealed class NoDisposable : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
