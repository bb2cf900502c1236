/*
 * Publishes notification requests to RabbitMQ through a shared RabbitMqConnector, with an
 * asynchronous and a synchronous path that follow the same steps. Each path first checks that the
 * connector's state is Open. It then derives a routing key from the request, picks an exchange and
 * a bus by the request's notification context, and publishes a RabbitMqMessage that carries the
 * connector's client id. A closed connector only produces an error log entry. A failed publish is
 * swallowed after the connector is moved into its error state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EasyNetQ;
using EasyNetQ.Topology;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

/// <inheritdoc />
public class RabbitMqSendingConnector : ISendingConnector
{
    private RabbitMqConnector _connector;
    private ILogger _logger;

    /// <summary>Initialisiert eine neue Instanz der <see cref="RabbitMqSendingConnector"/> Klasse.</summary>
    /// <param name="loggerService">Der Anbieter des Loggingdienstes.</param>
    /// <param name="connector">Der RabbitMqConnector.</param>
    public RabbitMqSendingConnector(ILoggerService loggerService, RabbitMqConnector connector)
    {
        _connector = connector;
        _logger = loggerService.GetLogger(GetType());
    }

    /// <inheritdoc />
    public string ServerAddressId => _connector.ServerAddressId;

    /// <inheritdoc />
    public async Task PublishAsync(PublishNotificationRequest request, CancellationToken cancellationToken)
    {
        // Not being connected is not reported to the caller; the request is dropped after logging.
        if (_connector.ConnectionState != ConnectionState.Open)
        {
            _logger.Error("The rabbitmq connector is not connected.");
        }
        else
        {
            string topic = RoutingKeyHelper.GetRoutingKey(request);
            // The token is only checked between steps and is not passed to the bus, so a publish
            // that has already started is not cancelled by it.
            cancellationToken.ThrowIfCancellationRequested();

            IExchange exchange = GetExchange(request.Context);

            _logger.Debug($"send notification with topic key {topic} to exchange {exchange.Name}");
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // Passing true as the mandatory flag asks the broker to return the message if no
                // queue is bound for the routing key.
                await GetBus(request.Context).PublishAsync(exchange, topic, true, new RabbitMqMessage(request, _connector.ClientId)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The exception is not rethrown; instead the connector's state is switched to
                // error with the exception's message.
                _connector.ChangeConnectionStateToError(e.Message);
            }
        }
    }

    /// <inheritdoc />
    public void Publish(PublishNotificationRequest request)
    {
        if (_connector.ConnectionState != ConnectionState.Open)
        {
            _logger.Error("The rabbitmq connector is not connected.");
        }
        else
        {
            string topic = RoutingKeyHelper.GetRoutingKey(request);

            IExchange exchange = GetExchange(request.Context);

            _logger.Debug($"send notification with topic key {topic} to exchange {exchange.Name}");
            try
            {
                // Same flow as the asynchronous variant, but it blocks the calling thread and has
                // no cancellation checks.
                GetBus(request.Context).Publish(exchange, topic, true, new RabbitMqMessage(request, _connector.ClientId));
            }
            catch (Exception e)
            {
                _connector.ChangeConnectionStateToError(e.Message);
            }
        }
    }

    /// <summary>Gets the exchange.</summary>
    /// <param name="context">The context.</param>
    /// <returns>Der ausgetauschte Wert.</returns>
    /// <exception cref="ArgumentException">Der Wert des Arguments {nameof(context)} {context} ist ungültig.</exception>
    private IExchange GetExchange(NotificationContext context)
    {
        // An unknown context throws here, outside the try block, so the ArgumentException reaches
        // the caller instead of changing the connection state.
        return context switch
        {
            NotificationContext.Crud => _connector.CrudExchange,
            NotificationContext.Info => _connector.InfosExchange,
            NotificationContext.Locks => _connector.LocksExchange,
            NotificationContext.UseCase => _connector.UseCaseExchange,
            NotificationContext.Reliable => _connector.ReliableExchange,
            _ => throw new ArgumentException($"The argument {nameof(context)} has an invalid value {context}")
        };
    }

    /// <summary>Gets the bus.</summary>
    /// <param name="context">The context.</param>
    /// <returns>Der bekommene Wert.</returns>
    /// <exception cref="ArgumentException">Der Wert des Arguments {nameof(context)} {context} ist ungültig.</exception>
    private IAdvancedBus GetBus(NotificationContext context)
    {
        // Only Reliable notifications use the separate ReliableBus; the other contexts share Bus.
        // The default arm is not reached from the publish methods, because GetExchange rejects the
        // same values first.
        return context switch
        {
            NotificationContext.Crud => _connector.Bus,
            NotificationContext.Info => _connector.Bus,
            NotificationContext.Locks => _connector.Bus,
            NotificationContext.UseCase => _connector.Bus,
            NotificationContext.Reliable => _connector.ReliableBus,
            _ => throw new ArgumentException($"The argument {nameof(context)} has an invalid value {context}")
        };
    }
}
