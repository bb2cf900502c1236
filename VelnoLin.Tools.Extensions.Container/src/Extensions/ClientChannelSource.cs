using System;
using System.ServiceModel;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Extensions
{
    /// <summary>
    /// The channel factory of a client proxy registration. A factory that failed or was closed underneath (some WCF
    /// implementations close it with an aborted channel) is replaced by a new one when the next channel is needed.
    /// Disposed with the container, it closes the factory.
    /// </summary>
    internal sealed class ClientChannelSource<TContract> : IDisposable
        where TContract : class
    {
        private readonly Func<ChannelFactory<TContract>> _createFactory;
        private readonly object _sync = new object();
        private ChannelFactory<TContract> _factory;
        private bool _disposed;

        public ClientChannelSource(Func<ChannelFactory<TContract>> createFactory)
        {
            _createFactory = createFactory;
            _factory = createFactory();
        }

        /// <summary>
        /// The address the channels connect to.
        /// </summary>
        public EndpointAddress Address
        {
            get
            {
                lock (_sync)
                {
                    return _factory.Endpoint.Address;
                }
            }
        }

        public TContract CreateChannel()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                var state = _factory.State;
                if (state == CommunicationState.Faulted || state == CommunicationState.Closing || state == CommunicationState.Closed)
                {
                    ReplaceFactory();
                }

                try
                {
                    return _factory.CreateChannel();
                }
                catch (ObjectDisposedException)
                {
                    ReplaceFactory();
                    return _factory.CreateChannel();
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                Close(_factory);
            }
        }

        private void ReplaceFactory()
        {
            _factory.Abort();
            _factory = _createFactory();
        }

        private static void Close(ICommunicationObject communicationObject)
        {
            try
            {
                if (communicationObject.State == CommunicationState.Opened)
                {
                    communicationObject.Close();
                    return;
                }
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }

            communicationObject.Abort();
        }
    }
}
