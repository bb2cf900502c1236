/*
 * Base view model for a 3D imaging layout: it wraps a layout model, exposes that model's minimum
 * size, and holds the current, axial slice and 3D perspective frame view models, raising change
 * notifications when any of them is replaced. Derived classes supply the frame list through
 * CollectMediaFrames, which runs on the first read of MediaFrames. Maximize requests are only
 * passed on as events. Protected helpers keep two frame models' filter chains in step by one
 * element, keep rectangle annotations aligned with a slice's plane and focus point, and set focus
 * point line thicknesses.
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
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Imaging3D.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.Layouts
{
	internal abstract class Imaging3DLayoutViewModel<TImaging3DLayout> : ViewModelBase<TImaging3DLayout>,
	                                                                     IImaging3DLayoutViewModel
		where TImaging3DLayout : class, IImaging3DLayout
	{
		private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

		private IMediaFrameViewModelVolProjection _currentMediaFrame;

		private IMediaFrameViewModelVolSliceProjection _axialSliceViewModel;

		private IMediaFrameVol3DViewModel _perspective3DViewModel;

		private ObservableCollection<IMediaFrameViewModelVolProjection> _mediaFrames;

		public event EventHandler MaximizeViewRequested;
		public event EventHandler MaximizeViewResetRequested;

		public double MinWidth => Model.MinWidth;
		public double MinHeight => Model.MinHeight;

		public IMediaFrameViewModelVolProjection CurrentMediaFrame
		{
			get => _currentMediaFrame;
			set => CompareSetRaiseProperty(ref _currentMediaFrame, value, () => CurrentMediaFrame);
		}

		/// <summary>
		/// Built lazily: the first read calls CollectMediaFrames and caches the result, so later
		/// reads never call it again.
		/// </summary>
		public IEnumerable<IMediaFrameViewModelVolProjection> MediaFrames =>
			_mediaFrames ??
			(_mediaFrames = new ObservableCollection<IMediaFrameViewModelVolProjection>(CollectMediaFrames()));

		public IMediaFrameViewModelVolSliceProjection AxialSliceVolume
		{
			get => _axialSliceViewModel;
			set => CompareSetRaiseProperty(ref _axialSliceViewModel, value, () => AxialSliceVolume);
		}

		public IMediaFrameVol3DViewModel Perspective3DVolume
		{
			get => _perspective3DViewModel;
			set => CompareSetRaiseProperty(ref _perspective3DViewModel, value, () => Perspective3DVolume);
		}

		protected Imaging3DLayoutViewModel(TImaging3DLayout imaging3DLayout,
		                                   INotifyPropertyChangedListener notifyPropertyChangedListener)
		{
			// The listener is kept for SynchronizeRectangleAnnotations, which attaches change
			// handlers through it.
			_notifyPropertyChangedListener = notifyPropertyChangedListener;
			Model = imaging3DLayout;
		}

		public void RequestMaximizeView() => MaximizeViewRequested?.Invoke(this, EventArgs.Empty);
		public void RequestResetMaximizeView() => MaximizeViewResetRequested?.Invoke(this, EventArgs.Empty);

		public virtual void Uninitialize()
		{ }

		protected abstract IEnumerable<IMediaFrameViewModelVolProjection> CollectMediaFrames();

		/// <summary>
		/// Moves oldModel's filter chain one step toward changedmodel's, assuming the two differ by
		/// at most one element. With equal counts nothing happens, even if elements differ. If
		/// changedmodel is longer, only its last filter is added to oldModel.
		/// </summary>
		protected void UpdateFilters(IMediaFrameModel changedmodel, IMediaFrameModel oldModel)
		{
			var count = changedmodel.Filters.Count;
			var count2 = oldModel.Filters.Count;
			if (count == count2)
			{
				return;
			}

			if (count > count2)
			{
				var filterChainElement3 = changedmodel.Filters[count - 1];
				var list4 = new List<IFilterChainElement>(1);
				list4.Add(filterChainElement3);
				oldModel.Add(list4);
				return;
			}

			// With a shorter changedmodel, the first index whose elements differ marks the removed
			// filter, so oldModel's element there is removed. Example: changed [A,C] and old
			// [A,B,C] differ at index 1, so B is removed.
			var flag2 = false;
			for (var i = 0; i < count; i++)
			{
				var filterChainElement = changedmodel.Filters[i];
				var other = oldModel.Filters[i];
				if (!filterChainElement.Equals(other))
				{
					var list = new List<IOwsViewFilter>(1);
					list.Add(other.Filter);
					oldModel.Remove(list);
					flag2 = true;
					break;
				}
			}

			if (flag2)
			{
				return;
			}

			// Every element of the shorter chain matched, so the extra one is oldModel's last.
			// Example: changed [A,B] and old [A,B,C] remove C. count2 is at least 1 here because
			// it exceeds count.
			var list3 = new List<IOwsViewFilter>(1);
			var filterChainElement2 = oldModel.Filters[count2 - 1];
			list3.Add(filterChainElement2.Filter);
			oldModel.Remove(list3);
		}

		protected void SynchronizeRectangleAnnotations(IAnnotationHost           annotationHost,
		                                               params IMediaFrameVolSliceProjection[] mediaFrameVolSliceProjections)
		{
			// For each frame, handlers re-align its rectangle whenever EffectiveSlice or
			// FocusPoint changes, and one immediate call aligns it to the current state before any
			// change fires.
			mediaFrameVolSliceProjections.ForEach(delegate(IMediaFrameVolSliceProjection frame)
			{
				_notifyPropertyChangedListener.Attach(frame, () => frame.EffectiveSlice,
				                                      delegate
				                                      {
					                                      synchronizeRectangleAnnotation(annotationHost, frame);
				                                      });
				_notifyPropertyChangedListener.Attach(frame, () => frame.FocusPoint,
				                                      delegate
				                                      {
					                                      synchronizeRectangleAnnotation(annotationHost, frame);
				                                      });
				synchronizeRectangleAnnotation(annotationHost, frame);
			});
		}

		protected void UpdateFocusPointAnnotationLineThickness(IMediaFrameViewModel mediaFrameViewmodel,
		                                                       double newThickness)
		{
			// A null view model or no FocusPointAnnotationModel among its annotations makes the
			// method do nothing.
			var focusPointAnnotationModel =
				mediaFrameViewmodel?.Annotations.OfType<FocusPointAnnotationModel>().FirstOrDefault();

			if (focusPointAnnotationModel == null) return;
			// The interactor line is drawn one unit thicker than the focus point line; for
			// example, a newThickness of 2.0 gives an interactor thickness of 3.0.
			const Double FOCUS_POINT_INTERACTOR_LINE_THICKNESS_RELATIVE_TO_FOCUS_POINT_LINE_THICKNESS = 1.0;
			var interactorNewThickness = newThickness + FOCUS_POINT_INTERACTOR_LINE_THICKNESS_RELATIVE_TO_FOCUS_POINT_LINE_THICKNESS;
			focusPointAnnotationModel.FocusPointLineThickness = newThickness;
			focusPointAnnotationModel.FocusPointInteractorLineThickness = interactorNewThickness;
		}
		
		private static void synchronizeRectangleAnnotation(IAnnotationHost                mediaFrame,
		                                                   IMediaFrameVolSliceProjection mediaFrameVolSliceProjection)
		{
			// Only the first rectangle annotation whose MediaFrameSliceGuid matches this frame's
			// Guid is updated; rectangles of other frames are left alone.
			var annotationModel = (from frame in mediaFrame.Annotations.OfType<RectangleAnnotationModel>()
			                       where frame.MediaFrameSliceGuid == mediaFrameVolSliceProjection.Guid
			                       select frame).FirstOrDefault();
			if (annotationModel == null) return;  // we do nor yet have an annotation for this frame
			var position = mediaFrameVolSliceProjection.FocusPoint.Position;
			var effectiveSlice = mediaFrameVolSliceProjection.EffectiveSlice;
			// The rectangle is anchored at the focus point and spanned by the effective slice's U
			// and V axes, so it lies in the slice's plane.
			var rectangle = new OrientedRectangle
			{
				P = position,
				U = effectiveSlice.U,
				V = effectiveSlice.V
			};
			annotationModel.Rectangle = rectangle;
		}
	}
}
