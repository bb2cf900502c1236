using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The base of the frames projecting a volume (slices, panorama, 3D). The volume is the frame's
    /// media root; the frame follows it: a new volume and changes of the volume's properties reach
    /// <see cref="OnVolumeChanged"/> and <see cref="OnVolumePropertyChanged"/>. The focus point
    /// lies in a region of interest of the volume (a box or the panorama slab).
    /// </summary>
    public abstract class MediaFrameVolProjectionBase<TFocusPoint> : MediaFrameBase, IMediaFrameVolProjection
        where TFocusPoint : OwsFocusPoint
    {
        private TFocusPoint _focusPoint;
        private Matrix3D? _customVolumeViewTransformation;
        private Rotation _rotation = Rotation.None;

        static MediaFrameVolProjectionBase()
        {
            CopyMapper.DefineMap<MediaFrameVolProjectionBase<TFocusPoint>, MediaFrameVolProjectionBase<TFocusPoint>>()
                .Prop(frame => frame.Rotation)
                .Prop(frame => frame.CustomVolumeViewTransformation);
        }

        protected MediaFrameVolProjectionBase(MediaFrameBaseDIArgs diArgs, TFocusPoint initialFocusPoint)
            : base(diArgs)
        {
            _focusPoint = initialFocusPoint ?? throw new ArgumentNullException(nameof(initialFocusPoint));
        }

        public IVolumeModel Volume => MediaRoot as IVolumeModel;

        public abstract VolumeProjectionType ProjectionType { get; }

        public Matrix3D? CustomVolumeViewTransformation
        {
            get { return _customVolumeViewTransformation; }
            set
            {
                if (CompareSetRaiseProperty(ref _customVolumeViewTransformation, value))
                {
                    RaisePropertyChanged(nameof(EffectiveVolumeViewTransformation));
                    OnViewTransformationChanged();
                }
            }
        }

        /// <summary>The custom view transformation when one is set, else none (identity).</summary>
        public override Matrix3D EffectiveVolumeViewTransformation => CustomVolumeViewTransformation ?? Matrix3D.Identity;

        /// <summary>The rotation of the view about its U, V and Z axes (degrees).</summary>
        public Rotation Rotation
        {
            get { return _rotation; }
            set
            {
                if (CompareSetRaiseProperty(ref _rotation, value))
                    OnViewTransformationChanged();
            }
        }

        /// <summary>The focus point; never null.</summary>
        public new TFocusPoint FocusPoint
        {
            get { return _focusPoint; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                if (CompareSetRaiseProperty(ref _focusPoint, value))
                    OnFocusPointChanged();
            }
        }

        protected override IOwsFocusPoint FocusPointCore => _focusPoint;

        /// <summary>Volumes are measured in millimetres.</summary>
        public override LogicalUnit OriginalLengthUnit => LogicalUnit.Millimeter;

        public override bool Accepts(IMediaBaseModel media) => media is IVolumeModel;

        public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer) => mediaSummaryContainer is IVolumeContainer;

        /// <summary>
        /// Moves the focus point to <paramref name="position"/> (volume coordinates; kept in the
        /// region of interest) and focuses the frame there.
        /// </summary>
        public override void SetPosition(Point3D position)
        {
            FocusPoint = (TFocusPoint)FocusPoint.ChangePosition(position);
            base.SetPosition(FocusPoint.Position);
        }

        protected sealed override void OnMediaRootChanged(IMediaBaseModel oldMediaRoot, IMediaBaseModel newMediaRoot)
        {
            var oldVolume = oldMediaRoot as IVolumeModel;
            var newVolume = newMediaRoot as IVolumeModel;

            if (oldVolume != null)
                oldVolume.PropertyChanged -= VolumePropertyChanged;

            if (newVolume != null)
            {
                newVolume.PropertyChanged += VolumePropertyChanged;
                OnVolumeChanged(oldVolume, newVolume);
            }
        }

        /// <summary>
        /// Called when the frame got a new volume (never null), after it was set; the frame takes
        /// the volume's extent as its focus region.
        /// </summary>
        protected virtual void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
        }

        /// <summary>Called when a property of the shown volume changed.</summary>
        protected virtual void OnVolumePropertyChanged(string propertyName)
        {
        }

        /// <summary>Called after the focus point changed, before PropertyChanged is raised.</summary>
        protected virtual void OnFocusPointChanged()
        {
        }

        /// <summary>Called after the rotation or the custom view transformation changed.</summary>
        protected virtual void OnViewTransformationChanged()
        {
        }

        /// <summary>
        /// The length of the volume's extent along <paramref name="direction"/> (world units), so
        /// the size of the volume a view direction shows.
        /// </summary>
        protected double ExtentAlong(Vector3D direction)
        {
            var volume = Volume;
            if (volume == null || volume.Extent.IsEmpty || direction.LengthSquared <= 0)
                return 0;

            direction.Normalize();
            var extent = volume.Extent;
            return Math.Abs(direction.X) * extent.SizeX + Math.Abs(direction.Y) * extent.SizeY + Math.Abs(direction.Z) * extent.SizeZ;
        }

        public override void OnClosed()
        {
            var volume = Volume;
            if (volume != null)
                volume.PropertyChanged -= VolumePropertyChanged;

            base.OnClosed();
        }

        private void VolumePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ReferenceEquals(sender, Volume))
                OnVolumePropertyChanged(e.PropertyName);
        }
    }
}
