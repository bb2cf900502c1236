using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// One open order in the home screen's waiting queue.
    /// </summary>
    public interface IOrderViewModel
    {
        /// <summary>
        /// The order shown.
        /// </summary>
        IOrderModel OrderModel { get; }

        /// <summary>
        /// The order's age in ticks; the waiting queue sorts by it.
        /// </summary>
        long DeltaTimeTicks { get; }

        /// <summary>
        /// True if a device of the site can take the order.
        /// </summary>
        bool CanBeProcessedByADevice { get; }

        /// <summary>
        /// Starts processing the order.
        /// </summary>
        void AcceptOrder();

        /// <summary>
        /// Tells the view that the order's age has changed.
        /// </summary>
        void RefreshDeltaTime();
    }
}
