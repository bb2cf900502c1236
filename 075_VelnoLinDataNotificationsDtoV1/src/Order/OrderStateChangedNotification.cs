/*
 * Describes an order moving from one state to another, for the User notification context. The
 * order id, patient id and local creation time are fixed in the constructor. Both states go
 * through their public setters and can still be changed afterward.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Order
{
    [NotificationContextClass(NotificationContext.User)]
    public class OrderStateChangedNotification : INotification
    {
        private readonly Guid orderGuid;
        private readonly Guid patientGuid;
        private readonly DateTime? creationTimeStamp;
        private OrderState newOrderState;
        /// <summary>
        /// Nullable, so a caller can pass null when there is no previous state to report.
        /// </summary>
        private OrderState? oldOrderState;


        public OrderStateChangedNotification(Guid orderGuid, Guid patientGuid, OrderState? oldState, OrderState newState)
        {
            this.orderGuid = orderGuid;
            this.patientGuid = patientGuid;
            this.creationTimeStamp = DateTime.Now;
            this.OldOrderState = oldState;
            this.NewOrderState = newState;
        }


        public Guid OrderGuid => this.orderGuid;
        public Guid PatientGuid => this.patientGuid;
        public int Version => 1;
        public DateTime? CreationTimeStamp => this.creationTimeStamp;

        public OrderState NewOrderState { 
            get => this.newOrderState;
            set => this.newOrderState = value; }
        public OrderState? OldOrderState { 
            get => this.oldOrderState;
            set => this.oldOrderState = value; }
    }
}
