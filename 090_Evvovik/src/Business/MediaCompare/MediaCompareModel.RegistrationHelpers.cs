/*
 * Nested helper classes of MediaCompareModel, each holding a back-reference to the owning model
 * plus one captured value, so their instance methods can serve as predicates and task
 * continuations. FrameTypeMatcher and FrameCreationChecker filter media summary containers by
 * frame type through the model's frame type configuration and frame factory. RegistrationCallbacks
 * handles the outcomes of frame registration tasks: it logs and publishes a failure message on
 * fault, logs on cancel, rejects results with out-of-range poses, and finally runs a per-frame
 * continuation and resets the model's shared registration state.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evvovik.Business.MediaCompare
{
    public partial class MediaCompareModel : DynamicMediaWorkspaceBase, IViewFocusStateProvider
    {
        /// <summary>
        /// Matches a container when the frame type that the model's configuration determines for it
        /// equals the captured type.
        /// </summary>
        private sealed class FrameTypeMatcher
        {
            public MediaCompareModel Owner;
            public MFType mediaFrameType;

            internal bool IsMatchingFrameType(IMediaSummaryContainer mediaSummaryContainer)
            {
                MFType frameType;
                ((MFTypeConfiguration)Owner.MediaFrameTypeConfiguration).TryDetermineMFType(mediaSummaryContainer, out frameType);
                return frameType == mediaFrameType;
            }
        }

        /// <summary>
        /// Matches a container when the model's frame factory, cast to ISidexisMediaFrameFactory,
        /// reports it can create a frame of the captured type.
        /// </summary>
        private sealed class FrameCreationChecker
        {
            public MediaCompareModel Owner;
            public MFType frameType;

            internal bool IsFrameCreatable(IMediaSummaryContainer mediaSummaryContainer)
            {
                return ((ISidexisMediaFrameFactory)Owner.MediaFrameFactory).CanCreateFrame(mediaSummaryContainer, frameType);
            }
        }

        private sealed class RegistrationCallbacks
        {
            public MediaCompareModel Owner;
            public Action<IMediaFrameModel> continuationPerFrame;

            internal void OnRegistrationFaulted(Task<MediaFrameRegistrationResult> task)
            {
                Owner.Logger.Warn("RegistrationTask has faulted. Exception: ", task.Exception);
                Owner.EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.ComparePlusAdjustmentFailed, null, false));
            }

            internal void OnRegistrationCanceled(Task<MediaFrameRegistrationResult> task)
            {
                Owner.Logger.Info("RegistrationTask was canceled.");
            }

            internal void ValidateRegistrationResult(Task<MediaFrameRegistrationResult> task)
            {
                // Each frame/pose pair is tested with CallbackCache.Instance.IsPoseOutOfRange, and
                // the failing pairs are collected into a list so that they can be both counted and
                // logged.
                List<Tuple<IMediaFrameModel, Pose3D>> implausiblePoses = task.Result.FramePoses.ToList().Where(CallbackCache.Instance.IsPoseOutOfRange).ToList();
                if (implausiblePoses.Any())
                {
                    // One rejected pose is enough to discard the whole registration result, and
                    // the user then sees the same failure message as for a faulted task.
                    Owner.Logger.Warn("The frame registration algorithm returned implausible values, registration result will not be used.");
                    Owner.EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.ComparePlusAdjustmentFailed, null, false));
                    foreach (Tuple<IMediaFrameModel, Pose3D> framePose in implausiblePoses)
                    {
                        Owner.Logger.Warn("This registration result looks corrupted: " + framePose.Item2);
                    }
                }
            }

            internal void ProcessRegistrationTasks(Task[] tasks)
            {
                // The lock is held while the continuation runs for every frame and until the list
                // is cleared, so other code that locks the same list cannot change it in between.
                lock (Owner._framesBeingRegistered)
                {
                    foreach (var frame in Owner._framesBeingRegistered)
                    {
                        continuationPerFrame(frame);
                    }

                    Owner._framesBeingRegistered.Clear();
                }

                // The cancellation source is cleared under its own lock object, which is separate
                // from the lock on the frame list.
                lock (Owner._currentRegistrationAlgorithmCancellationSourceLock)
                {
                    Owner._currentRegistrationAlgorithmCancellationSource = null;
                }
            }
        }
    }
}
