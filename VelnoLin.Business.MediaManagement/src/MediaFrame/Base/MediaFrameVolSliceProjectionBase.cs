using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The base of the frames showing a planar slice of a volume. <see cref="Slice"/> is the
    /// orientation the frame was set to, given in normalized volume coordinates (the unit cube of
    /// the focus region); <see cref="EffectiveSlice"/> is the plane shown, in volume coordinates,
    /// through the focus point. Setting the slice, moving the focus point or a new volume
    /// recompute the effective slice (<see cref="UpdateEffectiveSlice"/>).
    /// </summary>
    public abstract class MediaFrameVolSliceProjectionBase : MediaFrameVolProjectionBase<BoxRoiFocusPoint>, IMediaFrameVolSliceProjection, IMediaFrameModelBoxRoiFocusPoint
    {
        private OrientedRectangle _slice = OrientedRectangle.Axial;
        private OrientedRectangle _effectiveSlice = OrientedRectangle.Axial;

        static MediaFrameVolSliceProjectionBase()
        {
            CopyMapper.DefineMap<MediaFrameVolSliceProjectionBase, MediaFrameVolSliceProjectionBase>()
                .Prop(frame => frame.Slice)
                .Action((src, dest) => dest.SetPosition(src.FocusPoint.Position));
        }

        protected MediaFrameVolSliceProjectionBase(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new BoxRoiFocusPoint())
        {
        }

        public OrientedRectangle Slice
        {
            get { return _slice; }
            set
            {
                if (CompareSetRaiseProperty(ref _slice, value))
                    UpdateEffectiveSlice();
            }
        }

        /// <summary>
        /// The plane shown; setting it also focuses the frame on the focus point, looking along the
        /// plane's normal.
        /// </summary>
        public OrientedRectangle EffectiveSlice
        {
            get { return _effectiveSlice; }
            set
            {
                if (!CompareSetRaiseProperty(ref _effectiveSlice, value))
                    return;

                SetDisplayFocus(new SimpleRay3D(FocusPoint.Position, UnitNormal(value)));
                RaiseViewChanged();
            }
        }

        /// <summary>The extent of the volume along the shown plane's axes.</summary>
        public override Size ContentSize
        {
            get
            {
                if (Volume == null)
                    return new Size(EffectiveSlice.U.Length, EffectiveSlice.V.Length);

                return new Size(ExtentAlong(EffectiveSlice.U), ExtentAlong(EffectiveSlice.V));
            }
        }

        /// <summary>
        /// The volume point in content coordinates: distances (world units) from the shown plane's
        /// corner along its U and V axes.
        /// </summary>
        public override Point ProjectionToContent(Point3D p)
        {
            var offset = p - EffectiveSlice.P;
            return new Point(Vector3D.DotProduct(offset, Unit(EffectiveSlice.U)), Vector3D.DotProduct(offset, Unit(EffectiveSlice.V)));
        }

        /// <summary>
        /// The point where <paramref name="patientPosition"/> (volume coordinates) appears on the
        /// shown plane: moved along the plane's normal onto it. Content coordinates follow from it
        /// through <see cref="ProjectionToContent"/>.
        /// </summary>
        public Point3D PatientToProjection(Point3D patientPosition)
        {
            var slice = EffectiveSlice;
            var normal = UnitNormal(slice);
            return patientPosition - Vector3D.DotProduct(patientPosition - slice.P, normal) * normal;
        }

        IBoxRoiFocusPoint IMediaFrameModelBoxRoiFocusPoint.FocusPoint
        {
            get { return FocusPoint; }
            set { FocusPoint = value as BoxRoiFocusPoint ?? throw new ArgumentException("A slice frame takes a " + nameof(BoxRoiFocusPoint) + ".", nameof(value)); }
        }

        /// <summary>The volume point at content (X, Y), Z along the shown plane's normal.</summary>
        public override Point3D ContentToProjection(Point3D p)
        {
            var slice = EffectiveSlice;
            return slice.P + p.X * Unit(slice.U) + p.Y * Unit(slice.V) + p.Z * UnitNormal(slice);
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            FocusPoint = BoxRoiFocusPoint.ForExtent(newVolume.Extent);
        }

        protected override void OnFocusPointChanged()
        {
            UpdateEffectiveSlice();
        }

        /// <summary>
        /// Places the slice in the volume: its corner and axes go through the focus region's
        /// transformation (normalized to volume coordinates), and the plane is moved along its
        /// normal until it passes through the focus point.
        /// </summary>
        protected virtual void UpdateEffectiveSlice()
        {
            var transform = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
            var u = transform.Transform(Slice.U);
            var v = transform.Transform(Slice.V);
            var p = transform.Transform(Slice.P);
            var normal = Vector3D.CrossProduct(u, v);
            if (normal.LengthSquared > 0)
            {
                normal.Normalize();
                p += Vector3D.DotProduct(FocusPoint.Position - p, normal) * normal;
            }

            EffectiveSlice = new OrientedRectangle { P = p, U = u, V = v };
        }

        private static Vector3D Unit(Vector3D vector)
        {
            if (vector.LengthSquared > 0)
                vector.Normalize();
            return vector;
        }

        private static Vector3D UnitNormal(OrientedRectangle rectangle)
        {
            return Unit(Vector3D.CrossProduct(rectangle.U, rectangle.V));
        }
    }
}
