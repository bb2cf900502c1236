/*
 * Routes EasyNetQ log output into the application's own ILogger instances. One shared, lazily
 * created instance collects loggers through InjectLogger. The delegate that GetLogger hands to
 * EasyNetQ picks a logger by level, maps the EasyNetQ level to the application's level, and passes
 * the message and arguments as a MyLogValues together with MyFormatter. At least five loggers must
 * be injected, in the order Debug, Info, Warn, Error, Critical, before messages at those levels
 * arrive, because the delegate indexes the list directly. Nested and mapped contexts return a
 * disposable that does nothing.
 */
namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Logging;

using global::VelnoLin.Fundamentals.Logging;
using global::VelnoLin.Fundamentals.Logging.Contracts;
using System;
using System.Collections.Generic;
using OwsLogLevel = global::VelnoLin.Fundamentals.Logging.Contracts.LogLevel;
using RabbitMqLogLevel = EasyNetQ.Logging.LogLevel;
using RabbitMqLogger = EasyNetQ.Logging.Logger;
using System.Text;
using ILogger = global::VelnoLin.Fundamentals.Logging.Contracts.ILogger;


internal sealed class RabbitMqLogProvider : EasyNetQ.Logging.ILogProvider, IRegisteredService
{
    /// <summary>
    /// Lazy defers construction until Instance is first read and, in its default mode, creates
    /// exactly one instance even under concurrent access.
    /// </summary>
    private static readonly Lazy<RabbitMqLogProvider> lazy = new Lazy<RabbitMqLogProvider>(() => new RabbitMqLogProvider());

    static RabbitMqLogProvider()
    {
    }

    /// <summary>
    /// The private constructor leaves Instance as the only way to obtain the provider.
    /// </summary>
    private RabbitMqLogProvider()
    {
    }

    public static RabbitMqLogProvider Instance
    {
        get
        {
            return lazy.Value;
        }
    }

    /// <summary>
    /// A logger's position in this list decides which level it receives. The list is read each time
    /// a message is logged, so loggers injected after GetLogger still take effect.
    /// </summary>
    private List<ILogger> Loggers { get; } = new List<ILogger>();

    /// <inheritdoc />
    public void InjectLogger(ILogger logger)
    {
        Loggers.Add(logger);
    }

    public RabbitMqLogger GetLogger(string name)
    {
        var logger = new RabbitMqLogger((level, func, exception, args) =>
        {
            // A level that matches no case below falls back to the first logger at Debug level.
            ILogger tempLogger = Loggers[0];

            OwsLogLevel owsLogLevel = OwsLogLevel.Debug;
            switch (level)
            {
                case RabbitMqLogLevel.Trace:
                case RabbitMqLogLevel.Debug:
                {
                    tempLogger = Loggers[0];
                    owsLogLevel = OwsLogLevel.Debug;

                    break;
                }
                case RabbitMqLogLevel.Info:
                {
                    tempLogger = Loggers[1];
                    owsLogLevel = OwsLogLevel.Info;

                    break;
                }
                case RabbitMqLogLevel.Warn:
                {
                    tempLogger = Loggers[2];
                    owsLogLevel = OwsLogLevel.Warn;

                    break;
                }
                case RabbitMqLogLevel.Error:
                {
                    tempLogger = Loggers[3];
                    owsLogLevel = OwsLogLevel.Error;

                    break;
                }
                case RabbitMqLogLevel.Fatal:
                {
                    tempLogger = Loggers[4];
                    owsLogLevel = OwsLogLevel.Critical;

                    break;
                }
            }

            // Without a message factory nothing is logged, yet true is still returned.
            if (func is null)
            {
                return true;
            }

            // Null arguments become an empty array so that MyLogValues can test Length without a
            // null check.
            var logValues = new MyLogValues(args ?? Array.Empty<object>(), func);

            Func<MyLogValues, Exception?, string> f = MyFormatter;

            if (exception is not null)
            {
                tempLogger.Log(logValues, exception, f, owsLogLevel);
                return true;
            }

            tempLogger.Log(logValues, f, owsLogLevel);

            return true;
        });

        return logger;
    }

    /// <inheritdoc />
    public IDisposable OpenNestedContext(string message)
    {
        return new EmptyContext();
    }

    /// <inheritdoc />
    public IDisposable OpenMappedContext(string key, object value, bool destructure = false)
    {
        return new EmptyContext();
    }

    private sealed class EmptyContext : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Reads the arguments as alternating name/value pairs, up to four pairs. For args ["queue",
    /// "q1", "count", 3, "x"], Length 5 yields queue=q1 and count=3, and the unpaired "x" is
    /// dropped.
    /// </summary>
    private class MyLogValues
    {
        public MyLogValues(object[] args, Func<string> func)
        {
            // The message factory is invoked at once, during construction.
            Message = func();

            if (!(args.Length < 2))
            {
                Values.Add(
                    new KeyValuePair<string, object?>(Convert.ToString(args[0]) ?? string.Empty,
                            args[1]));
            }

            if (!(args.Length < 4))
            {
                Values.Add(
                    new KeyValuePair<string, object?>(Convert.ToString(args[2]) ?? string.Empty, args[3]));
            }

            if (!(args.Length < 6))
            {
                Values.Add(
                    new KeyValuePair<string, object?>(Convert.ToString(args[4]) ?? string.Empty, args[5]));
            }

            if (!(args.Length < 8))
            {
                Values.Add(
                    new KeyValuePair<string, object?>(Convert.ToString(args[6]) ?? string.Empty, args[7]));
            }
        }

        /// <summary> Holds the message. </summary>
        public string Message { get; }

        /// <summary> Gets all the values as key-value pairs. </summary>
        public List<KeyValuePair<string, object?>> Values { get; } = new List<KeyValuePair<string, object?>>();
    }

    /// <summary>
    /// Builds one line for the message, one line per "key = value" pair, and then the exception
    /// text if there is one. For example, "Connected", "queue = q1", then "count = 3".
    /// </summary>
    private static string MyFormatter(MyLogValues myLogValues, Exception? exception)
    {
        var sb = new StringBuilder();

        sb.AppendLine(myLogValues.Message);

        foreach (var logValue in myLogValues.Values)
        {
            sb.AppendLine($"{logValue.Key} = {logValue.Value}");
        }

        if (exception is not null)
        {
            sb.AppendLine(exception.ToString());
        }

        return sb.ToString();
    }
}
