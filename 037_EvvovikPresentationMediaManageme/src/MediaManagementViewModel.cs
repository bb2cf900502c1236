/*
 * Connects a patient media timeline, which has a media view and a session view, to an
 * IMediaManagementModel, and drives the open buttons, sort choice and tooth-region filter of the
 * media management screen. The constructor creates the commands, listens for module-load changes
 * and starts syncing the odontogram selection with the media filter. GetReadyForUsage is the
 * second phase: it subscribes once to the timeline's media and session selection collections.
 * Media selection flows from the timeline into Model.SelectMedia, and the model's selection events
 * come back as property-change notifications that refresh the button state, text and icon.
 * ModelChanged moves the model event subscriptions and rebuilds OpenMediaViewModel whenever the
 * model is swapped.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Exposure.Client;
using Evvovik.MediaManagement.Resources.Properties;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IVelnoLinSiteManager = VelnoLin.Business.SiteManagement.Contracts.ISiteManager;
using MediaManagementResources = Evvovik.MediaManagement.Resources.Properties.Resources;

namespace Evvovik.Presentation.MediaManagement {
    public sealed class MediaManagementViewModel : MediaCatalogViewModelBase<IMediaManagementModel>,
        IMediaManagementViewModel, ITwoPhaseInitializable {
        #region Private readonly fields

        /// <summary>
        /// Sort keys used as values of LocalizedSortItems; LAST_MODIFIED is also the default sort
        /// and the only value that turns on last-modified ordering in the session timeline.
        /// </summary>
        private const string CREATION_TIME = "CreationTime";
        private const string LAST_MODIFIED = "LastChanged";
        /// <summary>
        /// Kept with its concrete command type so OnSelectedItemsChanged can call
        /// RaiseCanExecuteChanged; it is exposed to the view only as ICommand.
        /// </summary>
        private readonly IOwsUICommand _openPatientSelectionWorkspaceCommand;
        private readonly IVelnoLinSiteManager _siteManager;
        private readonly IUiResourceRegistrar _uiResourceRegistrar;
        /// <summary>
        /// Created in the constructor from _selectedRegions and the media timeline filter, and
        /// started there, so region selection and filter stay in sync for the view model's
        /// lifetime.
        /// </summary>
        private readonly OdontogramHelper _odontogramHelper;

        private readonly IMediaManagementPresentationModule
            _mediaManagementPresentationModule;

        #endregion

        #region Private fields

        /// <summary>
        /// The mixed and permanent region lists are each built once per instance and only exposed
        /// through read-only properties.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion =
            new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));
        /// <summary>
        /// Filled by the view's odontogram; the odontogram helper syncs this collection with the
        /// media timeline filter.
        /// </summary>
        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions =
            new ObservableCollection<OdontogramAnatomicRegion>();

        /// <summary>
        /// Guards _isReadyForUsage so that only one call to GetReadyForUsage sets the flag and
        /// attaches the selection handlers, even if calls overlap.
        /// </summary>
        private readonly object _lock = new object();

        private bool _isReadyForUsage;
        private Dictionary<string, string> _localizedSortItems;
        /// <summary>
        /// The getters of OpenButtonEnabled and OpenChooseButtonEnabled compute their result, so
        /// these two fields are only read by CompareSetRaiseProperty when deciding whether a set
        /// raises a change.
        /// </summary>
        private bool _openButtonEnabled;
        /// <summary>
        /// Same placeholder that OpenButtonText returns while no OpenMediaViewModel exists.
        /// </summary>
        private string _openButtonText = "...";
        private bool _openChooseButtonEnabled;
        private string _selectedSortItem;
        private bool _showPatientSessions;

        #endregion

        #region Constructors

        public MediaManagementViewModel(
            IUiResourceRegistrar uiResourceRegistrar,
            IOwsEventAggregator eventAggregator,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaSessionManager mediaSessionManager,
            IMediaSessionIconRegistrar mediaSessionIconRegistrar,
            IOwsFeatureInfo featureInfo,
            TimelineViewModel timelineViewModel,
            IVelnoLinSiteManager siteManager,
            IUIDispatcherContext dispatcherContext,
            IMediaManagementPresentationModule mediaManagementPresentationModule)
            : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext) {
            MediaSessionIconRegistrar = mediaSessionIconRegistrar;
            MediaSessionManager = mediaSessionManager;
            FeatureInfo = featureInfo;
            _siteManager = siteManager;
            _uiResourceRegistrar = uiResourceRegistrar;

            // Always executable; it forwards to the model's patient selection workspace.
            _openPatientSelectionWorkspaceCommand =
                new OwsUICommand(o => { Model.OpenPatientSelectionWorkspace(); }, e => true);
            // Both opening and its can-execute check first require AreModulesInitialized on the
            // presentation module.
            MediaOpenCommand = new OwsUICommand(OpenSuitableWorkspace, CanOpenSuitableWorkspace);
            SwitchPatientSessionViewCommand =
                new OwsUICommand(SwitchPatientSessionView, CanExecuteSwitchPatientSessionView);

            _mediaManagementPresentationModule = mediaManagementPresentationModule;
            // Module loading changes the result of AreModulesInitialized, which both open button
            // getters and CanOpenSuitableWorkspace read, so the handler re-queries the command and
            // raises both button properties.
            _mediaManagementPresentationModule.AreModulesLoadedChanged += _mediaManagementPresentationModule_AreModulesLoadedChanged;
            
            // Uses the media timeline's filter, so tooth-region selection affects the media view
            // only.
            _odontogramHelper = new OdontogramHelper(_selectedRegions, TimelineViewModel.TimelineMediaViewModel.Filter, dispatcherContext);
            _odontogramHelper.StartSync();
        }

        private void _mediaManagementPresentationModule_AreModulesLoadedChanged(object sender, ModulesLoadedChangedEventArgs e) {
            MediaOpenCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(OpenChooseButtonEnabled));
            RaisePropertyChanged(nameof(OpenButtonEnabled));
        }

        #endregion

        #region Public properties

        public IOwsFeatureInfo FeatureInfo { get; }

        /// <summary>
        /// Recomputed on read; the ShowPatientSessions setter raises its change.
        /// </summary>
        public string HeadlineText => ShowPatientSessions
            ? MediaManagementResources.Headline_SessionView
            : MediaManagementResources.Headline_MediaView;

        /// <summary>
        /// Built lazily on first read and kept; each key is a localized label shown to the user and
        /// each value is the sort key handed back through SelectedSortItem.
        /// </summary>
        public Dictionary<string, string> LocalizedSortItems => _localizedSortItems ?? (_localizedSortItems =
                                                                    new Dictionary<string, string> {
                                                                        {
                                                                            MediaManagementResources
                                                                                .Label_SortCreated, CREATION_TIME
                                                                        }, {
                                                                            MediaManagementResources
                                                                                .Label_SortLastModified, LAST_MODIFIED
                                                                        }
                                                                    });

        public OwsUICommand MediaOpenCommand { get; }
        public IMediaSessionIconRegistrar MediaSessionIconRegistrar { get; }
        public IMediaSessionManager MediaSessionManager { get; }

        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

        /// <summary>
        /// Defines if open dynamically format is possibile for given mediums.
        /// </summary>
        public bool OpenButtonEnabled {
            // Setting only raises a change when the value differs from the backing field; reading
            // ignores that field.
            set => CompareSetRaiseProperty(ref _openButtonEnabled, value, () => OpenButtonEnabled);
            // In the session view the button is enabled as soon as any session is selected,
            // without the module check; in the media view IsOpenButtonEnabled decides.
            get => ShowPatientSessions
                ? TimelineViewModel.TimelineSessionViewModel.SelectedItems.Any()
                : IsOpenButtonEnabled();
        }

        /// <summary>
        /// Shows icon for the default workspace.
        /// </summary>
        public Uri OpenButtonIcon {
            // Returns null before a model has supplied an OpenMediaViewModel or when no phase
            // offers a default workspace; the icon key must be an absolute URI string, because the
            // Uri(string) constructor throws UriFormatException on a relative one.
            get {
                if (OpenMediaViewModel == null) return null;
                WorkspaceViewModel defaultWorkspace = GetDefaultWorkspace();
                return defaultWorkspace == null ? null : new Uri(defaultWorkspace.IconResourceKey);
            }
        }

        /// <summary>
        /// Defines the text shown on the open button, depending on the current selection.
        /// </summary>
        public string OpenButtonText {
            set => CompareSetRaiseProperty(ref _openButtonText, value, () => OpenButtonText);
            // Checked in order: the session view always shows the short session text, then "..."
            // without an OpenMediaViewModel, then an empty string without a default workspace,
            // else the default workspace name.
            get {
                if (ShowPatientSessions)
                    return MediaManagementResources.OpenSessionShortText;
                if (OpenMediaViewModel == null)
                    return "...";
                WorkspaceViewModel defaultWorkspace = GetDefaultWorkspace();
                return defaultWorkspace == null ? "" : defaultWorkspace.Name;
            }
        }

        /// <summary>
        /// Defines is the open-dynamic with custom selection button is enabled.
        /// </summary>
        public bool OpenChooseButtonEnabled {
            set => CompareSetRaiseProperty(ref _openChooseButtonEnabled, value, () => OpenChooseButtonEnabled);
            // The choose-workspace button is always disabled in the session view.
            get => ShowPatientSessions ? false : IsOpenButtonEnabled();
        }

        public bool IsDentalChartADA => _siteManager.IsDentalChartADA;

        public bool IsDentalChartFDI => _siteManager.IsDentalChartFDI;

        public bool IsVisible { get; set; }
        public OpenMediaViewModel OpenMediaViewModel { get; private set; }

        /// <summary>
        /// The setter stores without comparing and always raises the four texts and icons that
        /// depend on this flag.
        /// </summary>
        public bool ShowPatientSessions {
            set {
                _showPatientSessions = value;
                RaisePropertyChanged(nameof(HeadlineText));
                RaisePropertyChanged(nameof(SwitchIconImage));
                RaisePropertyChanged(nameof(SwitchLabel));
                RaisePropertyChanged(nameof(SwitchButtonTooltip));
            }
            get => _showPatientSessions;
        }

        public ICommand OpenPatientSelectionWorkspaceCommand => _openPatientSelectionWorkspaceCommand;

        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

        /// <summary>
        /// The setter raises a change only if the key differs, but always updates the session
        /// timeline; for example CREATION_TIME sets IsSortByLastModified to false and LAST_MODIFIED
        /// sets it to true.
        /// </summary>
        public string SelectedSortItem {
            set {
                CompareSetRaiseProperty(ref _selectedSortItem, value, () => SelectedSortItem);
                TimelineViewModel.TimelineSessionViewModel.IsSortByLastModified = value == LAST_MODIFIED;
            }
            get {
                // A null or whitespace key is replaced by LAST_MODIFIED on read without raising a
                // change, so the first read returns that default.
                if (StringExtensions.IsNullOrWhiteSpace(_selectedSortItem)) _selectedSortItem = LAST_MODIFIED;
                return _selectedSortItem;
            }
        }

        public string SwitchButtonTooltip => ShowPatientSessions
            ? MediaManagementResources.TimelineSwitchToMedia_Tooltip
            : MediaManagementResources.TimelineSwitchToSessions_Tooltip;

        /// <summary>
        /// A new BitmapImage is created on every read.
        /// </summary>
        public BitmapImage SwitchIconImage => CreateGoToSessionsIcon(ShowPatientSessions);

        public string SwitchLabel =>
            ShowPatientSessions
                ? MediaManagementResources.Label_SwitchToTimeLine
                : MediaManagementResources.Label_SwitchToSession;

        public OwsUICommand SwitchPatientSessionViewCommand { get; }

        #endregion
        
        
        /// <summary>
        /// Read under the same lock that GetReadyForUsage uses to set the flag.
        /// </summary>
        public bool IsReadyForUsage {
            get {
                lock (_lock) {
                    return _isReadyForUsage;
                }
            }
        }
        /// <summary>
        /// The explicit interface members below only forward to the public members of the same
        /// name.
        /// </summary>
        bool ITwoPhaseInitializable.IsReadyForUsage => IsReadyForUsage;
        bool IMediaManagementViewModel.IsVisible {
            get => IsVisible;
            set => IsVisible = value;
        }
        OpenMediaViewModel IMediaManagementViewModel.OpenMediaViewModel => OpenMediaViewModel;
        bool IMediaManagementViewModel.ShowPatientSessions {
            get => ShowPatientSessions;
            set => ShowPatientSessions = value;
        }
        ITimelineViewModel IMediaManagementViewModel.TimelineViewModel => TimelineViewModel;
        bool IMediaManagementViewModel.IsDentalChartADA => IsDentalChartADA;
        bool IMediaManagementViewModel.IsDentalChartFDI => IsDentalChartFDI;

        #region Public methods

        /// <summary>
        /// Invokes property changed events to ensure all view elements are aware of changes
        /// to the media state. 
        /// </summary>
        public void RaiseChangeOpenButtonText() {
            RaisePropertyChanged(nameof(OpenButtonEnabled));
            RaisePropertyChanged(nameof(OpenChooseButtonEnabled));
            RaisePropertyChanged(nameof(OpenButtonText));
            RaisePropertyChanged(nameof(OpenButtonIcon));
        }

        /// <summary>
        /// Clears selection in the model first so the refreshed button properties see the empty
        /// selection.
        /// </summary>
        public void ResetMediaSelection() {
            Model.DeselectAllMedia();
            RaiseChangeOpenButtonText();
        }

        /// <summary>
        /// Ignores a null container, and also any container that arrives before the presentation
        /// modules are initialized, so such media are not displayed through this path; otherwise
        /// the single container is wrapped in a one-element array for the model.
        /// </summary>
        public override void MediaRegister(object sender, OwsValueEventArgs<IMediaSummaryContainer> args) {
            if (args.Value == null) return;
            if (!_mediaManagementPresentationModule.AreModulesInitialized) return;

            Model.DisplayMedia(new[] { args.Value });
        }

        /// <summary>
        /// Only the first call sets the flag and attaches the selection and view-request handlers;
        /// later calls return at once, which keeps the handlers from being attached twice. The
        /// method returns null in every case.
        /// </summary>
        public object GetReadyForUsage(object context) {
            lock (_lock) {
                if (_isReadyForUsage) return null;
                _isReadyForUsage = true;
            }
            TimelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged +=
                SelectedMediaItemsOnCollectionChanged;
            TimelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged +=
                SelectedSessionItemsOnCollectionChanged;
            TimelineViewModel.RequestMediaManagementViewAction += OnRequestMediaManagementViewAction;
            RaisePropertyChanged(nameof(IsReadyForUsage));
            return null;
        }
        object ITwoPhaseInitializable.GetReadyForUsage(object context) => GetReadyForUsage(context);
        void IMediaManagementViewModel.RaiseChangeOpenButtonText() => RaiseChangeOpenButtonText();
        void IMediaManagementViewModel.ResetMediaSelection() => ResetMediaSelection();

        #endregion

        #region Internal methods

        /// <summary>
        /// After the base handling, both commands re-evaluate their can-execute state against the
        /// new selection.
        /// </summary>
        internal override void OnSelectedItemsChanged() {
            base.OnSelectedItemsChanged();
            _openPatientSelectionWorkspaceCommand.RaiseCanExecuteChanged();
            MediaOpenCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Handlers are taken off the old model before being attached to the new one, so a replaced
        /// model no longer triggers button refreshes. If the new model is null, OpenMediaViewModel
        /// stays null, so OpenButtonText returns "..." and OpenButtonIcon returns null.
        /// </summary>
        protected override void ModelChanged(IMediaManagementModel oldModel, IMediaManagementModel newModel) {
            base.ModelChanged(oldModel, newModel);
            if (oldModel != null) {
                oldModel.SelectedMediaModelsChanged -= ModelOnSelectedMediaModelsChanged;
                oldModel.SelectedMediaModelsStateReseted -= OldModelOnSelectedMediaModelsStateReseted;
                OpenMediaViewModel = null;
                RaisePropertyChanged(nameof(OpenMediaViewModel));
            }
            if (newModel == null) return;

            newModel.SelectedMediaModelsChanged += ModelOnSelectedMediaModelsChanged;
            newModel.SelectedMediaModelsStateReseted += OldModelOnSelectedMediaModelsStateReseted;
            // Wraps the new model's OpenMediaModel, which GetDefaultWorkspace reads through Phases
            // for the button text and icon.
            OpenMediaViewModel = new OpenMediaViewModel(newModel.OpenMediaModel, _uiResourceRegistrar);
            RaisePropertyChanged(nameof(OpenMediaViewModel));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// true, meaning the session view is shown, loads the switch-to-media-timeline image; false
        /// loads the switch-to-session image; both are pack URIs into the module assembly's
        /// resources.
        /// </summary>
        private static BitmapImage CreateGoToSessionsIcon(bool isSessionIcon) {
            BitmapImage result = new BitmapImage();
            if (isSessionIcon) {
                result.BeginInit();
                result.UriSource =
                    new Uri(
                        "pack://application:,,,/Evvovik.Presentation.MediaManagementModule;component/Resources/IconSwitchtoTimelineMedia.png");
                result.EndInit();
            }
            else {
                result.BeginInit();
                result.UriSource =
                    new Uri(
                        "pack://application:,,,/Evvovik.Presentation.MediaManagementModule;component/Resources/IconSwitchtoTimelineSession.png");
                result.EndInit();
            }

            return result;
        }

        /// <summary>
        /// Switching is allowed only while the view is visible and the timeline reports that it can
        /// switch.
        /// </summary>
        private bool CanExecuteSwitchPatientSessionView(object arg) {
            return IsVisible && TimelineViewModel.CanSwitchToSessionView();
        }

        /// <summary>
        /// Evaluates if Commands open-dynamical or open-with-selectaion are executeable. 
        /// </summary>
        private bool CanOpenSuitableWorkspace(object param) {
            // Requires initialized modules, a model, a non-empty selection in whichever timeline
            // view is current, and at least one suitable new workspace marked as preferred.
            if (!_mediaManagementPresentationModule.AreModulesInitialized) return false;
            
            if (Model == null || TimelineViewModel.Current.SelectedItems == null ||
                !TimelineViewModel.Current.SelectedItems.Any()) return false;
            return Model.OpenMediaModel.SuitableNewWorkspaces.Any(i => (i.IsPrefered));
        }

        /// <summary>
        /// Searches the phases in order and returns the first new workspace marked default, or null
        /// if none is.
        /// </summary>
        private WorkspaceViewModel GetDefaultWorkspace() {
            return OpenMediaViewModel.Phases.SelectMany(phaseViewModel => phaseViewModel.NewWorkspaces)
                                      .FirstOrDefault(workspaceViewModel => workspaceViewModel.IsDefault);
        }

        private bool IsOpenButtonEnabled() {
            // Runs on every read of OpenButtonEnabled and OpenChooseButtonEnabled in the media
            // view, asking WPF to re-query all command can-execute states.
            CommandManager.InvalidateRequerySuggested();
            if (!_mediaManagementPresentationModule.AreModulesInitialized) return false;
            
            // Unlike CanOpenSuitableWorkspace, this checks the model's selected media rather than
            // the timeline's selected items.
            if (Model == null || !Model.SelectedMediaModels.Any() || !Model.OpenMediaModel.SuitableNewWorkspaces.Any())
                return false;
            return Model.OpenMediaModel.SuitableNewWorkspaces.Any(i => i.IsPrefered);
        }

        private void ModelOnSelectedMediaModelsChanged() {
            RaiseChangeOpenButtonText();
        }

        /// <summary>
        /// A reset of the model's selection state refreshes the buttons just like a selection
        /// change.
        /// </summary>
        private void OldModelOnSelectedMediaModelsStateReseted() {
            RaiseChangeOpenButtonText();
        }

        private void OnRequestMediaManagementViewAction() {
            // Casts to the concrete MediaManagementModel, so a different IMediaManagementModel
            // implementation causes an InvalidCastException here.
            TimelineViewModel.MediaManagementView = ((MediaManagementModel)Model).MediaManagementView;
        }

        /// <summary>
        /// In the session view the selected session is restored; in the media view the model opens
        /// its suitable workspace. Both paths then request a selection reset.
        /// </summary>
        private void OpenSuitableWorkspace(object param) {
            if (!_mediaManagementPresentationModule.AreModulesInitialized) return;
            
            if (ShowPatientSessions) {
                TimelineViewModel.TimelineSessionViewModel.RestoreSelectedSession();
            }
            else {
                Model.OpenSuitableWorkspace();
            }
            OnResetSelectionRequired();
        }

        /// <summary>
        /// Pushes the whole current selection to the model, read from the current timeline rather
        /// than from the event arguments, and only while the media view is shown. Every selected
        /// item is cast to TimelineMediaItemViewModel, so any other item type throws.
        /// </summary>
        private void SelectedMediaItemsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
            if (TimelineViewModel.ShowsPatientSessions) return;
            Model.SelectMedia(
                TimelineViewModel.Current.SelectedItems.Select(ti => ((TimelineMediaItemViewModel)ti).ToMediaSummary()));
        }

        /// <summary>
        /// Session selection only changes button state, so nothing is pushed to the model.
        /// </summary>
        private void SelectedSessionItemsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
            if (!TimelineViewModel.ShowsPatientSessions) return;

            // Enable/Disable the OpenMediaButton
            RaiseChangeOpenButtonText();
        }

        /// <summary>
        /// The timeline performs the switch; ShowPatientSessions is updated through the interface
        /// setter, not here.
        /// </summary>
        private void SwitchPatientSessionView(object param) {
            TimelineViewModel.SwitchPatientSessionView();
        }

        #endregion
    }
}
