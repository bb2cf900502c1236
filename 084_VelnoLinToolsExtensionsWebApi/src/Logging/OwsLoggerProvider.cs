/*
 * Hands out one OwsLogger per category name, wrapping the logger that the service returns for that
 * name. Loggers are cached in a concurrent dictionary, so repeated requests for a category return
 * the same instance.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace VelnoLin.Tools.Extensions.WebApi.Logging;

/// <summary>
/// The logger provider.
/// </summary>
public sealed class OwsLoggerProvider : ILoggerProvider
{
    private readonly ConcurrentDictionary<string, OwsLogger> _loggers;
    private readonly Fundamentals.Logging.Contracts.ILoggerService _loggerService;

    /// <summary>
    /// Initializes a new instance of the <see cref="OwsLoggerProvider"/> class.
    /// </summary>
    public OwsLoggerProvider(Fundamentals.Logging.Contracts.ILoggerService loggerService)
    {
        _loggers = new ConcurrentDictionary<string, OwsLogger>();

        _loggerService = loggerService ?? throw new ArgumentNullException(nameof(loggerService));
    }

    /// <inheritdoc />
    public ILogger CreateLogger(string categoryName)
    {
        // During concurrent first requests for a category, GetOrAdd may call the factory more than
        // once, but only one result is stored and returned.
        return _loggers.GetOrAdd(categoryName, CreateLoggerImplementation);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Clearing the cache means any later CreateLogger call builds a new wrapper.
        _loggers.Clear();
    }

    private OwsLogger CreateLoggerImplementation(string categoryName)
    {
        return new OwsLogger(_loggerService.GetLogger(categoryName));
    }
}
