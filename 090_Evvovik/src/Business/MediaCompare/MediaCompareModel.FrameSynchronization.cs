/*
 * Turns media into frames for the compare view, adds them to the view and keeps them registered
 * with three synchronizers: general, 3D volume and zoom/panning. CreateFrames gives every frame
 * one projection type. It takes that type from a frame already shown or, failing that, from the
 * first media item. DoAdd takes every current frame out of synchronization, adds the new frames
 * while user input is locked, and then re-registers all frames except for zoom/panning.
 * InitializeZoomAndPanning does the zoom/panning registration on its own.
 * TryTriggerRegistrationAlgorithm and DoExecuteRegistrationAlgorithm run the alignment in the
 * background, cancelling any run still in progress before starting a new one.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Business.MediaCompare;
using Evvovik.MediaCompare.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;


namespace Evvovik.Business.MediaCompare
{
    public partial class MediaCompareModel
    {
        IEnumerable<IMediaFrameModel> CreateFrames(IEnumerable<IMediaBaseModel> media)
        {
            // Reuses the input when it is already a list, so the sequence is enumerated only once
            // for the count, the loop and the error text.
            var mediaList = media as IList<IMediaBaseModel> ?? media.ToList();
            var result = new List<IMediaFrameModel>();
            MFType projectionHint;
            // When no frame exists yet and the list is empty, First inside TryDetermineMFType
            // throws InvalidOperationException before this check is reached.
            if (!TryDetermineMFType(mediaList, out projectionHint))
            {
                throw new OwsInvalidOperationException("Cannot create frames for media " +
                                                       string.Join(",", mediaList));
            }

            using (var progressObserver = _progressSequenceFactory())
            {
                // Starts at 1 so the text reads "1 / n". For 3 media, PublishProgress receives 1,
                // 2 and 3 because of the post-increment.
                int currentFrameIndex = 1;
                progressObserver.PublishStart(Evvovik.MediaCompare.Resources.Properties.Resources.ProgressLoadingMedia, 0, 0, mediaList.Count);
                foreach (var mediaFile in mediaList)
                {
                    // Falls back to the Guid when the media has no name.
                    progressObserver.LongDescription = string.Format("{0} {1} / {2} : {3}",
                        progressObserver.Description, currentFrameIndex, mediaList.Count, mediaFile.Name ?? mediaFile.Guid.ToString());
                    progressObserver.PublishProgress(currentFrameIndex++);
                    try
                    {
                        var mediaFrame = MediaFrameFactory.CreateFrame(mediaFile, projectionHint);
                        ApplyFocusPoint(mediaFrame);
                        result.Add(mediaFrame);
                    }
                    catch (OwsBaseException e)
                    {
                        Logger.Error(
                            string.Format(CultureInfo.InvariantCulture,
                                "Couldn't construct media frame for media with Guid={0}.", mediaFile.Guid), e);
                        EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(
                            string.Format(CultureInfo.InvariantCulture, Evvovik.MediaCompare.Resources.Properties.Resources.ErrDisplayingMedia,
                                mediaFile.Name, mediaFile.MediaDescriptor.Category,
                                e.Message)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a mapping from the source frame to the destination frame and returns the focus
        /// point that the mapping computes.
        /// </summary>
        private IOwsFocusPoint DeltaMappingFocusPoint(IMediaFrameModel srcFrame, IMediaFrameModel dstFrame,
            IOwsFocusPoint oldSrcValue, IOwsFocusPoint newSrcValue, IOwsFocusPoint oldDestValue)
        {
            var mapper = _mapper.Map(srcFrame, dstFrame);
            return mapper.FocusPoint;
        }

        /// <summary>
        /// Removes the frame from all three synchronizers, whereas DoAdd later re-registers only
        /// the non-zoom/panning part.
        /// </summary>
        private void DeregisterFrameFromSynchronization(IMediaFrameModel frame)
        {
            DeregisterFrameFromSynchronizationExceptZoomPanning(frame);
            DeregisterFrameFromSynchronizationOnlyZoomPanning(frame);
        }

        void DeregisterFrameFromSynchronizationExceptZoomPanning(IMediaFrameModel mediaFrameModel)
        {
            // Only volume frames are in the 3D synchronizer, so only they are removed from it.
            IMediaFrameVol3DModel model = mediaFrameModel as IMediaFrameVol3DModel;
            _logger.Debug("_frameSynchronizer.Remove");
            _frameSynchronizer.Remove(mediaFrameModel);
            if (model != null)
            {
                _logger.Debug("_frame3DSynchronizer.Remove");
                _frame3DSynchronizer.Remove(model);
            }
        }

        void DeregisterFrameFromSynchronizationOnlyZoomPanning(IMediaFrameModel frame)
        {
            _logger.Debug("_frameZoomPanningSynchronizer.Remove");
            _frameZoomPanningSynchronizer.Remove(frame);
        }

        void DoAdd(IEnumerable<IMediaFrameModel> frames, out IEnumerable<IMediaFrameModel> addedFrames)
        {
            var listToAdd = frames.ToList();

            // ToList takes a snapshot, so the loop does not enumerate MediaFrames directly. Every
            // existing frame leaves synchronization before new frames are added.
            foreach (var mediaFrame in MediaFrames.ToList())
            {
                DeregisterFrameFromSynchronization(mediaFrame);
            }

            // User input stays locked for the whole addition, property push and re-registration.
            using (_userInputController.LockWithProgress())
            {
                // Change handlers are attached to all new frames before any of them enters the
                // collection.
                listToAdd.ForEach(frame => frame.AttachChangeHandler());
                // Taken before any addition, so this is the first frame shown before this call, or
                // null when the view was empty. It serves as the property source for the new
                // frames.
                var oldFrame = MediaFramesInternal.FirstOrDefault();

                using (var progressObserver = _progressSequenceFactory())
                {
                    var toCommitFrames = new List<IMediaFrameModel>();
                    progressObserver.PublishStart(Evvovik.Sidexis.Common.Resources.Properties.Resources.Progress_PreparingDisplay, 0, 0, listToAdd.Count);
                    int currentProgressIndex = 0;

                    foreach (var mediaFrame in listToAdd)
                    {
                        try
                        {
                            // Set only while handling the last frame. For 3 frames, this happens
                            // when currentProgressIndex is 2.
                            if (currentProgressIndex == listToAdd.Count - 1)
                            {
                                VisibleElementsChanged = ResetVisibleElements;
                            }
                            MediaFramesInternal.Add(mediaFrame);
                            // A frame counts as committed only if the collection holds it after
                            // Add. Each committed frame becomes current in turn, so the last
                            // committed one stays current.
                            if (MediaFramesInternal.Contains(mediaFrame))
                            {
                                toCommitFrames.Add(mediaFrame);
                                CurrentMediaFrame = mediaFrame;
                            }
                        }
                        catch (OwsBaseException e)
                        {
                            Logger.Error(
                                $"Couldn't construct media frame for media with ID={mediaFrame.MediaRoot.Guid}.", e);
                            var media = mediaFrame;
                            EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(
                                string.Format(Evvovik.MediaCompare.Resources.Properties.Resources.ErrDisplayingMedia, media.MediaRoot.Name,
                                    media.MediaRoot.MediaDescriptor.Category, e.Message)));
                        }
                        finally
                        {
                            // Runs in finally, so progress advances even for a frame that failed.
                            // Because of the pre-increment, it reports 1..n.
                            progressObserver.PublishProgress(++currentProgressIndex);
                        }
                    }

                    foreach (var mediaFrame in toCommitFrames)
                    {
                        // Done only after every addition, and only for committed frames, each
                        // taking its properties from the earlier first frame.
                        PushPropertiesToFrame(oldFrame, mediaFrame);
                    }

                    // Re-registers every frame in the view, old and new, but leaves out
                    // zoom/panning, which InitializeZoomAndPanning or
                    // RegisterFrameForSynchronization handles.
                    foreach (var mediaFrame in MediaFrames)
                    {
                        RegisterFrameForSynchronizationExceptZoomPanning(mediaFrame);
                    }

                    // Cleared only after all frames are registered again.
                    MediaFrameVolProjectionMapper.ClearStoredPropertyValues();

                    new UIDispatcherContext().ForceApplicationEvents();
                    // Reports only the frames the collection accepted, not every frame that was
                    // passed in.
                    addedFrames = toCommitFrames;
                }
            }
        }

        void DoExecuteRegistrationAlgorithm(IEnumerable<IMediaFrameModel> toRegister,
            Action<IMediaFrameModel> continuationPerFrame)
        {
            CancellationTokenSource tokenSource;

            // Under the lock, the previous run is cancelled and its source is replaced. The local
            // copy makes the task get the source created by this call even if a later call
            // replaces the field.
            lock (_currentRegistrationAlgorithmCancellationSourceLock)
            {
                _currentRegistrationAlgorithmCancellationSource?.Cancel();

                _currentRegistrationAlgorithmCancellationSource = new CancellationTokenSource();

                tokenSource = _currentRegistrationAlgorithmCancellationSource;
            }

            // Each of the three continuations below runs for just one outcome of the task:
            // faulted, cancelled or completed.
            var task = _registrationAlgorithm.StartRegistration(toRegister, tokenSource);

            var faultedContinuation = task.ContinueWith(resultTask =>
            {
                // The task exception is an AggregateException, so the message shown to the user
                // comes from its InnerException.
                Exception e = resultTask.Exception;
                Logger.Warn("An exception occured while aligning media.", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(
                    string.Format(Evvovik.MediaCompare.Resources.Properties.Resources.MediaCompare_ErrRegistrationAlgorithmException,
                        e.InnerException?.Message), string.Format(Evvovik.MediaCompare.Resources.Properties.Resources.ErrorModalTitle, "MediaCompare")));
            }, TaskContinuationOptions.OnlyOnFaulted);

            var cancelContinuation = task.ContinueWith(_ =>
            {
                    Logger.Debug("Alignment was cancelled.");
                    EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Evvovik.MediaCompare.Resources.Properties.Resources.MediaCompare_MsgRegistrationCancelled));
                }, TaskContinuationOptions.OnlyOnCanceled);

            // A run can also finish normally with a Cancelled result. That case gets the same
            // cancellation message and applies nothing. Otherwise continuationPerFrame is called
            // for each frame, in the order of toRegister.
            var continuation = task.ContinueWith(resultTask =>
            {
                var options = resultTask.Result;

                if (options == MediaFrameRegistrationResult.Cancelled)
                {
                    EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Evvovik.MediaCompare.Resources.Properties.Resources.MediaCompare_MsgRegistrationCancelled));
                    Logger.Debug("Alignment was cancelled.");
                    return;
                }

                foreach (var frame in toRegister)
                {
                    _logger.DebugFormat($"Applying registration result for frame {frame.MediaRoot.Guid}.");
                    continuationPerFrame(frame);
                }

            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            Task.Factory.ContinueWhenAll(new[] { faultedContinuation, continuation, cancelContinuation }, _ =>
            {
            });
        }

        /// <summary>
        /// Does nothing for an empty list. The first frame is the reference: the other frames take
        /// its resolution, then every frame, the first included, joins zoom/panning, and only then
        /// is the first frame adapted.
        /// </summary>
        void InitializeZoomAndPanning(List<IMediaFrameModel> frames)
        {
            IMediaFrameModel firstFrame = frames.FirstOrDefault();
            if (firstFrame == null)
            {
                return;
            }

            SetAllFramesToSameResolution(firstFrame, frames.Skip(1));

            frames.ForEach(RegisterFrameForSynchronizationOnlyZoomPanning);

            firstFrame.Adapt(FrameAdaptMode.IfFirstSameAsRef);
        }

        /// <summary>
        /// Registers with all synchronizers, in the opposite order to
        /// DeregisterFrameFromSynchronization.
        /// </summary>
        void RegisterFrameForSynchronization(IMediaFrameModel frame)
        {
            RegisterFrameForSynchronizationExceptZoomPanning(frame);
            RegisterFrameForSynchronizationOnlyZoomPanning(frame);
        }

        void RegisterFrameForSynchronizationExceptZoomPanning(IMediaFrameModel frameRefCopy)
        {
            _logger.Debug("_frameSynchronizer.Add");
            _frameSynchronizer.Add(frameRefCopy);
            // The 3D synchronizer receives only volume frames. Every frame goes into the general
            // synchronizer.
            IMediaFrameVol3DModel frameVol3DModel = frameRefCopy as IMediaFrameVol3DModel;
            if (frameVol3DModel != null)
            {
                _logger.Debug("_frame3DSynchronizer.Add");
                _frame3DSynchronizer.Add(frameVol3DModel);
            }

            // Each registration records the ROI position the frame has at that moment.
            StoreFocusPointRoiPos(frameRefCopy);
        }

        void RegisterFrameForSynchronizationOnlyZoomPanning(IMediaFrameModel frame)
        {
            _logger.Debug("_frameZoomPanningSynchronizer.Add");
            _frameZoomPanningSynchronizer.Add(frame);
        }

        void StoreFocusPointRoiPos(IMediaFrameModel mediaFrameModel)
        {
            // Takes a snapshot of the frame's current ROI position and attaches it to the frame
            // through its mixin, where it can be read later as the state at the start of focus
            // point sync.
            FocusPointRoiPosOnSyncStart obj = new FocusPointRoiPosOnSyncStart();
            obj.RoiPos = mediaFrameModel.UIManipulator.RoiPosition;
            _logger.DebugFormat("Activating Focus Point Sync: Frame {0} has Roi Position {1}, Position {2}.",
                mediaFrameModel.MediaRoot.Name, obj.RoiPos, mediaFrameModel.FocusPoint);
            mediaFrameModel.Mixin().Set(obj);
        }

        private bool TryDetermineMFType(IEnumerable<IMediaBaseModel> media, out MFType projectionHint)
        {
            var mediaList = media as IList<IMediaBaseModel> ?? media.ToList();
            // A frame already shown decides the type, so new frames match the frames already
            // present, whatever the new media would suggest.
            var existingFrame = MediaFrames.FirstOrDefault();
            if (existingFrame != null)
            {
                projectionHint = existingFrame.GetMFType();
                return true;
            }

            MFType mftype;
            // Without existing frames, only the first media item is checked, and the other items
            // are not examined.
            if (!MediaFrameTypeConfiguration.TryDetermineMFType(mediaList.First(), out mftype))
            {
                projectionHint = null;
                return false;
            }

            projectionHint = mftype;
            return true;
        }

        private bool TryTriggerRegistrationAlgorithm(Action<IMediaFrameModel> continuationPerFrame)
        {
            // Snapshot of the frames at call time. The run registers exactly these frames, even if
            // the view changes.
            var mediaFrames = MediaFrames.ToList();
            // Returns false when the algorithm cannot register this set, and nothing is started.
            if (!_registrationAlgorithm.CanRegister(mediaFrames))
            {
                return false;
            }

            // The list itself serves as the lock, which guards both the comparison and the
            // replacement of its contents.
            lock (_framesBeingRegistered)
            {
                // The order counts. If [A, B] is being registered, another call with [A, B]
                // returns true without restarting, but [B, A] starts a new run.
                if (mediaFrames.SequenceEqual(_framesBeingRegistered))
                {
                    return true;
                }

                _framesBeingRegistered.Clear();
                _framesBeingRegistered.AddRange(mediaFrames);
            }

            // Runs outside the lock. DoExecuteRegistrationAlgorithm cancels whatever run is still
            // active before it starts this one.
            DoExecuteRegistrationAlgorithm(mediaFrames, continuationPerFrame);

            return true;
        }
    }
}
