using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Extensions
{
    /// <summary>
    /// Proxy of a WCF contract that passes each call to a channel of its channel source. The channel is created on the first
    /// call and kept; a channel that failed (faulted or closed) is dropped and the next call opens a new one, so a
    /// proxy held by a long-lived consumer reconnects after the service was unavailable.
    /// </summary>
    internal sealed class ServiceChannelProxy<TContract> : RealProxy
        where TContract : class
    {
        private readonly ClientChannelSource<TContract> _channelSource;
        private readonly object _sync = new object();
        private TContract _channel;

        public ServiceChannelProxy(ClientChannelSource<TContract> channelSource)
            : base(typeof(TContract))
        {
            _channelSource = channelSource;
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            if (method.DeclaringType == typeof(object))
            {
                return InvokeOnProxy(call, method);
            }

            var channel = GetChannel();
            try
            {
                var args = call.Args;
                var result = method.Invoke(channel, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException exception)
            {
                var inner = exception.InnerException ?? exception;
                // A fault is the service's answer and leaves the channel usable; other communication errors and
                // timeouts leave it broken.
                if ((inner is CommunicationException && !(inner is FaultException)) || inner is TimeoutException)
                {
                    DropChannel(channel);
                }

                return new ReturnMessage(inner, call);
            }
        }

        private IMessage InvokeOnProxy(IMethodCallMessage call, MethodInfo method)
        {
            // Object members (Equals, GetHashCode, ToString, GetType) describe the proxy, not the service.
            object result;
            switch (method.Name)
            {
                case nameof(Equals):
                    result = ReferenceEquals(GetTransparentProxy(), call.Args[0]);
                    break;
                case nameof(GetHashCode):
                    result = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
                    break;
                case nameof(ToString):
                    result = $"{typeof(TContract).Name} proxy ({_channelSource.Address})";
                    break;
                default:
                    result = typeof(TContract);
                    break;
            }

            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private TContract GetChannel()
        {
            lock (_sync)
            {
                var state = ((ICommunicationObject)_channel)?.State;
                if (_channel == null || state == CommunicationState.Faulted || state == CommunicationState.Closed || state == CommunicationState.Closing)
                {
                    if (_channel != null)
                    {
                        ((ICommunicationObject)_channel).Abort();
                    }

                    _channel = _channelSource.CreateChannel();
                }

                return _channel;
            }
        }

        private void DropChannel(TContract channel)
        {
            lock (_sync)
            {
                if (ReferenceEquals(_channel, channel))
                {
                    ((ICommunicationObject)channel).Abort();
                    _channel = null;
                }
            }
        }
    }
}
