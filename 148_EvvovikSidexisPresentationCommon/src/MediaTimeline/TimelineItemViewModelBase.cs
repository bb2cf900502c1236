/*
 * Abstract base for the view model of one item on a media timeline: it holds display state (name,
 * opacity, selection, preview and status flags) and raises change notifications through
 * CompareSetRaiseProperty. Each item keeps one brush, set by SetBrushes or cleared by
 * ResetBrushes, and both raise BrushesUpdated. The brush properties derive bordered and mirrored
 * variants from that brush through TimelineBrushGenerator, and fall back to a static shared set
 * when the generator returns null. Selection, right-click, mouse and layout actions only raise
 * events, so a container subscribed to them does the work. Subclasses supply the key, icons,
 * regions, preview path and sort date.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public abstract class TimelineItemViewModelBase : NotifyPropertyChangedBase, ITimelineItemViewModelBase
    {
        /// <summary>
        /// Shared by all instances as the fallback for every brush property, looked up by border
        /// type and mirror flag; it is assigned when the queued PerformBrushGeneration runs on the
        /// UI dispatcher.
        /// </summary>
        private static BrushDictionary _initialBrushes;

        /// <summary>
        /// Null until SetBrushes is called; while null, BackGroundBrush and the generated variants
        /// use the shared fallback set.
        /// </summary>
        private Brush _brush;

        private bool _isPreviewed;

        private bool _isSelected;

        private Guid _attachedDataGuid;

        private bool _isDeleted;

        private bool _isOutsourced;

        private DateTime _creationDateTime;

        private string _name;

        private string _verboseName;

        private double _opacity;

        private MediaClassification _mediaClassification;

        private bool _isHidden;

        private bool? _wasCreatedOnSite;

        public abstract string PreviewImagePath { get; }

        public abstract bool HasDiagnosis { get; }

        public abstract int Key { get; }

        public abstract bool IsEnabled { get; set; }

        public abstract ImageSource Icon { get; set; }

        public abstract ImageSource BigIcon { get; set; }

        public abstract ObservableCollection<AnatomicRegionName> AnatomicRegions { get; }

        public abstract DateTime DateTimeToSortBy { get; }

        /// <summary>
        /// Runs once per type before first use, but only queues the brush generation, so
        /// _initialBrushes is assigned later on the dispatcher.
        /// </summary>
        static TimelineItemViewModelBase()
        {
            GenerateInitialBrushes();
        }

        /// <summary>
        /// Opacity starts fully opaque and BrushUpdateRequired starts true; selection and preview
        /// start cleared.
        /// </summary>
        internal TimelineItemViewModelBase(IMediaDescriptorNameResolver mediaDescriptorNameResolver)
        {
            _opacity = 1.0;
            BrushUpdateRequired = true;
            _isPreviewed = false;
            _isSelected = false;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
        }

        private bool _brushUpdateRequired;

        public bool BrushUpdateRequired { get => _brushUpdateRequired; set => _brushUpdateRequired = value; }

        public string Name
        {
            get => _name;
            set => CompareSetRaiseProperty(ref _name, value, () => Name);
        }

        public double Opacity
        {
            get => _opacity;
            // Uses the overload that takes a callback, so OnOpacityChanged raises
            // UpdateBrushOpacity for brush listeners as well as the normal property notification.
            set => CompareSetRaiseProperty(ref _opacity, value, null, null, nameof(Opacity), OnOpacityChanged);
        }

        /// <summary>
        /// Drops the time of day and formats with the current culture's short date pattern, so
        /// items sorted at 09:00 and 14:30 on the same day get the same group name.
        /// </summary>
        public string GroupName
        {
            get
            {
                DateTime dateTime = DateTimeToSortBy;
                dateTime = dateTime.Date;
                return dateTime.ToShortDateString();
            }
        }

        public bool BrushIsLoaded => _brush != null;

        /// <summary>
        /// Returns the raw brush without passing it through the generator.
        /// </summary>
        public Brush BackGroundBrush => _brush ?? _initialBrushes.TryGet(BrushBorderType.None, false);

        /// <summary>
        /// Each bordered variant calls the generator on every get with the mirror flag and border
        /// type; on null the fallback uses the same border type and mirror flag, here None and
        /// unmirrored.
        /// </summary>
        public Brush BrushWithoutBorder => TimelineBrushGenerator.Generate(_brush, false, BrushBorderType.None) ?? _initialBrushes.TryGet(BrushBorderType.None, false);

        public Brush BrushWithSelectedBorder => TimelineBrushGenerator.Generate(_brush, false, BrushBorderType.Selected) ?? _initialBrushes.TryGet(BrushBorderType.Selected, false);

        public Brush BrushWithPreviewedBorder => TimelineBrushGenerator.Generate(_brush, false, BrushBorderType.Previewed) ?? _initialBrushes.TryGet(BrushBorderType.Previewed, false);

        /// <summary>
        /// Mirrored variants pass true to both the generator and the fallback lookup, otherwise
        /// matching their unmirrored counterparts.
        /// </summary>
        public Brush MirrorBrushWithoutBorder => TimelineBrushGenerator.Generate(_brush, true, BrushBorderType.None) ?? _initialBrushes.TryGet(BrushBorderType.None, true);

        public Brush MirrorBrushWithSelectedBorder => TimelineBrushGenerator.Generate(_brush, true, BrushBorderType.Selected) ?? _initialBrushes.TryGet(BrushBorderType.Selected, true);

        public Brush MirrorBrushWithPreviewedBorder => TimelineBrushGenerator.Generate(_brush, true, BrushBorderType.Previewed) ?? _initialBrushes.TryGet(BrushBorderType.Previewed, true);

        public bool IsPreviewed
        {
            get => _isPreviewed;
            set => CompareSetRaiseProperty(ref _isPreviewed, value, () => IsPreviewed);
        }

        public bool IsSelected
        {
            get => _isSelected;
            // The OnIsSelectedChanged callback reports the new selection state to
            // ItemSelectedEvent subscribers.
            set => CompareSetRaiseProperty(ref _isSelected, value, null, null, nameof(IsSelected), OnIsSelectedChanged);
        }

        public Guid AttachedDataGuid
        {
            get => _attachedDataGuid;
            // Identity and status setters are protected, so only subclasses fill them, each
            // raising its own property notification.
            protected set => CompareSetRaiseProperty(ref _attachedDataGuid, value, () => AttachedDataGuid);
        }

        public bool IsDeleted
        {
            get => _isDeleted;
            protected set => CompareSetRaiseProperty(ref _isDeleted, value, () => IsDeleted);
        }

        public bool IsHidden
        {
            get => _isHidden;
            protected set => CompareSetRaiseProperty(ref _isHidden, value, () => IsHidden);
        }

        public event Action MouseEnterBehaviourEvent;

        public event Action MouseLeaveBehaviourEvent;

        public string VerboseName
        {
            get => _verboseName;
            protected set => CompareSetRaiseProperty(ref _verboseName, value, () => VerboseName);
        }

        public bool IsOutsourced
        {
            get => _isOutsourced;
            protected set => CompareSetRaiseProperty(ref _isOutsourced, value, () => IsOutsourced);
        }

        public bool? WasCreatedOnSite
        {
            get => _wasCreatedOnSite;
            protected set => CompareSetRaiseProperty(ref _wasCreatedOnSite, value, () => WasCreatedOnSite);
        }

        public DateTime CreationDateTime
        {
            get => _creationDateTime;
            protected set => CompareSetRaiseProperty(ref _creationDateTime, value, () => CreationDateTime);
        }

        public MediaClassification MediaClassification
        {
            get => _mediaClassification;
            protected set => CompareSetRaiseProperty(ref _mediaClassification, value, () => MediaClassification);
        }

        public event Action UpdateBrushOpacity;

        private bool _isLocked;

        public bool IsLocked { get => _isLocked; set => _isLocked = value; }

        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;

        protected IMediaDescriptorNameResolver MediaDescriptorNameResolver => _mediaDescriptorNameResolver;

        public void FlowStackIfNeeded()
        {
            // Only relays to subscribers; the item does no stacking itself.
            FlowStackIfNeededEvent?.Invoke();
        }

        public event Action FlowStackIfNeededEvent;

        public event EventHandler<OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>> ItemSelectedEvent;

        /// <summary>
        /// Mouse enter and leave are relayed as parameterless events for the view to handle.
        /// </summary>
        public void DoMouseEnterBehaviour()
        {
            MouseEnterBehaviourEvent?.Invoke();
        }

        public void DoMouseLeaveBehaviour()
        {
            MouseLeaveBehaviourEvent?.Invoke();
        }

        public event EventHandler<OwsValueEventArgs<TimelineItemViewModelBase>> TotalSelectionResetRequiredEvent;

        /// <summary>
        /// Stores the brush and raises BrushesUpdated but raises no property notifications;
        /// RefreshUI raises them for BackGroundBrush and the three unmirrored brushes.
        /// </summary>
        public void SetBrushes(Brush brush)
        {
            this._brush = brush;
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if a subscriber leaves.
            EventHandler eventHandler = BrushesUpdated;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler BrushesUpdated;

        public void RefreshUI()
        {
            RaisePropertyChanged("BrushWithoutBorder");
            RaisePropertyChanged("BrushWithPreviewedBorder");
            RaisePropertyChanged("BrushWithSelectedBorder");
            RaisePropertyChanged("BackGroundBrush");
        }

        /// <summary>
        /// Clearing the brush makes the brush properties use the shared fallback set again, and
        /// BrushesUpdated tells listeners to re-read them.
        /// </summary>
        public void ResetBrushes()
        {
            _brush = null;
            EventHandler eventHandler = BrushesUpdated;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The reset request goes first so a container can clear other items' selection before this
        /// item sets IsSelected, which then raises ItemSelectedEvent.
        /// </summary>
        public void SelectExclusive()
        {
            TotalSelectionResetRequiredEvent?.Invoke(this, new OwsValueEventArgs<TimelineItemViewModelBase>(this));
            IsSelected = true;
        }

        /// <summary>
        /// With no right-click subscriber nothing happens, not even selection; with one, the item
        /// is selected exclusively before the event fires, so handlers see it selected.
        /// </summary>
        public void HandleRightClick()
        {
            EventHandler<OwsValueEventArgs<TimelineItemViewModelBase>> eventHandler = ItemRightClickedEvent;
            if (eventHandler != null)
            {
                SelectExclusive();
                eventHandler(this, new OwsValueEventArgs<TimelineItemViewModelBase>(this));
            }
        }

        private static void GenerateInitialBrushes()
        {
            // BeginInvoke queues the work and returns at once, so the shared brushes are built on
            // the UI dispatcher rather than during static construction.
            new UIDispatcherContext().BeginInvoke(new Action(PerformBrushGeneration));
        }

        private static void PerformBrushGeneration()
        {
            // Builds one base brush with no source brush and no mirroring, then expands it into
            // the keyed set that TryGet reads by border type and mirror flag.
            _initialBrushes = TimelineBrushGenerator.GenerateBrushSet(TimelineBrushGenerator.Generate(null, null, false, null));
        }

        private void OnOpacityChanged()
        {
            UpdateBrushOpacity?.Invoke();
        }

        private void OnIsSelectedChanged()
        {
            // Passes this item and the field's current value, so subscribers receive the selection
            // state just set.
            ItemSelectedEvent?.Invoke(this, new OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>(this, _isSelected));
        }

        public event EventHandler<OwsValueEventArgs<TimelineItemViewModelBase>> ItemRightClickedEvent;
    }
}
