/*
 * Extends the panorama media-frame view model with an inspector view model that mirrors the
 * frame's geometry. A command flips the inspector between visible and hidden. Whenever a model is
 * attached, listeners copy Zoom, Panning, Width, Height, X and Y from the model onto the inspector
 * as they change. Assigning an inspector also sets its bounding thickness from the focus point's
 * ROI.
 */
using System.Windows;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Imaging3D.Contracts;

namespace Evvovik.Imaging3D
{
	public class InspectableMediaFrameVolPanoramaViewModel : VelnoLin.Presentation.Model.MediaFrame.MediaFrameVolPanoramaViewModel,
															 IInspectableMediaFrameVolPanoramaViewModel
	{
		/// <summary>
		/// Assigned through PanoramaInspector; the visibility property and the listener callbacks
		/// read it directly.
		/// </summary>
		private          IPanoramaInspectorViewModel _panoramaInspector;
		private readonly IOwsUICommand               _toggleInspectionWindowCommand;

		#region Constructors

		public InspectableMediaFrameVolPanoramaViewModel([NotNull] MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
		{
			// The can-execute delegate returns true, so the toggle is always enabled.
			_toggleInspectionWindowCommand = new OwsUICommand(ToggleInspectionWindow, () => true);
		}

		#endregion

		#region Properties
		public IOwsUICommand ToggleInspectionWindowCommand => _toggleInspectionWindowCommand;

		public bool IsInspectorVisible
		{
			get => PanoramaInspector.Visibility == Visibility.Visible;
			set
			{
				// False maps to Hidden rather than Collapsed, so a hidden inspector keeps its
				// layout space.
				PanoramaInspector.Visibility = value ? Visibility.Visible : Visibility.Hidden;
				RaisePropertyChanged();
			}
		}

		public IPanoramaInspectorViewModel PanoramaInspector
		{
			get => _panoramaInspector;
			// SyncPanoramaProperties is passed as the callback, so a newly assigned inspector
			// takes its bounding thickness from the focus point.
			set => CompareSetRaiseProperty(ref _panoramaInspector, value, SyncPanoramaProperties, () => PanoramaInspector);
		}
		#endregion

		#region Methods

		protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
		{
			base.OnModelChangedAttachListener(listener);
			// The base listeners are attached first; with no model there is nothing further to
			// listen to.
			if (Model == null)
				return;

			// Each handler copies one model value onto the inspector when that value changes; for
			// example, a new Model.Zoom is written to PanoramaInspector.Zoom.
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.Zoom, () => PanoramaInspector.Zoom = Model.Zoom);
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.Panning, () => PanoramaInspector.Panning = Model.Panning);
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.Width, () => PanoramaInspector.Width = Model.Width);
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.Height, () => PanoramaInspector.Height = Model.Height);
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.X, () => PanoramaInspector.X = Model.X);
			listener.Attach(Model, (IMediaFrameVolPanoramaModel x) => x.Y, () => PanoramaInspector.Y = Model.Y);
		}

		private void ToggleInspectionWindow()
		{
			// This goes through the setter, so bindings to IsInspectorVisible are told of the toggle.
			IsInspectorVisible = !IsInspectorVisible;
		}

		private void SyncPanoramaProperties()
		{
			// The cast throws if FocusPoint does not implement ISplineRoiFocusPoint.
			PanoramaInspector.InvokeOnInstanceIfNotNull(
				inspector => inspector.BoundingThickness = ((ISplineRoiFocusPoint) FocusPoint).Roi.Thickness);
		}

		#endregion
	}
}
