/*
 * View model for a media management view that ties a MediaManagementModel to a timeline, which
 * shows either media items or patient sessions. The constructor builds the odontogram region lists
 * and starts an OdontogramHelper that links the selected regions to the timeline media filter.
 * GetReadyForUsage must then be called to subscribe to timeline selection changes and view
 * requests. Media selected in the timeline is passed to the model through SelectMedia, and the
 * model's selection events call RaiseChangeOpenButtonText so the open button's bound properties
 * are re-read. ModelChanged moves the event subscriptions from the old model to the new one and
 * rebuilds OpenMediaViewModel, whose workspaces supply the button text and icon.
 */
using Evvovik.Exposure.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement;
using Evvovik.MediaManagement.Resources.Properties;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    ///     ViewModel for the new MediaManagementView
    /// </summary>
    public sealed class MediaManagementViewModel : MediaCatalogViewModelBase<MediaManagementModel>
    {
        /// <summary>
        /// Guards only _isReadyForUsage, so the check-and-set in GetReadyForUsage is atomic and its
        /// event subscriptions are made at most once even under concurrent calls.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Filled once from the region factory called with true; the permanent list below uses
        /// false.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions;
        private readonly IOwsUICommand _openPatientSelectionWorkspaceCommand;
        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion;
        /// <summary>
        /// The same instance is handed to _odontogramHelper, so region selections made through
        /// SelectedRegions reach the timeline media filter.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;
        private readonly ISiteManager _siteManager;
        private readonly IUiResourceRegistrar _uiResourceRegistrar;

	    private readonly OdontogramHelper _odontogramHelper;

        /// <summary>
        /// Set to true once under _lock and never reset in this class.
        /// </summary>
        private bool _isReadyForUsage;
		
        /// <summary>
        /// Built lazily on first read of LocalizedSortItems.
        /// </summary>
        private Dictionary<string, string> _localizedSortItems;
        /// <summary>
        /// The getter computes its value live, so this field only serves the setter's
        /// compare-and-raise.
        /// </summary>
        private bool _openButtonEnabled;
        private string _openButtonText;
        private bool _openChooseButtonEnabled;
        /// <summary>
        /// Stays null until first read, when the getter defaults it to "LastChanged".
        /// </summary>
        private string _selectedSortItem;
        private bool _showPatientSessions;

        public MediaManagementViewModel(IUiResourceRegistrar uiResourceRegistrar, IOwsEventAggregator eventAggregator, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IMediaSessionManager mediaSessionManager, IMediaSessionIconRegistrar mediaSessionIconRegistrar, TimelineViewModel timelineViewModel, ISiteManager siteManager, IUIDispatcherContext dispatcherContext)
            : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext)
        {
            _lock = new object();

            // Both region lists are created eagerly and never replaced, so bindings to them stay
            // valid for the lifetime of the view model.
            _mixedDentionRegions = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
            _permanentDentionRegion = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));
            _selectedRegions = new ObservableCollection<OdontogramAnatomicRegion>();

            // The cast requires TimelineMediaViewModel to be that concrete type, otherwise an
            // InvalidCastException is thrown during construction. Sync starts immediately, before
            // GetReadyForUsage is called.
            _odontogramHelper = new OdontogramHelper(_selectedRegions, ((TimelineMediaViewModel)TimelineViewModel.TimelineMediaViewModel).Filter, dispatcherContext);
			_odontogramHelper.StartSync();

            // Same placeholder that OpenButtonText returns while OpenMediaViewModel is null.
            _openButtonText = "...";
            // Its can-execute is re-queried in OnSelectedItemsChanged.
            MediaOpenCommand = new OwsUICommand(OpenSuitableWorkspace, CanOpenSuitableWorkspace);
            MediaSessionIconRegistrar = mediaSessionIconRegistrar;
            MediaSessionManager = mediaSessionManager;
            _siteManager = siteManager;
            _uiResourceRegistrar = uiResourceRegistrar;
            // Always executable; the parameter is ignored.
            _openPatientSelectionWorkspaceCommand = new OwsUICommand(param => OpenPatientSelectionWorkspace(), o => true);
            SwitchPatientSessionViewCommand = new OwsUICommand(SwitchPatientSessionView, CanExecuteSwitchPatientSessionView);
        }

        /// <summary>
        ///     Exposes the headline text
        /// </summary>
        public string HeadlineText
        {
            get
            {
                // The setter of ShowPatientSessions raises the change for this property, so the
                // headline follows view switches.
                return ShowPatientSessions ? Resources.Headline_SessionView : Resources.Headline_MediaView;
            }
        }

        /// <summary>
        ///     Exposes localized sort items
        /// </summary>
        public Dictionary<string, string> LocalizedSortItems
        {
            get
            {
                // Keys are localized labels and values are the sort keys that SelectedSortItem
                // compares against. Dictionary.Add throws if the two localized labels are equal.
                if (_localizedSortItems == null)
                {
                    _localizedSortItems = new Dictionary<string, string>();
                    _localizedSortItems.Add(Resources.Label_SortCreated, "CreationTime");
                    _localizedSortItems.Add(Resources.Label_SortLastModified, "LastChanged");
                }

                return _localizedSortItems;
            }
        }

        /// <summary>
        ///     Exposes the media open command
        /// </summary>
        public OwsUICommand MediaOpenCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Exposes the session icon registrar
        /// </summary>
        public IMediaSessionIconRegistrar MediaSessionIconRegistrar
        {
            get;
            private set;
        }

        /// <summary>
        ///     Exposes the session manager.
        /// </summary>
        public IMediaSessionManager MediaSessionManager
        {
            get;
            private set;
        }

        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions
        {
            get
            {
                return _mixedDentionRegions;
            }
        }

        /// <summary>
        ///     Exposes whether or not the open button should be clickable.
        /// </summary>
        public bool OpenButtonEnabled
        {
            get
            {
                // In session view the button is enabled whenever any session is selected, with no
                // workspace check. In media view it depends on the model's selection and on a
                // preferred workspace.
                if (ShowPatientSessions)
                {
                    return TimelineViewModel.TimelineSessionViewModel.SelectedItems.Any();
                }

                return IsOpenButtonEnabled();
            }
            set
            {
                // The tooltip depends on the enabled state, so its change is raised here as well.
                CompareSetRaiseProperty(ref _openButtonEnabled, value, () => OpenButtonEnabled);
                RaisePropertyChanged("OpenButtonTooltip");
            }
        }

        /// <summary>
        ///     Exposes the tooltip of the open button
        /// </summary>
        public string OpenButtonTooltip
        {
            get
            {
                // Example: disabled with two media items selected gives TxtIncorrectSelection,
                // while disabled with nothing selected gives TxtPleaseSelect.
                if (OpenButtonEnabled)
                {
                    return string.Empty;
                }

                if (TimelineViewModel == null || TimelineViewModel.TimelineMediaViewModel == null)
                {
                    return string.Empty;
                }

                if (((TimelineMediaViewModel)TimelineViewModel.TimelineMediaViewModel).SelectedItems.Any())
                {
                    return Resources.TxtIncorrectSelection;
                }

                return Resources.TxtPleaseSelect;
            }
        }

        /// <summary>
        ///     Exposes the icon of the open button
        /// </summary>
        public Uri OpenButtonIcon
        {
            get
            {
                // Without an OpenMediaViewModel there are no workspaces to take an icon from.
                if (OpenMediaViewModel == null)
                {
                    return null;
                }

                // The default workspace wins, and the light-box workspace is only a fallback. If
                // neither exists, no icon is returned.
                WorkspaceViewModel workspace =
                    GetDefaultWorkspace()
                    ?? GetLightBoxWorkspace();

                if (workspace == null)
                {
                    return null;
                }

                // new Uri(string) throws for a relative or malformed string, so IconResourceKey
                // must be an absolute URI.
                return new Uri(workspace.IconResourceKey);
            }
        }

        /// <summary>
        ///     Exposes the text of the open button
        /// </summary>
        public string OpenButtonText
        {
            get
            {
                // Session view always shows the fixed open-session text, whatever the workspaces
                // are.
                if (ShowPatientSessions)
                {
                    return Resources.OpenSessionShortText;
                }

                if (OpenMediaViewModel == null)
                {
                    return "...";
                }

                WorkspaceViewModel workspace =
                    GetDefaultWorkspace()
                    ?? GetLightBoxWorkspace();

                // A model without a default or light-box workspace yields an empty label rather
                // than the placeholder.
                if (workspace == null)
                {
                    return string.Empty;
                }

                return workspace.Name;
            }
            set
            {
                CompareSetRaiseProperty(ref _openButtonText, value, () => OpenButtonText);
            }
        }

        /// <summary>
        ///     Open media choose button enabled
        /// </summary>
        public bool OpenChooseButtonEnabled
        {
            get
            {
                // The choose button is always disabled in session view. Otherwise it follows the
                // same rule as the open button in media view.
                if(ShowPatientSessions)
                {
                    return false;
                }

                return IsOpenButtonEnabled();
            }
            set
            {
                CompareSetRaiseProperty(ref _openChooseButtonEnabled, value, () => OpenChooseButtonEnabled);
            }
        }

        public bool IsDentalChartADA 
        {
            get
            {
                // Read from the site manager on each access, with no change notification from this
                // class.
                return _siteManager.IsDentalChartADA;
            }
        }

        public bool IsDentalChartFDI 
        { 
            get
            {
                return _siteManager.IsDentalChartFDI;
            }
        }

        /// <summary>
        ///     Indicates whether media management control is visible.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        ///     Open media control view model.
        /// </summary>
        public OpenMediaViewModel OpenMediaViewModel
        {
            get;
            private set;
        }

        /// <summary>
        ///     Exposes information on whether patient sessions are shown.
        /// </summary>
        public bool ShowPatientSessions
        {
            get
            {
                return _showPatientSessions;
            }
            set
            {
                // No equality check is made, so every assignment raises the four dependent
                // changes. Open-button properties are not raised here; they refresh through
                // RaiseChangeOpenButtonText.
                _showPatientSessions = value;
                this.RaisePropertyChanged("HeadlineText");
                this.RaisePropertyChanged("SwitchIconImage");
                this.RaisePropertyChanged("SwitchLabel");
                this.RaisePropertyChanged("SwitchButtonTooltip");
            }
        }

        /// <summary>
        ///     Exposes a command to open the pateint selection
        /// </summary>
        public ICommand OpenPatientSelectionWorkspaceCommand
        {
            get
            {
                return _openPatientSelectionWorkspaceCommand;
            }
        }

        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion
        {
            get
            {
                return _permanentDentionRegion;
            }
        }

        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions
        {
            get
            {
                return _selectedRegions;
            }
        }

        /// <summary>
        ///     Exposes the selected sort item of the dropdown.
        /// </summary>
        public string SelectedSortItem
        {
            get
            {
                // Null, empty or whitespace values fall back to "LastChanged", so the dropdown
                // always has a selection.
                if (string.IsNullOrWhiteSpace(_selectedSortItem))
                {
                    _selectedSortItem = "LastChanged";
                }

                return _selectedSortItem;
            }
            set
            {
                CompareSetRaiseProperty(ref _selectedSortItem, value, () => SelectedSortItem);
                // Only the exact string "LastChanged" turns sorting by last modified on;
                // "CreationTime" or any other value turns it off. TimelineSessionViewModel must be
                // non-null here.
                TimelineViewModel.TimelineSessionViewModel.IsSortByLastModified = value == "LastChanged";
            }
        }

        /// <summary>
        ///     Exposes the tooltip binding for the switch view button.
        /// </summary>
        public string SwitchButtonTooltip
        {
            get
            {
                return ShowPatientSessions ? Resources.TimelineSwitchToMedia_Tooltip : Resources.TimelineSwitchToSessions_Tooltip;
            }
        }

        /// <summary>
        ///     Exposes the switch icon bitmap to indicate which view can be accessed when the
        ///     button is clicked.
        /// </summary>
        public BitmapImage SwitchIconImage
        {
            get
            {
                // A new BitmapImage is created on every read.
                return CreateGoToSessionsIcon(ShowPatientSessions);
            }
        }

        /// <summary>
        ///     Exposes the switch label to indicate which view can be accessed when the button is clicked.
        /// </summary>
        public string SwitchLabel
        {
            get
            {
                // The label names the view the button switches to, not the one being shown.
                if (ShowPatientSessions)
                {
                    return Resources.Label_SwitchToTimeLine;
                }

                return Resources.Label_SwitchToSession;
            }
        }

        /// <summary>
        ///     Exposes the switch patient session view command.
        /// </summary>
        public OwsUICommand SwitchPatientSessionViewCommand
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets a value that determines if the view model is ready for usage.
        /// </summary>
        /// <remarks>This property is thread-safe.</remarks>
        public bool IsReadyForUsage
        {
            get
            {
                bool readyForUsage;
                // The value is read under the same lock that GetReadyForUsage writes it with.
                lock (_lock)
                {
                    readyForUsage = _isReadyForUsage;
                }

                return readyForUsage;
            }
        }

        public void RaiseChangeOpenButtonText()
        {
            // Raising these five changes makes bindings re-read the getters, which compute their
            // values from the current model and timeline selection.
            RaisePropertyChanged("OpenButtonEnabled");
            RaisePropertyChanged("OpenChooseButtonEnabled");
            RaisePropertyChanged("OpenButtonText");
            RaisePropertyChanged("OpenButtonIcon");
            RaisePropertyChanged("OpenButtonTooltip");
        }

        /// <summary>
        ///     Resets the media selection
        /// </summary>
        public void ResetMediaSelection()
        {
            // Clears the model's selection first, so the refreshed button state reflects an empty
            // selection.
            Model.DeselectAllMedia();
            RaiseChangeOpenButtonText();
        }


        public override void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args)
        {
            // Any non-null registered container triggers opening a suitable workspace; a null
            // value is ignored.
            if (args.Value != null)
            {
                Model.OpenSuitableWorkspace();
            }
        }

        public void GetReadyForUsage()
        {
            lock (_lock)
            {
                // A second call returns here, so the handlers below are never attached twice.
                if (_isReadyForUsage)
                {
                    return;
                }

                _isReadyForUsage = true;
            }

            ((TimelineMediaViewModel)TimelineViewModel.TimelineMediaViewModel).SelectedItems.CollectionChanged += SelectedMediaItemsOnCollectionChanged;
            TimelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += SelectedSessionItemsOnCollectionChanged;
            TimelineViewModel.RequestMediaManagementViewAction += OnRequestMediaManagementViewAction;
            RaisePropertyChanged("IsReadyForUsage");
        }

        internal override void OnSelectedItemsChanged()
        {
            base.OnSelectedItemsChanged();
            // Both commands' CanExecute results depend on the selection, so WPF is told to
            // re-query them.
            _openPatientSelectionWorkspaceCommand.RaiseCanExecuteChanged();
            MediaOpenCommand.RaiseCanExecuteChanged();
        }

        protected override void ModelChanged(MediaManagementModel oldModel, MediaManagementModel newModel)
        {
            base.ModelChanged(oldModel, newModel);
            // Detaching from the old model and clearing OpenMediaViewModel makes the button
            // properties fall back to their placeholders until a new model arrives.
            if (oldModel != null)
            {
                oldModel.SelectedMediaModelsChanged -= ModelOnSelectedMediaModelsChanged;
                oldModel.SelectedMediaModelsStateReseted -= OldModelOnSelectedMediaModelsStateReseted;
                OpenMediaViewModel = null;
                RaisePropertyChanged("OpenMediaViewModel");
            }

            // With no new model, OpenMediaViewModel stays null.
            if (newModel == null)
            {
                return;
            }

            newModel.SelectedMediaModelsChanged += ModelOnSelectedMediaModelsChanged;
            // The same handler is used for the reset event as for the old model; both handlers
            // only refresh the open button.
            newModel.SelectedMediaModelsStateReseted += OldModelOnSelectedMediaModelsStateReseted;
            // Built from the new model's OpenMediaModel; GetDefaultWorkspace and
            // GetLightBoxWorkspace read its Phases.
            OpenMediaViewModel = new OpenMediaViewModel(newModel.OpenMediaModel, _uiResourceRegistrar);
            RaisePropertyChanged("OpenMediaViewModel");
        }

        private static BitmapImage CreateGoToSessionsIcon(bool isSessionIcon)
        {
            var result = new BitmapImage();
            // A BitmapImage only accepts UriSource between BeginInit and EndInit; the image loads
            // on EndInit.
            result.BeginInit();
            // true gives the switch-to-timeline-media icon, used while sessions are shown; false
            // gives the switch-to-session icon.
            result.UriSource = isSessionIcon
                                   ? new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconSwitchtoTimelineMedia.png")
                                   : new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconSwitchtoTimelineSession.png");
            result.EndInit();

            return result;
        }

        private bool CanExecuteSwitchPatientSessionView(object arg)
        {
            // While the control is not visible the switch command cannot run; otherwise the
            // timeline decides.
            if (IsVisible)
            {
                return TimelineViewModel.CanSwitchToSessionView();
            }

            return false;
        }

        private bool CanOpenSuitableWorkspace(object param)
        {
            if (Model != null)
            {
                // Unlike IsOpenButtonEnabled, this reads the timeline's current selection rather
                // than the model's. Example: one selected item and one suitable workspace with
                // IsPrefered true gives true, while a selection with no preferred workspace gives
                // false.
                if (TimelineViewModel.Current.SelectedItems != null && TimelineViewModel.Current.SelectedItems.Any())
                {
                    return Model.OpenMediaModel.SuitableNewWorkspaces.Any(suitableWorkspaceInfo => suitableWorkspaceInfo.IsPrefered);
                }
            }

            return false;
        }

        private WorkspaceViewModel GetDefaultWorkspace()
        {
            // Flattens the NewWorkspaces of all phases and takes the first one marked IsDefault.
            // OpenMediaViewModel must be non-null, which both callers check.
            return OpenMediaViewModel.Phases.SelectMany(phaseViewModel => phaseViewModel.NewWorkspaces).FirstOrDefault(workspaceViewModel => workspaceViewModel.IsDefault);
        }

        private bool IsOpenButtonEnabled()
        {
            // Asks WPF to re-evaluate CanExecute on all commands each time the getter is read.
            CommandManager.InvalidateRequerySuggested();
            if (Model == null)
            {
                return false;
            }
            // With nothing selected in the model the button is off, even if preferred workspaces
            // exist.
            if (Model.SelectedMediaModels.Any())
            {
                return Model.OpenMediaModel.SuitableNewWorkspaces.Any(suitableWorkspaceInfo => suitableWorkspaceInfo.IsPrefered);
            }
            return false;
        }

        private void ModelOnSelectedMediaModelsChanged()
        {
            RaiseChangeOpenButtonText();
        }

        private void OldModelOnSelectedMediaModelsStateReseted()
        {
            RaiseChangeOpenButtonText();
        }

        private void OnRequestMediaManagementViewAction()
        {
            // Hands the model's view to the timeline when the timeline asks for it; Model must be
            // set at that point.
            TimelineViewModel.MediaManagementView = Model.MediaManagementView;
        }

        private void OpenSuitableWorkspace(object param)
        {
            // In session view the selected session is restored; otherwise the model opens a
            // workspace for its selected media. In both cases the selection reset is requested
            // afterwards.
            if (ShowPatientSessions)
            {
                TimelineViewModel.TimelineSessionViewModel.RestoreSelectedSession();
            }
            else
            {
                Model.OpenSuitableWorkspace();
            }

            OnResetSelectionRequired();
        }

        private void SelectedMediaItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Media selection changes are ignored while sessions are shown, so a session switch
            // does not alter the model's media selection.
            if (TimelineViewModel.ShowsPatientSessions)
            {
                return;
            }

            // Each selected timeline item is cast to TimelineMediaItemViewModel and converted to a
            // media summary; an item of another type throws an InvalidCastException.
            Model.SelectMedia(TimelineViewModel.Current.SelectedItems.Select(ti => ((TimelineMediaItemViewModel)ti).ToMediaSummary()));
        }

        private void SelectedSessionItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Session selection only matters in session view, where it decides whether the open
            // button is enabled.
            if (!TimelineViewModel.ShowsPatientSessions)
            {
                return;
            }

            RaiseChangeOpenButtonText();
        }

        private void SwitchPatientSessionView(object param)
        {
            // Whether the switch is allowed was already checked by
            // CanExecuteSwitchPatientSessionView.
            TimelineViewModel.SwitchPatientSessionView();
        }

        private WorkspaceViewModel GetLightBoxWorkspace()
        {
            // Matches the first workspace whose icon key or icon brush key contains
            // "IconLightdesk"; null or empty keys are skipped, not matched.
            return OpenMediaViewModel.Phases.SelectMany(phase => phase.NewWorkspaces).FirstOrDefault(workspace =>
                (!string.IsNullOrEmpty(workspace.IconResourceKey) && workspace.IconResourceKey.Contains("IconLightdesk"))
                || (!string.IsNullOrEmpty(workspace.IconBrushResourceKey) && workspace.IconBrushResourceKey.Contains("IconLightdesk")));
        }

        private void OpenPatientSelectionWorkspace()
        {
            // Needs a non-null Model; the command's can-execute does not check for one.
            Model.OpenPatientSelectionWorkspace();
        }
    }
}
