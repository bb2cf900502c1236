/*
 * Wraps one order for the home screen, exposing its media short name, how long ago it was created,
 * whether any existing device can take it, and commands to delete or accept it. Deletion goes
 * through the order manager, and one pending flag gates both deletion and acceptance. A
 * device-registration event, delivered on the UI thread, makes bindings recheck device
 * availability.
 */
using System;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Utils;
using Evvovik.HomeScreen.Resources;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Device;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.HomeScreen
{
   public class OrderViewModel : NotifyPropertyChangedBase
   {
      private readonly IDeviceManager _deviceManager;
      private readonly IOrderManager _orderManager;
      private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
      private readonly IConfirmMessageController _confirmMessage;
      private readonly Func<IOrderProcessor> _orderProcessor;
      private readonly ILogger _logger;

      /// <summary>
      /// Set while the order is being deleted and cleared again when the deletion fails, so only a
      /// deleted order can neither be deleted again nor accepted.
      /// </summary>
      private bool _deletedPending;

      public OrderViewModel(IOrderModel orderModel, IDeviceManager deviceManager, IOrderManager orderManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, IOwsEventAggregator eventAggregator, IConfirmMessageController confirmMessage, Func<IOrderProcessor> orderProcessor, ILoggerService loggerService)
      {
         OrderModel = orderModel;
         _logger = loggerService.GetLogger(typeof(OrderViewModel));
         _deviceManager = deviceManager;
         _orderManager = orderManager;
         _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
         _confirmMessage = confirmMessage;
         _orderProcessor = orderProcessor;
         // The command's enabled state comes from CanDelete, so every change to the pending flag
         // needs RaiseCanExecuteChanged before the UI sees it.
         DeleteOrderCommand = new OwsUICommand(DeleteOrder, CanDelete);

         eventAggregator
         .GetEvent<DeviceRegisteredEvent>()
         .Subscribe(OnDeviceRegistered, VelnoLin.Tools.Extensions.Events.Contracts.OwsThreadOption.UIThread);
      }

      private bool CanDelete()
      {
         return !_deletedPending;
      }

      private void DeleteOrder()
      {
         // Also stops calls that arrive without first checking CanDelete, such as a second
         // invocation before the button updates.
         if (_deletedPending)
         {
            return;
         }

         try
         {
            // Set before the call so a second click during deletion is ignored and the button
            // disables at once; it stays set only if the order was deleted.
            _deletedPending = true;
            DeleteOrderCommand.RaiseCanExecuteChanged();
            // The flag now holds the manager's result: true keeps the command disabled, and false
            // re-enables it below.
            _deletedPending = _orderManager.TryDeleteOrder(OrderModel);
         }
         catch (Exception exception)
         {
            _logger.Error(exception);
            // On failure the user is told via a confirm message.
            _deletedPending = false;
            _confirmMessage.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.Properties.Resources.OrderDeleteError, null, false));
         }

         // Reached after a false result or an exception; a successful deletion keeps the command
         // disabled, so no second notification is raised.
         if (!_deletedPending)
         {
            DeleteOrderCommand.RaiseCanExecuteChanged();
         }
      }

      public IOrderModel OrderModel { get; }

      public IOwsUICommand DeleteOrderCommand { get; }

      public string MediaTypeName => _mediaDescriptorNameResolver.ShortName(OrderModel.OrderMediaType, null);

      public bool CanBeProcessedByADevice
      {
         get
         {
            // The context is disposed when the getter returns, so it spans the device enumeration;
            // with no existing devices, Any returns false.
            using var deviceManagerContext = new DeviceManagerContext(_deviceManager);
            return _deviceManager.ExistingDeviceModels.Any(deviceModel => deviceModel.CheckAvailability(OrderModel));
         }
      }

      /// <summary>
      /// Recomputed from the local clock on every read; for example, an order created 90 seconds
      /// ago gives 900,000,000 ticks, at ten million ticks per second.
      /// </summary>
      public long DeltaTimeTicks
      {
         get
         {
            var now = DateTime.Now;
            return now.Subtract(OrderModel.CreationTimeStamp).Ticks;
         }
      }

      public string DeltaTime
      {
         get
         {
            var now = DateTime.Now;
            return now.Subtract(OrderModel.CreationTimeStamp).TimeString();
         }
      }

      /// <summary>
      /// Only DeltaTime is notified here, so its bound text changes only when a caller invokes this
      /// method.
      /// </summary>
      public void RefreshDeltaTime()
      {
         RaisePropertyChanged(nameof(DeltaTime));
      }

      public void AcceptOrder()
      {
         if (!_deletedPending)
         {
            // The factory is invoked on each acceptance, so every call gets its processor afresh.
            _orderProcessor.Invoke().ProcessOrderSafe(OrderModel, true, null);
         }
      }

      private void OnDeviceRegistered(IDeviceModel deviceModel)
      {
         // The registered device is not used; bindings re-read the property, which checks every
         // existing device again.
         RaisePropertyChanged(nameof(CanBeProcessedByADevice));
      }
   }
}
