using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Exposure.Client.ViewModels
{
    public sealed partial class ProgramViewModel
    {
        /// <summary>
        /// A state change of the shown order can change whether going back is allowed, so the back command is
        /// re-evaluated (on the UI thread); changes of other orders are ignored.
        /// </summary>
        private void OrderStateHandler(OrderEventData orderEventData)
        {
            if (orderEventData == null || SelectedOrderViewModel?.OrderModel == null || orderEventData.OrderGuid != SelectedOrderViewModel.OrderModel.Guid)
            {
                return;
            }

            _logger.Info($"[OrderStateHandler] Order {orderEventData.OrderGuid}: {orderEventData.OrderNotificationAction} {orderEventData.NewState}");

            UpdateBackCommandState();
        }

        private void UpdateBackCommandState()
        {
            _dispatcherContext.BeginInvoke(() => BackCommand.RaiseCanExecuteChanged());
        }
    }
}
