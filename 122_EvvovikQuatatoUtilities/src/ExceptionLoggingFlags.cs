using System;

namespace Evvovik.Quatato.Utilities
{
  /// <summary>
  /// Additional output of <see cref="LogHelper.LogException(Exception, ExceptionLoggingFlags, string[])"/>;
  /// the flags can be combined.
  /// </summary>
  [Flags]
  public enum ExceptionLoggingFlags
  {
    /// <summary>
    /// Only the exception message is logged.
    /// </summary>
    None = 0,

    /// <summary>
    /// The exception itself is passed to the logger, so its type and stack trace are rendered.
    /// </summary>
    IncludeExceptionDetails = 1,

    /// <summary>
    /// The stack trace of the logging call is logged as a separate entry.
    /// </summary>
    AppendStackTrace = 2
  }
}
