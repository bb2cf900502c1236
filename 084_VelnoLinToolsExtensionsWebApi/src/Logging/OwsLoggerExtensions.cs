using System;
using Microsoft.Extensions.Logging;
using ILoggerService = VelnoLin.Fundamentals.Logging.Contracts.ILoggerService;

namespace VelnoLin.Tools.Extensions.WebApi.Logging;

/// <summary>
/// Extensions for OWS logging.
/// </summary>
public static class OwsLoggerExtensions
{
    /// <summary>
    /// Configures logging to use OwsLogger.
    /// </summary>
    public static ILoggingBuilder AddOwsLogger(this ILoggingBuilder loggingBuilder, ILoggerService loggerService)
    {
        if (loggingBuilder is null)
            throw new ArgumentNullException(nameof(loggingBuilder));

        // A null loggerService is not checked here; the provider constructor throws
        // ArgumentNullException for it.
        loggingBuilder.AddProvider(new OwsLoggerProvider(loggerService));
        return loggingBuilder;
    }
}
