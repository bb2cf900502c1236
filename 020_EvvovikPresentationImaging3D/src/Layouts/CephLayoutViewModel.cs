/*
 * Coordinates the frames of a ceph layout: a ceph frame and a slice frame held here, plus an axial
 * slice frame and a 3D perspective frame from the base class. InitializeSynchronization links the
 * frames so that the focus point is shared by the axial, slice and perspective frames. Brightness,
 * contrast and gamma are shared by the axial and slice frames only, and so are filter changes, in
 * both directions. Rectangle annotations are also linked. Uninitialize undoes this setup and must
 * run only after InitializeSynchronization. A focus point line thickness event is subscribed in
 * the constructor and unsubscribed in Uninitialize.
 */
using System.Collections.Generic;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Tools;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal class CephLayoutViewModel : Imaging3DLayoutViewModel<ICephLayout>, ICephLayoutViewModel
    {
        private readonly ILoggerService _loggerService;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly OwsEventAggregator _eventAggregator;

        private IMediaFrameViewModel _sliceVolume;
        private IMediaFrameViewModel _cephVolume;
        /// <summary>
        /// Built in InitializeSynchronization and set back to null in Uninitialize, so it is null
        /// outside that window.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _focusPointSynchronizer;
        private PropertySynchronizer<IMediaFrameModel> _toneMappingPropertySynchronizer;

        public CephLayoutViewModel(ICephLayout imaging3DLayout, ILoggerService loggerService, INotifyPropertyChangedListener notifyPropertyChangedListener, OwsEventAggregator eventAggregator) : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _loggerService = loggerService;
            _eventAggregator = eventAggregator;
            // The subscription lives as long as this view model until Uninitialize removes it.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Subscribe(OnFocusPointLineThicknessChanged, OwsThreadOption.PublisherThread);
        }
        public IMediaFrameViewModel SliceVolume
        {
            get => _sliceVolume;
            set => CompareSetRaiseProperty(ref _sliceVolume, value, () => SliceVolume);
        }

        public IMediaFrameViewModel CephVolume
        {
            get => _cephVolume;
            set => CompareSetRaiseProperty(ref _cephVolume, value, () => CephVolume);
        }

        /// <summary>
        /// Dereferences both synchronizers without a null check, so calling this before
        /// InitializeSynchronization, or calling it twice, throws a NullReferenceException.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            // Removes the same property and models that InitializeSynchronization added, keeping
            // the two methods in step.
            _focusPointSynchronizer.RemoveSyncProperty<IOwsFocusPoint>(m => m.FocusPoint);
            _focusPointSynchronizer.Remove(AxialSliceVolume.Model);
            _focusPointSynchronizer.Remove(SliceVolume.Model);
            _focusPointSynchronizer.Remove(Perspective3DVolume.Model);
            _focusPointSynchronizer = null;
            _toneMappingPropertySynchronizer.RemoveSyncProperty<double>(m => m.Brightness);
            _toneMappingPropertySynchronizer.RemoveSyncProperty<double>(m => m.Contrast);
            _toneMappingPropertySynchronizer.RemoveSyncProperty<double>(m => m.Gamma);
            _toneMappingPropertySynchronizer.Remove(AxialSliceVolume.Model);
            _toneMappingPropertySynchronizer.Remove(SliceVolume.Model);
            _toneMappingPropertySynchronizer = null;
            // Drops the filter listeners attached in SynchronizeFilters.
            _notifyPropertyChangedListener.DetachAll();
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Unsubscribe(OnFocusPointLineThicknessChanged);
        }
        /// <summary>
        /// Call this only once SliceVolume and the base frames are assigned, because every step
        /// reads their Model.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _focusPointSynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _focusPointSynchronizer.AddSyncProperty<IOwsFocusPoint>(m => m.FocusPoint);
            _focusPointSynchronizer.Add(AxialSliceVolume.Model);
            _focusPointSynchronizer.Add(SliceVolume.Model);
            _focusPointSynchronizer.Add(Perspective3DVolume.Model);

            _toneMappingPropertySynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _toneMappingPropertySynchronizer.AddSyncProperty<double>(m => m.Brightness);
            _toneMappingPropertySynchronizer.AddSyncProperty<double>(m => m.Contrast);
            _toneMappingPropertySynchronizer.AddSyncProperty<double>(m => m.Gamma);
            _toneMappingPropertySynchronizer.Add(AxialSliceVolume.Model);
            _toneMappingPropertySynchronizer.Add(SliceVolume.Model);

            // SliceVolume.Model must implement IMediaFrameVolSliceProjection, or this cast throws
            // InvalidCastException.
            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, AxialSliceVolume.Model, (IMediaFrameVolSliceProjection)SliceVolume.Model);
            SynchronizeFilters();
        }
        /// <summary>
        /// Lists CephVolume even though it takes part in none of the synchronizers, so it still
        /// counts among the layout's frames.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModel>()
            {
                CephVolume,
                Perspective3DVolume,
                AxialSliceVolume,
                SliceVolume
            };
        }

        private void SynchronizeFilters()
        {
            // Each listener copies filters from the frame that changed to the other one, so a
            // change on either side reaches its partner.
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, i => i.Filters, () => { UpdateFilters(AxialSliceVolume.Model, SliceVolume.Model); });
            _notifyPropertyChangedListener.Attach(SliceVolume.Model, i => i.Filters, () => { UpdateFilters(SliceVolume.Model, AxialSliceVolume.Model); });
        }

        /// <summary>
        /// Applies the new thickness only to the two slice frames; the perspective frame shares the
        /// focus point but does not receive this update.
        /// </summary>
        private void OnFocusPointLineThicknessChanged(FocusPointLineThicknessChangedEventArgs focusPointLineThicknessChangedEventArgs)
        {
            var thickness = focusPointLineThicknessChangedEventArgs.NewValue;
            UpdateFocusPointAnnotationLineThickness(AxialSliceVolume, thickness);
            UpdateFocusPointAnnotationLineThickness(SliceVolume, thickness);
        }
    }
}
