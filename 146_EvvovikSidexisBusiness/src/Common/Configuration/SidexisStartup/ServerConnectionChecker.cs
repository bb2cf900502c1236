using System;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup
{
  public class ServerConnectionChecker
  {
    /// <summary>
    /// Try's to connect to the Sidexis server
    /// </summary>
    /// <param name="loggerService">logger service</param>
    /// <param name="serverAliveService">Sidexis server availability checking service</param>
    /// <param name="maxRetries">Maximum number of retries</param>
    /// <param name="retryTimeout">Wait time between retries in ms</param>
    public void TryServerConnect(
      [NotNull] ILoggerService loggerService,
      [NotNull] IServerAliveService serverAliveService,
      int maxRetries,
      int retryTimeout)
    {
      // The logger may be null, so every log call uses "?.".
      var logger = loggerService.GetLogger(typeof(ServerConnectionChecker));

      // Every failed attempt uses up a retry, whether IsAvailable throws, returns false or the
      // service is null. Between attempts the calling thread waits retryTimeout ms; false means
      // no attempt is left.
      bool WaitForRetry()
      {
        // maxRetries counts total attempts, not retries after the first. With maxRetries = 3,
        // the third failure gives up after two sleeps.
        maxRetries--;

        if (maxRetries <= 0)
        {
          logger?.Warn("Can't reach server, giving up");
          return false;
        }

        // Retry after some time
        logger?.Warn("Can't reach server, waiting for retry in " + retryTimeout + " ms");
        // retryTimeout is in milliseconds and blocks the calling thread.
        Thread.Sleep(retryTimeout);
        return true;
      }

      do
      {
        try
        {
          var rabbitMqHostname = string.Empty;
          if (serverAliveService != null)
          {
            if (serverAliveService.IsAvailable(out rabbitMqHostname))
            {
              logger?.Debug("Sidexis server is available");
              HandleRabbitMQHostname(logger, rabbitMqHostname);
              return;
            }
          }

          WaitForRetry();
        }
        catch (Exception)
        {
          // The final failure rethrows the original exception with its stack trace, so the
          // caller sees why the connection failed.
          if (!WaitForRetry())
          {
            throw;
          }
        }
      }
      while (maxRetries > 0);
    }

    /// <summary>
    /// Handles the rabbit MQ hostname.
    /// </summary>
    /// <param name="logger">logger service</param>
    /// <param name="rabbitMQHostname">Name of the Sidexis message bus server</param>
    protected void HandleRabbitMQHostname(ILogger logger, string rabbitMQHostname)
    {
      var rmqHostname = NormalizeHostname(rabbitMQHostname);
      logger?.Debug("Sidexis server is using RabbitMQ at " + rmqHostname);
    }

    /// <summary>
    /// Normalizes the hostname (replaces the loopback IP and localhost by the server name)
    /// </summary>
    /// <param name="rabbitMqHostname">The RabbitMQ hostname.</param>
    [NotNull]
    protected string NormalizeHostname(string rabbitMqHostname)
    {
      // A loopback address reported by the server refers to the server machine itself, so it is
      // replaced with the configured server name. The comparison is ordinal and case-sensitive, so
      // "LOCALHOST" is not replaced.
      if ("127.0.0.1".Equals(rabbitMqHostname) || "localhost".Equals(rabbitMqHostname))
      {
        return GetSidexisServerHostName();
      }

      // A null input yields an empty string, which keeps the [NotNull] contract.
      return rabbitMqHostname ?? string.Empty;
    }

    /// <summary>
    /// Gets the name of the sidexis server.
    /// </summary>
    /// <returns>name of server or an empty string if configuration could not be loaded</returns>
    [NotNull]
    protected virtual string GetSidexisServerHostName()
    {
      // This method is virtual so it can be overridden, for example to supply a fixed server name.
      // A missing configuration or server yields an empty string rather than null.
      var config = ServiceConsumerConfiguration.GetInstance();
      object server = config?.Server;
      return server?.ToString() ?? string.Empty;
    }
  }
}
