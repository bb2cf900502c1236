/*
 * Carries one order event for the User notification context: an action, the order and patient ids,
 * and the time the object was built. The ids and the timestamp are fixed at construction, while
 * the action stays settable afterward.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Order
{
    [NotificationContextClass(NotificationContext.User)]
    public class OrderNotification : INotification
    {
        private OrderNotificationAction orderNotificationAction;
        private readonly Guid orderGuid;
        private readonly Guid patientGuid;
        private readonly DateTime? creationtimestamp;


        public OrderNotification(OrderNotificationAction orderNotificationAction, Guid orderGuid, Guid patientGuid)
        {
            OrderNotificationAction = orderNotificationAction;
            this.orderGuid = orderGuid;
            this.patientGuid = patientGuid;
            // DateTime.Now gives local time, and because it is set here the nullable timestamp is
            // never null for instances built by this constructor.
            this.creationtimestamp = DateTime.Now;
        }

        public OrderNotificationAction OrderNotificationAction { 
            get => this.orderNotificationAction;
            set => this.orderNotificationAction = value; }
        public Guid OrderGuid => this.orderGuid;
        public Guid PatientGuid => this.patientGuid;
        public int Version => 1;

        public DateTime? CreationTimeStamp => this.creationtimestamp;
    }
}
