/*
 * Static accessors cast an object argument to a media, logging, layout or reflection type, then
 * read, write or call one member on it, so callers can work with untyped values. The casting
 * accessors throw InvalidCastException when the argument has the wrong type. Nested helper classes
 * hold state such as an owning MediaCompareModel, a frame type, a frame list or a frame copy. They
 * expose small instance methods that serve as predicates, selectors or actions over frames, media,
 * summary containers and annotations. RoiSyncHelper copies a region-of-interest position from one
 * frame to another, scaling spline frames by the ratio of their panorama curve lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.Business.MediaCompare
{
#pragma warning disable

    public partial class MediaCompareModel : DynamicMediaWorkspaceBase, IViewFocusStateProvider, IMediaWorkspacePrototype
    {
        /// <summary>
        /// The frame argument must implement IMediaFrameModel. A null argument passes the cast and
        /// then fails with NullReferenceException on the assignment.
        /// </summary>
        internal static void SetContrast(object frameModel, double contrast)
        {
            ((IMediaFrameModel)frameModel).Contrast = contrast;
        }

        internal static double GetGamma(object frameModel)
        {
            return ((IMediaFrameModel)frameModel).Gamma;
        }

        internal static void SetGamma(object frameModel, double gamma)
        {
            ((IMediaFrameModel)frameModel).Gamma = gamma;
        }

        /// <summary>
        /// The focus point comes back boxed as object. If it implements IOwsFocusPoint, it can be
        /// passed to GetRoiPosition.
        /// </summary>
        internal static object GetFocusPoint(object frameModel)
        {
            return ((IMediaFrameModel)frameModel).FocusPoint;
        }

        /// <summary>
        /// Unlike SetRoiPos, which only writes a stored sync-start record, this moves the frame
        /// itself through IMediaFrameModel.SetPosition.
        /// </summary>
        internal static void SetPosition2(object frameModel, Point3D position)
        {
            ((IMediaFrameModel)frameModel).SetPosition(position);
        }

        internal static void ApplyFocusPointTo(object frameModel)
        {
            ApplyFocusPoint(frameModel);
        }

        /// <summary>
        /// Rotation needs the narrower IMediaFrameVol3DModel interface, so plain frame models that
        /// other accessors accept fail the cast here.
        /// </summary>
        internal static void SetRotation(object frameModel, VelnoLin.Tools.Extensions.Rotation rotation)
        {
            ((IMediaFrameVol3DModel)frameModel).Rotation = rotation;
        }

        /// <summary>
        /// Calls the Mixin extension in its static form, so the host must implement IMixinHost.
        /// </summary>
        internal static object GetMixin(object host)
        {
            return MixinExtensions.Mixin((IMixinHost)host);
        }

        /// <summary>
        /// Paired with Subtract, this recorded position gives the vector between it and a later ROI
        /// position.
        /// </summary>
        internal static Point3D GetRoiPos(object syncStart)
        {
            return ((FocusPointRoiPosOnSyncStart)syncStart).RoiPos;
        }

        /// <summary>
        /// Subtracting two points yields a Vector3D, for example (5,2,0) minus (1,1,0) is (4,1,0).
        /// </summary>
        internal static Vector3D Subtract(Point3D point, Point3D other)
        {
            return point - other;
        }

        internal static Point3D GetRoiPosition(object focusPoint)
        {
            return ((IOwsFocusPoint)focusPoint).RoiPosition;
        }

        internal static Guid GetGuid(object identifyable)
        {
            return ((IIdentifyable)identifyable).Guid;
        }

        /// <summary>
        /// The message stays an object and is handed to ILogger.Debug unchanged.
        /// </summary>
        internal static void LogDebug(object logger, object message)
        {
            ((ILogger)logger).Debug(message);
        }

        internal static void SetRoiPos(object syncStart, Point3D value)
        {
            ((FocusPointRoiPosOnSyncStart)syncStart).RoiPos = value;
        }

        /// <summary>
        /// The name is cast to string, so a non-string name throws InvalidCastException, while a
        /// null name passes the cast. The ParameterExpression is returned as object.
        /// </summary>
        internal static object CreateParameter(Type type, object name)
        {
            return Expression.Parameter(type, (string)name);
        }

        internal static object GetMethodBase(RuntimeMethodHandle handle)
        {
            return MethodBase.GetMethodFromHandle(handle);
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// Reads the static MetaDataMapper from MediaWorkspaceBase, so no instance is needed.
        /// </summary>
        internal static object GetMetaDataMapper()
        {
            return MediaWorkspaceBase.MetaDataMapper;
        }

        /// <summary>
        /// The workspace must derive from DynamicMediaWorkspaceBase, the base class of this model.
        /// </summary>
        internal static object GetMediaManager(object workspace)
        {
            return ((DynamicMediaWorkspaceBase)workspace).MediaManager;
        }

        internal static object GetContainerInfo(object container)
        {
            return ((IMediaSummaryContainer)container).Info;
        }

        /// <summary>
        /// Expects the Info object obtained from GetContainerInfo, and that object must actually be
        /// a ContainerInfo.
        /// </summary>
        internal static Guid GetContainerGuid(object containerInfo)
        {
            return ((ContainerInfo)containerInfo).Guid;
        }

        /// <summary>
        /// Asks the summary helper for the container whose representative is the given media model.
        /// </summary>
        internal static object FindMediaContainer(object helper, object mediaBaseModel)
        {
            return ((IMediaBaseModelToSummaryHelper)helper).GetMediaContainerForRepresentative((IMediaBaseModel)mediaBaseModel);
        }

        /// <summary>
        /// Holds the spline factory and owning model for its two sync methods, so both fields must
        /// be set before either method runs.
        /// </summary>
        private sealed class RoiSyncHelper
        {
            public ISplineComputationFactory splineComputationFactory;
            public MediaCompareModel Owner;

            internal void SyncSplineFrames(IMediaFrameSplineRoiFocusPoint srcSplineFrame, IMediaFrameSplineRoiFocusPoint dstSplineFrame)
            {
                // The factor stays 1 unless both curves have positive length, which also avoids
                // dividing by zero.
                double scalingFactor = 1d;

                // Both frames must be volume projections whose Volume is an IVolumeModel with a
                // PanoramaRegion curve. Each spline is built with the same second argument, so the
                // two lengths are measured alike.
                double srcLength = splineComputationFactory.Create((PanoramaRegion)((IVolumeModel)((IMediaFrameVolProjection)srcSplineFrame).Volume).PanoramaCurve, 1d).Length;
                double dstLength = splineComputationFactory.Create((PanoramaRegion)((IVolumeModel)((IMediaFrameVolProjection)dstSplineFrame).Volume).PanoramaCurve, 1d).Length;

                // For example, a source length of 80 and a destination length of 100 give a factor
                // of 1.25, while a destination length of 0 leaves it at 1.
                if (srcLength > 0d && dstLength > 0d)
                    scalingFactor = dstLength / srcLength;

                Owner.Logger.DebugFormat("Spline Coordinate scaling factor: {0}, src len: {1}, dst len: {2}", scalingFactor, srcLength, dstLength);

                // The owner maps the source ROI into destination coordinates using the factor, and
                // the result is written to the destination's spline focus point.
                Point3D newRoiPosition = Owner.CalculateNewRoiPosition(srcSplineFrame, dstSplineFrame, scalingFactor);
                ((IMediaFrameModelOwsFocusPoint<ISplineRoiFocusPoint>)dstSplineFrame).SetRoiPosition(newRoiPosition);
            }

            internal void SyncBoxFrames(IMediaFrameBoxRoiFocusPoint srcBoxFrame, IMediaFrameBoxRoiFocusPoint dstBoxFrame)
            {
                // Box frames are synced without scaling, using a factor of 1.
                Point3D newRoiPosition = Owner.CalculateNewRoiPosition(srcBoxFrame, dstBoxFrame, 1d);
                ((IMediaFrameModelOwsFocusPoint<IBoxRoiFocusPoint>)dstBoxFrame).SetRoiPosition(newRoiPosition);
            }
        }

        /// <summary>
        /// One shared Instance supplies the instance methods. The static delegate fields beside it
        /// are null until some code assigns them, since nothing here sets them.
        /// </summary>
        [Serializable]
        private sealed class CallbackCache
        {
            public static readonly CallbackCache Instance = new CallbackCache();
            public static Action ResetAction;
            public static Func<IMediaFrameModel, IMediaBaseModel> GetMediaBaseFromFrame;
            public static Func<IMediaFrameModel, IMediaBaseModel> GetMediaRootFromFrame;
            public static Func<IAnnotationModel, bool> IsAnnotationVisible;
            public static Func<IMediaFrameModel, IMediaBaseModel> GetRootMediaFromFrame;
            public static Func<IMediaBaseModel, Guid> GetMediaGuid;
            public static Func<IMediaSummaryContainer, bool> IsContainerValid;
            public static Func<LayoutableView, bool> IsMediaGalleryView;
            public static Action ClearAction;
            public static Action ReleaseAction;
            public static Action<IMediaFrameModel> RefreshFrameAction;
            public static Action FlushAction;
            public static Func<Tuple<IMediaFrameModel, Pose3D>, bool> IsOrientationValid;

            internal void ReserveSlotOne()
            {
            }

            internal IMediaBaseModel GetMediaRoot(IMediaFrameModel mediaFrameModel)
            {
                return mediaFrameModel.MediaRoot;
            }

            internal IMediaBaseModel GetMediaBase(IMediaFrameModel mediaFrameModel)
            {
                return mediaFrameModel.MediaRoot;
            }

            /// <summary>
            /// Selects annotations that the annotation extension does not mark as user defined.
            /// </summary>
            internal bool IsNotUserDefined(IAnnotationModel annotationModel)
            {
                return !Evvovik.Sidexis.Business.Common.Tools.IAnnotationModelExtensions.IsUserDefinedAnnotation(annotationModel);
            }

            internal IMediaBaseModel GetMediaBaseCopy(IMediaFrameModel mediaFrameModel)
            {
                return mediaFrameModel.MediaRoot;
            }

            internal Guid GetMediaBaseGuid(IMediaBaseModel mediaBaseModel)
            {
                return ((IIdentifyable)mediaBaseModel).Guid;
            }

            internal bool IsContainerPresent(IMediaSummaryContainer mediaSummaryContainer)
            {
                // Checks only for null, so a container with no content still counts as present.
                return mediaSummaryContainer != null;
            }

            internal bool IsMediaGallery(LayoutableView view)
            {
                // Matches the end of the view description using the culture-sensitive EndsWith
                // overload. A null Description throws NullReferenceException.
                return view.Description.EndsWith("MediaGallery");
            }

            internal void ReserveSlotTwo()
            {
            }

            internal void ReserveSlotThree()
            {
            }

            internal void SetFramePadding(IMediaFrameModel mediaFrameModel)
            {
                // Overwrites whatever padding the frame had with the fixed value 6.
                mediaFrameModel.Padding = 6;
            }

            internal void ReserveSlotFour()
            {
            }

            internal bool IsPoseOutOfRange(Tuple<IMediaFrameModel, Pose3D> result)
            {
                // Returns true when any of roll, pitch or yaw falls outside the orientation range,
                // or any of X, Y or Z falls outside the translation range. A pose passes only if
                // all six lie within their ranges, and evaluation stops at the first component
                // that fails.
                return !MediaCompareModel._autoAdjustmentValidOrientationRange.ContainsValue(result.Item2.Roll) || !MediaCompareModel._autoAdjustmentValidOrientationRange.ContainsValue(result.Item2.Pitch) || !MediaCompareModel._autoAdjustmentValidOrientationRange.ContainsValue(result.Item2.Yaw) || !MediaCompareModel._autoAdjustmentValidTranslationRange.ContainsValue(result.Item2.X) || !MediaCompareModel._autoAdjustmentValidTranslationRange.ContainsValue(result.Item2.Y) || !MediaCompareModel._autoAdjustmentValidTranslationRange.ContainsValue(result.Item2.Z);
            }
        }

        /// <summary>
        /// Keeps the frame copy whose annotations are removed one per call, and that copy must
        /// implement IAnnotationHost.
        /// </summary>
        private sealed class AnnotationCleaner
        {
            public IMediaFrameModel frameCopy;

            internal void RemoveAnnotationFromCopy(IAnnotationModel annotationModel)
            {
                ((IAnnotationHost)frameCopy).RemoveAnnotation(annotationModel);
            }
        }

        /// <summary>
        /// Holds the owner and target frame type, so media lookups and memory estimates for each
        /// container use the same frame type.
        /// </summary>
        private sealed class MediaContainerLoader
        {
            public MediaCompareModel Owner;
            public MFType frameType;

            internal IMediaBaseModel LoadMediaFromContainer(IMediaSummaryContainer mediaSummaryContainer)
            {
                // Looks up the media by the container's Guid, which requires Info to be a
                // ContainerInfo.
                return Owner.MediaManager.GetMediaModel<IMediaBaseModel>(((ContainerInfo)mediaSummaryContainer.Info).Guid);
            }

            internal IEnumerable<MemCostToken> CalcMemCostForFrame(IMediaBaseModel mediaBaseModel)
            {
                // Returns the memory cost tokens the factory reports for building a frame of
                // frameType from this media.
                return Owner.MediaFrameFactory.CalcMemCostCreateFrame(mediaBaseModel, frameType);
            }
        }

        /// <summary>
        /// Filters volume projections against specificFrameType. One test checks whether a frame
        /// already has that type, and the other checks whether the factory could build such a frame
        /// from the frame's media root.
        /// </summary>
        private sealed class FrameTypeFilter
        {
            public MFType specificFrameType;
            public MediaCompareModel Owner;

            internal bool MatchesSpecificType(IMediaFrameVolProjection mediaFrameVolProjection)
            {
                return MFTypeExtensions.GetMFType((IMediaFrameModel)mediaFrameVolProjection) == specificFrameType;
            }

            internal bool CanCreateSpecificFrame(IMediaFrameVolProjection mediaFrameVolProjection)
            {
                // The owner's MediaFrameFactory must implement ISidexisMediaFrameFactory, or the
                // cast throws.
                return ((ISidexisMediaFrameFactory)Owner.MediaFrameFactory).CanCreateFrame(((IMediaFrameModel)mediaFrameVolProjection).MediaRoot, specificFrameType);
            }
        }

        private sealed class FrameListFilter
        {
            public List<IMediaFrameModel> frameList;

            internal bool IsNotInFrameList(IMediaFrameModel model)
            {
                // List.Contains uses default equality and scans the whole list on each call.
                // Frames already in frameList are rejected.
                return !frameList.Contains(model);
            }
        }
    }
}
