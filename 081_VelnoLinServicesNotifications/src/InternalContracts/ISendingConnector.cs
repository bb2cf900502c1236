/*
 * Declares the publishing side of a connection, which exposes its server address identifier and
 * sends a PublishNotificationRequest asynchronously with cancellation or by a blocking call.
 */
using VelnoLin.Services.Notifications.Contract;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.InternalContracts
{
    public interface ISendingConnector
    {
        /// <summary/>
        string ServerAddressId { get; }

        /// <summary/>
        Task PublishAsync(PublishNotificationRequest request, CancellationToken cancellationToken);

        /// <summary/>
        void Publish(PublishNotificationRequest request);
    }
}
