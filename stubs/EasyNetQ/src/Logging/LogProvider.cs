// Stands in for EasyNetQ.Logging of the older EasyNetQ API (its LibLog-style ILogProvider, Logger,
// LogLevel and LogProvider.SetCurrentLogProvider), through which the bus writes its log.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EasyNetQ.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }

    /// <summary>
    /// Writes one log entry; called with a null message function it only tells whether the level
    /// is enabled.
    /// </summary>
    public delegate bool Logger(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);

    public interface ILogProvider
    {
        Logger GetLogger(string name);

        IDisposable OpenNestedContext(string message);

        IDisposable OpenMappedContext(string key, object value, bool destructure = false);
    }

    /// <summary>
    /// Holds the provider the bus writes its log to; without one nothing is written.
    /// </summary>
    public static class LogProvider
    {
        private static ILogProvider _currentLogProvider;

        public static void SetCurrentLogProvider(ILogProvider logProvider)
        {
            _currentLogProvider = logProvider;
        }

        public static ILogProvider CurrentLogProvider => _currentLogProvider;

        internal static void Write(string name, LogLevel level, string message, Exception exception = null)
        {
            var provider = _currentLogProvider;
            if (provider == null)
                return;

            try
            {
                var logger = provider.GetLogger(name);
                logger?.Invoke(level, () => message, exception);
            }
            catch (Exception)
            {
                // A failing log provider must not break the bus.
            }
        }
    }
}

namespace EasyNetQ.Logging.LogProviders
{
    /// <summary>
    /// Base of log providers: contexts are not kept unless a provider overrides them.
    /// </summary>
    public abstract class LogProviderBase : ILogProvider
    {
        public abstract Logger GetLogger(string name);

        public virtual IDisposable OpenNestedContext(string message) => NoOpDisposable.Instance;

        public virtual IDisposable OpenMappedContext(string key, object value, bool destructure = false) => NoOpDisposable.Instance;

        private sealed class NoOpDisposable : IDisposable
        {
            internal static readonly NoOpDisposable Instance = new NoOpDisposable();

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// Turns a structured message ("Queue {queue} declared") into a format string with indexed
    /// placeholders and formats it with the given values.
    /// </summary>
    public static class LogMessageFormatter
    {
        private static readonly Regex Pattern = new Regex(@"(?<!{){@?(?<arg>[^ :{}]+)(?<format>:[^}]+)?}", RegexOptions.Compiled);

        public static string FormatStructuredMessage(string targetMessage, object[] formatParameters, out IEnumerable<string> patternMatches)
        {
            var matches = new List<string>();
            patternMatches = matches;

            if (targetMessage == null || formatParameters == null || formatParameters.Length == 0)
                return targetMessage;

            var processed = new List<string>();
            foreach (Match match in Pattern.Matches(targetMessage))
            {
                var arg = match.Groups["arg"].Value;
                if (int.TryParse(arg, out _))
                    continue;

                var index = processed.IndexOf(arg);
                if (index == -1)
                {
                    index = processed.Count;
                    processed.Add(arg);
                    matches.Add(arg);
                }

                targetMessage = ReplaceFirst(targetMessage, match.Value, "{" + index + match.Groups["format"].Value + "}");
            }

            try
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, targetMessage, formatParameters);
            }
            catch (FormatException)
            {
                return targetMessage;
            }
        }

        private static string ReplaceFirst(string text, string search, string replace)
        {
            var position = text.IndexOf(search, StringComparison.Ordinal);
            return position < 0 ? text : text.Substring(0, position) + replace + text.Substring(position + search.Length);
        }
    }
}
