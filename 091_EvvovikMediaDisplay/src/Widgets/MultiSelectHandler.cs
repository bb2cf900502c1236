namespace Evvovik.MediaDisplay.Widgets
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
    using VelnoLin.Business.MediaManagement.Interaction;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Tools.Context;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

    /// <summary>
    /// Handles aspects for multiselection-mode.
    /// </summary>
    public class MultiSelectHandler : NotifyPropertyChangedBase, IMultiSelectHandler
    {
        #region Private Fields

        /// <summary>
        /// Text of tooltip for MultiSelect ApplyButton.
        /// </summary>
        private static readonly string APPLY_TEXT = Evvovik.MediaDisplay.Resources.Properties.Resources.ApplyButton;

        /// <summary>
        /// Text of tooltip for MultiSelect ApplyButton.
        /// </summary>
        private static readonly string SELECT_VIEWS_FOR_COMPARE_TEXT = Evvovik.MediaDisplay.Resources.Properties.Resources.Description;

        /// <summary>
        /// Text of tooltip for MultiSelect ApplyButton.
        /// </summary>
        private static readonly string DISABLED_BUTTON_TEXT = Evvovik.MediaCompare.Resources.Properties.Resources.Tooltip_DisabledViewInCompare;

        /// <summary>
        /// The layout manager.
        /// </summary>
        private readonly ILayoutManager _layoutManager;

        /// <summary>
        /// Workflowmanager for disabeling workflows in multiselection-mode.
        /// </summary>
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// The media workspace manager.
        /// </summary>
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;

        /// <summary>
        /// Workflow for opening patient and workspace.
        /// </summary>
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

        /// <summary>
        /// The VelnoLin events aggregator
        /// </summary>
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// The media base model to summary helper.
        /// </summary>
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;

        /// <summary>
        /// Reference to MultiSelection-View.
        /// </summary>
        private LayoutableView _view;

        /// <summary>
        /// The shared context.
        /// </summary>
        private ILightDeskWorkspaceModel _context;

        /// <summary>
        /// The button tooltip.
        /// </summary>
        private string _applyButtonTooltip;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSelectHandler"/> class.
        /// </summary>
        /// <param name="layoutManager">
        /// The layout manager.
        /// </param>
        /// <param name="workflowManager">
        /// Workflowmanager for disabeling workflows in multiselection-mode.
        /// </param>
        /// <param name="mediaWorkspaceManager">
        /// The media Workspace Manager.
        /// </param>
        /// <param name="baseToSummaryHelper">
        /// The base To Summary Helper.
        /// </param>
        /// <param name="openPatientAndShowMediaWorkflow">
        /// The open Patient And Show Media Workflow.
        /// </param>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public MultiSelectHandler(
            ILayoutManager layoutManager,
            IWorkflowManager workflowManager,
            IMediaWorkspaceManager mediaWorkspaceManager,
            IMediaBaseModelToSummaryHelper baseToSummaryHelper,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            IOwsEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _baseToSummaryHelper = baseToSummaryHelper;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            _eventAggregator = eventAggregator;

            ApplyCommand = new OwsUICommand(OnApply, CanExecuteApply);
            CancelCommand = new OwsUICommand(OnCancel);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Command for Button ok in the MultiSelection-View.
        /// </summary>
        public ICommand ApplyCommand { get; }

        /// <summary>
        /// Gets the command for cancel.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets the tooltip for the apply button.
        /// </summary>
        public string ApplyButtonTooltip
        {
            get { return _applyButtonTooltip; }

            set
            {
                // Setting the same text again raises no change notification, which matters because
                // CanExecuteApply assigns the tooltip on every query.
                if (_applyButtonTooltip == value)
                {
                    return;
                }

                _applyButtonTooltip = value;
                RaisePropertyChanged("ApplyButtonTooltip");
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// This method enables the multi select editor and sets the associated interaction for specified media workspace model.
        /// </summary>
        /// <param name="workspace">
        /// The media workspace model.
        /// </param>
        public void EnableMultiSelectEditor(ILightDeskWorkspaceModel workspace)
        {
            _context = workspace;

            // Calling this while already in multiselect switches the interaction back to none, yet
            // the editor is still built, registered and the layout locked below. Any other
            // interaction is left as it is.
            if (_context.Interaction is NoSpecificInteraction)
            {
                _context.SetInteraction(new MultiSelectInteraction());
            }
            else if (_context.Interaction is MultiSelectInteraction)
            {
                _context.SetInteraction(new NoSpecificInteraction());
            }

            MultiSelectEditor editor = new MultiSelectEditor();
            editor.DataContext = this;

            // A new view is created on every call and _view is overwritten, so only the most
            // recent view is unregistered on cancel.
            _view = new LayoutableView(editor, ContextCategory.Right, null);

            // Workflows and other panels are locked before the editor view is registered, so the
            // editor's own category is not caught by the lock in ToggleLayout.
            _workflowManager.DisableWorkflow();
            ToggleLayout(false);
            _layoutManager.RegisterView(_view);
        }

        /// <summary>
        /// Enables the multi select editor if the target workspace is the compare workspace and the current
        /// workspace is a light desk workspace with more than one frame that is not yet in multi select mode.
        /// </summary>
        /// <param name="currentWorkspace">
        /// The current Workspace.
        /// </param>
        /// <param name="targetWorkspace">
        /// The target Workspace.
        /// </param>
        /// <returns>
        /// Returns true if the multi select editor has been enabled, otherwise false.
        /// </returns>
        public bool HandleTransition(IMediaWorkspaceModel currentWorkspace, IMediaWorkspaceBase targetWorkspace)
        {
            ILightDeskWorkspaceModel multiSelectDisplayWs = currentWorkspace as ILightDeskWorkspaceModel;

            // The editor is only offered when going to the compare workspace from a light desk
            // with at least two frames; with one frame there is nothing to choose between, and if
            // multiselect is already active the transition is not intercepted again.
            if (targetWorkspace is Evvovik.Business.MediaCompare.MediaCompareModel && multiSelectDisplayWs != null &&
                multiSelectDisplayWs.MediaFrames.Count > 1 && !(multiSelectDisplayWs.Interaction is MultiSelectInteraction))
            {
                EnableMultiSelectEditor(multiSelectDisplayWs);
                return true;
            }

            return false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles the click on the ok button (arrow).
        /// </summary>
        protected void OnApply()
        {
            // Without a workspace there is nothing to apply, so the mode is simply left to unlock
            // the layout.
            if (_context == null)
            {
                OnCancel();
                return;
            }

            var selectedFrames = _context.MultiSelectedFramesGet();

            // A null selection leaves the mode active, so the user can keep choosing images or
            // cancel.
            if (selectedFrames == null)
            {
                return;
            }

            AddFramesContext context = new AddFramesContext(selectedFrames, _context, false);
            // Single throws unless the catalog holds exactly one prototype with this logical type
            // name, so Apply fails outright if the compare desk is missing or registered twice.
            IMediaWorkspacePrototype prototype = _mediaWorkspaceManager.MediaWorkspaceCatalog.Single(mws => mws.LogicalTypeName == "CompareDesk");
            if (CanOpenInCompareWorkspace(context, prototype))
            {
                DisplayFramePayload payload =
                    new DisplayFramePayload(
                        _baseToSummaryHelper,
                        context,
                        prototype.AsSelection());

                // The mode is left before the workflow runs, so toolbars, workflows and the right
                // panel are restored and the selection is cleared even if the workflow then
                // refuses the payload. The selected frames were already captured in the payload
                // context.
                OnCancel();

                if (_openPatientAndShowMediaWorkflow.CanExecute(payload))
                {
                    _openPatientAndShowMediaWorkflow.Execute(payload);
                }
            }
        }

        /// <summary>
        /// Handles the click on the cancel button.
        /// </summary>
        protected void OnCancel()
        {
            // The layout is unlocked before the null check, so cancelling always restores toolbars
            // and workflows even when no workspace was set.
            _layoutManager.TryUnregisterView(_view);
            _workflowManager.EnableWorkflow();
            ToggleLayout(true);
            if (_context == null)
            {
                return;
            }

            // The interaction is reset before the selection is cleared, leaving the workspace
            // outside multiselect mode with no frames marked.
            _context.SetInteraction(new NoSpecificInteraction());
            _context.ClearMultiSelection();
        }

        /// <summary>
        /// The can execute apply.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool CanExecuteApply()
        {
            // Unlike OnApply, this does not check _context for null, so the command must not be
            // queried before EnableMultiSelectEditor has set a workspace.
            var selectedFrames = _context.MultiSelectedFramesGet();

            if (selectedFrames == null || selectedFrames.Count == 0)
            {
                // A null or empty selection shows the instruction text rather than the disabled
                // text, guiding the user to pick images first.
                ApplyButtonTooltip = SELECT_VIEWS_FOR_COMPARE_TEXT;
                return false;
            }

            AddFramesContext context = new AddFramesContext(selectedFrames, _context, false);

            IMediaWorkspacePrototype prototype =
                _mediaWorkspaceManager.MediaWorkspaceCatalog
                    .Single(mws => mws.LogicalTypeName == "CompareDesk");

            bool canAdd = CanOpenInCompareWorkspace(context, prototype);

            // The tooltip is updated as a side effect each time the command's state is queried, so
            // it always explains the current enabled or disabled state of the button.
            ApplyButtonTooltip = canAdd ? APPLY_TEXT : DISABLED_BUTTON_TEXT;

            return canAdd;
        }

        /// <summary>
        /// The can open in compare workspace.
        /// </summary>
        /// <param name="addFramesContext">
        /// The add frames context.
        /// </param>
        /// <param name="compareWorkspacePrototype">
        /// The compare Workspace Prototype.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool CanOpenInCompareWorkspace(AddFramesContext addFramesContext, IMediaWorkspacePrototype compareWorkspacePrototype)
        {
            // The compare workspace takes one to four frames; an empty selection or a fifth frame
            // disables Apply before the prototype is asked. For example, three selected images
            // reach CanAdd, five never do.
            if (addFramesContext.Frames.Count == 0 || addFramesContext.Frames.Count > 4)
            {
                return false;
            }

            return compareWorkspacePrototype.CanAdd(addFramesContext);
        }

        /// <summary>
        /// This Method enables or disables PatientMgmt, TabChanger and WorkflowBar.
        /// </summary>
        /// <param name="isEnabled">
        /// true to enable <paramref name="isEnabled"/> otherwise false.
        /// </param>
        private void ToggleLayout(bool isEnabled)
        {
            LayoutEvents.LockToolbarsEventArguments lockArgs = new LayoutEvents.LockToolbarsEventArguments();
            // A single flag drives both the toolbar lock event and the IsEnabled state of the
            // panels below, so locking and unlocking stay in step.
            lockArgs.IsLocked = !isEnabled;
            _eventAggregator.GetEvent<LayoutEvents.LockToolbarsEvent>().Publish(lockArgs);

            // Only registered views that are WPF UIElements can be disabled; other views in these
            // categories are skipped by OfType.
            _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Top).Select(layoutableView => layoutableView.View)
                .OfType<System.Windows.UIElement>()
                .ForEach((v) => v.IsEnabled = isEnabled);
            _layoutManager.GetRegisteredViewsByCategory(ContextCategory.MediaWorkspaceSelector)
                .Select(layoutableView => layoutableView.View).OfType<System.Windows.UIElement>()
                .ForEach((v) => v.IsEnabled = isEnabled);
            _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Editors)
                .Select(layoutableView => layoutableView.View).OfType<System.Windows.UIElement>()
                .ForEach((v) => v.IsEnabled = isEnabled);
            // This category is disabled together with the others while the mode is active. The
            // editor registered in EnableMultiSelectEditor uses the Right category, so it stays
            // usable.
            _layoutManager.GetRegisteredViewsByCategory(ContextCategory.MultiSelectEditor)
                .Select(layoutableView => layoutableView.View).OfType<System.Windows.UIElement>()
                .ForEach((v) => v.IsEnabled = isEnabled);
        }

        #endregion
    }
}
