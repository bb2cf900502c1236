/*
 * Queue binder variant that carries one address id and hands it to every subscription it creates,
 * so each subscription gets an address-specific binding alongside its base one. All other
 * constructor arguments pass straight to the base binder.
 */
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions;
using System;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    internal class AdressedRabbitMqQueueBinder : RabbitMqQueueBinder
    {
        private string _addressId;

        internal AdressedRabbitMqQueueBinder(ILogger logger, string clientId, string addressId, string purpose, int? queueExpires)
            : base(logger, clientId, purpose, queueExpires)
        {
            this._addressId = addressId;
        }

        protected override RabbitMqSubscription CreateSubscription(Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            // Reuses the base binder's logger; the stored address id is the only value added to
            // the arguments passed in.
            return new AdressedRabbitMqSubscription(_logger, subscriptionType, category, patientGuid, _addressId, callback);
        }
    }
}
