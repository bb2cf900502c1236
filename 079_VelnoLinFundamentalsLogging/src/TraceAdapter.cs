namespace VelnoLin.Fundamentals.Logging
{
    using VelnoLin.Fundamentals.Logging.Contracts;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// System.Diagnostics.Trace to Simple Logging Facade for .NET (SLF4N) adapter.
    /// </summary>
    public class TraceAdapter : ILog
    {
        /// <summary>
        /// Choose what is and isn't useful to write in the Trace stream.
        /// </summary>
        private TraceSwitch traceSwitch;

        /// <summary>
        /// Gets or sets the TraceSwitch.
        /// </summary>
        public TraceSwitch TraceSwitch
        {
            // Every level check and write dereferences this field, so an adapter that is never
            // assigned a switch throws NullReferenceException on its first use. TraceProvider
            // always assigns one.
            get => this.traceSwitch;
            // The level properties read the switch on each call, so assigning a new switch, or
            // changing Level on the current one, takes effect on the next call.
            set => this.traceSwitch = value;
        }

        /// <summary>
        /// Is the logger instance enabled for the TRACE level?
        /// </summary>
        /// <returns>True if this Logger is enabled for the TRACE level, false otherwise.</returns>
        public bool IsDebugEnabled
        {
            // Debug maps to TraceVerbose, the highest TraceLevel. It is true only when the switch
            // level is Verbose (4), so a switch at Info (3) hides every Debug call.
            get => this.traceSwitch.TraceVerbose;
        }

        /// <summary>
        /// Is the logger instance enabled for the ERROR level?
        /// </summary>
        /// <returns>True if this Logger is enabled for the ERROR level, false otherwise.</returns>
        public bool IsErrorEnabled
        {
            // TraceError is true for any level from Error (1) up. Off (0) is the only level that
            // silences it.
            get => this.traceSwitch.TraceError;
        }

        /// <summary>
        /// Is the logger instance enabled for the FATAL level?
        /// </summary>
        /// <returns>True if this Logger is enabled for the FATAL level, false otherwise.</returns>
        public bool IsFatalEnabled
        {
            // Fatal shares the Error threshold because TraceLevel has no separate fatal level, so
            // IsFatalEnabled always equals IsErrorEnabled.
            get => this.traceSwitch.TraceError;
        }

        /// <summary>
        /// Is the logger instance enabled for the INFO level?
        /// </summary>
        /// <returns>True if this Logger is enabled for the INFO level, false otherwise.</returns>
        public bool IsInfoEnabled
        {
            // TraceInfo is true at Info (3) and Verbose (4).
            get => this.traceSwitch.TraceInfo;
        }

        /// <summary>
        /// Is the logger instance enabled for the WARN level?
        /// </summary>
        /// <returns>True if this Logger is enabled for the WARN level, false otherwise.</returns>
        public bool IsWarnEnabled
        {
            // TraceWarning is true at Warning (2) and above. For example, at Warning both
            // IsWarnEnabled and IsErrorEnabled are true, while IsInfoEnabled is false.
            get => this.traceSwitch.TraceWarning;
        }

        /// <summary>
        /// Log a message and exception with the TRACE level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log.</param>
        public void Debug(object message, Exception exception)
        {
            // Trace.WriteLineIf(bool, object, string) uses the exception text as the category, so
            // the output reads "exception-text: message". The exception is converted with
            // ToString() before the switch is checked, so a null exception throws
            // NullReferenceException even when verbose output is off.
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, message, exception.ToString());
        }

        /// <summary>
        /// Log a message object with the TRACE level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Debug(object message)
        {
            // WriteLineIf with an object argument writes that object's ToString() text only when
            // the condition holds.
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, message);
        }

        /// <summary>
        /// Log an object using formating provider and logging detail. When the logger is disabled for the TRACE level, the request has no effect.
        /// </summary>
        /// <param name="provider">IFormatProvider, the provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            // Arguments are evaluated before WriteLineIf runs, so string.Format always executes
            // and can throw FormatException or ArgumentNullException even when verbose output is
            // off.
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, string.Format(provider, format, args));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the TRACE level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <param name="arg2">The second argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            // For example, format "{0}-{1}-{2}" with 1, 2, 3 writes "1-2-3". A placeholder above
            // {2} throws FormatException.
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the TRACE level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void DebugFormat(string format, object arg0, object arg1)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, string.Format(format, arg0, arg1));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the TRACE level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void DebugFormat(string format, object arg0)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, string.Format(format, arg0));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the TRACE level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void DebugFormat(string format, params object[] args)
        {
            // A null args array makes string.Format throw ArgumentNullException. An empty array is
            // accepted only when the format contains no placeholders.
            Trace.WriteLineIf(this.traceSwitch.TraceVerbose, string.Format(format, args));
        }

        /// <summary>
        /// Log a message and exception with the ERROR level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log.</param>
        public void Error(object message, Exception exception)
        {
            // As with Debug, the exception becomes the category, and a null exception throws
            // before the switch is consulted.
            Trace.WriteLineIf(this.traceSwitch.TraceError, message, exception.ToString());
        }

        /// <summary>
        /// Log a message object with the ERROR level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Error(object message)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, message);
        }

        /// <summary>
        /// Log an object using formating provider and logging detail. When the logger is disabled for the ERROR level, the request has no effect.
        /// </summary>
        /// <param name="provider">IFormatProvider, the provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            // The provider controls culture-sensitive formatting of numbers and dates in args.
            // Formatting runs before the switch is checked.
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(provider, format, args));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the ERROR level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <param name="arg2">The second argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the ERROR level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void ErrorFormat(string format, object arg0, object arg1)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0, arg1));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the ERROR level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void ErrorFormat(string format, object arg0)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the ERROR level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void ErrorFormat(string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, args));
        }

        /// <summary>
        /// Log a message and exception with the FATAL level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log.</param>
        public void Fatal(object message, Exception exception)
        {
            // Fatal output is written exactly like Error output, with no marker that tells the two
            // apart in the trace stream.
            Trace.WriteLineIf(this.traceSwitch.TraceError, message, exception.ToString());
        }

        /// <summary>
        /// Log a message object with the FATAL level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Fatal(object message)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, message);
        }

        /// <summary>
        /// Log an object using formating provider and logging detail. When the logger is disabled for the FATAL level, the request has no effect.
        /// </summary>
        /// <param name="provider">IFormatProvider, the provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(provider, format, args));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the FATAL level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <param name="arg2">The second argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the FATAL level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void FatalFormat(string format, object arg0, object arg1)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0, arg1));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the FATAL level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void FatalFormat(string format, object arg0)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, arg0));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the FATAL level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void FatalFormat(string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceError, string.Format(format, args));
        }

        /// <summary>
        /// Log a message and exception with the INFO level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log.</param>
        public void Info(object message, Exception exception)
        {
            // The exception is formatted eagerly, even when Info output is disabled.
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, message, exception.ToString());
        }

        /// <summary>
        /// Log a message object with the INFO level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Info(object message)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, message);
        }

        /// <summary>
        /// Log an object using formating provider and logging detail. When the logger is disabled for the INFO level, the request has no effect.
        /// </summary>
        /// <param name="provider">IFormatProvider, the provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, string.Format(provider, format, args));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the INFO level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <param name="arg2">The second argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the INFO level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void InfoFormat(string format, object arg0, object arg1)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, string.Format(format, arg0, arg1));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the INFO level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void InfoFormat(string format, object arg0)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, string.Format(format, arg0));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the INFO level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void InfoFormat(string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceInfo, string.Format(format, args));
        }

        /// <summary>
        /// Log a message and exception with the WARN level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log.</param>
        public void Warn(object message, Exception exception)
        {
            // The exception is formatted eagerly, even when Warning output is disabled.
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, message, exception.ToString());
        }

        /// <summary>
        /// Log a message object with the WARN level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Warn(object message)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, message);
        }

        /// <summary>
        /// Log an object using formating provider and logging detail. When the logger is disabled for the WARN level, the request has no effect.
        /// </summary>
        /// <param name="provider">IFormatProvider, the provider.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, string.Format(provider, format, args));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the WARN level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <param name="arg2">The second argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the WARN level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <param name="arg1">The first argument/</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void WarnFormat(string format, object arg0, object arg1)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, string.Format(format, arg0, arg1));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the WARN level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg0">The argument.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void WarnFormat(string format, object arg0)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, string.Format(format, arg0));
        }

        /// <summary>
        /// Log an object using formating object and logging detail. When the logger is disabled for the WARN level, the request has no effect.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">An array containing zero or more objects.</param>
        /// <exception cref="ArgumentNullException">Parameter is null.</exception>
        public void WarnFormat(string format, params object[] args)
        {
            Trace.WriteLineIf(this.traceSwitch.TraceWarning, string.Format(format, args));
        }
    }
}
