/*
 * Keeps the workspace's volume media frames and handles three jobs: switching a frame to another
 * frame type, restoring frames from saved results, and announcing frame changes and closures on
 * the event aggregator. A type change starts in ChangeMediaFrame, which resets the interaction and
 * calls the subclass's ChangeMediaFrameOverride. That override can call DoChangeMediaFrame, which
 * builds the new frame, has the subclass swap it in through DoReplaceFrame, copies projection
 * state onto it and publishes the change. Restoration drops failed results, checks memory and
 * viewset lookup, then adds only the frames that ShallFrameBeDisplayed accepts. Subclasses decide
 * which changes are allowed and can react through the restoration hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Resources;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Services;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Common.Resources;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    public abstract class DynamicMediaWorkspaceBase :
        SidexisMediaWorkspaceBase,
        IDynamicMediaWorkspaceBase
    {
        private readonly IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper;
        private readonly IMediaManager mediaManager;
        private readonly IOwsEventAggregator eventAggregator;
        private readonly IViewsetQueryService viewsetQueryService;

        protected DynamicMediaWorkspaceBase(
            SidexisMediaWorkspaceBaseDIArgs args,
            IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
            IMediaManager mediaManager,
            IViewsetQueryService viewsetQueryService,
            IOwsEventAggregator eventAggregator,
            string logicalTypeName,
            string logicalCategoryName,
            string title)
            : base(args, logicalTypeName, logicalCategoryName, title)
        {
            this.eventAggregator = eventAggregator;
            this.mediaFrameVolProjectionMapper = mediaFrameVolProjectionMapper;
            this.mediaManager = mediaManager;
            this.viewsetQueryService = viewsetQueryService;
        }

        /// <summary>
        /// The frame list is copied when the property is read, and the projection runs lazily over
        /// that copy. The provider argument is null when the concrete workspace does not implement
        /// IImageViewExportProvider.
        /// </summary>
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo =>
            MediaFrames.ToList().Select(frame =>
                new ExportableImageViewInfo(
                    frame.Guid,
                    frame.MediaRoot,
                    MediaDescriptorNameResolver.ShortName(frame.MediaRoot.MediaDescriptor, null),
                    frame.GetMFType().ToTextResource(),
                    LogicalTypeName,
                    Title,
                    BuildExportableImageViewTitle(frame),
                    this as IImageViewExportProvider)
            );

        protected IMediaFrameVolProjectionMapper MediaFrameVolProjectionMapper => mediaFrameVolProjectionMapper;

        protected IMediaManager MediaManager => mediaManager;

        protected IOwsEventAggregator EventAggregator => eventAggregator;

        protected IViewsetQueryService ViewsetQueryService => viewsetQueryService;

        public void ChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            // An active interaction other than NoSpecificInteraction is replaced before the type
            // change starts. A null interaction is left as it is.
            if (Interaction != null && !(Interaction is NoSpecificInteraction))
            {
                SetInteraction(new NoSpecificInteraction());
            }

            ChangeMediaFrameOverride(frameToChange, newMediaFrameType);
        }

        public abstract bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType);

        protected abstract void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType newMediaFrameType);

        protected abstract void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame);

        public System.Windows.Media.Media3D.Vector3D? TryGetRotationVector()
        {
            var currentMediaFrame = this.CurrentMediaFrame;
            if (currentMediaFrame == null)
            {
                return null;
            }

            // The current frame is used if it is itself a 3D volume frame. Otherwise the first 3D
            // frame that shares its MediaRoot is used, so a projection of the same volume can
            // still report that volume's rotation.
            var mediaFrame = 
                currentMediaFrame as IMediaFrameVol3DModel
                ?? MediaFrames.OfType<IMediaFrameVol3DModel>()
                    .FirstOrDefault(mediaFrameVol3DModel => mediaFrameVol3DModel.MediaRoot == currentMediaFrame.MediaRoot);

            if (mediaFrame == null)
            {
                return null;
            }

            // The rotation's U, V and Z components become X, Y and Z of the vector.
            return new System.Windows.Media.Media3D.Vector3D(
                mediaFrame.Rotation.U,
                mediaFrame.Rotation.V,
                mediaFrame.Rotation.Z);
        }

        protected virtual void OnBeforeRestoringFrames(IReadOnlyCollection<FrameRestorationResult> infosList)
        {
        }

        protected virtual void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
        }

        protected override WorkspaceRestorationResult RestoreFrames(
            IEnumerable<FrameRestorationResult> frameRestorationResults)
        {
            // A List argument is used as it is, any other sequence is read once into a list, and
            // null becomes an empty list, so the later queries never enumerate the input twice.
            var frameRestorationList = frameRestorationResults as List<FrameRestorationResult> ?? frameRestorationResults?.ToList() ?? new List<FrameRestorationResult>();
            OnBeforeRestoringFrames(frameRestorationList);

            var errorIssues = new List<WorkspaceRestorationIssue>();

            // Valid frames are all frames whose result has no error. Displayed frames are the
            // subset that ShallFrameBeDisplayed accepts.
            var validRestorationResults = frameRestorationList.Where(frameRestorationResult => !frameRestorationResult.HasError).Select(frameRestorationResult => frameRestorationResult.Frame).ToList();
            var displayedRestorationResults = frameRestorationList.Where(frameRestorationResult => !frameRestorationResult.HasError).Select(frameRestorationResult => frameRestorationResult.Frame).Where(ShallFrameBeDisplayed).ToList();

            // Only displayed frames count toward the memory check. On failure nothing is added to
            // the workspace and the result reports failure.
            if (!IsEnoughMemoryAvailableToOpenMedia(displayedRestorationResults.Select(mediaFrameModel => mediaFrameModel.MediaRoot)))
            {
                errorIssues.Add(WorkspaceRestorationIssue.InsufficientMemory);
                return new WorkspaceRestorationResult(false, errorIssues);
            }

            var mediaInformation = displayedRestorationResults.Select(mediaFrameModel => mediaFrameModel.MediaRoot).ToList();

            try
            {
                // Any exception from the viewset lookup aborts the restore with an Exception
                // issue, again before any frame is added.
                mediaInformation.AddRange(ViewsetQueryService.FindViewsetScanModels(mediaInformation));
            }
            catch
            {
                errorIssues.Add(WorkspaceRestorationIssue.Exception);
                return new WorkspaceRestorationResult(false, errorIssues);
            }

            // Frames are added only after both checks pass, and the hook runs after they are in
            // MediaFramesInternal.
            MediaFramesInternal.AddRange(displayedRestorationResults);
            OnRestoredFramesAdded(displayedRestorationResults);

            // Success means at least one frame is displayed. For example, with 3 valid frames of
            // which 2 are displayed, the result is success plus WorkspaceRestored, which marks
            // hidden frames. If every result has an error, All on the empty list is true, so the
            // result is failure with no issues.
            if (validRestorationResults.All(ShallFrameBeDisplayed))
            {
                return new WorkspaceRestorationResult(displayedRestorationResults.Any(), Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            return new WorkspaceRestorationResult(displayedRestorationResults.Any(), WorkspaceRestorationIssue.WorkspaceRestored.AsEnumerable());
        }

        protected override void UpdateMedia()
        {
            base.UpdateMedia();

            // Once the last frame is gone, any remaining interaction is reset.
            if (!MediaFrames.Any())
            {
                if (!(Interaction is NoSpecificInteraction))
                {
                    SetInteraction(new NoSpecificInteraction());
                }
            }
        }

        /// <summary>
        /// Returns null if the frame is not a volume projection or is not part of this workspace;
        /// otherwise it returns the replacement frame.
        /// </summary>
        protected IMediaFrameModel DoChangeMediaFrame(IMediaFrameModel mediaFrameModel, MFType mediaFrameChangeType)
        {
            var mediaFrameModelTemp = mediaFrameModel as IMediaFrameVolProjection;

            if (mediaFrameModelTemp == null)
            {
                return null;
            }

            if (MediaFrames.Contains(mediaFrameModelTemp))
            {
                return ChangeCurrentMediaFrameOfWorkspace(mediaFrameModelTemp, mediaFrameChangeType);
            }

            return null;
        }

        private IMediaFrameModel ChangeCurrentMediaFrameOfWorkspace(
            IMediaFrameVolProjection mediaFrameVolProjection, MFType mediaFrameChangeType)
        {
            var newMediaFrame = MediaFrameFactory.CreateFrame(mediaFrameVolProjection.MediaRoot, mediaFrameChangeType) as IMediaFrameVolProjection;

            // If the replaced frame was current, CurrentMediaFrame is cleared during the swap and
            // then set to the new frame after mapping. A frame that was not current leaves the
            // selection untouched.
            var resetCurrentMediaFrame = CurrentMediaFrame == mediaFrameVolProjection;
            if (resetCurrentMediaFrame)
            {
                CurrentMediaFrame = null;
            }

            DoReplaceFrame(mediaFrameVolProjection, newMediaFrame);

            // Projection state is copied from the old frame to the new one only after
            // DoReplaceFrame has swapped them in the workspace.
            MediaFrameVolProjectionMapper.Map(mediaFrameVolProjection, newMediaFrame, true);

            if (resetCurrentMediaFrame)
            {
                CurrentMediaFrame = newMediaFrame;
            }

            // Subscribers receive both the old and the new frame, so they can move their state
            // from one to the other.
            EventAggregator.GetEvent<MediaFrameProjectionChangedEvent>().Publish(
                new CurrentMediaFrameChangedEventArgs(this, mediaFrameVolProjection, newMediaFrame));

            return newMediaFrame;
        }

        protected void ReleaseMediumForFrame(IMediaFrameModel mediaFrameModel)
        {
            // Throws InvalidCastException if the frame's MediaRoot is not an IMediaBaseModel.
            var mediumToRemove = (IMediaBaseModel)mediaFrameModel.MediaRoot;

            // Collects the whole media tree, starting from the root node if there is one, else
            // from the parent, else from the medium itself.
            var mediumChildren = 
                (mediumToRemove.RootNode?.GetSelfAndAllChildrenModels()
                 ?? mediumToRemove.ParentNode?.GetSelfAndAllChildrenModels()
                 ?? mediumToRemove.GetSelfAndAllChildrenModels())
                .ToList();

            // If another frame shows a different medium under the same root node, the medium is
            // still in use, so no close event is published.
            if (mediumToRemove.RootNode != null && MediaFrames.Any(mediaFrame => mediaFrame.MediaRoot != mediumToRemove && mediaFrame.MediaRoot.RootNode == mediumToRemove.RootNode))
            {
                return;
            }

            var mediumChildrenGuids = mediumChildren.Select(medium => medium.Guid).ToList();

            // The event carries the medium's Guid and the Guids of every collected tree member,
            // including the starting node itself.
            EventAggregator.GetEvent<MediaFrameClosedEvent>().Publish(
                new MediaFrameClosedEventArgs(mediumToRemove.Guid, mediumChildrenGuids));
        }

        private static string BuildExportableImageViewTitle(IMediaFrameModel frame)
        {
            var dateTime = frame.MediaRoot.CreationTimeStamp;
            // Volume models get the frame type text before the timestamp; other media get the
            // timestamp alone, formatted in the current UI culture.
            return frame.MediaRoot is VelnoLin.Business.MediaManagement.MediaBase.VolumeModel
                ? frame.GetMFType().ToTextResource() + " " + dateTime.ToString(System.Globalization.CultureInfo.CurrentUICulture)
                : dateTime.ToString(System.Globalization.CultureInfo.CurrentUICulture);
        }
    }
}
