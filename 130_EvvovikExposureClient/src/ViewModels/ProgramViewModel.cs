/*
 * Hosts an embedded device or program view for one selected order and device, and decides when the
 * user may leave it through BackCommand. The constructor stores the arguments, picks a can-go-back
 * rule by device type, and attaches to device, indication and order-state events. Init must then
 * build and register the layoutable view and set the direct-dental flag. GoBack and Dispose both
 * go through CleanupDDIfNecessary, which may release the order. Dispose then detaches the event
 * handlers and unregisters the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
#region Using Directives

using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Types;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Shell.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.SidexisXGStub.RenbeDex;
#endregion

namespace Evvovik.Exposure.Client.ViewModels
{
    public sealed partial class ProgramViewModel : NotifyPropertyChangedBase, IDisposable
    {
        #region private/internal Fields 
        private readonly ILayoutManager _layoutManager;
        private readonly ILogger _logger;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly RenbeDexPluginHandling _pluginHandling;
        private readonly Action _deregisterFromEvents;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IOrderManager _orderManager;
        /// <summary>
        /// Receives the selected order cast to IScheduledOrderSource, so it gets null when the
        /// order does not implement that interface.
        /// </summary>
        private readonly Action<IScheduledOrderSource> _goBackCallback;
        /// <summary>
        /// Chosen once in the constructor from the device type and re-evaluated on every CanGoBack
        /// call.
        /// </summary>
        private readonly Func<bool> _canGoBackCallbackBasedOnDevice;

        /// <summary>
        /// Assigned only in Init, so it stays null until Init runs.
        /// </summary>
        private LayoutableView _programView;
        /// <summary>
        /// Set only after the asynchronous subscription in RegisterAtEvents completes;
        /// CleanupDDIfNecessary uses it to unsubscribe.
        /// </summary>
        private IOwsSubscriptionToken _orderStateChangedEventSubscription;
        /// <summary>
        /// False until Init sets it, so order cleanup is skipped before then.
        /// </summary>
        private bool _isDirectDentalBased;
        #endregion

        #region Construction and Destruction

        public ProgramViewModel(ILayoutManager layoutManager, ILoggerService loggerService, IUIDispatcherContext dispatcherContext, RenbeDexPluginHandling pluginHandling, ProgramViewModelCtorArgs args, IOwsEventAggregator eventAggregator, IPatientRegistrationManager patientRegistrationManager, IOrderManager orderManager)
        {
            _layoutManager = layoutManager;
            _logger = loggerService.GetLogger(GetType());
            _dispatcherContext = dispatcherContext;
            _pluginHandling = pluginHandling;
            _eventAggregator = eventAggregator;

            EmbeddedView = args.EmbeddedView;
            SelectedOrderViewModel = args.SelectedOrder;
            // Wraps the single selected order in a one-element array for consumers that expect a
            // collection.
            SelectedOrders = new IAcceptedOrderSource[] {SelectedOrderViewModel};
            SelectedDevice = args.SelectedDevice;
           
            _goBackCallback = args.Goback;
            // The predicate is built before BackCommand, so the command never calls a null
            // delegate through CanGoBack.
            _canGoBackCallbackBasedOnDevice = CreateCanGoBackCallbackBasedOnDeviceType(args.SelectedDevice);
            BackCommand = new OwsUICommand(GoBack, CanGoBack);

            // RegisterAtEvents is async void and returns at its first await, so the order-state
            // token may still be unset when the constructor finishes.
            RegisterAtEvents(args.SelectedDevice, patientRegistrationManager.RegisteredPatient);
           
            // The returned closure captures this same device, so Dispose detaches from the device
            // passed here.
            _deregisterFromEvents = DeregisterFromEvents(args.SelectedDevice);
            _orderManager = orderManager;
        }

        #endregion

        #region Properties
        public FrameworkElement EmbeddedView { get; }
        
        public IAcceptedOrderSource SelectedOrderViewModel { get; }
       
        public IReadOnlyCollection<object> SelectedOrders { get; private set; }
        
        public IDeviceModel SelectedDevice { get; }
        
        public IOwsUICommand BackCommand { get; }

        #endregion

        #region ICleanup        

        /// <summary>
        /// The steps run in order: order cleanup, handler removal, view unregistration. If one
        /// throws, the later steps are skipped and the exception is only logged as a warning.
        /// </summary>
        public void Dispose()
        {
            try
            {
                CleanupDDIfNecessary();
                _deregisterFromEvents();
                _layoutManager.UnregisterView(_programView);
            }
            catch(Exception e)
            {
                _logger.Warn("Dispose() failed. Maybe it was called twice.", e);
            }
        }
        #endregion

        #region Methods

        public void Init(IHelpManager helpManager, bool useWholeSpaceForEmbeddedeView, bool isDirectDentalBased)
        {
            // The same flag chooses both the view instance and the type name passed with it, so
            // the two always match. The context categories are combined as flags.
            _programView = 
                                    new LayoutableView(
                                                       useWholeSpaceForEmbeddedeView
                                                               ? (object) new Views.DeviceView(this)
                                                               : new Views.ProgramView(this),
                                                       ContextCategory.PatientDocumentation |
                                                       ContextCategory.Imaging |
                                                       ContextCategory.PanoImaging |
                                                       ContextCategory.AnalysisCephalometrics |
                                                       ContextCategory.Implantology |
                                                       ContextCategory.AnalysisEndoscopic |
                                                       ContextCategory.Treatment |
                                                       ContextCategory.SchemasImages |
                                                       ContextCategory.PrecisionImaging |
                                                       ContextCategory.AnalysisIntraoral |
                                                       ContextCategory.Various,
                                                       helpManager,
                                                       useWholeSpaceForEmbeddedeView
                                                               ? typeof(Views.DeviceView).FullName
                                                               : typeof(Views.ProgramView).FullName);

            // Attaches context help using the shared help file name, the resource title and the
            // online help URL.
            _programView.RegisterContextHelp(
                                             Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                                             Resources.Properties.Resources.HelpTitle,
                                             "",
                                             Sidexis.Business.Common.Contracts.Help.Help.OnlineHelpUrl);

            // The view is registered only after its help has been attached.
            _layoutManager.RegisterView(_programView);

            _isDirectDentalBased = isDirectDentalBased;
        }

        public bool CanGoBack()
        {
            return _canGoBackCallbackBasedOnDevice();
        }

        /// <summary>
        /// Cleanup runs before the callback, so an accepted or scheduled order is released before
        /// navigation leaves this view.
        /// </summary>
        public void GoBack()
        {
            CleanupDDIfNecessary();

            _goBackCallback(SelectedOrderViewModel as IScheduledOrderSource);
        }

        /// <summary>
        /// Does nothing unless direct-dental based. Otherwise it stops listening for order-state
        /// changes and then releases the order unless it is InProgress or Completed. For example, a
        /// Scheduled order is released, while an InProgress one is kept.
        /// </summary>
        private void CleanupDDIfNecessary()
        {
            if (!_isDirectDentalBased)
            {
                return;
            }

            _eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(_orderStateChangedEventSubscription);

            if (SelectedOrderViewModel.OrderModel.State == OrderState.InProgress)
            {
                _logger.Info("[CleanupDDIfNecessary] Order is InProgress => Don't perform order release.");
            }
            else if (SelectedOrderViewModel.OrderModel.State == OrderState.Completed)
            {
                _logger.Info("[CleanupDDIfNecessary] Order is Completed => Don't perform order release.");
            }
            else
            {
                _logger.Info("[CleanupDDIfNecessary] Order is Accepted or Scheduled => Perform order release.");
                SelectedOrderViewModel.ReleaseOrder();
            }
        }

        /// <summary>
        /// Devices that have their own view use a state check. All other devices depend on the
        /// plugin handling and on the embedded view's indication data.
        /// </summary>
        private Func<bool> CreateCanGoBackCallbackBasedOnDeviceType(IDeviceModel device)
        {
            if (device is IDeviceModelWithView)
            {
                // Going back is allowed in every device state except Acquiring.
                return () => device.CurrentState.State != DeviceState.Acquiring;
            }
            
            // Returns false while a DD plugin GUID is set or when the embedded view's DataContext
            // is not an IndicationViewModel. Otherwise it returns IsDataLoaded. Both values are
            // read fresh on each call.
            return () =>
                {
                    Guid? currentDDPluginGuid = _pluginHandling.CurrentDDPluginGuid;
                    IndicationViewModel indicationViewModel = (EmbeddedView?.DataContext as IndicationViewModel);

                    if (currentDDPluginGuid != null || 
                        indicationViewModel == null)
                    {
                        return false;
                    }

                    return indicationViewModel.IsDataLoaded;
                };
        }

        /// <summary>
        /// Any device property change can affect the Acquiring check, so the command state is
        /// refreshed without filtering.
        /// </summary>
        private void HandleDevicePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            UpdateBackCommandState();
        }

        /// <summary>
        /// Only IsDataLoaded feeds the can-go-back rule, so every other property change is ignored.
        /// </summary>
        private void HandleIndicationPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName != nameof(IndicationViewModel.IsDataLoaded))
            {
                return;
            }

            UpdateBackCommandState();
        }
        
        /// <summary>
        /// Attaches both property handlers synchronously, then awaits the order-state subscription.
        /// </summary>
        private async void RegisterAtEvents(IDeviceModel device, IPatientModel patient)
        {
            device.PropertyChanged += HandleDevicePropertyChanged;

            IndicationViewModel indicationViewModel = (EmbeddedView?.DataContext as IndicationViewModel);
            if (indicationViewModel != null)
            {
                indicationViewModel.PropertyChanged += HandleIndicationPropertyChanged;
            }

            // The subscription is keyed to the registered patient's Guid, and the handler runs on
            // the publisher's thread. Because of ConfigureAwait(false), the token assignment may
            // happen off the UI thread.
            _orderStateChangedEventSubscription = await _eventAggregator
                                                 .GetEvent<OrderStateChangedEvent>()
                                                 .SubscribeAsync(x => OrderStateHandler(x), OwsThreadOption.PublisherThread, true, patient.Guid, default).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a closure instead of detaching immediately. It looks up the IndicationViewModel
        /// again from the embedded view's current DataContext when it runs, not the instance used
        /// at registration.
        /// </summary>
        private Action DeregisterFromEvents(IDeviceModel device)
        {
            return () =>
            {
                device.PropertyChanged -= HandleDevicePropertyChanged;

                IndicationViewModel indicationViewModel = (EmbeddedView?.DataContext as IndicationViewModel);

                if (indicationViewModel != null)
                {
                    indicationViewModel.PropertyChanged -= HandleIndicationPropertyChanged;
                }
            };
        }

        #endregion
    }
}
