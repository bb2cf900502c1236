using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.Extensions;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
  /// <summary>
  /// Viewmodel representing the base view for the timelines.
  /// </summary>
  public abstract class TimelineViewModelBase : ViewModelBase, ITimelineViewModelBase
  {
    #region Attributes

    /// <summary>
    /// Stores the coverflow view models.
    /// </summary>
    private readonly ChangeActionList<ICoverflowViewModel> _coverflows;

    /// <summary>
    /// Stores the logger.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Stores the specification if the generation is in progress.
    /// </summary>
    private bool _isGenerating;
    #endregion

    #region ITimelineViewModelBase

    /// <summary>
    /// Occurs when the structural of the coverflows changed.
    /// </summary>
    public event Action CoverflowStructureChanged = () => { };

    /// <summary>
    /// Gets the selected items.
    /// </summary>
    public ObservableCollection<ITimelineItemViewModelBase> SelectedItems
    {
      get { return _selectedItems; }
    }

    /// <summary>
    /// Enables the client to clear itself and generate a new data model.
    /// </summary>
    public void GenerateDataStructure()
    {
      try
      {
        // One set per call, shared by the check, the generation and the finish step, so all three
        // see the same item identifiers.
        ISet<Guid> guids = new HashSet<Guid>();

        // The body runs at most once, because every path either returns or breaks.
        while (true)
        {

        //Stop if no generation is necessary
        if (!IsNecessaryToGenerateDataStructure(guids))
        {
          // Nothing is generated, so the visualization is not rebuilt and
          // FinishGenerateDataStructure is not called.
          return;
        }

        //Set the generating flag if the procedure is not in progress
        if (_isGenerating)
        {
          // A call that arrives while GenerateSpecificDataStructure is still running returns
          // without doing anything. It does not queue another pass.
          return;
        }

        try
        {
          // The flag covers only the specific generation. The visualization update and the finish
          // step run after it has been cleared again.
          _isGenerating = true;

            //Generate the specific data structure
          GenerateSpecificDataStructure(guids);
        }
        finally
        {
          // The flag is reset even when the generation throws, so later calls are not locked out.
          // The exception then reaches the outer catch, and the update and finish steps are
          // skipped.
          _isGenerating = false;
        }

          //Update the data structure for the visualization
          UpdateVisualizationDataStructure();

          //Finish the generation at the specific viewmodel
          FinishGenerateDataStructure(guids);

          //Get out of the while loop
          break;
        }
      }
      catch (Exception ex)
      {
        // Any failure is logged and also shown to the user as a warning dialog. It is not
        // rethrown.
        TraceExecutionException(_logger, ex);
      }
    }

    /// <summary>
    /// Deselects all items.
    /// </summary>
    public void DeselectAll()
    {
      try
      {
        // Every item of every coverflow resets its preview state
        foreach (ICoverflowViewModel coverflowItem in _coverflows)
        {
          foreach (ITimelineItemViewModelBase item in coverflowItem.Items)
          {
            item.IsPreviewed = false;
          }
        }

        // Notify that the visual selection needs to be reset
        OnImagePresenterTotalSelectionResetRequired(null, new OwsValueEventArgs<TimelineItemViewModelBase>(null));
      }
      catch (Exception ex)
      {
        TraceExecutionException(_logger, ex);
      }
    }

    /// <summary>
    /// Gets or sets the open media view model.
    /// </summary>
    public OpenMediaViewModel OpenMediaViewModel
    {
      get { return _openMediaViewModel; }
      set 
      {
        // PropertyChanged is raised only when a different instance is assigned.
        if (_openMediaViewModel != value)
        {
          _openMediaViewModel = value;
          RaisePropertyChanged("OpenMediaViewModel");
        }
      }
    }

    /// <summary>
    /// Open Button Text for the selected fast viewing
    /// </summary>
    public string OpenButtonText
    {
      get
      {
        WorkspaceViewModel defaultWorkspace = null;
        OpenMediaViewModel openMediaViewModel = OpenMediaViewModel;

        // Without an open media view model the text is empty rather than the bare open word.
        if (openMediaViewModel == null)
        {
          return string.Empty;
        }

        if (openMediaViewModel != null)
        {
          IEnumerable<PhaseViewModel> openMediaPhaseViewModels = openMediaViewModel.Phases;
          if (openMediaPhaseViewModels != null)
          {
            // Only the first phase is looked at for a default workspace.
            PhaseViewModel choices = openMediaPhaseViewModels.FirstOrDefault();

            IEnumerable<WorkspaceViewModel> workspaces = choices?.NewWorkspaces;
            if (workspaces != null)
            {
              defaultWorkspace = workspaces.FirstOrDefault(workspaceViewModel => workspaceViewModel.IsDefault);
            }
          }
        }

        // When there is no default workspace, the result is the open word followed by a single
        // trailing space.
        return BasicResources.Open + " " + (defaultWorkspace != null ? defaultWorkspace.Name : string.Empty);
      }
    }
    /// <summary>
    /// Icon for the selected fast viewing
    /// </summary>
    public Uri OpenButtonIcon
    {
      get
      {
        WorkspaceViewModel defaultWorkspace = null;
        OpenMediaViewModel openMediaViewModel = OpenMediaViewModel;
        if (openMediaViewModel != null)
        {
          IEnumerable<PhaseViewModel> openMediaPhaseViewModels = openMediaViewModel.Phases;
          if (openMediaPhaseViewModels != null)
          {
            PhaseViewModel choices = openMediaPhaseViewModels.FirstOrDefault();
            if (choices != null)
            {
              IEnumerable<WorkspaceViewModel> workspaces = choices.NewWorkspaces;
              if (workspaces != null)
              {
                defaultWorkspace = workspaces.FirstOrDefault(workspaceViewModel => workspaceViewModel.IsDefault);
              }
            }
          }
        }

        // IconResourceKey must form an absolute URI, or the Uri constructor throws. The result is
        // null when there is no default workspace.
        return defaultWorkspace != null ? new Uri(defaultWorkspace.IconResourceKey) : null;
      }
    }

    /// <summary>
    /// Indicates whether a focus reset the selected items is necessary or not.
    /// </summary>
    public bool NeedsResetFocus
    {
      get { return _needsResetFocus; }
      set
      {
        // No change notification is raised for this flag.
        _needsResetFocus = value;
      }
    }

    /// <summary>
    /// Gets the workstation items.
    /// </summary>
    public ObservableCollection<IWorkstationItemViewModel> WorkstationItems
    {
      get { return _workstationItems; }
    }

    /// <summary>
    /// Returns a coverflow viewmodel by its index.
    /// </summary>
    /// <param name="index">Index of the coverflow</param>
    /// <returns>Return the coverflow at the given index.</returns>
    public ICoverflowViewModel GetCoverflowAt(int index)
    {
      // The index is passed straight to the list, and an index outside 0 to CoverflowsCount - 1
      // throws.
      return _coverflows[index];
    }

    /// <summary>
    /// Gets the whole amount of coverflows.
    /// </summary>
    public IEnumerable<ICoverflowViewModel> Coverflows
    {
      get { return _coverflows; }
    }

    /// <summary>
    /// Amount of initial coverflows.
    /// </summary>
    public int CoverflowsCount => _coverflows.Count;

    /// <summary>
    /// Gets a coverflow in a given relation to the given coverflow. If the relation end is reached null is returned.
    /// </summary>
    /// <param name="currentCoverflow">The coverflow to start from</param>
    /// <param name="multiplier">The offset relative to the given coverflow</param>
    /// <returns>Returns the coverflow at the index and otherwise null.</returns>
    public ICoverflowViewModel TryGetCoverflowRelativeTo(ICoverflowViewModel currentCoverflow, int multiplier)
    {
      int resultingCoverflowIndex;

      // This check is needed because IndexOf returns -1 for an unknown coverflow. For example, -1
      // + 1 would give index 0 and wrongly return the first coverflow.
      if (!_coverflows.Contains(currentCoverflow))
      {
        return null;
      }

      resultingCoverflowIndex = _coverflows.IndexOf(currentCoverflow) + multiplier;
      // Example with 3 coverflows: index 1 with multiplier -2 gives -1, so the result is null.
      if (resultingCoverflowIndex < 0)
      {
        return null;
      }

      // Example with 3 coverflows: index 1 with multiplier 2 gives 3, which is not below the
      // count, so the result is null.
      if (CoverflowsCount <= resultingCoverflowIndex)
      {
        return null;
      }

      return _coverflows[resultingCoverflowIndex];
    }

    /// <summary>
    /// Gets the image repository.
    /// </summary>
    public IImageRepository ImageRepository { get; }

    /// <summary>
    /// Gets the items.
    /// </summary>
    public IEnumerable<ITimelineItemViewModelBase> Items
    {
      get 
      {
        // A new flat list is built on every read. Its order follows the dictionary's enumeration,
        // not the dates.
        List<ITimelineItemViewModelBase> items = new List<ITimelineItemViewModelBase>();
        // Each date entry adds its whole list of items.
        ItemsDataStructure.ForEach(de => items.AddRange(de.Value));
        
        return items; 
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// The logger
    /// </summary>
    protected ILoggerService LoggerService { get; }

    /// <summary>
    /// Gets the dialog service.
    /// </summary>
    protected IDialogService DialogService { get; }

    /// <summary>
    /// The finding manager
    /// </summary>
    protected IFindingManager FindingManager { get; }

    /// <summary>
    /// handles international name resolving
    /// </summary>
    protected IMediaDescriptorNameResolver MediaDescriptorNameResolver { get; }

    /// <summary>
    /// Link to the event aggregator
    /// </summary>
    protected IOwsEventAggregator EventAggregator { get; }

    /// <summary>
    /// Mapping how to generate the visualizaion data structure
    /// </summary>
    protected Dictionary<DateTime, List<TimelineItemViewModelBase>> ItemsDataStructure { get; }
    #endregion

    #region Constructors

    /// <summary>
    /// Design time constructor for the registration. It does not check for null values.
    /// </summary>
    protected TimelineViewModelBase()
    {
      // The design time constructor creates only the collections. The coverflow list and the
      // services stay unset, so members that use them need the full constructor.
      _selectedItems = new ObservableCollection<ITimelineItemViewModelBase>();
      _workstationItems = new ObservableCollection<IWorkstationItemViewModel>();
      ItemsDataStructure = new Dictionary<DateTime, List<TimelineItemViewModelBase>>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimelineViewModelBase" /> class.
    /// </summary>
    /// <param name="loggerService">The service to create logger (must not be null)</param>
    /// <param name="dialogService">Service to open dialogs.</param>
    /// <param name="imageRepository">The image caching layer, including local and remote image request and storage</param>
    /// <param name="eventAggregator">Mechanism used to distribute messages.</param>
    /// <param name="findingManager">finding manager instance</param>
    /// <param name="mediaDescriptorNameResolver">Returns the corresponding model specific localization key or oversize file name</param>
    protected TimelineViewModelBase(ILoggerService loggerService, IDialogService dialogService, IImageRepository imageRepository, IOwsEventAggregator eventAggregator, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver) : this()
    {
      _isGenerating = false;
      LoggerService = loggerService;
      DialogService = dialogService;
      ImageRepository = imageRepository;
      FindingManager = findingManager;
      MediaDescriptorNameResolver = mediaDescriptorNameResolver;
      // The logger service must not be null here, unlike in the design time constructor.
      _logger = LoggerService.GetLogger(this.GetType());
      EventAggregator = eventAggregator;
      // Every change to the coverflow list runs OnCoverflowsChanged, which raises
      // CoverflowStructureChanged.
      _coverflows = new ChangeActionList<ICoverflowViewModel>(OnCoverflowsChanged);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Tells if it is necessary to generate the data structure.
    /// </summary>
    /// <param name="guids">The guids to identify the items</param>
    protected abstract bool IsNecessaryToGenerateDataStructure(ISet<Guid> guids);

    /// <summary>
    /// Generates the specific data structure.
    /// </summary>
    /// <param name="guids">The guids to identify the items</param>
    protected abstract void GenerateSpecificDataStructure(ISet<Guid> guids);

    /// <summary>
    /// Enables the viewmodel implementations to do stuff after generating the data structure without the "isGenerating" flag.
    /// </summary>
    /// <param name="guids">The guids to identify the items</param>
    protected abstract void FinishGenerateDataStructure(ISet<Guid> guids);

    /// <summary>
    /// Gets the data structure.
    /// </summary>
    protected abstract Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems();

    /// <summary>
    /// Raises the event CoverflowStructureChanged
    /// </summary>
    protected void RaiseCoverflowStructureChanged()
    {
      // The handler is read once, so a subscriber removed at the same moment does not cause a
      // null call. The event starts with an empty handler in any case.
      CoverflowStructureChanged?.Invoke();
    }

    /// <summary>
    /// The selection of all items should be resetted
    /// </summary>
    /// <param name="sender">not used</param>
    /// <param name="owsValueEventArgs">Expects the ISelectableItemViewModel in the item.</param>
    protected void OnImagePresenterTotalSelectionResetRequired(object sender, OwsValueEventArgs<TimelineItemViewModelBase> owsValueEventArgs)
    {
      try
      {
        // This loops over a copy, so SelectedItems may change while the items are being
        // deselected.
        foreach (ITimelineItemViewModelBase item in SelectedItems.ToList())
        {
          // The item passed in the arguments keeps its selection. A null value deselects every
          // item, as DeselectAll relies on.
          if (owsValueEventArgs.Value != item)
          {
            item.IsSelected = false;
          }
        }
      }
      catch (Exception ex)
      {
        TraceExecutionException(_logger, ex);
      }
    }

    /// <summary>
    /// Selected items changed
    /// </summary>
    /// <param name="sender">Not used</param>
    /// <param name="owsItemSelectionChangedArgs">The arguments of the changed selection</param>
    protected void OnItemSelectionChanged(object sender, OwsItemSelectionChangedArgs<ITimelineItemViewModelBase> owsItemSelectionChangedArgs)
    {
      try
      {
        if (owsItemSelectionChangedArgs.IsSelected)
        {
          // The workstation entry is added before the item enters SelectedItems. Nothing prevents
          // a second entry when the same item is reported as selected twice.
          WorkstationItems.Add(new WorkstationItemViewModel(owsItemSelectionChangedArgs.Item));

          SelectedItems.Add(owsItemSelectionChangedArgs.Item);
        }
        else
        {
          //Remove the corresponding workstation item
          IWorkstationItemViewModel workstationItemData = WorkstationItems.FirstOrDefault(workstationItemViewModel => workstationItemViewModel.Data == owsItemSelectionChangedArgs.Item);

          if (workstationItemData != null)
          {
            WorkstationItems.Remove(workstationItemData);
          }

          //Remove the timeline item
          SelectedItems.Remove(owsItemSelectionChangedArgs.Item);
        }

        // Both open button properties are refreshed after every selection change, whichever way it
        // went.
        RaisePropertyChanged("OpenButtonText");
        RaisePropertyChanged("OpenButtonIcon");
      }
      catch (Exception ex)
      {
        TraceExecutionException(_logger, ex);
      }
    }


    /// <summary>
    /// Updates the visualization data structure.
    /// </summary>
    public void UpdateVisualizationDataStructure()
    {
      try
      {
        Dictionary<DateTime, List<TimelineItemViewModelBase>> itemsDataStructure = GetFilteredItems();
        // The keys are copied to a list so they can be sorted without touching the dictionary.
        List<DateTime> uniqueDates = itemsDataStructure.Keys.ToList();

        // Sorting descending
        uniqueDates.Sort((dateTime1, dateTime2) => -dateTime1.CompareTo(dateTime2));

        //Prepare for changes of the collection
        using (_coverflows.BeginBulkChange())
        {

          // Clear up the coverflows to compute the result.
          _coverflows.Clear();

          // This holds the period texts already assigned. It is searched linearly, which is fine
          // for the small number of coverflows.
          List<string> uniqueContainedDates = new List<string>();

          //The index of the next coverflow
          int coverflowIndex = 0;

          // Dates go newest first, so a period text lands on the newest coverflow of that period.
          foreach (DateTime uniqueDate in uniqueDates)
          {
            // The index is the position in the sorted order, starting at 0. It matches the
            // position in _coverflows.
            CoverflowViewModel coverflow = new CoverflowViewModel(itemsDataStructure[uniqueDate], uniqueDate, coverflowIndex);
            coverflowIndex++;
            _coverflows.Add(coverflow);

            string uniqueDateText = GetTimeDifference(coverflow.Date);

            // Only the first coverflow of a time period shows the period text
            if (uniqueContainedDates.All(containedDateText => !containedDateText.Equals(uniqueDateText)))
            {
              // Example: two dates that both resolve to the same period text. The newer one shows
              // the text and the older one gets an empty string.
              coverflow.DateDeltaLocalizedText = uniqueDateText;
              uniqueContainedDates.Add(uniqueDateText);
            }
            else
            {
              // Coverflows are rebuilt on every update, so the empty text has to be set
              // explicitly.
              coverflow.DateDeltaLocalizedText = string.Empty;
            }
          }
        }
      }
      catch (Exception ex)
      {
        TraceExecutionException(_logger, ex);
      }
    }

    /// <summary>
    /// Traces a given exception/error.
    /// </summary>
    /// <param name="logger">instance of a logger</param>
    /// <param name="caption">caption of a message intended / or shown to the user</param>
    /// <param name="message">message intended / or shown to the user</param>
    /// <param name="exception">exception containing detailed error information</param>
    /// <param name="commandMethodName">name of the method within the command from which this method is called</param>
    protected void TraceExecutionException(ILogger logger, string caption, string message, Exception exception, [CallerMemberName]string commandMethodName = null)
    {
      // A missing logger only skips the log entry. The warning dialog is still shown.
      if (logger != null)
      {
        logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".", exception);
      }

      // Every traced exception ends in a user-visible warning, including failures that happen
      // during generation.
      DialogService.ShowUserMessage(caption, message, OptionsIcon.Warning);
    }

    /// <summary>
    /// Traces a given exception/error with a default caption and message
    /// </summary>
    /// <param name="logger">instance of a logger</param>
    /// <param name="exception">exception containing detailed error information</param>
    /// <param name="commandMethodName">name of the method within the command from which this method is called</param>
    protected void TraceExecutionException(ILogger logger, Exception exception, [CallerMemberName]string commandMethodName = null)
    {
      // The exception's message is put into the localized warning text, so the exception must not
      // be null.
      TraceExecutionException(logger, BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
    }
    private static string GetTimeDifference(DateTime dateTime)
    {
      // The text is relative to the current time, so the same date can fall into another period on
      // a later update.
      return TimePeriodLocalizer.GetPeriodUntilNow(dateTime);
    }

    #endregion

    private void OnCoverflowsChanged()
    {
      CoverflowStructureChanged?.Invoke();
    }
    private OpenMediaViewModel _openMediaViewModel;
    private readonly ObservableCollection<ITimelineItemViewModelBase> _selectedItems;
    private bool _needsResetFocus;
    private readonly ObservableCollection<IWorkstationItemViewModel> _workstationItems;
  }
}
