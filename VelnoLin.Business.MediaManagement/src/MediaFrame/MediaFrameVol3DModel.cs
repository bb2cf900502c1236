using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Types;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame rendering a volume in 3D through a transfer function, optionally with the meshes of
    /// a CAD/CAM case (shown as mesh annotations) and cut by a clipping plane; a CAD/CAM case of its
    /// own (without volume) it shows as its meshes.
    /// </summary>
    public class MediaFrameVol3DModel : MediaFrameVolProjectionBase<BoxRoiFocusPoint>, IMediaFrameVol3DModel, IMediaFrameBoxRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint
    {
        private static readonly RangeWithDefault<double> DefaultBoneValueShiftRange = RangeWithDefault.Of(-1000.0, 1000.0, 0.0);
        private static readonly RangeWithDefault<double> DefaultMeshOpacityRange = RangeWithDefault.Of(0.0, 1.0, 1.0);

        private ITransferFunctionModel _transferFunction;
        private IMeshModel _mesh;
        private OrientedRectangle _clippingPlane;
        private double _boneValueShift;
        private double _meshOpacity;

        static MediaFrameVol3DModel()
        {
            CopyMapper.DefineMap<MediaFrameVol3DModel, MediaFrameVol3DModel>()
                .Prop(frame => frame.TransferFunction)
                .Prop(frame => frame.ClippingPlane)
                .Prop(frame => frame.BoneValueShift)
                .Prop(frame => frame.MeshOpacity);
        }

        public MediaFrameVol3DModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new BoxRoiFocusPoint())
        {
            _boneValueShift = BoneValueShiftRange.DefaultValue;
            _meshOpacity = MeshOpacityRange.DefaultValue;
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.VolumeRender3D;

        public ITransferFunctionModel TransferFunction
        {
            get { return _transferFunction; }
            set { CompareSetRaiseProperty(ref _transferFunction, value); }
        }

        public IMeshModel Mesh
        {
            get { return _mesh; }
            set { CompareSetRaiseProperty(ref _mesh, value); }
        }

        public OrientedRectangle ClippingPlane
        {
            get { return _clippingPlane; }
            set { CompareSetRaiseProperty(ref _clippingPlane, value); }
        }

        /// <summary>The shift of the bone threshold of the transfer function, kept in its range.</summary>
        public double BoneValueShift
        {
            get { return _boneValueShift; }
            set { CompareSetRaiseProperty(ref _boneValueShift, BoneValueShiftRange.ClampValue(value)); }
        }

        public virtual RangeWithDefault<double> BoneValueShiftRange => DefaultBoneValueShiftRange;

        /// <summary>The opacity of the CAD/CAM meshes (0 hidden, 1 opaque).</summary>
        public double MeshOpacity
        {
            get { return _meshOpacity; }
            set { CompareSetRaiseProperty(ref _meshOpacity, MeshOpacityRange.ClampValue(value)); }
        }

        public virtual RangeWithDefault<double> MeshOpacityRange => DefaultMeshOpacityRange;

        /// <summary>The shown CAD/CAM case, or the one among the shown volume's children; null when there is none.</summary>
        public ICadCamCaseModel CadCamCaseModel => MediaRoot as ICadCamCaseModel ?? Volume?.ChildNodes?.OfType<ICadCamCaseModel>().FirstOrDefault();

        /// <summary>The mesh annotations of the frame.</summary>
        public IReadOnlyList<IMeshAnnotationModel> CadCamMeshList => Annotations.OfType<IMeshAnnotationModel>().ToList();

        /// <summary>The annotation holding the case's meshes; null when the frame has none.</summary>
        public IMeshesCaseAnnotationModel CadCamMeshesCase => Annotations.OfType<IMeshesCaseAnnotationModel>().FirstOrDefault();

        /// <summary>
        /// The rendered volume seen from any side: its diagonal both ways; for a CAD/CAM case that of
        /// the unit cube, which the importer scales the case's meshes into.
        /// </summary>
        public override Size ContentSize
        {
            get
            {
                var volume = Volume;
                if (volume == null && MediaRoot is ICadCamCaseModel)
                    return new Size(Math.Sqrt(3), Math.Sqrt(3));
                if (volume == null || volume.Extent.IsEmpty)
                    return new Size(0, 0);

                var extent = volume.Extent;
                var diagonal = Math.Sqrt(extent.SizeX * extent.SizeX + extent.SizeY * extent.SizeY + extent.SizeZ * extent.SizeZ);
                return new Size(diagonal, diagonal);
            }
        }

        IBoxRoiFocusPoint IMediaFrameModelBoxRoiFocusPoint.FocusPoint
        {
            get { return FocusPoint; }
            set { FocusPoint = value as BoxRoiFocusPoint ?? throw new ArgumentException("A 3D frame takes a " + nameof(BoxRoiFocusPoint) + ".", nameof(value)); }
        }

        /// <summary>A 3D frame shows volumes and CAD/CAM cases.</summary>
        public override bool Accepts(IMediaBaseModel media) => base.Accepts(media) || media is ICadCamCaseModel;

        public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer) => base.Accepts(mediaSummaryContainer) || mediaSummaryContainer is ICadCamCaseContainer;

        /// <summary>A 3D frame takes every interaction (transfer function editing, rotating, ...).</summary>
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            return interaction != null;
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            FocusPoint = BoxRoiFocusPoint.ForExtent(newVolume.Extent);
            RaisePropertyChanged(nameof(CadCamCaseModel));
        }
    }
}
