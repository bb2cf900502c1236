/*
 * Decides when the session gallery dock view is shown and refreshes its sessions whenever
 * visibility changes. The view is created on first access through the layout manager and bound to
 * the shared session gallery model. It is visible only while the workflow is enabled, a patient is
 * open, and the main workflow phase is one of four listed phases.
 */
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement
{
    public class SessionGalleryVisibilityController : DockableViewVisibiltyControllerBase, ISessionGalleryVisibilityController
    {
        /// <summary>
        /// Created on first read of LayoutableView and reused after that.
        /// </summary>
        private LayoutableView _sessionGalleryView;
        private readonly ISessionGalleryModel _sessionGalleryModel;
        private readonly IPatientManager _patientManager;
        private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;
        private IWorkflowManager _workflowManager;

        public SessionGalleryVisibilityController
        (
            ISessionGalleryModel sessionGalleryModel,
            IOwsEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            IPatientManager patientManager,
            IMainWorkflowPhaseModel mainWorkflowPhaseModel,
            IWorkflowManager workflowManager
        ) : base(
                    eventAggregator,
                    layoutManager)
        {
            _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
            _sessionGalleryModel = sessionGalleryModel;
            _patientManager = patientManager;
            _workflowManager = workflowManager;
        }

        protected override LayoutableView LayoutableView => _sessionGalleryView ??= LayoutManager.CreateLayoutableView<ISessionGallery, ISessionGalleryViewModel, ISessionGalleryModel>(LayoutContexts.SessionGallery, _sessionGalleryModel);


        protected override bool IsVisible(LayoutableView layoutableView)
        {
            var isValidWorkflowStep = false;
            // A disabled workflow hides the gallery whatever the phase or patient.
            if (_workflowManager.IsWorkflowEnabled == false)
            {
                return false;
            }

            // With no phase model, isValidWorkflowStep stays false, so the gallery stays hidden.
            if (_mainWorkflowPhaseModel != null)
            {
                // Examination, output, plan-and-treat and patients phases qualify; any other phase
                // hides the gallery.
                isValidWorkflowStep = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.EXAMINATION_PHASE ||
                                      _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.OUTPUT_PHASE ||
                                      _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.PLAN_AND_TREAT_PHASE ||
                                      _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.PATIENTS_PHASE;
            }
            // Even in a valid phase the gallery stays hidden until a patient is open.
            return _patientManager.CurrentPatientModel != null && isValidWorkflowStep;
        }

        protected override void VisibilityChanged(bool isVisible)
        {
            base.VisibilityChanged(isVisible);

            // Runs on both show and hide, so Sessions matches the current patient after every
            // change.
            _sessionGalleryModel.UpdateSessions();
        }

    }
}
