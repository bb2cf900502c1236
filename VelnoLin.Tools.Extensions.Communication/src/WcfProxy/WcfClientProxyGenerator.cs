using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Description;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    /// <summary>
    /// Makes client proxies of WCF service contracts. Each call of a proxy opens its own channel to the endpoint and
    /// closes it when the call returns (aborts it when the call failed), so a proxy holds no connection between calls.
    /// </summary>
    public class WcfClientProxyGenerator
    {
        private readonly ILoggerService _loggerService;

        public WcfClientProxyGenerator(ILoggerService loggerService)
        {
            _loggerService = loggerService ?? throw new ArgumentNullException(nameof(loggerService));
        }

        public TContract Create<TContract>(ServiceMetadata<TContract> metadata, ServiceEndpoint endpoint)
            where TContract : class
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            if (endpoint == null)
            {
                throw new ArgumentNullException(nameof(endpoint));
            }

            var logger = _loggerService.GetLogger(typeof(WcfClientProxyGenerator));
            // The factory lives as long as the proxy, and every call opens a channel from it.
            return (TContract)new CallPerChannelProxy<TContract>(new ChannelFactory<TContract>(endpoint), logger).GetTransparentProxy();
        }

        private sealed class CallPerChannelProxy<TContract> : RealProxy
            where TContract : class
        {
            private readonly ChannelFactory<TContract> _factory;
            private readonly ILogger _logger;

            public CallPerChannelProxy(ChannelFactory<TContract> factory, ILogger logger)
                : base(typeof(TContract))
            {
                _factory = factory;
                _logger = logger;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                // Equals, GetHashCode, ToString and GetType are answered here without opening a
                // channel.
                if (method.DeclaringType == typeof(object))
                {
                    return InvokeOnProxy(call, method);
                }

                var channel = (IClientChannel)_factory.CreateChannel();
                var succeeded = false;
                try
                {
                    var args = call.Args;
                    // Reflection wraps any exception from the call in TargetInvocationException.
                    var result = method.Invoke(channel, args);
                    // Close is inside the try, and succeeded is set only after it. Any failure of
                    // the call or of Close therefore leaves the channel to be aborted below.
                    channel.Close();
                    succeeded = true;
                    // args go back as out-arguments so ref and out parameters reach the caller.
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException exception)
                {
                    // Unwrapped so the caller sees the call's own exception, such as a fault, not
                    // the reflection wrapper.
                    var inner = exception.InnerException ?? exception;
                    _logger.Error($"Call of {typeof(TContract).Name}.{method.Name} at {_factory.Endpoint.Address} failed.", inner);
                    return new ReturnMessage(inner, call);
                }
                catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
                {
                    // The call returned, but closing its channel failed.
                    _logger.Error($"Closing the channel of {typeof(TContract).Name} at {_factory.Endpoint.Address} failed.", exception);
                    return new ReturnMessage(exception, call);
                }
                finally
                {
                    if (!succeeded)
                    {
                        // A channel that failed is aborted rather than closed, since closing a
                        // faulted channel throws.
                        channel.Abort();
                    }
                }
            }

            private IMessage InvokeOnProxy(IMethodCallMessage call, MethodInfo method)
            {
                object result;
                switch (method.Name)
                {
                    case nameof(Equals):
                        // True only for this same transparent proxy.
                        result = ReferenceEquals(GetTransparentProxy(), call.Args[0]);
                        break;
                    case nameof(GetHashCode):
                        // The identity hash matches the reference equality above.
                        result = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
                        break;
                    case nameof(ToString):
                        result = $"{typeof(TContract).Name} proxy ({_factory.Endpoint.Address})";
                        break;
                    default:
                        // The only other public member of object is GetType, which is answered
                        // with the contract type.
                        result = typeof(TContract);
                        break;
                }

                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
