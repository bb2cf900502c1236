namespace Evvovik.Exposure.Client.OrderSource
{
    using VelnoLin.Tools.Types;
    using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
    
    
    /// <summary>
    /// Base class for order sources.
    /// </summary>
    internal abstract class OrderSourceBase : NotifyPropertyChangedBase, IAcceptedOrderSource, IOrderSource, IInProgressOrderSource, ICompletedOrderSource
    {
        /// <summary>
        /// Set once in the constructor; every stage change goes through this manager.
        /// </summary>
        private readonly VelnoLin.Business.OrderManagement.Contracts.IOrderManager orderManager;
        
        /// <summary>
        /// Null until an order is accepted, and null again after release.
        /// </summary>
        private VelnoLin.Business.OrderManagement.Contracts.IOrderModel model;
        
        /// <summary>
        /// Gets a value indicating whether this instance is applicable to FMX exposures.
        /// </summary>
        public abstract bool IsCompatibleToFmx
        {
            get;
        }
        
        /// <summary>
        /// Releases the order.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:IOrderSource" /> which can give access to next stage order handling.
        /// </returns>
        public abstract IScheduledOrderSource ReleaseOrder();
        
        protected VelnoLin.Business.OrderManagement.Contracts.IOrderManager OrderManager
        {
            get
            {
                return this.orderManager;
            }
        }
        
        /// <summary>
        /// Gets the order model.
        /// </summary>
        public VelnoLin.Business.OrderManagement.Contracts.IOrderModel OrderModel
        {
            get
            {
                return this.model;
            }
            protected set
            {
                this.model = value;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderSourceBase"/> class.
        /// </summary>
        /// <param name="orderManager">The order manager.</param>
        protected OrderSourceBase(VelnoLin.Business.OrderManagement.Contracts.IOrderManager orderManager)
        {
            this.orderManager = orderManager;
        }
        
        /// <summary>
        /// Only possible for a handled order. Starts the exposure and tep down xray level.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:IOrderSource" /> which can give access to next stage order handling.
        /// </returns>
        public IInProgressOrderSource StartExposure()
        {
            // Each stage method only changes the order state and returns this same instance under
            // the next stage's interface, so all stages share one object and one model.
            this.OrderManager.SetOrderState(this.OrderModel, VelnoLin.Tools.Order.OrderState.Started);
            return this;
        }
        
        /// <summary>
        /// Only possible for a handled order. Aborts the exposure.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:IOrderSource" /> which can give access to next stage order handling.
        /// </returns>
        public IAcceptedOrderSource AbortExposure()
        {
            // Aborting returns the order to InProgress, the state it had after acceptance, so the
            // exposure can be started again.
            this.OrderManager.SetOrderState(this.OrderModel, VelnoLin.Tools.Order.OrderState.InProgress);
            return this;
        }
        
        /// <summary>
        /// Only possible for a handled order. Stops exponsure and completes e.g. xray step up.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:IOrderSource" /> which can give access to next stage order handling.
        /// </returns>
        public ICompletedOrderSource FinishExposure()
        {
            // Completed is the final state reachable here; the shown stage methods never move a
            // completed order back.
            this.OrderManager.SetOrderState(this.OrderModel, VelnoLin.Tools.Order.OrderState.Completed);
            return this;
        }
    }
}
