using System;
using System.Threading;
using Evvovik.Sidexis.Security;
using VelnoLin.Fundamentals.Logging;

namespace SidexisRestService
{
    /// <summary>
    /// The server's start (the "SidexisRestService" of the installation): starts the <see cref="RestService"/> and keeps
    /// it running until the process is asked to end (Ctrl+C, or the end of the process).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var logger = LoggerService.GetInstance().GetLogger(typeof(Program));
            // Debug mode, log and data encryption and the message broker's certificate, as the stations' start does;
            // where the certificates are not installed, the server starts without them and its notification services
            // log that they could not connect.
            try
            {
                CommonSecuritySettingsConfigurator.Configure(new[] { "OwsDefaultFileAppender" });
            }
            catch (Exception exception)
            {
                logger.Error("The security settings could not be configured.", exception);
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (var service = new RestService())
            {
                try
                {
                    service.Start();
                }
                catch (Exception exception)
                {
                    logger.Error("The server could not start.", exception);
                    Console.Error.WriteLine($"The server could not start: {exception}");
                    return 1;
                }

                Console.WriteLine($"Server started: {string.Join(", ", service.Addresses)}. Ctrl+C ends it.");
                stop.Wait();
                logger.Info("Server stopping.");
            }

            return 0;
        }
    }
}
