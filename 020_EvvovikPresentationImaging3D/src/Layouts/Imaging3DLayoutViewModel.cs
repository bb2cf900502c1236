/*
 * Base view model for a 3D imaging layout: it wraps a layout model, exposes its minimum size, and
 * holds the axial slice, perspective 3D and currently focused frame view models with change
 * notification. The frame list is built lazily from a subclass hook. Subclasses use the protected
 * helpers to mirror a one-step filter chain change from one frame model onto another and to keep
 * rectangle annotations matched to slice projections' effective slices. That matching is done
 * through the listener passed into the constructor, and another helper adjusts focus-point line
 * thickness. Maximize requests are only forwarded as events to whoever hosts the layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal abstract class Imaging3DLayoutViewModel<TImaging3DLayout> : ViewModelBase<TImaging3DLayout>, IImaging3DLayoutViewModel
        where TImaging3DLayout : class, IImaging3DLayout
    {
        #region Fields

        /// <summary>
        /// Used to attach re-synchronization callbacks when a projection's EffectiveSlice changes,
        /// and shared by every synchronization this instance sets up.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        
        private IMediaFrameViewModel _currentMediaFrame;
        private IMediaFrameViewModelVolSliceProjection _axialSliceViewModel;
        private IMediaFrameViewModel _perspective3DViewModel;
        private ObservableCollection<IMediaFrameViewModel> _mediaFrames;

        #endregion

        #region Constructors

        protected Imaging3DLayoutViewModel(TImaging3DLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            Model = imaging3DLayout;
        }

        #endregion

        #region Events

        public event EventHandler MaximizeViewRequested;
        public event EventHandler MaximizeViewResetRequested;

        #endregion

        #region Properties

        public double MinWidth
        {
            get { return Model.MinWidth; }
        }

        public double MinHeight
        {
            get { return Model.MinHeight; }
        }

        public IMediaFrameViewModel CurrentMediaFrame
        {
            get { return _currentMediaFrame; }
            set { CompareSetRaiseProperty(ref _currentMediaFrame, value, () => CurrentMediaFrame); }
        }

        public IEnumerable<IMediaFrameViewModel> MediaFrames
        {
            // Built on the first read from CollectMediaFrames and then cached; nothing here
            // rebuilds it, so later changes to the frame properties do not alter the list.
            get { return _mediaFrames ?? (_mediaFrames = new ObservableCollection<IMediaFrameViewModel>(CollectMediaFrames())); }
        }

        public IMediaFrameViewModelVolSliceProjection AxialSliceVolume
        {
            get { return _axialSliceViewModel; }
            set { CompareSetRaiseProperty(ref _axialSliceViewModel, value, () => AxialSliceVolume); }
        }

        public IMediaFrameViewModel Perspective3DVolume
        {
            get { return _perspective3DViewModel; }
            set { CompareSetRaiseProperty(ref _perspective3DViewModel, value, () => Perspective3DVolume); }
        }

        #endregion

        #region Funcs

        /// <summary>
        /// Called only on the first read of MediaFrames, so subclasses should have their frames in
        /// place before that read.
        /// </summary>
        protected abstract IEnumerable<IMediaFrameViewModel> CollectMediaFrames();

        #endregion

        #region Callbacks

        /// <summary>
        /// With no subscribers the request is silently dropped.
        /// </summary>
        public void RequestMaximizeView()
        {
            if (MaximizeViewRequested != null)
                MaximizeViewRequested(this, EventArgs.Empty);
        }

        public void RequestResetMaximizeView()
        {
            if (MaximizeViewResetRequested != null)
                MaximizeViewResetRequested(this, EventArgs.Empty);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Has no base behavior; layouts that hold resources override it.
        /// </summary>
        public virtual void Uninitialize()
        {
        }

        /// <summary>
        /// Brings oldModel's filter chain in line with changedmodel's on the assumption that the
        /// two differ by one added or removed filter. It compares chain elements with Equals but
        /// removes by each element's Filter.
        /// </summary>
        protected void UpdateFilters(IMediaFrameModel changedmodel, IMediaFrameModel oldModel)
        {
            var filterNew = changedmodel.Filters.Count;
            var filterOld = oldModel.Filters.Count;
            // Equal counts mean no change is applied, even if the contents differ.
            if (filterNew != filterOld)
            {
                if (filterNew > filterOld)
                {
                    // Only the last filter is appended, e.g. new count 3 and old count 2 adds
                    // changedmodel.Filters[2].
                    var filter = changedmodel.Filters[filterNew - 1];
                    IList<IFilterChainElement> filterListDelta = new List<IFilterChainElement>(1);
                    filterListDelta.Add(filter);
                    oldModel.Add(filterListDelta);
                }
                else
                {
                    bool removed = false;
                    // Walks the shared prefix and removes the first old item that differs, e.g.
                    // old [A,B,C] and new [A,C] removes B at index 1.
                    for (int i = 0; i < filterNew; i++)
                    {
                        var filterNewItem = changedmodel.Filters[i];
                        var filterOldItem = oldModel.Filters[i];
                        if (!filterNewItem.Equals(filterOldItem))
                        {
                            IList<IOwsViewFilter> filterListDelta = new List<IOwsViewFilter>(1);
                            filterListDelta.Add(filterOldItem.Filter);
                            oldModel.Remove(filterListDelta);
                            removed = true;
                            break;
                        }
                    }
                    // No mismatch in the prefix means the tail was dropped, e.g. old [A,B,C] and
                    // new [A,B] removes C.
                    if (!removed)
                    {
                        var filter = oldModel.Filters[filterOld - 1];
                        IList<IOwsViewFilter> filterListDelta = new List<IOwsViewFilter>(1);
                        filterListDelta.Add(filter.Filter);

                        oldModel.Remove(filterListDelta);
                    }
                }
            }
        }

        /// <summary>
        /// For each projection, it attaches a callback so later EffectiveSlice changes re-sync,
        /// then syncs once right away so the annotation matches the current slice.
        /// </summary>
        protected void SynchronizeRectangleAnnotations(IAnnotationHost annotationHost, params IMediaFrameVolSliceProjection[] mediaFrameVolSliceProjections)
        {
            mediaFrameVolSliceProjections.ForEach(i =>
            {
                _notifyPropertyChangedListener.Attach(i, () => i.EffectiveSlice, () => SynchronizeRectangleAnnotation(annotationHost, i));
                SynchronizeRectangleAnnotation(annotationHost, i);
            });
        }

        protected void UpdateFocusPointAnnotationLineThickness(IMediaFrameViewModel mediaFrameViewmodel, double newThickness)
        {
            // The interactor line is drawn one unit thicker than the visible line, e.g. 2.0 gives
            // 3.0.
            var interactorThickness = newThickness + 1.0;
            // A null view model or a frame without a focus-point annotation leaves everything
            // unchanged; only the first such annotation is updated.
            var focusAnotation = mediaFrameViewmodel?.Annotations.OfType<FocusPointAnnotationModel>().FirstOrDefault();
            if (focusAnotation != null)
            {
                focusAnotation.FocusPointLineThickness = newThickness;
                focusAnotation.FocusPointInteractorLineThickness = interactorThickness;
            }
        }
        private void SynchronizeRectangleAnnotation(IAnnotationHost annotationHost, IMediaFrameVolSliceProjection mediaFrameVolSliceProjection)
        {
            // Matches the annotation whose MediaFrameSliceGuid equals the projection's Guid; if
            // none matches, nothing is changed.
            var annotation = annotationHost.Annotations.OfType<RectangleAnnotationModel>().FirstOrDefault(i => i.MediaFrameSliceGuid == mediaFrameVolSliceProjection.Guid);
            if (annotation != null)
                annotation.Rectangle = mediaFrameVolSliceProjection.EffectiveSlice;
        }

        #endregion
    }
}
