/*
 * Subscription that adds a second queue binding whose routing key also takes an address id, on top
 * of whatever the base subscription binds. The extra binding is kept in a field so that rebinding
 * and unbinding can remove it, and each call lets the base class handle its own binding first.
 */
using EasyNetQ;
using EasyNetQ.Topology;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    internal class AdressedRabbitMqSubscription : RabbitMqSubscription
    {
        private IBinding _adressedBinding;
        private string _addressId;

        internal AdressedRabbitMqSubscription(
            ILogger logger,
            Type subscriptionType,
            string category,
            Guid? patientGuid,
            string addressId,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
            : base(logger, subscriptionType, category, patientGuid, callback)
        {
            this._addressId = addressId;
        }

        internal override async Task BindAsync(IAdvancedBus bus, IExchange exchange, IQueue queue)
        {
            await base.BindAsync(bus, exchange, queue).ConfigureAwait(false);

            // An earlier addressed binding is deleted before a new one is made, so repeated async
            // binds do not pile up bindings; a failed delete is only logged, and the field is then
            // overwritten by the new binding.
            if (_adressedBinding != null)
            {
                try
                {
                    bus.BindingDelete(_adressedBinding);
                    _adressedBinding = null;
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }

            _adressedBinding = await bus.BindAsync(exchange, queue, GetRoutingKey(_addressId, _subscriptionType, _category, _patientGuid)).ConfigureAwait(false);
        }

        internal override void Bind(IAdvancedBus bus, IExchange exchange, IQueue queue)
        {
            base.Bind(bus, exchange, queue);
            // Unlike the async path, the synchronous bind keeps an existing addressed binding and
            // creates one only when none is held.
            if (_adressedBinding == null)
            {
                _adressedBinding = bus.Bind(exchange, queue, GetRoutingKey(_addressId, _subscriptionType, _category, _patientGuid));
            }
        }

        internal override void Unbind()
        {
            base.Unbind();

            try
            {
                if (_adressedBinding != null)
                {
                    // Uses the bus field kept by the base class rather than a bus passed in.
                    _bus.BindingDelete(_adressedBinding);
                    _adressedBinding = null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }
    }
}
