using System;
using log4net;
using log4net.Core;

namespace Evvovik.Quatato.Utilities
{
  /// <summary>
  /// Abstract only to prevent instances. All members are static.
  /// </summary>
  public abstract class LogHelper
  {
    /// <summary>
    /// Logs an exception to the logger of the exception's type at the error level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, params string[] additionalMessages)
    {
      return LogException(ex, (ILog) null, Level.Error,
        ExceptionLoggingFlags.None, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to the logger of the exception's type at the error level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, ExceptionLoggingFlags flags, params string[] additionalMessages)
    {
      return LogException(ex, (ILog) null, Level.Error, flags, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to a given logger at the error level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, ILog logger, params string[] additionalMessages)
    {
      return LogException(ex, logger, Level.Error, ExceptionLoggingFlags.None, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to a given logger at the error level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, ILog logger, ExceptionLoggingFlags flags,
      params string[] additionalMessages)
    {
      return LogException(ex, logger, Level.Error, flags, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to the logger of the exception's type at a given level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, Level logLevel, params string[] additionalMessages)
    {
      return LogException(ex, (ILog) null, logLevel,
        ExceptionLoggingFlags.None, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to the logger of the exception's type at a given level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// </summary>
    public static Exception LogException(Exception ex, Level logLevel, ExceptionLoggingFlags flags,
      params string[] additionalMessages)
    {
      return LogException(ex, (ILog) null, logLevel, flags, additionalMessages);
    }

    /// <summary>
    /// Logs an exception to a given logger at a given level. The ex.Message property is used for the main
    /// message and the string[] array additionalMessages is used for additional messages.
    /// If no logger is given, the logger of the exception's type is used.
    /// </summary>
    public static Exception LogException(Exception ex, ILog logger, Level logLevel, ExceptionLoggingFlags flags,
      params string[] additonalMessages)
    {
      // With no logger given, messages go to the logger named after the exception's runtime type,
      // so per-type log configuration applies. ex must not be null, because its type and Message
      // are always read.
      if (logger == null)
      {
        logger = LogManager.GetLogger(ex.GetType());
      }

      // This is passed to log4net as the stack boundary, so caller location info points at the
      // code calling LogHelper, not at this class.
      var type = typeof(LogHelper);

      // A flag test on the bit value. Each flag works independently of the others.
      if ((flags & ExceptionLoggingFlags.IncludeExceptionDetails) > 0)
      {
        // Passing ex lets log4net render the exception's own type, message and stack trace.
        logger.Logger.Log(type, logLevel, ex.Message, ex);
      }
      else
      {
        logger.Logger.Log(type, logLevel, ex.Message, null);
      }
      if ((flags & ExceptionLoggingFlags.AppendStackTrace) > 0)
      {
        // This is the stack of the current thread at the logging call, not the exception's stack
        // trace, and it includes the LogHelper frames.
        logger.Logger.Log(type, logLevel, "\r\n-- StackTrace --\r\n" + Environment.StackTrace, null);
      }

      // Each additional message becomes its own log entry at the same level, after the main
      // message. An empty array logs nothing extra, but a null array throws.
      for (int i = 0; i < additonalMessages.Length; i++)
      {
        string msg = additonalMessages[i];

        logger.Logger.Log(type, logLevel, msg, null);
      }

      return ex;
    }
  }
}
