using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    /// <summary>
    /// The base of the view models of frames that show a projection of a volume (slice, panorama,
    /// 3D). The volume of the model's media is handed to the renderer through an
    /// <see cref="IVolumeModelAdapter"/>, made on first use and kept up to date with the media.
    /// </summary>
    public abstract class MediaFrameVolProjectionViewModelBase : MediaFrameViewModelBase, IMediaFrameViewModelVolProjection
    {
        private readonly Func<IVolumeModelAdapter> _volumeModelAdapterFactory;
        private IVolumeModelAdapter _volumeModelAdapter;

        protected MediaFrameVolProjectionViewModelBase(Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
            _volumeModelAdapterFactory = volumeModelAdapterFactory ?? throw new ArgumentNullException(nameof(volumeModelAdapterFactory));
        }

        /// <summary>The volume projection frame shown; null when the model is no volume projection.</summary>
        public new IMediaFrameVolProjection Model
        {
            get { return base.Model as IMediaFrameVolProjection; }
            set { base.Model = value; }
        }

        /// <summary>The adapter that hands the shown volume to the renderer (made on first use).</summary>
        public IVolumeModelAdapter VolumeModelAdapter
        {
            get
            {
                if (_volumeModelAdapter == null)
                {
                    _volumeModelAdapter = _volumeModelAdapterFactory();
                    if (_volumeModelAdapter != null)
                        _volumeModelAdapter.Volume = Model?.Volume;
                }

                return _volumeModelAdapter;
            }
        }

        /// <summary>
        /// Where the model's focus point stands in the frame (frame pixels); setting it moves the
        /// focus to the volume point shown there, at the depth of the current focus.
        /// </summary>
        public Point FocusPointInCanvas
        {
            get
            {
                var model = Model;
                var focusPoint = model?.FocusPoint;
                if (focusPoint == null)
                    return new Point(double.NaN, double.NaN);

                return model.ContentToFrame(model.ProjectionToContent(focusPoint.Position));
            }
            set
            {
                var model = Model;
                if (model == null)
                    return;

                var content = model.FrameToContent(value);
                var depth = model.FocusPoint == null ? 0.0 : ProjectionDepthOf(model, model.FocusPoint.Position);
                model.SetPosition(model.ContentToProjection(new Point3D(content.X, content.Y, depth)));
                RaisePropertyChanged(nameof(FocusPointInCanvas));
            }
        }

        /// <summary>
        /// The depth (Z along the viewing direction) of <paramref name="position"/> in the frame's
        /// projected space: the content point there at depth 0 lies on the plane shown, so the depth
        /// is the distance of <paramref name="position"/> from it along the viewing direction.
        /// </summary>
        private static double ProjectionDepthOf(IMediaFrameModel model, Point3D position)
        {
            var content = model.ProjectionToContent(position);
            var onPlane = model.ContentToProjection(new Point3D(content.X, content.Y, 0.0));
            var direction = model.DisplayFocus.Direction;
            if (direction.LengthSquared <= 0)
                return 0.0;

            direction.Normalize();
            return Vector3D.DotProduct(position - onPlane, direction);
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            listener.AttachPassThrough(base.Model, model => model.FocusPoint, this, vm => vm.FocusPointInCanvas);
            listener.AttachPassThrough(base.Model, model => model.Zoom, this, vm => vm.FocusPointInCanvas);
            listener.AttachPassThrough(base.Model, model => model.Panning, this, vm => vm.FocusPointInCanvas);
            listener.AttachPassThrough(base.Model, model => model.Width, this, vm => vm.FocusPointInCanvas);
            listener.AttachPassThrough(base.Model, model => model.Height, this, vm => vm.FocusPointInCanvas);
        }

        protected override void OnMediaRootChanged()
        {
            base.OnMediaRootChanged();
            if (_volumeModelAdapter != null)
                _volumeModelAdapter.Volume = Model?.Volume;
        }
    }
}
