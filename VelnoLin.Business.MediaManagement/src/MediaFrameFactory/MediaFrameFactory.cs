using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// The platform's frame factory. A raster image gets a raster image frame; a volume gets the
    /// frame of the projection asked for (slice, thick slice, curved slice, panorama, 3D). Frames
    /// are built by the container: a role registered in it (e.g. an application's own slice frame)
    /// wins over the platform's frame class. A frame is made only when it accepts the medium.
    /// </summary>
    public class MediaFrameFactory : IMediaFrameFactory
    {
        /// <summary>The platform's frame class of each frame role; raster image frames come from the container only.</summary>
        private static readonly IDictionary<Type, Type> DefaultFrameClasses = new Dictionary<Type, Type>
        {
            { typeof(IMediaFrameVolSliceModel), typeof(MediaFrameVolSliceModel) },
            { typeof(IMediaFrameVolThickSliceModel), typeof(MediaFrameVolThickSliceModel) },
            { typeof(IMediaFrameVolSliceCurvedModel), typeof(MediaFrameVolSliceCurvedModel) },
            { typeof(IMediaFrameVolPanoramaModel), typeof(MediaFrameVolPanoramaModel) },
            { typeof(IMediaFrameVol3DModel), typeof(MediaFrameVol3DModel) },
        };

        private readonly IOwsContainer _container;
        private readonly object _sync = new object();

        /// <summary>
        /// One frame without media per role, asked which media the frames of the role accept and
        /// what showing a medium costs, so that these questions build no frames.
        /// </summary>
        private readonly Dictionary<Type, IMediaFrameModel> _probes = new Dictionary<Type, IMediaFrameModel>();

        public MediaFrameFactory(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// A new frame of the source's type showing the same medium the same way: its settings,
        /// focus point and copies of its annotations.
        /// </summary>
        public IMediaFrameModel Copy(IMediaFrameModel source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var copy = (IMediaFrameModel)_container.Resolve(source.GetType());
            copy.MediaRoot = source.MediaRoot;
            source.CopyTo(copy);

            // Setting the medium placed the focus point at the medium's default; the copy looks
            // where the source looks.
            if (source is IMediaFrameModelBoxRoiFocusPoint boxSource && copy is IMediaFrameModelBoxRoiFocusPoint boxCopy)
                boxCopy.FocusPoint = boxSource.FocusPoint;
            else if (source is IMediaFrameModelSplineRoiFocusPoint splineSource && copy is IMediaFrameModelSplineRoiFocusPoint splineCopy)
                splineCopy.FocusPoint = splineSource.FocusPoint;

            foreach (var annotation in source.Annotations.ToList())
            {
                var annotationCopy = annotation.Copy();
                if (annotationCopy != null && copy.CanAddAnnotation(annotationCopy))
                    copy.AddAnnotation(annotationCopy);
            }

            return copy;
        }

        public bool CanCreateNewAndSetMedia(IMediaSummaryContainer media, VolumeProjectionType projectionType)
        {
            if (media == null)
                return false;

            var probe = TryGetProbe(GetFrameRole(media is IRasterImageContainer, projectionType));
            return probe != null && probe.Accepts(media);
        }

        public bool CanCreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType projectionType)
        {
            if (media == null)
                return false;

            var probe = TryGetProbe(GetFrameRole(media is IRasterImageModel, projectionType));
            return probe != null && probe.Accepts(media);
        }

        /// <summary>
        /// A new frame showing <paramref name="media"/> (loaded first) with the default filter
        /// chain and the default annotations; throws when no frame shows the medium so.
        /// </summary>
        public IMediaFrameModel CreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType projectionType)
        {
            var role = GetAcceptingRole(media, projectionType);
            var frame = TryCreateFrame(role);

            if (!media.IsLoaded && !media.IsOutsourced)
                media.Load();

            frame.MediaRoot = media;
            frame.SetFilterChainToDefault();
            AddDefaultAnnotations(frame);

            return frame;
        }

        /// <summary>The memory that showing <paramref name="media"/> in a new frame costs; throws like <see cref="CreateNewAndSetMedia"/>.</summary>
        public IEnumerable<MemCostToken> CalcCreateNewAndSetMediaMemCost(IMediaBaseModel media, VolumeProjectionType projectionType)
        {
            var probe = TryGetProbe(GetAcceptingRole(media, projectionType));
            return probe.CalcSetMediaRootMemCost(media) ?? Enumerable.Empty<MemCostToken>();
        }

        /// <summary>
        /// Adds the position guides every frame shows and does not have yet: the length scale on
        /// planar frames (images, slices, panoramas), the orientation indicator and selector on 3D
        /// frames; a 3D frame with a CAD/CAM case also gets the annotation of the case's meshes and
        /// one of each mesh.
        /// </summary>
        public void AddDefaultAnnotations(IMediaFrameModel frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            if (frame is IMediaFrameVol3DModel frame3D)
            {
                AddIfMissing<OrientationIndicator3DAnnotationModel>(frame);
                AddIfMissing<OrientationSelector3DAnnotationModel>(frame);
                AddCadCamCaseAnnotations(frame3D);
            }
            else
            {
                AddIfMissing<ScaleAnnotationModel>(frame);
            }
        }

        /// <summary>
        /// The annotation of the frame's CAD/CAM case (with the case's transformation) and one of each
        /// of its meshes (normals flipped as the case says), unless the frame has them already.
        /// </summary>
        private static void AddCadCamCaseAnnotations(IMediaFrameVol3DModel frame)
        {
            var cadCamCase = frame.CadCamCaseModel;
            if (cadCamCase == null || frame.CadCamMeshesCase != null)
                return;

            var meshesCase = new MeshesCaseAnnotationModel { MeshesTransformation = cadCamCase.Transformation };
            if (frame.CanAddAnnotation(meshesCase))
                frame.AddAnnotation(meshesCase);

            foreach (var mesh in cadCamCase.GetAllChildrenModels().OfType<IMeshModel>())
            {
                var meshAnnotation = new MeshAnnotationModel(mesh) { FlipNormal = cadCamCase.MeshNormalsFlipped, SwapVertexOrdering = cadCamCase.MeshNormalsFlipped };
                if (frame.CanAddAnnotation(meshAnnotation))
                    frame.AddAnnotation(meshAnnotation);
            }
        }

        private static void AddIfMissing<TAnnotation>(IMediaFrameModel frame) where TAnnotation : AnnotationModelBase, new()
        {
            if (frame.Annotations.OfType<TAnnotation>().Any())
                return;

            var annotation = new TAnnotation();
            if (frame.CanAddAnnotation(annotation))
                frame.AddAnnotation(annotation);
        }

        /// <summary>The frame role showing <paramref name="media"/> as <paramref name="projectionType"/>; throws when there is none.</summary>
        private Type GetAcceptingRole(IMediaBaseModel media, VolumeProjectionType projectionType)
        {
            if (media == null)
                throw new ArgumentNullException(nameof(media));

            var role = GetFrameRole(media is IRasterImageModel, projectionType);
            var probe = TryGetProbe(role);
            if (probe == null || !probe.Accepts(media))
                throw new OwsInvalidArgumentException($"No media frame shows {media} as {projectionType}.");

            return role;
        }

        private IMediaFrameModel TryGetProbe(Type role)
        {
            if (role == null)
                return null;

            lock (_sync)
            {
                // A role without a frame is asked again: a module may register its frame later.
                if (!_probes.TryGetValue(role, out var probe))
                {
                    probe = TryCreateFrame(role);
                    if (probe != null)
                        _probes[role] = probe;
                }

                return probe;
            }
        }

        /// <summary>
        /// The frame role showing a raster image (whatever projection is asked for) or a volume in
        /// <paramref name="projectionType"/>; null for projections no frame shows.
        /// </summary>
        private static Type GetFrameRole(bool isRasterImage, VolumeProjectionType projectionType)
        {
            if (isRasterImage)
                return typeof(IMediaFrameRasterImageModel);

            switch (projectionType)
            {
                case VolumeProjectionType.Slice:
                    return typeof(IMediaFrameVolSliceModel);
                case VolumeProjectionType.SliceThick:
                    return typeof(IMediaFrameVolThickSliceModel);
                case VolumeProjectionType.SliceCurved:
                    return typeof(IMediaFrameVolSliceCurvedModel);
                case VolumeProjectionType.Panorama:
                case VolumeProjectionType.VolumePan:
                    return typeof(IMediaFrameVolPanoramaModel);
                case VolumeProjectionType.VolumeRender3D:
                case VolumeProjectionType.Perspective3D:
                case VolumeProjectionType.Volume3D:
                    return typeof(IMediaFrameVol3DModel);
                default:
                    return null;
            }
        }

        /// <summary>A new frame of <paramref name="role"/>: the container's when it has the role, else the platform's class; null when there is none.</summary>
        private IMediaFrameModel TryCreateFrame(Type role)
        {
            if (role == null)
                return null;

            if (_container.IsTypeRegistered(role))
                return (IMediaFrameModel)_container.Resolve(role);

            return DefaultFrameClasses.TryGetValue(role, out var frameClass)
                ? (IMediaFrameModel)_container.Resolve(frameClass)
                : null;
        }
    }
}
