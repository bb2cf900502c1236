/*
 * Serves as the patient-selection workflow context: it tracks the selected patient from
 * PatientSelectionChangedEvent and manages the patient management workspace view. The constructor
 * subscribes to the event aggregator. It also registers a ribbon display view, but only when the
 * registration workflow step is allowed. Show may look up a patient by Guid, then creates the
 * workspace view once. Later calls build no second view until OnClosed unregisters it, disposes
 * its view model and clears the cached view. SelectedPatient changes only through the event
 * handler.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Events;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.View;
using Evvovik.PatientManagement.ViewModel;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;

namespace Evvovik.PatientManagement;

public sealed class PatientManagementFacade : IPatientSelectionWorkflowStepContext
{
    #region Fields

    private readonly Func<PatientRegistrationDisplayViewModel> _patientRegistrationDisplayViewModelFactory;
    private readonly Func<PatientManagementViewModel> _patientManagementViewModelFactory;
    private PatientManagementModel _patientManagementModel;
    private IWorkflowManager _workflowManager;
    private ILayoutManager _layoutManager;
    private readonly IHelpManager _helpManager;
    private OwsWeakEventSubscriptionManager _subscriptions;
    /// <summary>
    /// Null means no workspace view is registered. Both RegisterPatientManagementView and OnClosed
    /// test this before acting.
    /// </summary>
    private LayoutableView _patientManagementView;
    
    #endregion Fields

    #region Construction

    public PatientManagementFacade(PatientManagementModel patientManagementModel, IWorkflowManager workflowManager,
        ILayoutManager layoutManager, IOwsEventAggregator eventAggregator, IHelpManager helpManager,
        Func<PatientRegistrationDisplayViewModel> patientRegistrationDisplayViewModelFactory,
        Func<PatientManagementViewModel> patientManagementViewModelFactory)
    {
        _patientManagementModel = patientManagementModel;
        _workflowManager = workflowManager;
        _layoutManager = layoutManager;
        _helpManager = helpManager;
        _patientRegistrationDisplayViewModelFactory = patientRegistrationDisplayViewModelFactory;

        _subscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
        _subscriptions.Subscribe<PatientSelectionChangedEvent, PatientSelectionChangedEventArgs>(OnSelectedPatientChanged, OwsThreadOption.DispatchedWait);

        // This runs before _patientManagementViewModelFactory is assigned. That order is safe to
        // keep only while RegisterPatientDisplayView uses nothing but the display factory.
        RegisterPatientDisplayView();
        _patientManagementViewModelFactory = patientManagementViewModelFactory;
    }

    #endregion Construction

    #region Methods

    public void Show()
    {
        Show(Guid.Empty);
    }

    public void Show(Guid patientGuid)
    {
        // Guid.Empty means no patient. The parameterless Show passes it, so the view opens with a
        // null selection and no lookup is made.
        var selectedPatient = (patientGuid != Guid.Empty) 
                                  ? _patientManagementModel.TryGetPatient(patientGuid) 
                                  : null;
        RegisterPatientManagementView(selectedPatient);

    }
   
    #endregion Methods
    #region Properties

    public IPatientModel SelectedPatient
    { get; private set; }

    #endregion Properties

    public void OnClosed()
    {
        if(_patientManagementView != null)
        {
            // If the hosted view is not a PatientManagementView, the cast yields null. The view is
            // still unregistered, but no view model is disposed.
            var view = _patientManagementView.View as PatientManagementView;
            _layoutManager.UnregisterView(_patientManagementView);
            if (view != null)
            {
                var viewModel = view.ViewModel;
                viewModel?.Dispose();
            }
        }
        // Clearing the cache lets the next Show build a new view and view model.
        _patientManagementView = null;
    }

    #region Helper

    private void RegisterPatientDisplayView()
    {
        // The registration step is checked with no patient. When it cannot be performed, no ribbon
        // display is created at all.
        if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
            return;

        LayoutableView patientRegistrationDisplay = new LayoutableView(
            new PatientRegistrationDisplayView()
            {
                ViewModel = _patientRegistrationDisplayViewModelFactory()
            },
            ContextCategory.ShellRibbonBar);

        _layoutManager.TryRegisterView(patientRegistrationDisplay);
    }

    private void RegisterPatientManagementView(IPatientModel selectedPatient)
    {
        // A second Show while the view is open only does the patient lookup. The existing view
        // model is not given the new patient.
        if (_patientManagementView == null)
        {
            PatientManagementViewModel viewModel = _patientManagementViewModelFactory();
            viewModel.InitializeAsync(selectedPatient);
            PatientManagementView view = new PatientManagementView();
            view.ViewModel = viewModel;

            LayoutableView ribbonView = new LayoutableView(view, ContextCategory.WorkspacePatientManagement, _helpManager);
            _patientManagementView = ribbonView;
            _layoutManager.RegisterView(ribbonView);
            ribbonView.RegisterContextHelp(Help.HelpFilename, Resources.Properties.Resources.HelpTitle, "", Help.OnlineHelpUrl);
        }
    }

    private void OnSelectedPatientChanged(PatientSelectionChangedEventArgs eventArgs)
    {
        // The handler only records the event's new patient and does not touch any view.
        SelectedPatient = eventArgs.NewPatient;
    }
    #endregion Helper
}
