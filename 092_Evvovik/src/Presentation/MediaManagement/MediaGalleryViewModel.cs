/*
 * Connects a media timeline to the media management model. Timeline selection changes are pushed
 * to that model as media summaries and re-evaluate the import command, which shows the selected
 * media in the current workspace's data target. Key handlers on the main window record whether
 * plain Enter is being held. A callback registered with the examination workflow interruptor reads
 * that flag and the focus state to hold the step open while an import is possible. Double-click
 * either displays the selection or opens the item in the default viewer workspace, and select-all
 * acts only in timeline view mode.
 */
using Evvovik.Exposure.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement;

/// <inheritdoc />
/// <remarks>
/// Zeigt über ein <see cref="TimelineViewModel"/> die Timeline der Aufnahmen an.
/// </remarks>
public class MediaGalleryViewModel
    : MediaCatalogViewModelBase<MediaGalleryModel>
{
    private readonly ILayoutManager _layoutManager;
    private readonly IOwsUICommand _mediaImportCommand;
    private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions;
    private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion;
    private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;
    private bool _isKeyBoardFocused;
    /// <summary>
    /// Workflow interruptor that receives _interruptorMethode in the constructor.
    /// </summary>
    private IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> _interruptor;
    /// <summary>
    /// Keeps the delegate that was handed to RegisterInterruptor.
    /// </summary>
    private Func<bool> _interruptorMethode;
    /// <summary>
    /// Set by HandleMainWindowPreviewKeyDown and cleared by KeyUp and by every focus change, so it
    /// is true only while a plain Enter key is down.
    /// </summary>
    private bool _lastKeyWasEnter;
    /// <summary>
    /// Created only when a main window exists at construction time.
    /// </summary>
    private OdontogramHelper _odontogramHelper;
    private bool _isTimelineViewMode;
    private bool _isFilterExpanded;

    private readonly MediaManagementModel _mediaManagementModel;
    private readonly IUiResourceRegistrar _uiResourceRegistrar;
    private readonly OpenMediaViewModel _openMediaViewModel;
    private readonly ICommand _selectAllCommand;
    private ICommand _doubleClickCommand;
    private IOwsCategorizedConfiguration _owsCategorizedConfiguration;
    public OpenMediaViewModel OpenMediaViewModel => _openMediaViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="MediaGalleryViewModel"/> class.
    /// </summary>
    public MediaGalleryViewModel(IUiResourceRegistrar uiResourceRegistrar,
        MediaManagementModel mediaManagementModel,
        ILayoutManager layoutManager,
        IOwsEventAggregator eventAggregator,
        IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
        TimelineViewModel timelineViewModel,
        IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> interruptor,
        IUIDispatcherContext dispatcherContext,
        IOwsCategorizedConfiguration categorizedConfiguration
        )
        : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext)
    {

        // The factory is called with true for the mixed-dentition regions and with false for the
        // permanent ones on the next statement.
        _mixedDentionRegions =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
        _permanentDentionRegion =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));

        // Starts empty and is handed to the odontogram helper together with the timeline filter.
        _selectedRegions = new();

        _mediaManagementModel = mediaManagementModel;

        _uiResourceRegistrar = uiResourceRegistrar;

        // Built on the management model's OpenMediaModel; its Workspaces supply the viewer that
        // HandleDoubleClickCommand opens.
        _openMediaViewModel = new OpenMediaViewModel(_mediaManagementModel.OpenMediaModel, _uiResourceRegistrar);

        _interruptor = interruptor;
        CategorizedConfiguration = categorizedConfiguration;

        _layoutManager = layoutManager;

        // From here on the interruptor can call CanTerminateExaminationWorkflowStep to decide
        // whether the examination step may end.
        _interruptorMethode = CanTerminateExaminationWorkflowStep;
        _interruptor.RegisterInterruptor(_interruptorMethode);

        // Its CanExecute is re-queried through RaiseCanExecuteChanged whenever the timeline
        // selection changes.
        _mediaImportCommand = new OwsUICommand(ExecuteImportCommand, CanExecuteImportCommand);

        // Without an application or main window the constructor stops here, so the key hooks, the
        // odontogram helper and both commands below are never created, and SelectAllCommand and
        // DoubleClickCommand return null.
        if (Application.Current?.MainWindow == null)
        {
            return;
        }

        // PreviewKeyDown sets the Enter flag and KeyUp clears it.
        Application.Current.MainWindow.PreviewKeyDown += HandleMainWindowPreviewKeyDown;
        Application.Current.MainWindow.KeyUp += HandleMainWindowKeyUp;

        _odontogramHelper = new(_selectedRegions, TimelineViewModel.TimelineMediaViewModel.Filter, dispatcherContext);
        _odontogramHelper.StartSync();

        _doubleClickCommand = new OwsUICommand<object>(HandleDoubleClickCommand);
        _selectAllCommand = new OwsUICommand(HandleSelectAllCommand);
    }

    /// <summary>
    /// Gets the SelectAll command which selects all visible items on the timeline.
    /// Calls <see cref="TimelineViewModelBase.SelectAll"/> on the underlying timeline.
    /// </summary>
    public ICommand SelectAllCommand => _selectAllCommand;


    /// <summary>
    /// Double click on an item triggers the <see cref="TimelineMediaItemViewModel.ToMediaSummary"/> to be called.
    /// </summary>
    public ICommand DoubleClickCommand => _doubleClickCommand;

    /// <summary>
    /// Gibt an, ob die Timeline-Ansicht aktiv ist.
    /// </summary>
    public bool IsTimelineViewMode
    {
        get => _isTimelineViewMode;
        set
        {
            // The comparison is taken before CompareSetRaiseProperty, because that call has
            // already stored the new value by the time the check would run.
            var hasChanged = IsTimelineViewMode != value;

            CompareSetRaiseProperty(ref _isTimelineViewMode, value);

            if (!hasChanged)
                return;

            // Brushes are refreshed only after a real change and only when a timeline media view
            // model exists.
            if (TimelineViewModel?.TimelineMediaViewModel is not { } timelineViewModel)
                return;

            timelineViewModel.RefreshBrushes();
        }
    }

    /// <summary>
    /// Gibt an, ob in der Timeline Aufnahmen ausgewählt sind.
    /// </summary>
    public bool HasSelection
    {
        // Any() on the timeline's selected items; OnSelectedItemsChanged raises the change
        // notification for this property.
        get => TimelineViewModel.TimelineMediaViewModel.SelectedItems.Any();
    }

    /// <summary>
    ///     Gibt an, ob der Filter aufgeklappt ist.
    /// </summary>
    public bool IsFilterExpanded
    {
        get => _isFilterExpanded;
        set => CompareSetRaiseProperty(ref _isFilterExpanded, value);
    }

    public bool IsKeyBoardFocused
    {
        get => _isKeyBoardFocused;
        set
        {
            CompareSetRaiseProperty(ref _isKeyBoardFocused, value);

            // Runs even when the value did not change, so every set resets the Enter flag and
            // copies the focus state into Model.IsFocusWithin.
            HandleKeyBoardFocusChanged();
        }
    }

    /// <summary>
    ///     Kategorisierte Konfiguration.
    /// </summary>

    public IOwsCategorizedConfiguration CategorizedConfiguration
    {
        get => _owsCategorizedConfiguration;
        internal set
        {
            _owsCategorizedConfiguration = value;
        }
    }

    /// <summary>
    ///     Kieferregionen des Wechselgebisses.
    /// </summary>
    public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

    /// <summary>
    ///     Kieferregionen des bleibenden Gebisses.
    /// </summary>
    public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

    /// <summary>
    ///     Ausgewählte Kieferregionen.
    /// </summary>
    public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

    /// <summary>
    ///     Zeigt die ausgewählten Aufnahmen an.
    /// </summary>
    public IOwsUICommand MediaImportCommand => _mediaImportCommand;

    /// <inheritdoc />
    /// <summary>
    /// Zeigt ein registriertes Medium direkt an.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public override void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args)
    {
        // A null value is ignored; otherwise the single container is wrapped in a one-element list
        // for DisplayMedia.
        if (args.Value == null)
        {
            return;
        }

        var list = new List<IMediaSummaryContainer> { args.Value };
        Model.DisplayMedia(list);
    }

    /// <inheritdoc />
    internal override void OnSelectedItemsChanged()
    {
        // Order: base handling, then import re-evaluation, then the management model receives the
        // selection, and only then is HasSelection announced.
        base.OnSelectedItemsChanged();
        _mediaImportCommand.RaiseCanExecuteChanged();
        // Every selected item is cast to TimelineMediaItemViewModel and turned into a media
        // summary.
        _mediaManagementModel.SelectMedia(
            TimelineViewModel
                .Current
                .SelectedItems
                .Select(itemViewModel => ((TimelineMediaItemViewModel)itemViewModel).ToMediaSummary()));
        RaisePropertyChanged(nameof(HasSelection));
    }

    private void HandleKeyBoardFocusChanged()
    {

        _lastKeyWasEnter = false;

        if (Model == null)
        {
            return;
        }

        Model.IsFocusWithin = IsKeyBoardFocused;
    }

    private void HandleMainWindowKeyUp(object sender, KeyEventArgs eventArgs)
    {
        _lastKeyWasEnter = false;
    }

    private void HandleMainWindowPreviewKeyDown(object sender, KeyEventArgs eventArgs)
    {
        // WPF reports Alt combinations as Key.System and puts the real key in SystemKey, so this
        // is true only for plain Return; for example, Alt+Enter gives false.
        _lastKeyWasEnter = eventArgs.Key == Key.Return && eventArgs.SystemKey == Key.None;
    }

    private bool CanTerminateExaminationWorkflowStep()
    {
        // Without a model the step is never allowed to end.
        if (Model == null)
        {
            return false;
        }

        // Example: focus is within the gallery, Enter is down and the import can run, so false is
        // returned and the step stays open; if the import cannot run, Enter ends the step as
        // usual.
        if (Model.IsFocusWithin && _lastKeyWasEnter)
        {
            // Intercept enter key only if the Import command can be executed.

            return !CanExecuteImportCommand(null);
        }

        // Any other key or focus state never blocks termination.
        return true;
    }

    private void ExecuteImportCommand(object parameter)
    {
        // In patient-session view the import does nothing, which matches CanExecuteImportCommand.
        if (TimelineViewModel.ShowsPatientSessions)
        {
            return;
        }

        // The list is built before DisplayMedia, and the selection is reset only after the media
        // have been handed over.
        var media = TimelineViewModel.Current.SelectedItems.Select(itemViewModel => ((TimelineMediaItemViewModel)itemViewModel).ToMediaSummary())
            .ToList();

        Model.DisplayMedia(media);
        OnResetSelectionRequired();
    }

    /// <summary>
    /// The checks short-circuit, so the data-target query with its casts runs only when sessions
    /// are hidden and the model can display media.
    /// </summary>
    private bool CanExecuteImportCommand(object parameter) =>
        !TimelineViewModel.ShowsPatientSessions &&
        Model.CanDisplayMedia() &&
        TimelineHasSelectedItemsSupportedByDataTarget();

    private bool TimelineHasSelectedItemsSupportedByDataTarget()
    {
        if (TimelineViewModel == null)
        {
            return false;
        }

        if (TimelineViewModel.Current == null)
        {
            return false;
        }
        // An empty selection cannot be imported.
        if (TimelineViewModel.Current.SelectedItems.Count <= 0)
        {
            return false;
        }

        // Requires the current workspace to be a LayoutableView whose View implements IDataTarget
        // for media summary containers.
        var dataTarget = (IDataTarget<IMediaSummaryContainer>)((LayoutableView)_layoutManager.CurrentWorkspace).View;
        var selectedMedia = TimelineViewModel.Current.SelectedItems.Select(itemViewModel => ((TimelineMediaItemViewModel)itemViewModel).ToMediaSummary()).ToList();
        // The data target judges the whole selection in one CanAdd call.
        return dataTarget.CanAdd(selectedMedia);
    }

    /// <summary>
    /// Called on double click on a media item.
    /// </summary>
    /// <param name="parameter">Media item. Must be of type <see cref="TimelineMediaItemViewModel"></see>.</param>
    private void HandleDoubleClickCommand(object parameter)
    {
        // Parameters that are not timeline media items are ignored.
        if (parameter is not TimelineMediaItemViewModel doubleClickedItem)
        {
            return;
        }

        // When the model can display media, the whole current selection is shown, not just the
        // clicked item.
        if (Model.CanDisplayMedia())
        {
            var media = TimelineViewModel.Current.SelectedItems.Select(itemViewModel => ((TimelineMediaItemViewModel)itemViewModel).ToMediaSummary())
                .ToList();

            Model.DisplayMedia(media);
            return;
        }

        //Doppelclick auf ein Medium soll sie im Viewer öffnen.
        var workspace = OpenMediaViewModel.Workspaces.FirstOrDefault(x=>x.IsEnabled && x.IsDefault);
        workspace?.OpenCommand.Execute(doubleClickedItem);
    }

    /// <summary>
    /// Called when key Strg+A is pressed on the timeline view.
    /// </summary>
    private void HandleSelectAllCommand()
    {
        // Select all acts only in the timeline view mode.
        if (!IsTimelineViewMode)
        {
            return;
        }

        // A null timeline makes the call a no-op.
        var timelineViewModel = TimelineViewModel;
        timelineViewModel?.SelectAll();
    }
}
