/*
 * Wraps one order model for display on the home screen. It exposes the media short name, the
 * order's age as ticks and as text, and whether any known device can process it, along with delete
 * and accept actions. A delete-pending flag keeps both actions from running while a delete is
 * underway or after it succeeded.
 */
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Utils;
using Evvovik.HomeScreen.Resources.Properties;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using System;

namespace Evvovik.Presentation.HomeScreen
{
    public class OrderViewModel : NotifyPropertyChangedBase, IOrderViewModel
    {
        readonly IDeviceManager _deviceManager;
        readonly IOrderManager _orderManager;
        readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        readonly IConfirmMessageController _confirmMessage;
        readonly Func<IOrderProcessor> _orderProcessor;
        /// <summary>
        /// This flag is set only by DeleteOrder and cleared again only when the delete fails. Once set, it
        /// blocks both a second delete and AcceptOrder.
        /// </summary>
        private bool _deletedPending;

        public OrderViewModel(IOrderModel orderModel
         , IDeviceManager deviceManager
         , IOrderManager orderManager
         , IMediaDescriptorNameResolver mediaDescriptorNameResolver
         , IOwsEventAggregator eventAggregator
         , IConfirmMessageController confirmMessage
         , Func<IOrderProcessor> orderProcessor)
        {
            OrderModel = orderModel;
            _deviceManager = deviceManager;
            _orderManager = orderManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _confirmMessage = confirmMessage;
            _orderProcessor = orderProcessor;
            // The command's enabled state comes from CanDelete, so it follows the delete-pending
            // flag.
            DeleteOrderCommand = new OwsUICommand(DeleteOrder, CanDelete);

            // A newly registered device may be able to handle this order, so the availability
            // property is re-raised on the UI thread and bindings re-query it.
            eventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(deviceModel =>
            {
                RaisePropertyChanged(nameof(CanBeProcessedByADevice));
            }, OwsThreadOption.UIThread);
        }

        private bool CanDelete()
        {
            return !_deletedPending;
        }

        private void DeleteOrder()
        {
            if (_deletedPending)
                return;
            // The flag is set and the command re-queried before the delete call. The button is
            // therefore disabled while TryDeleteOrder runs, and a repeated invocation returns
            // early.
            _deletedPending = true;
            DeleteOrderCommand.RaiseCanExecuteChanged();
            if (!_orderManager.TryDeleteOrder(OrderModel))
            {
                // On failure the command is re-enabled so the user can retry, and an order-state
                // error is shown.
                _deletedPending = false;
                DeleteOrderCommand.RaiseCanExecuteChanged();
                _confirmMessage.Show(new ConfirmMessage(Resources.OrderStateError));
            }
        }

        public IOrderModel OrderModel { get; }

        public IOwsUICommand DeleteOrderCommand { get; private set; }

        public string MediaTypeName =>
            _mediaDescriptorNameResolver.ShortName(OrderModel.OrderMediaType);

        /// <summary>
        /// True when at least one existing device model reports it can take this order; false when
        /// there are no devices.
        /// </summary>
        public bool CanBeProcessedByADevice => _deviceManager.ExistingDeviceModels.Any(deviceModel =>
            deviceModel.CheckAvailability(OrderModel));

        /// <summary>
        /// 現在と、オーダーの作成日時の差です。
        /// </summary>
        public long DeltaTimeTicks => (DateTime.Now - OrderModel.CreationTimeStamp).Ticks;

        /// <summary>
        /// DeltaTimeにユーザーが理解しやすい文字列を吐きます。
        /// </summary>
        public string DeltaTime => (DateTime.Now - OrderModel.CreationTimeStamp).TimeString();

        /// <summary>
        /// DeltaTime is recalculated from the clock on every read but raises no change on its own,
        /// so bound text advances only when this is called.
        /// </summary>
        public void RefreshDeltaTime()
        {
            RaisePropertyChanged(nameof(DeltaTime));
        }

        public void AcceptOrder()
        {
            if (_deletedPending)
                return;
            _orderProcessor().ProcessOrderSafe(OrderModel, true);
        }
    }
}
