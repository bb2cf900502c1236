/*
 * Adds an inspector view model to the panorama view model. The inspector mirrors the panorama's
 * geometry and can be shown or hidden. When the model changes, listeners copy zoom, panning, size,
 * position and the effective view transformation from the model onto PanoramaInspector. Assigning
 * PanoramaInspector pushes the focus point's ROI thickness into it. ToggleInspectionWindowCommand
 * flips IsInspectorVisible, which drives the inspector's Visibility. PanoramaInspector must be
 * assigned before visibility is read or written and before model listeners fire, because those
 * paths use it directly.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    public class InspectableMediaFrameVolPanoramaViewModel : MediaFrameVolPanoramaViewModel, IInspectableMediaFrameVolPanoramaViewModel
    {
        public InspectableMediaFrameVolPanoramaViewModel(System.Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService, INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener, INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
            // The can-execute delegate returns true, so the toggle is always enabled.
            ToggleInspectionWindowCommand = new OwsUICommand(ToggleInspectionWindow, () => true);
        }


        public IOwsUICommand ToggleInspectionWindowCommand
        {
            get;
        }

        public bool IsInspectorVisible
        {
            // Only Visible counts as shown, so both Hidden and Collapsed read as false.
            get => PanoramaInspector.Visibility == System.Windows.Visibility.Visible;
            set
            {
                // False maps to Hidden, not Collapsed, so the inspector keeps its layout space
                // while invisible.
                PanoramaInspector.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                // The notification is raised on every set because the stored value lives on the
                // inspector and nothing is compared here.
                RaisePropertyChanged(nameof(IsInspectorVisible));
            }
        }

        private IPanoramaInspectorViewModel _panoramaInspector;
        public IPanoramaInspectorViewModel PanoramaInspector
        {
            get => _panoramaInspector;
            // SyncPanoramaProperties is passed as the change callback, so a newly assigned
            // inspector receives the current focus-point thickness.
            set => CompareSetRaiseProperty(ref _panoramaInspector, value, SyncPanoramaProperties, () => PanoramaInspector);
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            // The geometry forwarding is attached only when the model is a panorama model; other
            // models get just the base listeners.
            if (Model is IMediaFrameVolPanoramaModel)
            {
                listener.Attach(Model, x => x.Zoom, () => PanoramaInspector.Zoom = Model.Zoom);
                listener.Attach(Model, x => x.Panning, () => PanoramaInspector.Panning = Model.Panning);
                listener.Attach(Model, x => x.Width, () => PanoramaInspector.Width = Model.Width);
                listener.Attach(Model, x => x.Height, () => PanoramaInspector.Height = Model.Height);
                listener.Attach(Model, x => x.X, () => PanoramaInspector.X = Model.X);
                listener.Attach(Model, x => x.Y, () => PanoramaInspector.Y = Model.Y);
                // The inspector's model must be an IMediaFrameVolProjection, otherwise this cast
                // throws when the transformation changes.
                listener.Attach(Model, x => x.EffectiveVolumeViewTransformation, () => ((IMediaFrameVolProjection)PanoramaInspector.Model).CustomVolumeViewTransformation = Model.EffectiveVolumeViewTransformation);
            }
        }

        /// <summary>
        /// This changes Visibility through IsInspectorVisible, so bindings to that property
        /// are told of the toggle.
        /// </summary>
        private void ToggleInspectionWindow()
        {
            IsInspectorVisible = !IsInspectorVisible;
        }

        private void SyncPanoramaProperties()
        {
            // A null inspector is skipped. FocusPoint must be an ISplineRoiFocusPoint, otherwise
            // the cast throws.
            PanoramaInspector.InvokeOnInstanceIfNotNull(inspector => inspector.BoundingThickness = ((ISplineRoiFocusPoint)FocusPoint).Roi.Thickness);
        }
    }
}
