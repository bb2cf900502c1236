using System;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    /// Order checks of the exposure's order sources that the order manager contract does not offer.
    /// </summary>
    internal static class OrderManagerExtensions
    {
        /// <summary>
        /// True while the order is still stored and not deleted, so a source may keep using it; false
        /// when it is gone.
        /// </summary>
        public static bool TryRefreshOrderInternal(this IOrderManager orderManager, IOrderModel orderModel)
        {
            if (orderManager == null) throw new ArgumentNullException(nameof(orderManager));
            if (orderModel == null)
            {
                return false;
            }

            try
            {
                return orderManager.GetOrderModel(orderModel.Guid) != null;
            }
            catch (OwsElementNotFoundException)
            {
                return false;
            }
        }
    }
}
