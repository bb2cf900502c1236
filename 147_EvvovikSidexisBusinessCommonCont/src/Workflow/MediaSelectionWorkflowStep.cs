/*
 * Makes the media selection step available only when two things hold: the media management module
 * has reported ready and a patient is registered. Otherwise the step shows the media selection
 * through a context resolved on each call. The loader event sets a flag and raises
 * CanPerformChanged so bound commands re-query. The overloads taking a Void input ignore it and
 * delegate to the parameterless ones.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class MediaSelectionWorkflowStep: IWorkflowStep<Void>
    {
        #region Fields
        private readonly Func<IMediaSelectionWorkflowStepContext> _context;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IModuleInitializationService _moduleLoader;
        #endregion

        #region Constructors
        public MediaSelectionWorkflowStep(Func<IMediaSelectionWorkflowStepContext> context, IPatientRegistrationManager patientRegistrationManager,IModuleInitializationService moduleLoader)
        {
            _patientRegistrationManager = patientRegistrationManager;
            _context = context;
            _moduleLoader = moduleLoader;
            _moduleLoader.ModuleInitializationReady += _moduleLoader_ModuleInitializationReady;
        }
        #endregion

        /// <summary>
        /// Reads through to the current context on every access, and nothing is cached here.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> SelectedMedia => _context().SelectedMedia;

        private void _moduleLoader_ModuleInitializationReady(object sender, InitializationReadyEventArgs args)
        {
            // Only the module named exactly "Business.MediaManagement" enables this step.
            if (args.ModuleName == "Business.MediaManagement")
            {
                _moduleLoaded = true;
                // Raised after the flag is set, so listeners that re-query CanPerform get true if
                // a patient is already registered.
                RaiseCanPerformChanged();
            }
        }

        #region Protecteds
        protected void RaiseCanPerformChanged()
        {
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
            // Both conditions must hold: before the module is ready the result is false even when
            // a patient is registered.
            if (!_moduleLoaded)
            {
                return false;
            }
            return _patientRegistrationManager.RegisteredPatient != null;
        }

        public void Perform(Void input)
        {
            Perform();
        }

        public void OnTerminated()
        {
        }
        #endregion

        public void Perform()
        {
            _context().ShowMediaSelection();
        }

        public bool CanPerform(Void input)
        {
            return CanPerform();
        }

        #region Fields
        /// <summary>
        /// Stays false until the matching ready notification, and nothing shown resets it.
        /// </summary>
        private bool _moduleLoaded;
        #endregion
    }
}
