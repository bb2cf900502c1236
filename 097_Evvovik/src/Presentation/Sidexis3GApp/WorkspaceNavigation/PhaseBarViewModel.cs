/*
 * Builds and drives the workflow phase bar: assigning Model fills an observable list of phases
 * (home, patient, exposure, examination, an optional plan-and-treat phase, output), and each phase
 * wraps a command that asks the workflow manager to perform one workflow step type. The bar binds
 * to a sorted view of that list and to ActivatePhaseCommand, which finds the matching phase by
 * PhaseId and forwards to that phase's command. Workflow manager and phase control events then
 * keep the list current: selection follows the active phase, enabling follows the workflow switch,
 * and a late-registered plan-and-treat step adds its phase. The handlers work on the list built by
 * the Model setter, so Model must be assigned before those events are handled.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis3GApp.Resources.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.Model.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// ViewModel für Arbeitsablaufleiste (Navigationsleiste)
    /// </summary>
    public class PhaseBarViewModel : ViewModelBase, IPhaseBarViewModel
    {
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Held as IOwsUICommand rather than ICommand so ActiveWorkflowPhaseRefreshed can call
        /// RaiseCanExecuteChanged on it.
        /// </summary>
        private IOwsUICommand _activatePhaseCommand;
        /// <summary>
        /// Source list in insertion order; the bar shows it through _mainPhasesViewSource, which
        /// sorts it by DisplayOrder.
        /// </summary>
        private ObservableCollection<MainWorkflowPhase> _mainPhases;
        private CollectionViewSource _mainPhasesViewSource;
        private IMainWorkflowPhaseModel _mainWorkflowPhaseModel;
        private ILoggerService _loggerService;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PhaseBarViewModel(ILoggerService loggerService, IWorkflowManager workflowManager,
            IMainWorkflowPhaseControl mainWorkflowPhaseControl)
        {
            _loggerService = loggerService;
            _workflowManager = workflowManager;
            // The command parameter is the MainWorkflowPhase item the bar binds, so one command
            // serves every phase button.
            _activatePhaseCommand = new OwsUICommand<MainWorkflowPhase>(ActivatePhase, CanActivatePhase);

            // Subscribed before any Model exists, but each handler reads _mainPhases, which is
            // only filled by CreateMainPhaseCommands.
            mainWorkflowPhaseControl.ActiveMainWorkflowPhaseRefreshed += ActiveWorkflowPhaseRefreshed;
            _workflowManager.WorkflowStepAdded += WorkflowStepAdded;
            _workflowManager.EnableWorkflowChanged += EnableWorkflowChanged;
        }

        #region IPhaseBarViewModel Members

        /// <summary>
        /// Command für das Aktivieren einer Workflow-Phase
        /// </summary>
        public System.Windows.Input.ICommand ActivatePhaseCommand { get { return _activatePhaseCommand; } }

        /// <summary>
        /// Workflow-Phasen, die angezeigt werden
        /// </summary>
        public ICollectionView MainPhases { get { return _mainPhasesViewSource.View; } }

        /// <summary>
        /// Phasenmodell des <see cref="PhaseBarViewModel"/>
        /// </summary>
        public IMainWorkflowPhaseModel Model
        {
            get { return _mainWorkflowPhaseModel; }
            set
            {
                _mainWorkflowPhaseModel = value;
                // Each assignment builds a new phase list and view source, discarding earlier
                // phases and their selection state.
                CreateMainPhaseCommands();
            }
        }

        #endregion

        #region Private Methods

        private void ActivatePhase(MainWorkflowPhase workFlowPhase)
        {
            // Matches by PhaseId rather than by reference; Single throws if no phase or more than
            // one phase has that id.
            var selectedPhase = _mainPhases.Single(currentPhase => currentPhase.PhaseId == workFlowPhase.PhaseId);
            // Passing null is enough because PerformWorkflowStep ignores its parameter and only
            // uses the step type.
            selectedPhase.Command.Execute(null);
        }

        private void ActiveWorkflowPhaseRefreshed(MainWorkflowPhases phaseId)
        {
            // Clears every selection first so at most one phase ends up selected.
            _mainPhases.ForEach(currentPhase => currentPhase.IsSelected = false);

            // NoPhase (the media workspaces) has no phase in the list; then none is selected.
            var selectedPhase = _mainPhases.SingleOrDefault(currentPhase => currentPhase.PhaseId == phaseId);
            // Null when phaseId names no phase in the list.
            if (selectedPhase != null)
                selectedPhase.IsSelected = true;

            // Lets bound buttons query CanActivatePhase again after the active phase changes.
            _activatePhaseCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs at model setup and again on every WorkflowStepAdded event; a successful lookup
        /// appends a PlanAndTreat phase only while none is present, since ActivatePhase and
        /// ActiveWorkflowPhaseRefreshed use Single on PhaseId, which throws once two phases share an id.
        /// </summary>
        private void AddPlanAndTreatPhaseIfPossible()
        {
            // A null result means no plan-and-treat step is registered yet; WorkflowStepAdded
            // brings the method back here later.
            var planPhaseStep = _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>();

            if (planPhaseStep != null && !_mainPhases.Any(currentPhase => currentPhase.PhaseId == MainWorkflowPhases.PLAN_AND_TREAT_PHASE))
            {
                var uiCommand = new OwsCommand(PerformWorkflowStep<IPlanAndTreatWorkflowStep>, CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>);
                // Icon and title come from the step itself rather than from the resources, and no
                // ImageBrush is set for this phase.
                uiCommand.ImageUri = planPhaseStep.IconUri;
                uiCommand.Title = planPhaseStep.Title;
                uiCommand.Key = "PlanAndTreat";

                var planPhase = new MainWorkflowPhase(_loggerService, uiCommand, MainWorkflowPhases.PLAN_AND_TREAT_PHASE, 101);
                _mainPhases.Add(planPhase);
            }
        }

        private bool CanActivatePhase(MainWorkflowPhase workFlowPhase)
        {
            var selectedPhase = _mainPhases.Single(currentPhase => currentPhase.PhaseId == workFlowPhase.PhaseId);
            // Delegates to the phase's own command, which ends in
            // IWorkflowManager.CanPerformWorkflowStep for that step type.
            return selectedPhase.Command.CanExecute(null);
        }

        /// <summary>
        /// The command parameter is ignored; availability depends only on the step type TStep.
        /// </summary>
        private bool CanPerformWorkflowStep<TStep>(object commandParameter) where TStep : IWorkflowStep
        {
            return _workflowManager.CanPerformWorkflowStep<TStep>();
        }

        private void CreateMainPhaseCommands()
        {
            //Refresh the phase commands whenever a workflow step
            //can or can no longer be performed
            _workflowManager.CanPerformWorkflowStepChanged += _workflowManager_CanPerformWorkflowStepChanged;

            // Each phase follows the same pattern: an OwsCommand bound to one step type, an icon
            // as URI plus optional brush, a localized title, a Key string, then a
            // MainWorkflowPhase with its PhaseId.
            var homeUiCommand = new OwsCommand(PerformWorkflowStep<HomeWorkflowStep>, this.CanPerformWorkflowStep<HomeWorkflowStep>);
            homeUiCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconHome.png");
            // With no running Application, or with no matching resource or one that is not a
            // Brush, ImageBrush stays null and only ImageUri is set.
            homeUiCommand.ImageBrush = (Application.Current as Application)?.TryFindResource("UIControls_IconHome") as Brush;
            homeUiCommand.Title = Resources.HomePhaseName;
            homeUiCommand.Key = "Home";
            var homePhase = new MainWorkflowPhase(_loggerService, homeUiCommand, MainWorkflowPhases.HOME_PHASE, 1);


            var patientSelectionUiCommand = new OwsCommand(PerformWorkflowStep<PatientSelectionWorkflowStep>, this.CanPerformWorkflowStep<PatientSelectionWorkflowStep>);
            patientSelectionUiCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMale.png");
            patientSelectionUiCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconMale") as Brush;
            patientSelectionUiCommand.Title = Resources.PatientPhaseName;
            patientSelectionUiCommand.Key = "Patient";
            var patientPhase = new MainWorkflowPhase(_loggerService, patientSelectionUiCommand, MainWorkflowPhases.PATIENTS_PHASE, 2);


            var deviceSelectionUiCommand = new OwsCommand(PerformWorkflowStep<DeviceSelectionWorkflowStep>, this.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>);
            deviceSelectionUiCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconAcquisition.png");
            deviceSelectionUiCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconAcquisition") as Brush;
            deviceSelectionUiCommand.Title = Resources.ExposurePhaseName;
            deviceSelectionUiCommand.Key = "Exposure";
            var exposurePhase = new MainWorkflowPhase(_loggerService, deviceSelectionUiCommand, MainWorkflowPhases.EXPOSURE_PHASE, 3);


            var examinationUiCommand = new OwsCommand(PerformWorkflowStep<ExaminationWorkflowStep>, this.CanPerformWorkflowStep<ExaminationWorkflowStep>);
            examinationUiCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconLightDesk.png");
            examinationUiCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconLightdesk") as Brush;
            examinationUiCommand.Title = Resources.ExaminationPhaseName;
            examinationUiCommand.Key = "Examination";
            var examinationPhase = new MainWorkflowPhase(_loggerService, examinationUiCommand, MainWorkflowPhases.EXAMINATION_PHASE, 100);


            var outputUiCommand = new OwsCommand(PerformWorkflowStep<OutputOverviewWorkflowStep>, this.CanPerformWorkflowStep<OutputOverviewWorkflowStep>);
            outputUiCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconOutput.png");
            outputUiCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconOutput") as Brush;
            outputUiCommand.Title = Resources.OutputPhaseName;
            outputUiCommand.Key= "Output";
            var outputPhase = new MainWorkflowPhase(_loggerService, outputUiCommand, MainWorkflowPhases.OUTPUT_PHASE, 200);


            // The view source and list are replaced together so the sorted view never points at an
            // old list.
            _mainPhasesViewSource = new CollectionViewSource();
            _mainPhases = new ObservableCollection<MainWorkflowPhase>();

            _mainPhases.Add(homePhase);
            _mainPhases.Add(patientPhase);
            _mainPhases.Add(exposurePhase);
            _mainPhases.Add(examinationPhase);

            // Called here so a plan-and-treat step registered before Model is set gets its phase
            // at once; a step added later is appended after output.
            AddPlanAndTreatPhaseIfPossible();

            _mainPhases.Add(outputPhase);
            // The source is attached only after all initial phases are added.
            _mainPhasesViewSource.Source = _mainPhases;
            // Sorting by DisplayOrder makes the on-screen order independent of insertion order, so
            // a phase appended later still lands in its sorted place.
            _mainPhasesViewSource.SortDescriptions.Add(new SortDescription("DisplayOrder", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Only the patient and exposure phases are refreshed here; other step types leave every
        /// CanExecute state untouched.
        /// </summary>
        private void _workflowManager_CanPerformWorkflowStepChanged(object sender, CanPerformWorkflowChangedEventArgs arg)
        {
            if (arg.WorkflowStep is PatientSelectionWorkflowStep)
            {
                // First assumes the phase exists, which holds once CreateMainPhaseCommands has
                // run, since the patient and exposure phases are always added.
                var patientPhase = _mainPhases.First(m => m.PhaseId == MainWorkflowPhases.PATIENTS_PHASE);
                patientPhase.Command.RaiseCanExecuteChangedEvent();
            }
            else if (arg.WorkflowStep is DeviceSelectionWorkflowStep)
            {
                var exposurePhase = _mainPhases.First(m => m.PhaseId == MainWorkflowPhases.EXPOSURE_PHASE);
                exposurePhase.Command.RaiseCanExecuteChangedEvent();
            }
        }

        /// <summary>
        /// Applies the same flag to every phase in the list, including a plan-and-treat phase if
        /// one was added.
        /// </summary>
        private void EnableWorkflowChanged(bool workflowEnabled)
        {
            _mainPhases.ForEach(workflowPhase => SetPhaseActivity(workflowPhase, workflowEnabled));
        }

        /// <summary>
        /// Shared by all phase commands; the step type alone chooses what the workflow manager
        /// performs.
        /// </summary>
        private void PerformWorkflowStep<TStep>(object commandParameter) where TStep : IWorkflowStep
        {
            _workflowManager.PerformWorkflowStep<TStep>();
        }

        /// <summary>
        /// Sets both WorkflowActivated and IsEnabled to the same value, so the two flags stay equal
        /// after each EnableWorkflowChanged.
        /// </summary>
        private void SetPhaseActivity(MainWorkflowPhase currentPhase, bool enabled)
        {
            currentPhase.WorkflowActivated = enabled;
            currentPhase.IsEnabled = enabled;
        }

        /// <summary>
        /// Fires for any added step; AddPlanAndTreatPhaseIfPossible adds nothing unless a
        /// plan-and-treat step is found and no such phase exists yet.
        /// </summary>
        private void WorkflowStepAdded(object sender, WorkflowStepAddedEventArgs e)
        {
            AddPlanAndTreatPhaseIfPossible();
        }

        #endregion
    }
}
