namespace VelnoLin.Fundamentals.Logging
{
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Fundamentals.Logging.Properties;
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics;

    /// <summary>
    /// Represents an implementation of ILogProvider suitable for use with
    /// System.Diagnostics.Trace (or SDT).
    /// </summary>
    public class TraceProvider : LogProvider
    {
        /// <summary>
        /// Get ILog from name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Implementation of ILog.</returns>
        public override ILog GetLogger(string name)
        {
            // A TraceSwitch takes its level from the switch of the same name in the application
            // configuration when it is first read. When no such entry exists, the level is Off, so
            // this logger writes nothing until the level is configured or assigned.
            return new TraceAdapter()
            {
                TraceSwitch = new TraceSwitch(name, string.Empty),
            };
        }

        /// <summary>
        /// Get ILog from name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="logLevel">The logLevel.</param>
        /// <returns>Implementation of ILog.</returns>
        /// <exception cref="ArgumentException">Thrown in case of invalid and out of range logLevel.</exception>
        public override ILog GetLogger(string name, int logLevel)
        {
            // Enum.IsDefined accepts only the five TraceLevel values, 0 (Off) through 4 (Verbose).
            // For example, 5 or -1 throws ArgumentException instead of producing an undefined
            // level.
            if (!Enum.IsDefined(typeof(TraceLevel), logLevel))
            {
                throw new ArgumentException(
                    ExceptionResources.TraceProvider_GetLogger_Exception_Message,
                    "logLevel");
            }

            // An explicitly set Level replaces any value from configuration for this switch
            // instance.
            return new TraceAdapter() { TraceSwitch = new TraceSwitch(name, string.Empty) { Level = (TraceLevel)logLevel } };
        }

        /// <summary>
        /// Get ILog from name.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Implementation of ILog.</returns>
        public override ILog GetLogger(Type type)
        {
            // Only the simple type name is used, so types with the same name in different
            // namespaces share one configured switch name.
            return new TraceAdapter() { TraceSwitch = new TraceSwitch(type.Name, string.Empty) };
        }

        /// <summary>
        /// Get ILog from name.
        /// </summary>
        /// <returns>Implementation of ILog.</returns>
        public override ILog GetLogger()
        {
            // The switch name "default" is read from configuration like any other name.
            return new TraceAdapter() { TraceSwitch = new TraceSwitch("default", string.Empty) };
        }

        /// <summary>
        /// Sets AutoFlush to true.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="config">The configuration.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // The base initialization runs first, so the provider name and configuration are
            // handled before flushing is changed.
            base.Initialize(name, config);
            // AutoFlush is process-wide and affects every trace listener, not only the loggers
            // this provider creates. Each write then flushes the listeners, so output survives an
            // abrupt exit at the cost of slower writes.
            Trace.AutoFlush = true;
        }
    }
}
