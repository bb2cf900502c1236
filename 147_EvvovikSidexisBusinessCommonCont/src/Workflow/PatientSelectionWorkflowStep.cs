#region

using System;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents the selection of a patient.
    /// </summary>
    public class PatientSelectionWorkflowStep : IWorkflowStep<Guid>
    {
        #region Fields
        private readonly Func<IPatientSelectionWorkflowStepContext> _context;
        private readonly IModuleInitializationService _moduleLoader;
        private IPatientRegistrationManager _patientRegistrationManager;
        private readonly ILogger _logger;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientSelectionWorkflowStep"/> class.
        /// </summary>
        /// <param name="context">The context of the command.</param>
        /// <param name="moduleLoader">Module loader.</param>
        /// <param name="patientRegistrationManager"></param>
        /// <param name="loggerService">An instance of the <see cref="ILoggerService"/> interface.</param>
        /// <param name="eventAggregator"></param>
        /// <param name="locker"></param>
        public PatientSelectionWorkflowStep(Func<IPatientSelectionWorkflowStepContext> context, IModuleInitializationService moduleLoader, IPatientRegistrationManager patientRegistrationManager, ILoggerService loggerService, IOwsEventAggregator eventAggregator, ILocker locker)
        {
            _context = context;
            _moduleLoader = moduleLoader;
            _patientRegistrationManager = patientRegistrationManager;
            _logger = loggerService.GetLogger(GetType());
            _moduleLoader.ModuleInitializationReady += _moduleLoader_ModuleLoaded;
            _patientModuleLoaded = false;
        }

        private void _moduleLoader_ModuleLoaded(object sender, InitializationReadyEventArgs args)
        {
            // The name must match exactly; PatientRegistrationWorkflowStep depends on the same
            // name through PatientModuleName.
            if (args.ModuleName == _patientModule)
            {
                _logger.Debug("Received patient module loaded event.");
                _patientModuleLoaded = true;
                RaiseCanPerformChanged();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The name of the patient module.
        /// </summary>
        /// <value>The patient module name.</value>
        public static string PatientModuleName
        {
            // Shared with PatientRegistrationWorkflowStep so that both steps react to the same
            // module event.
            get { return _patientModule; }
        }

        /// <summary>
        /// Gets the selected patient.
        /// </summary>
        /// <value>The selected patient.</value>
        public IPatientModel SelectedPatient
        {
            get
            {
                return _context().SelectedPatient;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Event. This will be raised when the command state could be changed.
        /// </summary>
        public event Action<object, EventArgs> CanPerformChanged;
        #endregion

        #region Protecteds
        /// <summary>
        /// Raises the can perform changed.
        /// </summary>
        protected void RaiseCanPerformChanged()
        {
            _logger.Debug("RaiseCanPerformChanged");
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Privates
        private bool _patientModuleLoaded;
        #endregion

        #region Filds
        private readonly static string _patientModule = "Evvovik.PatientManagement";
        #endregion

        #region Publics
        /// <summary>
        /// Checks if it is allowed to terminate this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// Checks if it is allowed to perform the workflow step with the current input.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanPerform()
        {
            // With no patient logged on, Guid.Empty is passed; the result depends only on whether
            // the module has loaded.
            return CanPerform(_patientRegistrationManager.RegisteredPatient?.Guid ?? Guid.Empty);
        }

        /// <summary>
        /// Performs the workflow step.
        /// </summary>
        public void Perform()
        {
            // With no patient logged on, Guid.Empty goes to the context, which must treat it as
            // having no preselected patient.
            Perform(_patientRegistrationManager.RegisteredPatient?.Guid??Guid.Empty);
        }

        /// <summary>
        /// Performs the workflow step with a specific input.
        /// </summary>
        /// <param name="input">The selected patient.</param>
        public void Perform(Guid input)
        {
            if (!_patientModuleLoaded)
            {
                return;
            }
            _context().Show(input);
        }

        /// <summary>
        /// Checks if it is allowed to perform the workflow step with the given input.
        /// </summary>
        /// <param name="input">The selected patient.</param>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanPerform(Guid input)
        {
            return _patientModuleLoaded;
        }

        /// <summary>
        /// Is called when this workflow step is terminated.
        /// </summary>
        public void OnTerminated()
        {
            // Termination informs the context that selection has closed.
            _context().OnClosed();
        }
        #endregion
    }
}
