/*
 * SignalR hub pipeline module that handles exceptions thrown by hub method invocations. It writes
 * the hub name, method name, arguments and error to a trace source and to an optional logger, then
 * asks the calling client to run notifyOfException. Logging and notifying each sit in their own
 * try/catch, so a failure in either is only logged and does not stop the base error handling.
 */
namespace VelnoLin.Services.NotificationService.Contracts
{
    using System;
    using System.Diagnostics;
    using Microsoft.AspNet.SignalR.Hubs;
    using VelnoLin.Fundamentals.Logging.Contracts;

    public class NotificationExceptionPipelineModule : HubPipelineModule
    {

        TraceSource trace = new TraceSource("VelnoLin.Services.NotificationServices.HubExceptions");

        readonly ILogger _logger;

        public NotificationExceptionPipelineModule(ILoggerService loggerService)
        {
            // A null logger service leaves _logger null, and every log call uses ?., so logging is
            // then skipped.
            _logger = loggerService?.GetLogger(GetType());
            _logger?.Info("Your notification exceptions will be logged....");
        }
        protected override void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
            try
            {
                var hubMethodDescriptor = invokerContext.MethodDescriptor;
                var args = string.Join(", ", invokerContext.Args);
                var message = string.Format("Exception thrown by: {0}.{1}({2}): {3}", hubMethodDescriptor.Hub.Name, hubMethodDescriptor.Name, args, exceptionContext.Error);
                trace.TraceError(message);


                _logger?.Error(message);
            }
            catch (Exception ex)
            {
                _logger?.Error(string.Format("Exception handling OnIncomingError: {0}", ex));
            }
            // This runs even when building or logging the message failed.
            try
            {
                invokerContext.Hub.Clients.Caller.notifyOfException();
            }
            catch (Exception ex)
            {
                _logger?.Error(string.Format("Exception while notificatying : {0}", ex));
            }

            // This runs after both try blocks, so the base handling still happens if logging or
            // notifying the caller threw.
            base.OnIncomingError(exceptionContext, invokerContext);
        }
    }
}
