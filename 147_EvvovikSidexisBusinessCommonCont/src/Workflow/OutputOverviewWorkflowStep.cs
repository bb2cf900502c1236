/*
 * Enables the output overview step only after the extension modules report an initialization with
 * no errors. It shows the overview through a context resolved per call and hides it again when the
 * step is terminated. Initialization arrives through an aggregated event delivered on the UI
 * thread. That event sets the flag read by CanPerform and raises CanPerformChanged.
 */
#region

using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Events;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class OutputOverviewWorkflowStep : IWorkflowStep<Void>
    {
        #region Fields
        private readonly Func<IOutputOverviewWorkflowStepContext> _context;
        private readonly IModuleInitializationService _moduleLoader;
        private readonly ILogger _logger;

        private readonly IOwsEventAggregator _eventAggregator;
        private bool _modulesLoaded;
        /// <summary>
        /// Holds the token returned by Subscribe, kept in a field for the lifetime of the step.
        /// </summary>
        private IOwsSubscriptionToken _subscriptionToken;
        #endregion

        #region Constructors
        public OutputOverviewWorkflowStep(Func<IOutputOverviewWorkflowStepContext> context, IModuleInitializationService moduleLoader, ILoggerService loggerSvc, IOwsEventAggregator eventAggregator)        
        {
            _context = context;
            _moduleLoader = moduleLoader;
            _logger = loggerSvc.GetLogger(GetType());
            _eventAggregator = eventAggregator;
            // Subscribes with the UI thread option, so the handler and the CanPerformChanged it
            // raises run on the UI thread.
            _subscriptionToken = _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(OnExtensionModulesInitialized, OwsThreadOption.UIThread);
        }

        private void OnExtensionModulesInitialized(ModulesInitializedEventArgs args)
        {
            _logger.Debug("OnExtensionModulesInitialized");
            // Any error in the args leaves the step disabled, but a later notification with zero
            // errors can still enable it.
            if (args.Errors.Count == 0)
            {
                _modulesLoaded = true;
                RaiseCanPerformChanged();
            }
        }
        #endregion

        #region Protecteds
        protected void RaiseCanPerformChanged()
        {
            _logger.Debug("RaiseCanPerformChanged");
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Interface Implementations: IWorkflowStep<Void>
        public event Action<object, EventArgs> CanPerformChanged;
        #endregion

        #region Interface Implementations
        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            if (_modulesLoaded == false)
            {
                return false;
            }
            return _context().CanShowOutputOverview;
        }

        public void Perform(Void input)
        {
            Perform();
        }

        public void OnTerminated()
        {
            // The counterpart of Perform: termination hides what ShowOutputOverview displayed.
            _context().HideOutputOverview();
        }
        #endregion

        public void Perform()
        {
            _context().ShowOutputOverview();
        }

        public bool CanPerform(Void input)
        {
            return CanPerform();
        }
    }
}
