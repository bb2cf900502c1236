using System;
using System.ServiceModel;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using Xunit;

namespace Framework.Tests
{
    [ServiceContract]
    public interface ICalculatorService
    {
        [OperationContract]
        int Add(int a, int b);

        [OperationContract]
        int CallCount();
    }

    public class CallCounter
    {
        /// <summary>
        /// A public field so the service can count calls and the test can read the count directly.
        /// </summary>
        public int Count;
    }

    public class CalculatorService : ICalculatorService
    {
        private readonly CallCounter _counter;

        public CalculatorService(CallCounter counter)
        {
            _counter = counter;
        }

        public int Add(int a, int b)
        {
            _counter.Count++;
            return a + b;
        }

        public int CallCount() => _counter.Count;
    }

    /// <summary>
    /// RegisterHost / RegisterClientProxy over WCF on 127.0.0.1 (HTTP and TCP work under Mono; named pipes do not).
    /// </summary>
    public class ServiceRegistrationTests
    {
        [Fact]
        public void ClientProxy_CallsHostedService_WhoseInstancesComeFromTheHostContainer()
        {
            // Each test uses its own port so their hosts do not collide.
            var address = new Uri("http://127.0.0.1:18751/calculator");
            using (var server = new OwsContainer())
            using (var client = new OwsContainer())
            {
                var counter = new CallCounter();
                server.RegisterSingletonInstance(counter);
                server.RegisterHost<ICalculatorService, CalculatorService>("calculator", address);
                client.RegisterClientProxy<ICalculatorService>("calculator", address);

                var proxy = client.Resolve<ICalculatorService>();

                Assert.Equal(5, proxy.Add(2, 3));
                Assert.Equal(9, proxy.Add(4, 5));
                // The service's dependency is the host container's singleton.
                Assert.Equal(2, proxy.CallCount());
                // The host runs in this process and was given this very instance, so the test's
                // counter records both calls.
                Assert.Equal(2, counter.Count);
            }
        }

        [Fact]
        public void HostAndProxyOfTheSameName_MeetAtTheConfiguredBaseAddress()
        {
            // App.config: OwsServiceBaseAddress = net.tcp://127.0.0.1:18752/VelnoLin/
            Assert.Equal(new Uri("net.tcp://127.0.0.1:18752/VelnoLin/mediaMigration"), OwsServiceEndpoints.GetAddress("mediaMigration"));

            using (var server = new OwsContainer())
            using (var client = new OwsContainer())
            {
                server.RegisterSingletonInstance(new CallCounter());
                // Without an address the name is appended to the configured base address, and host
                // and proxy compute the same one.
                server.RegisterHost<ICalculatorService, CalculatorService>("mediaMigration");
                client.RegisterClientProxy<ICalculatorService>("mediaMigration");

                Assert.Equal(7, client.Resolve<ICalculatorService>().Add(3, 4));
            }
        }

        [Fact]
        public void Proxy_ReconnectsAfterTheHostWasUnavailable()
        {
            var address = new Uri("net.tcp://127.0.0.1:18753/calculator");
            using (var client = new OwsContainer())
            {
                // The proxy is registered and resolved before any host exists.
                client.RegisterClientProxy<ICalculatorService>("calculator", address);
                var proxy = client.Resolve<ICalculatorService>();

                using (var server = new OwsContainer())
                {
                    server.RegisterSingletonInstance(new CallCounter());
                    server.RegisterHost<ICalculatorService, CalculatorService>("calculator", address);
                    // Called while the host is open; the using block closes it again.
                    Assert.Equal(3, proxy.Add(1, 2));
                }

                // The host is closed with its container: the call fails (Mono's TCP channel reports a timeout) and
                // the broken channel is dropped.
                var failure = Assert.ThrowsAny<Exception>(() => proxy.Add(1, 1));
                // The exception's type name is the failure message, to show which other type was
                // thrown.
                Assert.True(failure is CommunicationException || failure is TimeoutException, failure.GetType().FullName);

                using (var server = new OwsContainer())
                {
                    server.RegisterSingletonInstance(new CallCounter());
                    server.RegisterHost<ICalculatorService, CalculatorService>("calculator", address);
                    // The same proxy instance reaches the new host without being resolved again.
                    Assert.Equal(11, proxy.Add(5, 6));
                }
            }
        }

        [Fact]
        public void UnsupportedAddressScheme_IsRefused()
        {
            using (var container = new OwsContainer())
            {
                // The scheme is refused at registration, before any call is made.
                Assert.Throws<NotSupportedException>(() => container.RegisterClientProxy<ICalculatorService>("calculator", new Uri("ftp://127.0.0.1/calculator")));
            }
        }
    }
}
