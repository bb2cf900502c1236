namespace Evvovik.Exposure.Client.OrderSource
{
    using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
    using System;
    
    
    /// <summary>
    /// Implements a not yet handled order.
    /// </summary>
    internal class NewOrderSource : OrderSourceBase, IScheduledOrderSource
    {
        /// <summary>
        /// Gets the original order.
        /// </summary>
        public VelnoLin.Business.OrderManagement.Contracts.IOrderModel OriginalOrder
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is applicable to FMX exposures.
        /// </summary>
        public override bool IsCompatibleToFmx
        {
            get
            {
                // A new order can always be used for FMX exposures.
                return true;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="NewOrderSource"/> class.
        /// </summary>
        /// <param name="orderManager">The order manager.</param>
        public NewOrderSource(VelnoLin.Business.OrderManagement.Contracts.IOrderManager orderManager) : 
                base(orderManager)
        {
        }
        
        public override IScheduledOrderSource ReleaseOrder()
        {
            // Deletion goes through TryDeleteOrder, and the model is cleared afterwards so this
            // source no longer refers to the deleted order.
            this.OrderManager.TryDeleteOrder(this.OrderModel);
            this.OrderModel = null;
            // The same instance is returned, now back in the unaccepted stage with no model until
            // AcceptOrder runs again.
            return this;
        }
        
        public bool CanBeUsedWith(VelnoLin.Business.DeviceManagement.Contracts.IDeviceModel deviceModel)
        {
            // Every device is accepted for a new order.
            return true;
        }
        
        public IAcceptedOrderSource AcceptOrder(VelnoLin.Business.PatientManagement.Contracts.IPatientModel currentPatientModel, VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel descriptor)
        {
            // The order is created in server execution mode and stamped with this machine's name
            // and the patient's attending doctor before the first save, so the stored record
            // carries them from the start.
            this.OrderModel = this.OrderManager.CreateOrderModel(currentPatientModel, descriptor, VelnoLin.Tools.Order.OrderExecutionMode.Server);
            this.OrderModel.RequestingStation = System.Environment.MachineName;
            this.OrderModel.IndicatingDoctor = currentPatientModel.TryGetAttendingDoctor();
            this.OrderManager.SaveOrder(this.OrderModel);
            // The state is set only after SaveOrder, so the manager changes the state of an order
            // it has already stored; the accepted order starts out InProgress.
            this.OrderManager.SetOrderState(this.OrderModel, VelnoLin.Tools.Order.OrderState.InProgress);
            return this;
        }
    }
}
