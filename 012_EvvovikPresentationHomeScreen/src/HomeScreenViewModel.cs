/*
 * Keeps the home screen's observable lists of open orders and switched-on reminders up to date for
 * binding. Orders are rebuilt from the order manager when the model is set, when an order state
 * event arrives, or on an explicit phase-change call, and a delete event removes just the one
 * matching entry. Reminders are rebuilt from the global reminder configuration whenever a reminder
 * update notification arrives. A five-second dispatcher timer refreshes each order's delta time.
 * Dispose stops the timer and releases both subscriptions taken in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    public class HomeScreenViewModel : ViewModelBase, IHomeScreenViewModel
    {
        private readonly ILoggerService _loggerService;
        private readonly IOrderManager _orderManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IDeviceManager _deviceManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IReminderConfigurationModel _reminderConfigurationModel;
        private readonly INotificationReceiver _notificationReceiver;
        private readonly INotificationSender _notificationSender;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IDialogService _dialogService;
        private readonly Func<IOrderProcessor> _orderProcessor;
        /// <summary>
        /// Passed on to every ReminderModel built in RefreshReminderList.
        /// </summary>
        private readonly CloseApplicationWorkflow _closeApplicationWorkflow;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IWorkflowPhaseIndicator _workflowPhaseIndicator;

        private IHomeScreen _model;
        private bool _isOrderListExpanded;
        private bool _disposed;
        private IOrderViewModel _selectedOrder;
        private DispatcherTimer _timer;
        private IDisposable _reminderUpdateSubscriptionToken;

        /// <summary>
        /// The event subscription and the notification registration made here stay live until
        /// Dispose(true) releases them.
        /// </summary>
        public HomeScreenViewModel(ILoggerService loggerService, IOwsEventAggregator eventAggregator, IOrderManager orderManager, IDeviceManager deviceManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, INotificationReceiver notificationReceiver, INotificationSender notificationSender, IReminderConfigurationModel reminderConfigurationModel, IOwsCategorizedConfiguration owsConfiguration, IDialogService dialogService, CloseApplicationWorkflow closeApplicationWorkflow, IConfirmMessageController confirmMessageController, Func<IOrderProcessor> orderProcessor, IWorkflowPhaseIndicator workflowPhaseIndicator)
        {
            _loggerService = loggerService;
            _orderManager = orderManager;
            _deviceManager = deviceManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _notificationReceiver = notificationReceiver;
            _notificationSender = notificationSender;
            _eventAggregator = eventAggregator;
            _reminderConfigurationModel = reminderConfigurationModel;
            _owsConfiguration = owsConfiguration;
            _dialogService = dialogService;
            _closeApplicationWorkflow = closeApplicationWorkflow;
            _confirmMessageController = confirmMessageController;
            _orderProcessor = orderProcessor;
            _workflowPhaseIndicator = workflowPhaseIndicator;

            _eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(RefreshOpenOrders, OwsThreadOption.UIThread, true);

            _reminderUpdateSubscriptionToken = _notificationReceiver.RegisterFor<ReminderUpdatedNotification>(OnReminderUpdated);
            ReminderList = new System.Collections.ObjectModel.ObservableCollection<IReminderViewModel>();

            OpenOrders = new System.Collections.ObjectModel.ObservableCollection<IOrderViewModel>();
            IsOrderListExpanded = false;

            // DispatcherTimer ticks on the dispatcher thread that created it, so the tick handler
            // can touch OpenOrders directly.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _timer.Tick += RefreshOrderDeltaTime;
            _timer.Start();
        }

        /// <summary>
        /// The finalizer passes false, so it only sets the disposed flag and calls the base class;
        /// the timer and subscriptions are released only by an explicit Dispose.
        /// </summary>
        ~HomeScreenViewModel() => Dispose(false);

        public bool IsOrderListExpanded
        {
            get { return _isOrderListExpanded; }
            set
            {
                CompareSetRaiseProperty(ref _isOrderListExpanded, value, () => IsOrderListExpanded);
            }
        }

        public IOrderViewModel SelectedOrder
        {
            get { return _selectedOrder; }
            // Setting any value, even the current one, expands the order list before the change
            // notification is raised.
            set
            {
                IsOrderListExpanded = true;
                CompareSetRaiseProperty(ref _selectedOrder, value, () => SelectedOrder);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IOrderViewModel> OpenOrders { get; }
        public System.Collections.ObjectModel.ObservableCollection<IReminderViewModel> ReminderList { get; }
        public ICollectionView ReminderListView => CollectionViewSource.GetDefaultView(ReminderList);

        public IHomeScreen Model
        {
            get { return _model; }
            set
            {
                // Re-assigning the same instance does not trigger a reload of orders and
                // reminders.
                if (ReferenceEquals(_model, value))
                {
                    return;
                }

                _model = value;
                // The orders reload still depends on the active workflow phase, while the
                // reminders reload below always runs.
                RefreshOpenOrders();
                RefreshReminderList();
            }
        }

        /// <summary>
        /// Looks the order up by Guid and, if it is missing, refreshes once and retries; if it is
        /// still missing, SelectedOrder becomes null. SingleOrDefault throws if two entries share
        /// the Guid.
        /// </summary>
        public void SelectOrder(Guid guid)
        {
            IOrderViewModel desiredOrder = OpenOrders.SingleOrDefault(orderViewModel => orderViewModel.OrderModel.Guid == guid);

            if (desiredOrder == null)
            {
                RefreshOpenOrders();
                desiredOrder = OpenOrders.SingleOrDefault(orderViewModel => orderViewModel.OrderModel.Guid == guid);
            }

            SelectedOrder = desiredOrder;
        }

        /// <summary>
        /// Skips the home-phase check in RefreshOpenOrders, so the list is rebuilt whatever the
        /// active phase is.
        /// </summary>
        public void RefreshOpenOrdersOnPhaseChanged()
        {
            DoRefreshOpenOrders();
        }

        protected override void Dispose(bool isDisposing)
        {
            // Makes repeated Dispose calls harmless, including a later finalizer run.
            if (_disposed) return;
            _disposed = true;

            if (isDisposing)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Tick -= RefreshOrderDeltaTime;
                    _timer = null;
                }
                // Releases the registration token returned by RegisterFor in the constructor.
                _reminderUpdateSubscriptionToken.Dispose();
                _eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(RefreshOpenOrders);
            }

            base.Dispose(isDisposing);
        }

        private void OnReminderUpdated(ReminderUpdatedNotification notification)
        {
            // Invoke runs the refresh synchronously on the application's UI dispatcher, where
            // ReminderList and its view are modified.
            Application.Current.Dispatcher.Invoke(RefreshReminderList);
        }

        private void RefreshOrderDeltaTime(object sender, EventArgs eventArgs)
        {
            // Stopping and restarting around the loop restarts the five-second interval, so the
            // next tick comes five seconds after this refresh finishes.
            _timer.Stop();

            foreach (IOrderViewModel orderViewModel in OpenOrders)
            {
                orderViewModel.RefreshDeltaTime();
            }
            _timer.Start();
        }

        /// <summary>
        /// Handler for OrderStateChangedEvent, and also called with no argument by Model and
        /// SelectOrder. Outside HOME_PHASE, the event is dropped, including delete events.
        /// </summary>
        private void RefreshOpenOrders(OrderEventData order = null)
        {
            // The order of objects on the open orders pane may only be updated when the calling program state
            // is PreSurgery!
            var phase = _workflowPhaseIndicator.GetActiveWorkflowPhase();
            if (phase != MainWorkflowPhases.HOME_PHASE)
            {
                return;
            }

            DoRefreshOpenOrders(order);
        }

        private void DoRefreshOpenOrders(OrderEventData order = null)
        {
            // A delete removes only the matching entry without asking the order manager. Deleting
            // an order that is not listed does nothing.
            if (order != null && order.OrderNotificationAction == OrderEventAction.Delete)
            {
                IOrderViewModel obsoleteOrder = OpenOrders.FirstOrDefault(orderViewModel => orderViewModel.OrderModel.Guid == order.OrderGuid);
                if (obsoleteOrder != null)
                {
                    OpenOrders.Remove(obsoleteOrder);
                }
                return;
            }

            // Select is lazy, so the view models are built during AddRange, after Clear has
            // emptied the list.
            var viewModels = _orderManager.GetOrdersForFrontend()
                             .Select(BuildOrderViewModel);

            // Every refresh replaces all existing order view models with new instances.
            OpenOrders.Clear();
            OpenOrders.AddRange(viewModels);
        }

        private OrderViewModel BuildOrderViewModel(IOrderModel orderModel)
        {
            return new OrderViewModel(orderModel, _deviceManager, _orderManager, _mediaDescriptorNameResolver, _eventAggregator, _confirmMessageController, _orderProcessor);
        }

        private void RefreshReminderList()
        {
            // Only reminders switched on in the configuration are kept. Each becomes a
            // ReminderModel and then a ReminderViewModel.
            var reminderViewModels =
                _owsConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>()
                                 .ReminderCollection.Where(reminder => reminder.IsReminderTurnedOn)
                                 .Select(reminder => new ReminderModel(reminder, _reminderConfigurationModel, _dialogService, _closeApplicationWorkflow, _eventAggregator)).ToList()
                                 .Select(reminderModel => new ReminderViewModel(reminderModel, _loggerService, _notificationSender))
                                 .ToList();
            // List.Sort uses the default comparer of the view model type and throws
            // InvalidOperationException if it has no comparison.
            reminderViewModels.Sort();
            ReminderList.Clear();
            ReminderList.AddRange(reminderViewModels);
            // Refresh makes the default collection view re-apply any sorting or filtering set on
            // it.
            ReminderListView.Refresh();
        }
    }
}
