/*
 * Decides when the session gallery dockable view should be visible, and creates that view only
 * when it is first needed. On the first read of LayoutableView, the injected factory builds the
 * view model and the view is wrapped for the layout system. Visibility requires a registered
 * patient, enabled workflows and one of four main workflow phases. Visibility changes are passed
 * on to the view model after the base class has handled them.
 */
using System;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using GalleryContextCategory = VelnoLin.Tools.Context.ContextCategory;
using Evvovik.Presentation.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement;

public class SessionGalleryVisibilityController : DockableViewVisibiltyControllerBase
{
    /// <summary>
    /// Called exactly once, when LayoutableView is first read; later reads reuse the view built
    /// from its result.
    /// </summary>
    private readonly Func<SessionGalleryViewModel> _sessionGalleryViewModelFactory;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;
    private readonly IWorkflowManager _workflowManager;
    /// <summary>
    /// Stays null until the view is built, so VisibilityChanged notifications that arrive earlier
    /// reach only the base class.
    /// </summary>
    private SessionGalleryViewModel _sessionGalleryViewModel;
    private LayoutableView _sessionGalleryView;

    public SessionGalleryVisibilityController(Func<SessionGalleryViewModel> sessionGalleryViewModelFactory, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager, 
        IPatientRegistrationManager patientRegistrationManager, IMainWorkflowPhaseModel mainWorkflowPhaseModel, IWorkflowManager workflowManager) : base(eventAggregator, layoutManager)
    {
        _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
        _patientRegistrationManager = patientRegistrationManager;
        _workflowManager = workflowManager;
        _sessionGalleryViewModelFactory = sessionGalleryViewModelFactory;
    }

    protected override LayoutableView LayoutableView
    {
        get
        {
            // Lazy creation: the view and its view model are built on the first read and the same
            // instance is returned on every later read.
            if (_sessionGalleryView == null)
            {
                _sessionGalleryViewModel = _sessionGalleryViewModelFactory();
                _sessionGalleryView = new LayoutableView(new SessionGallery(_sessionGalleryViewModel), GalleryContextCategory.Gallery3);
                // The new view model never received earlier VisibilityChanged calls because it did
                // not exist yet, so it is told its current state right after creation.
                if (IsVisible(_sessionGalleryView))
                {
                    _sessionGalleryViewModel?.OnVisibilityChanged(true);
                }
            }
            return _sessionGalleryView;
        }
    }

    protected override bool IsVisible(LayoutableView layoutableView)
    {
        var isVisible = false;

        // Without a registered patient the gallery stays hidden, whatever the workflow state.
        if (_patientRegistrationManager.RegisteredPatient == null)
        {
            return false;
        }

        // When workflows are disabled or there is no phase model, isVisible stays false. Example:
        // with a patient registered, workflows enabled and the phase at EXAMINATION_PHASE, the
        // result is true; any phase outside the four listed gives false.
        if (_workflowManager.IsWorkflowEnabled)
        {
            if (_mainWorkflowPhaseModel != null)
            {
                var mainWorkflowPhase = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase;
                if (mainWorkflowPhase == MainWorkflowPhases.EXAMINATION_PHASE ||
                    mainWorkflowPhase == MainWorkflowPhases.OUTPUT_PHASE ||
                    mainWorkflowPhase == MainWorkflowPhases.PLAN_AND_TREAT_PHASE ||
                    mainWorkflowPhase == MainWorkflowPhases.PATIENTS_PHASE)
                {
                    isVisible = true;
                }
            }
        }

        return isVisible;
    }

    protected override void VisibilityChanged(bool isVisible)
    {
        // The base handling runs first and the view model is notified afterwards.
        base.VisibilityChanged(isVisible);
        _sessionGalleryViewModel?.OnVisibilityChanged(isVisible);
    }
}
