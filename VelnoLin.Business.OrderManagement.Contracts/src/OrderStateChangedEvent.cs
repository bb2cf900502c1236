using System;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// What happened to an order.
    /// </summary>
    public enum OrderEventAction
    {
        /// <summary>The order's state changed; it is still there.</summary>
        StateChanged,

        /// <summary>The order was deleted.</summary>
        Delete
    }

    /// <summary>
    /// Which order an order event is about and what happened to it.
    /// </summary>
    public class OrderEventData
    {
        public OrderEventData(Guid orderGuid, OrderEventAction orderNotificationAction)
        {
            OrderGuid = orderGuid;
            OrderNotificationAction = orderNotificationAction;
        }

        public OrderEventData(Guid orderGuid, OrderEventAction orderNotificationAction, OrderState newState)
            : this(orderGuid, orderNotificationAction)
        {
            NewState = newState;
        }

        public Guid OrderGuid { get; }

        public OrderEventAction OrderNotificationAction { get; }

        /// <summary>
        /// The state the order changed to; not set (0) when the publisher did not give one.
        /// </summary>
        public OrderState NewState { get; }
    }

    /// <summary>
    /// Published when an order's state changes or an order is deleted.
    /// </summary>
    public class OrderStateChangedEvent : OwsCompositePresentationEvent<OrderEventData>
    {
    }
}
