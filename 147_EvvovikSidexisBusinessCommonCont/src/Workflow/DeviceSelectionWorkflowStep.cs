/*
 * Gates the device selection step on the exposure client module. The step stays unavailable until
 * the module loader reports that module ready. After that, a freshly resolved context decides both
 * availability and the actual display. The loader event sets a flag that CanPerform reads, and
 * CanPerformChanged tells listeners to re-query once it flips.
 */
#region

using System;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Events;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class DeviceSelectionWorkflowStep: IWorkflowStep<DeviceSelectionPayload>
    {
        #region Fields
        /// <summary>
        /// A factory rather than an instance, so each CanPerform and Perform call gets the context
        /// as it is at that moment.
        /// </summary>
        private readonly Func<IDeviceSelectionWorkflowStepContext> _context;
        private readonly IModuleInitializationService _moduleLoader;
        private bool _moduleLoaded;
        private readonly ILogger _logger;
        #endregion

        #region Constructors
        public DeviceSelectionWorkflowStep(Func<IDeviceSelectionWorkflowStepContext> context, IModuleInitializationService moduleLoader, ILoggerService loggerSvc, ILocker locker, IOwsEventAggregator eventAggregator)
        {
            _logger = loggerSvc.GetLogger(GetType());
            _context = context;
            _moduleLoader = moduleLoader;
            // Subscribed in the constructor so that a ready notification arriving after
            // construction can enable the step.
            _moduleLoader.ModuleInitializationReady += _moduleLoader_ModuleInitializationReady;
        }        

        private void _moduleLoader_ModuleInitializationReady(object sender, InitializationReadyEventArgs args)
        {
            // Ready notifications for any other module name are ignored, and only this exact name
            // sets the flag.
            if (args.ModuleName == "Evvovik.Exposure.Client")
            {
                _logger.Debug("Received exposure module loaded event.");
                _moduleLoaded = true;
                RaiseCanPerformChanged();
            }
        }

        #endregion

        #region Properties
        #endregion

        #region Events
        public event Action<object, EventArgs> CanPerformChanged;
        #endregion

        #region Protecteds
        protected void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Publics
        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            // The parameterless overloads pass a null payload, so the context decides what a null
            // payload means.
            return CanPerform(null);
        }

        public void Perform(DeviceSelectionPayload payload)
        {
            var context = _context();
            context.ShowDeviceSelection(payload);
        }

        public void Perform()
        {
            Perform(null);
        }

        public bool CanPerform(DeviceSelectionPayload payload)
        {
            // Returns before the factory is invoked, so no context is resolved while the module is
            // not ready.
            if (_moduleLoaded == false)
            {
                return false;
            }
            var context = _context();
            return context.CanShowDeviceSelection(payload);
        }

        public void OnTerminated()
        {
        }
        #endregion
    }
}
