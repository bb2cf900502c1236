/*
 * Writes each string of a sequence to the logger, in order, at info, warning or error level, and
 * returns the logger so calls can be chained. An empty sequence logs nothing, and a null sequence
 * throws once the foreach starts enumerating it.
 */
namespace Evvovik.Business.Provisioning.Extensions {
  using VelnoLin.Fundamentals.Logging.Contracts;
  using System.Collections.Generic;
  public static class LoggingExtensions {
    public static ILogger LogInfos(this ILogger logger, IEnumerable<string> infos) {
      foreach (string info in infos)
        logger.Info(info);
      return logger;
    }

    public static ILogger LogWarnings(this ILogger logger, IEnumerable<string> warnings) {
      foreach (string warning in warnings)
        logger.Warn(warning);
      return logger;
    }

    public static ILogger LogErrors(this ILogger logger, IEnumerable<string> errors) {
      foreach (string error in errors)
        logger.Error(error);
      return logger;
    }
  }
}
