/*
 * Part of the media comparison workspace model that rebuilds, replaces and restores its frames,
 * and supplies the value mapping rules used when frames are synchronized. Changing the frame type
 * deregisters every existing frame, creates a replacement for each one, processes pending
 * application events, then registers the new frames. Static mapping helpers pass a change from a
 * source frame to a destination frame, either by adding the source's difference or by multiplying
 * by the source's ratio. Further helpers copy display properties onto new frames and check frame
 * counts, frame types and visualization categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Contracts.Cursors.MouseCursor;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Business.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.TypeMapping;
using Evvovik.MediaCompare.Resources;
using VelnoLin.Resources;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;

namespace Evvovik.Business.MediaCompare
{
    public partial class MediaCompareModel: DynamicMediaWorkspaceBase, IViewFocusStateProvider
    {
        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, Sidexis.Business.Common.Contracts.MediaFrame.MFType newFrameType)
        {
            // The loops run over this fixed snapshot, and its Count identifies the last frame.
            var frames = MediaFrames.ToList();
            // The busy indication stays active for the whole block and ends when it is disposed,
            // even if frame creation throws.
            using (_userInputController.BeginBusyIndication(MouseCursorType.Wait))
            {
                // Unregister for synchronization before replacing all frames, otherwise unregistration will fail
                foreach (var frame in frames)
                {
                    DeregisterFrameFromSynchronization(frame);
                }

                var newFrames = new List<IMediaFrameModel>();

                int index = 0;
                foreach (var frame in frames)
                {
                    // Only the last frame triggers this assignment; with three frames it happens
                    // when index is 2, just before that frame is created.
                    if (index == frames.Count - 1)
                    {
                        VisibleElementsChanged = SubscribeVisibleElements;
                    }

                    // The cast requires the created object to implement IMediaFrameModel,
                    // otherwise an InvalidCastException aborts the change.
                    newFrames.Add((IMediaFrameModel)CreateFrameFromFrame(frame, newFrameType));

                    index++;
                }

                new UIDispatcherContext().ForceApplicationEvents();

                // Register for synchronization after replacing all frames, to make sure every frame is registered
                foreach (var frame in newFrames)
                {
                    // This registration leaves out zoom and panning, whereas restored frames in
                    // OnRestoredFramesAdded are registered fully.
                    RegisterFrameForSynchronizationExceptZoomPanning(frame);
                }
            }
        }

        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            using (MediaFramesInternal.SuppressNotifications())
            {
                // The index must be read before Remove, because removing shifts later items; the
                // new frame then takes the old frame's position.
                var index = MediaFramesInternal.IndexOf(oldFrame);
                MediaFramesInternal.Remove(oldFrame);
                MediaFramesInternal.Insert(index, newFrame);
            }
        }

        protected override void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
            VisibleElementsChanged = CallbackCache.Instance.ReserveSlotThree;

            foreach (var frame in validFrames)
                RegisterFrameForSynchronization(frame);
        }

        /// <summary>
        /// A volume frame that has both a volume and a curve gets its position from a new spline
        /// focus point. Any other frame is placed at the origin (0,0,0). The argument must be an
        /// IMediaFrameModel.
        /// </summary>
        private static void ApplyFocusPoint(object frame)
        {
            var volumeFrame = frame as IMediaFrameVol3DModel;
            var volume = volumeFrame != null ? GetVolume(volumeFrame) : null;
            var focusPoint = volume != null ? GetPanoramaCurve(volume) : null;

            System.Windows.Media.Media3D.Point3D roiNewPosition;
            if (focusPoint != null)
            {
                roiNewPosition = GetFocusPointPosition(ChangeRegionOfInterest2(new SplineRoiFocusPoint(), focusPoint, null));
            }
            else
            {
                roiNewPosition = new System.Windows.Media.Media3D.Point3D();
            }
            ((IMediaFrameModel)frame).SetPosition(roiNewPosition);
        }

        /// <summary>
        /// Each component of the destination moves by the source's change. For example, if the
        /// source U goes from 10 to 15 and the destination U is 40, the result U is 45.
        /// </summary>
        private static Rotation DeltaMappingRotation(object src, object dst, Rotation oldSrcValue, Rotation newSrcValue,
            Rotation oldDestValue)
        {
            var oldVal = new System.Windows.Media.Media3D.Vector3D(oldSrcValue.U, oldSrcValue.V, oldSrcValue.Z);
            var newVal = new System.Windows.Media.Media3D.Vector3D(newSrcValue.U, newSrcValue.V, newSrcValue.Z);
            var oldVal2 = new System.Windows.Media.Media3D.Vector3D(oldDestValue.U, oldDestValue.V, oldDestValue.Z);
            var delta = newVal - oldVal;
            var newVal2 = oldVal2 + delta;
            return new Rotation(newVal2.X, newVal2.Y, newVal2.Z);
        }

        /// <summary>
        /// Additive mapping: if the source goes from 2 to 5, a destination at 7 becomes 10.
        /// </summary>
        private static double DeltaMappingScalar(object src, object dst, double oldSrcValue, double newSrcValue, double oldDestValue)
        {
            var delta = newSrcValue - oldSrcValue;
            return oldDestValue + delta;
        }

        /// <summary>
        /// Same additive rule applied to both vector components, so a source move of (3,-1) shifts
        /// the destination by (3,-1).
        /// </summary>
        private static System.Windows.Vector DeltaMappingVector(object src, object dst, System.Windows.Vector oldSrcValue, System.Windows.Vector newSrcValue, System.Windows.Vector oldDestValue)
        {
            var delta = newSrcValue - oldSrcValue;
            return oldDestValue + delta;
        }

        /// <summary>
        /// Proportional mapping: if the source goes from 2 to 3, a destination at 4 becomes 6. A
        /// source old value of zero makes the double division yield infinity or NaN rather than
        /// throw.
        /// </summary>
        private static double FactorMappingScalar(object src, object dst, double oldSrcValue, double newSrcValue, double oldDestValue)
        {
            var factor = newSrcValue / oldSrcValue;
            return oldDestValue * factor;
        }

        /// <summary>
        /// The attribute marks this as the entry point that defines the type maps.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMaps();
        }

        /// <summary>
        /// An undefined new category is always rejected. An undefined workspace accepts any defined
        /// category. Otherwise the two categories must be equal.
        /// </summary>
        private static bool IsNewCategoryInvalid(VisualizationCategory newCategory, VisualizationCategory workspaceCategory)
        {
            if (newCategory == VisualizationCategory.Undefined)
            {
                return true;
            }

            if (workspaceCategory == VisualizationCategory.Undefined)
            {
                return false;
            }

            return newCategory != workspaceCategory;
        }

        /// <summary>
        /// With a source, panning, brightness, contrast, gamma and focus point position are copied
        /// from it. Without one, ApplyFocusPoint sets a default position instead.
        /// </summary>
        private static void PushPropertiesToFrame(object source, object frameCopy)
        {
            if (source != null)
            {
                ((IMediaFrameModel) frameCopy).Panning = ((IMediaFrameModel) source).Panning;
                SetBrightness(frameCopy, GetBrightness(source));
                SetContrast(frameCopy, GetContrast(source));
                SetGamma(frameCopy, GetGamma(source));
                SetPosition2(frameCopy, GetFocusPointPosition(GetFocusPoint(source)));
            }
            else
            {
                ApplyFocusPoint(frameCopy);
            }

            var volumeFrameCopy = frameCopy as IMediaFrameVol3DModel;
            var volumeFrameSource = source as IMediaFrameVol3DModel;
            // Volume copies inherit the source rotation when the source is also a volume frame;
            // otherwise they are reset to zero rotation.
            if (volumeFrameCopy != null)
            {
                if (volumeFrameSource != null)
                {
                    volumeFrameCopy.Rotation = volumeFrameSource.Rotation;
                }
                else
                {
                    volumeFrameCopy.Rotation = new Rotation(0d, 0d, 0d);
                }
            }
        }

        /// <summary>
        /// Each frame's zoom combines its own radius and content size with the reference frame's
        /// resolution, so all frames show the reference's resolution.
        /// </summary>
        private static void SetAllFramesToSameResolution(object referenceFrame, IEnumerable<IMediaFrameModel> frames)
        {
            foreach (var frame in frames)
            {
                frame.Zoom = AdaptationHelper.CalculateZoomFactor(frame.TryGetVisualizationInfo().Radius, ((IMediaFrameModel)referenceFrame).TryGetVisualizationInfo().Resolution,
                    frame.ContentSize.Width, frame.ContentSize.Height);
            }
        }

        private bool AllAreOfMediaFrameType(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers, Sidexis.Business.Common.Contracts.MediaFrame.MFType mediaFrameType)
        {
            // Enumerable.All returns true for an empty sequence, so no containers counts as a
            // match.
            var matcher = new FrameTypeMatcher { Owner = this, mediaFrameType = mediaFrameType };
            return mediaSummaryContainers.All(matcher.IsMatchingFrameType);
        }

        private System.Windows.Media.Media3D.Point3D CalculateNewRoiPosition(IMediaFrameModel srcFrame, IMediaFrameModel dstFrame, double xScaling)
        {
            var focusPointRoiPosOnSyncStart = srcFrame.GetMixin<FocusPointRoiPosOnSyncStart>().Position;

            var origSrcPosition = focusPointRoiPosOnSyncStart;
            var dstPosition = dstFrame.GetMixin<FocusPointRoiPosOnSyncStart>().Position;

            // This is the offset between the two frames' positions recorded at sync start. It is
            // added to the source's current ROI position, with only X scaled. For example, a delta
            // of (4,2,0) with xScaling 0.5 adds (2,2,0).
            var deltaV = dstPosition - origSrcPosition;

            Logger.DebugFormat("Synchronizing Focus Point: Frame {0}, Roi Position {1}, initial RoiPos {2} => Frame {3}, initial RoiPos {4} (delta {5}).",
                srcFrame.Guid,
                srcFrame.TryGetVisualizationInfo().RoiPosition,
                focusPointRoiPosOnSyncStart,
                dstFrame.Guid,
                dstPosition,
                deltaV);

            return srcFrame.TryGetVisualizationInfo().RoiPosition + new System.Windows.Media.Media3D.Vector3D(deltaV.X * xScaling, deltaV.Y, deltaV.Z);
        }

        private bool CanAddFrameAmount(int count, VisualizationCategory compareCategory)
        {
            // This is the count after adding, so a negative count models removal. For example, 3
            // frames plus 2 gives 5, which is then checked against the category's maximum.
            int newCount = MediaFrames.Count() + count;

            // Results of zero or fewer frames are rejected.
            if (newCount <= 0)
            {
                return false;
            }

            int maximumFramesAllowed;
            if (compareCategory == VisualizationCategory.Volume)
            {
                maximumFramesAllowed = GetMaxVolumeItemsCount(_configuration);
            }
            else if (compareCategory == VisualizationCategory.Undefined)
            {
                // A mixed or unknown comparison category never allows frames to be added.
                return false;
            }
            else
            {
                maximumFramesAllowed = GetMaxNonVolumeItemsCount(_configuration);
            }

            return newCount <= maximumFramesAllowed;
        }

        private bool CanCreateFrames(IEnumerable<IMediaSummaryContainer> mediaSummaries, Sidexis.Business.Common.Contracts.MediaFrame.MFType frameType)
        {
            var checker = new FrameCreationChecker { Owner = this, frameType = frameType };
            return mediaSummaries.All(checker.IsFrameCreatable);
        }

        private VisualizationCategory CategorizeFrames(IEnumerable<IMediaFrameModel> frames)
        {
            // The category is defined only when all frames share one category; mixed categories
            // and an empty input both yield Undefined.
            var uniqueCategories = frames.Select(frame => GetVisualizationCategory(frame))
                .Distinct()
                .ToList();
            if (uniqueCategories.Count == 1)
            {
                return uniqueCategories.First();
            }

            return VisualizationCategory.Undefined;
        }

        private VisualizationCategory CategorizeType(Sidexis.Business.Common.Contracts.MediaFrame.MFType type)
        {
            // Raster image types map to Raster; every other frame type is treated as Volume.
            if (type is Sidexis.Business.Common.Contracts.MediaFrame.MFTypeRasterImage)
            {
                return VisualizationCategory.Raster;
            }
            return VisualizationCategory.Volume;
        }
    }
}
