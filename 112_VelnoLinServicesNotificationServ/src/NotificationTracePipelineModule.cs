/*
 * SignalR hub pipeline module that writes a debug line when the incoming and outgoing pipelines
 * are built. It then returns the base pipelines unchanged.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Services.NotificationService.Contracts
{

    public class NotificationTracePipelineModule : HubPipelineModule
    {

        ILogger _logger;

        public NotificationTracePipelineModule(ILoggerService loggerService)
        {
            _logger = loggerService?.GetLogger(GetType());
            _logger?.Warn("Your notifications will be traced. Don't use this in productive environment!");
        }
        /// <summary>
        /// The log call sits in the build method, not inside the returned delegate, so it is not
        /// tied to each hub invocation.
        /// </summary>
        public override Func<IHubIncomingInvokerContext, Task<object>> BuildIncoming(Func<IHubIncomingInvokerContext, Task<object>> invoke)
        {
            // The builder holds only fixed text, and no invocation details are appended.
            var msg = new StringBuilder("Incoming");

            _logger?.Debug(msg.ToString());

            return base.BuildIncoming(invoke);
        }

        public override Func<IHubOutgoingInvokerContext, Task> BuildOutgoing(Func<IHubOutgoingInvokerContext, Task> send)
        {
            var msg = "Outgoing";
            _logger?.Debug(msg);

            return base.BuildOutgoing(send);
        }
    }
}
