// Stands in for the hub pipeline of ASP.NET SignalR 2 (Microsoft.AspNet.SignalR.Core, whose
// package is not served): HubPipelineModule and the invoker contexts and descriptors its
// overrides read.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR.Hubs
{
    /// <summary>Describes a hub.</summary>
    public class HubDescriptor
    {
        public string Name { get; set; }

        public Type HubType { get; set; }
    }

    /// <summary>Describes a hub method.</summary>
    public class MethodDescriptor
    {
        public string Name { get; set; }

        public HubDescriptor Hub { get; set; }
    }

    /// <summary>The clients reachable from a hub call; <see cref="Caller"/> is the calling one.</summary>
    public interface IHubCallerConnectionContext<T>
    {
        T Caller { get; }
    }

    public interface IHub : IDisposable
    {
        IHubCallerConnectionContext<dynamic> Clients { get; set; }
    }

    /// <summary>A call from a client to a hub method.</summary>
    public interface IHubIncomingInvokerContext
    {
        IHub Hub { get; }

        MethodDescriptor MethodDescriptor { get; }

        IList<object> Args { get; }
    }

    /// <summary>A call from the server to a client method.</summary>
    public interface IHubOutgoingInvokerContext
    {
        string Signal { get; }
    }

    /// <summary>
    /// The failure of an incoming call. Setting <see cref="Error"/> to null makes the call return
    /// <see cref="Result"/> instead of failing.
    /// </summary>
    public class ExceptionContext
    {
        public ExceptionContext(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; set; }

        public object Result { get; set; }
    }

    /// <summary>
    /// A module of the hub pipeline. The built delegates call the Before/After hooks around the
    /// next step and hand an incoming failure to <see cref="OnIncomingError"/>.
    /// </summary>
    public abstract class HubPipelineModule
    {
        public virtual Func<IHubIncomingInvokerContext, Task<object>> BuildIncoming(Func<IHubIncomingInvokerContext, Task<object>> invoke)
        {
            return async context =>
            {
                if (!OnBeforeIncoming(context))
                    return null;

                try
                {
                    var result = await invoke(context).ConfigureAwait(false);
                    return OnAfterIncoming(result, context);
                }
                catch (Exception error)
                {
                    var exceptionContext = new ExceptionContext(error);
                    OnIncomingError(exceptionContext, context);
                    if (exceptionContext.Error != null)
                        throw exceptionContext.Error;

                    return exceptionContext.Result;
                }
            };
        }

        public virtual Func<IHubOutgoingInvokerContext, Task> BuildOutgoing(Func<IHubOutgoingInvokerContext, Task> send)
        {
            return async context =>
            {
                if (!OnBeforeOutgoing(context))
                    return;

                await send(context).ConfigureAwait(false);
                OnAfterOutgoing(context);
            };
        }

        protected virtual bool OnBeforeIncoming(IHubIncomingInvokerContext context) => true;

        protected virtual object OnAfterIncoming(object result, IHubIncomingInvokerContext context) => result;

        protected virtual void OnIncomingError(ExceptionContext exceptionContext, IHubIncomingInvokerContext invokerContext)
        {
        }

        protected virtual bool OnBeforeOutgoing(IHubOutgoingInvokerContext context) => true;

        protected virtual void OnAfterOutgoing(IHubOutgoingInvokerContext context)
        {
        }
    }
}
