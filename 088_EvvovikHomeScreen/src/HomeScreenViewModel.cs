/*
 * Drives a home screen that shows open orders and the reminders that are switched on. The
 * constructor subscribes to reminder updates and workspace changes, and starts a five-second
 * dispatcher timer that refreshes each order's delta time. On each workspace change, order-state
 * and user-idle subscriptions are added while the active workflow phase is the home phase and
 * dropped otherwise. Order lists are only rebuilt in that phase. Setting the model rebuilds both
 * lists, and disposal stops the timer and removes the reminder, order-state and idle
 * subscriptions.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Windows.Threading;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.HomeScreen.Reminder;
using Evvovik.HomeScreen.Resources;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

#endregion

namespace Evvovik.HomeScreen
{
    /// <summary>
    /// View model behind the home screen, holding two bound collections and the subscriptions that
    /// keep them current.
    /// </summary>
    public class HomeScreenViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Readonly so bindings keep one instance; its contents are cleared and refilled, or have
        /// single items removed.
        /// </summary>
        private readonly ObservableCollection<OrderViewModel> _openOrders = new();
        private readonly ObservableCollection<ReminderViewModel> _reminderList = new();

        private readonly ILoggerService _loggerService;
        private readonly IOrderManager _orderManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IDeviceManager _deviceManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly ReminderConfigurationModel _reminderConfigurationModel;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Factory handed unchanged to every OrderViewModel built here.
        /// </summary>
        private readonly Func<IOrderProcessor> _orderProcessor;
        private readonly CloseApplicationWorkflow _closeApplicationWorkflow;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IWorkflowPhaseIndicator _workflowPhaseIndicator;
        /// <summary>
        /// Only read back through Model; its setter uses it to skip reloads when the same value is
        /// assigned again.
        /// </summary>
        private HomeScreenModel _model;
        private bool _isOrderListExpanded;
        private bool _disposed;
        private OrderViewModel _selectedOrder;
        /// <summary>
        /// Set to null on disposal, after its Tick handler is detached.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Null means not subscribed; a non-null token blocks a second subscription and is what
        /// gets passed back to unsubscribe.
        /// </summary>
        private IOwsSubscriptionToken? _orderEventSubscription;
        private IOwsSubscriptionToken? _idleEventSubscription;

        #endregion

        #region Constructors and Destructors

        public HomeScreenViewModel(
            ILoggerService loggerService,
            IOwsEventAggregator eventAggregator,
            IOrderManager orderManager,
            IDeviceManager deviceManager,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            ReminderConfigurationModel reminderConfigurationModel,
            IOwsCategorizedConfiguration owsConfiguration,
            IDialogService dialogService,
            CloseApplicationWorkflow closeApplicationWorkflow,
            IConfirmMessageController confirmMessageController,
            Func<IOrderProcessor> orderProcessor,
            IWorkflowPhaseIndicator workflowPhaseIndicator)
        {
            _loggerService = loggerService;
            _orderManager = orderManager;
            _deviceManager = deviceManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _eventAggregator = eventAggregator;
            _reminderConfigurationModel = reminderConfigurationModel;
            _owsConfiguration = owsConfiguration;
            _dialogService = dialogService;
            _closeApplicationWorkflow = closeApplicationWorkflow;
            _confirmMessageController = confirmMessageController;
            _orderProcessor = orderProcessor;
            _workflowPhaseIndicator = workflowPhaseIndicator;

            // The reminder subscription lasts until disposal, while workspace changes decide
            // whether order and idle events are listened to.
            _eventAggregator.GetEvent<ReminderUpdatedEvent>().Subscribe(OnReminderUpdatedEventReceived);
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(OnViewActivated);

            IsOrderListExpanded = false;

            // Ticks every five seconds on the dispatcher thread, so the handler can touch the
            // bound collection directly.
            _timer = new DispatcherTimer
                     {
                         Interval = TimeSpan.FromSeconds(5)
                     };

            _timer.Tick += RefreshOrderDeltaTime;
            _timer.Start();
        }

        #endregion

        #region Public Properties

        public bool IsOrderListExpanded
        {
            get { return _isOrderListExpanded; }
            set
            {
                CompareSetRaiseProperty(ref _isOrderListExpanded, value, () => IsOrderListExpanded);
            }
        }

        public OrderViewModel SelectedOrder
        {
            get
            {
                return _selectedOrder;
            }
            set
            {
                // Any assignment, null included, expands the list before the new selection is
                // stored.
                IsOrderListExpanded = true;

                CompareSetRaiseProperty(ref _selectedOrder, value, () => SelectedOrder);
            }
        }

        public ObservableCollection<OrderViewModel> OpenOrders
        {
            get
            {
                return _openOrders;
            }
        }

        public ObservableCollection<ReminderViewModel> ReminderList => _reminderList;

        /// <summary>
        /// The default view for a given collection is shared, so every call returns the view that
        /// RefreshReminderList refreshes.
        /// </summary>
        public ICollectionView ReminderListView => CollectionViewSource.GetDefaultView(ReminderList); 

        public HomeScreenModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // Assigning the same model does nothing; any other value, null included, rebuilds
                // both lists.
                if (_model == value) return;
                _model = value;

                RefreshOpenOrders();
                RefreshReminderList();
            }
        }

        /// <summary>
        /// Looks the order up by Guid, reloads the list once if it is missing, then selects the
        /// result, which may be null. SingleOrDefault throws if two entries share the Guid.
        /// </summary>
        public void SelectOrder(Guid guid)
        {
            OrderViewModel orderViewModel =
                OpenOrders.SingleOrDefault(orderViewModel => orderViewModel.OrderModel.Guid == guid);
            if (orderViewModel == null)
            {
                // Outside the home phase this reload returns at once, so the retry searches the
                // same list.
                RefreshOpenOrders();
                orderViewModel = OpenOrders.SingleOrDefault(orderViewModel => orderViewModel.OrderModel.Guid == guid);
            }

            SelectedOrder = orderViewModel;
        }

        #endregion

        #region Protected methods

        protected override void Dispose(bool isDisposing)
        {
            // Repeated calls return here, so the timer and subscriptions are torn down only once.
            if (_disposed)
                return;

            _disposed = true;

            if (isDisposing)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Tick -= RefreshOrderDeltaTime;
                    _timer = null;
                }

                _eventAggregator.GetEvent<ReminderUpdatedEvent>().Unsubscribe(OnReminderUpdatedEventReceived);

                // Not awaited, so Dispose can finish before the order and idle unsubscriptions
                // complete.
                DeregisterFromNotificationsAndEventsAsync();
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Reacts to every workspace change; the argument is ignored and only the active workflow
        /// phase decides between subscribing and unsubscribing.
        /// </summary>
        protected virtual void OnViewActivated(LayoutableView? obj)
        {
            if (_workflowPhaseIndicator.GetActiveWorkflowPhase() == MainWorkflowPhases.HOME_PHASE)
            {
                RegisterForNotificationsAndEventsAsync();
                // Rebuilds the list on entry so changes made while unsubscribed show up.
                RefreshOpenOrders();
            }
            else
            {
                DeregisterFromNotificationsAndEventsAsync();
            }
        }

        #endregion

        #region Private methods

        private async void RegisterForNotificationsAndEventsAsync()
        {
            // Because of ConfigureAwait(false), the lines after each await may run off the
            // dispatcher thread; the tokens are stored there. A held token is kept, so a repeated
            // activation does not subscribe again.
            _orderEventSubscription ??= await _eventAggregator
                .GetEvent<OrderStateChangedEvent>()
                .SubscribeAsync(OnOrderEventReceived).ConfigureAwait(false);
            
            // Same guard as above: an idle token already held is kept and not replaced.
            _idleEventSubscription ??= await _eventAggregator
                .GetEvent<UserIdleStateChangedEvent>()
                .SubscribeAsync(OnUserIdleStateChangedEventReceived).ConfigureAwait(false);
        }

        /// <summary>
        /// Each token is cleared only after its unsubscribe completes, so a register call running
        /// during the await still sees it and does not subscribe again.
        /// </summary>
        private async void DeregisterFromNotificationsAndEventsAsync()
        {
            if (_orderEventSubscription is not null)
            {
                await _eventAggregator.GetEvent<OrderStateChangedEvent>().UnsubscribeAsync(_orderEventSubscription).ConfigureAwait(false);
                _orderEventSubscription = null;
            }

            if (_idleEventSubscription is not null)
            {
                await _eventAggregator.GetEvent<UserIdleStateChangedEvent>().UnsubscribeAsync(_idleEventSubscription).ConfigureAwait(false);
                _idleEventSubscription = null;
            }
        }

        /// <summary>
        /// Hands the event data to the refresh so deletions remove one entry and other actions
        /// reload the whole list.
        /// </summary>
        private void OnOrderEventReceived(OrderEventData orderEventData)
        {
            RefreshOpenOrders(orderEventData);
        }

        private void OnUserIdleStateChangedEventReceived(UserIdleStateChangedEventArgs args)
        {
            // Only a change to the active state reloads the orders; other idle states leave the
            // list as it is.
            if (args.NewDetectionState == UserIdleDetectionState.Active)
            {
                RefreshOpenOrders();
            }
        }

        /// <summary>
        /// The argument is not used; every update reloads the full reminder list from
        /// configuration.
        /// </summary>
        private void OnReminderUpdatedEventReceived(ReminderUpdatedArgs args)
        {
            RefreshReminderList();
        }

        private void RefreshOrderDeltaTime(object sender, EventArgs eventArgs)
        {
            // Stopping and restarting around the loop makes the next tick come a full five seconds
            // after the loop ends.
            _timer.Stop();

            foreach (OrderViewModel orderViewModel in OpenOrders)
            {
                orderViewModel.RefreshDeltaTime();
            }

            _timer.Start();
        }

        /// <summary>
        /// A null argument means a full reload; a non-null one is checked for a delete action.
        /// </summary>
        private void RefreshOpenOrders(OrderEventData order = null)
        {
            // Every path, deletions included, is skipped outside the home phase, so the list can
            // go stale until the next activation reloads it.
            if (_workflowPhaseIndicator.GetActiveWorkflowPhase() != MainWorkflowPhases.HOME_PHASE)
            {
                return;
            }

            // For example, a Delete event whose Guid is in the list removes just that entry; an
            // unknown Guid changes nothing. Any other action falls through to the full rebuild.
            if (order != null && order.OrderNotificationAction == OrderEventAction.Delete)
            {
                OrderViewModel toBeRemovedOrderViewModel = OpenOrders.FirstOrDefault(o => o.OrderModel.Guid == order.OrderGuid);
                if (toBeRemovedOrderViewModel != null)
                {
                    OpenOrders.Remove(toBeRemovedOrderViewModel);
                }

                return;
            }

            // A full rebuild replaces every OrderViewModel with a new instance built from the
            // order manager's frontend orders.
            OpenOrders.Clear();
            IEnumerable<OrderViewModel> orders = _orderManager
                .GetOrdersForFrontend()
                .Select(BuildOrderViewModel);
            OpenOrders.AddRange(orders);
        }

        /// <summary>
        /// Each order view model gets the shared services plus its own order model.
        /// </summary>
        private OrderViewModel BuildOrderViewModel(IOrderModel orderModel)
        {
            return new OrderViewModel(orderModel,
                _deviceManager,
                _orderManager,
                _mediaDescriptorNameResolver,
                _eventAggregator,
                _confirmMessageController,
                _orderProcessor,
                _loggerService);
        }

        private void RefreshReminderList()
        {
            // Keeps only reminders whose IsReminderTurnedOn is set, wraps each in a ReminderModel,
            // then wraps each model in a ReminderViewModel.
            var allReminders = _owsConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>().ReminderCollection
                .Where(reminder => reminder.IsReminderTurnedOn)
                .Select(reminder => new ReminderModel(reminder, _reminderConfigurationModel, _dialogService, _closeApplicationWorkflow, _eventAggregator))
                .ToList()
                .Select(reminderModel => new ReminderViewModel(reminderModel, _loggerService))
                .ToList();

            // Uses ReminderViewModel's default comparison; List.Sort throws
            // InvalidOperationException if that type cannot be compared.
            allReminders.Sort();

            // Clearing after building and sorting means a failure above leaves the old list shown.
            ReminderList.Clear();

            ReminderList.AddRange(allReminders);

            // Makes the shared default view re-read the refilled collection.
            ReminderListView.Refresh();
        }
        #endregion
    }
}
