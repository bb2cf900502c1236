using VelnoLin.Services.NotificationService.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// The first API version's notification client: the second version's adapter.
    /// </summary>
    internal class NotificationClientAdapter : V2.Internal.CoreServices.NotificationClientAdapter, INotificationClient
    {
        public NotificationClientAdapter(INotificationReceiver receiver, INotificationSender sender)
            : base(receiver, sender)
        {
        }
    }
}
