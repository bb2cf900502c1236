/*
 * Handles frame navigation and maximizing for the light desk workspace: moving the current element
 * forward or back with wraparound, maximizing and restoring frames, printing, renumbering z-order,
 * rotating, and starting a frame swap. Next and previous share one pattern: if a frame is
 * maximized it is restored first, the current element moves, and the new current frame is
 * maximized again. The scroll position saved before maximizing is put back when the frame is
 * restored. Swapping builds its view model on a background task, then a continuation either cleans
 * up or shows the view through the dispatcher.
 */
using System;
using System.Windows;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, IDataTarget<IMediaSummaryContainer>
    {
        #region Methods

        /// <summary>
        /// Restores the workspace from a maximized frame. It expects _maximizedFrameViewModel to be
        /// set, because its InnerViewModel is read before anything else.
        /// </summary>
        private void ExecuteResetMaximizedFrame()
        {
            // The interaction is replaced only when something other than NoSpecificInteraction is
            // active, so an idle frame is not given a new interaction object.
            if (_maximizedFrameViewModel.InnerViewModel.Model is IInteractionHost interactionHost && !(interactionHost.Interaction is NoSpecificInteraction))
            {
                interactionHost.SetInteraction(new NoSpecificInteraction());
            }

            Model.DemaximizeFrame();
            _maximizedFrameViewModel = null;
            HorizontalScrollOffset = _scrollPositionBeforeMaximize.X;
            VerticalScrollOffset = _scrollPositionBeforeMaximize.Y;

            // These properties depend on the maximized state, so bindings are told to read them
            // again once the field is cleared.
            RaisePropertyChanged(nameof(HasMaximizedFrame));
            RaisePropertyChanged(nameof(CanMaximizedFrameBeScrolled));
            RaisePropertyChanged(nameof(IsOrderPositionShown));
            CurrentFrameOrderPosition = 0;
        }

        /// <summary>
        /// Acts as a toggle: if the current frame is the one maximized, it is restored (when
        /// allowed); otherwise the current frame is maximized.
        /// </summary>
        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            // Current frame is already maximized
            if (MaximizedFrame == CurrentMediaFrame)
            {
                if (CanExecuteResetMaximizedFrame())
                {
                    ExecuteResetMaximizedFrame();
                }

                return;
            }

            DoMaximizeFrame(new VelnoLin.Presentation.Common.Contracts.Commands.OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
        }

        private void OnAnatomicRegionChanged(AnatomicRegionChangedEventArgs args)
        {
            if(MediaWorkspaceElementViewModels == null || !MediaWorkspaceElementViewModels.Any())
            {
                return;
            }

            // Each frame view model whose model is the changed media marks the workspace as
            // edited. If two view models share that media, ElementEdited runs twice.
            MediaWorkspaceElementViewModels.OfType<ILightDeskMediaFrameViewModel>().Where(m => m.Model == args.Media).ForEach(m => Model.ElementEdited());
        }

        private void OnElementViewModelConstructException(object model, Exception exception)
        {
            // A model that is not a frame is only logged; the user sees no message and nothing is
            // removed.
            if (!(model is IMediaFrameModel frameModel))
            {
                Logger.Error("Exception building view model for " + model, exception);
                return;
            }

            Logger.Error("Exception building view model for " + frameModel.MediaRoot?.Guid, exception);
            // Formatting uses the invariant culture. A missing MediaRoot gives null arguments,
            // which string.Format writes as empty text.
            EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.Properties.Resources.ErrDisplayingMedia, frameModel.MediaRoot?.Name, frameModel.MediaRoot?.GetType().Name, exception.Message), null, false));
            // The frame whose view failed to build is removed, so the model keeps no element
            // without a view.
            Model.Remove(new[] { frameModel });
        }

        private void OnNextFrame()
        {
            // The flag is read before the reset, because the reset clears the maximized state that
            // decides whether to maximize again afterwards.
            var hasMaximizedFrame = HasMaximizedFrame;
            if (hasMaximizedFrame)
            {
                ExecuteResetMaximizedFrame();
            }

            // The loop works on a snapshot taken here, so its indices stay stable while
            // CurrentElement changes.
            var list = MediaWorkspaceElementViewModels.ToList();

            // Skip placeholders while a frame is maximized
            do
            {
                var index = list.IndexOf(CurrentElement);
                // Example with 3 elements: index 0 moves to 1, and index 2 wraps to 0. A current
                // element not in the list (index -1) goes to the first. An empty list sets
                // CurrentElement to null, which ends the loop.
                if (index >= 0 && index < (list.Count - 1))
                {
                    CurrentElement = list[index + 1];
                }
                else
                {
                    CurrentElement = list.FirstOrDefault();
                }
            }
            while (hasMaximizedFrame && CurrentElement is PlaceholderViewModel);

            if (!hasMaximizedFrame)
            {
                return;
            }

            // Update maximized frame
            DoMaximizeFrame(new VelnoLin.Presentation.Common.Contracts.Commands.OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
        }

        private void OnPreviousFrame()
        {
            var hasMaximizedFrame = HasMaximizedFrame;
            if (hasMaximizedFrame)
            {
                ExecuteResetMaximizedFrame();
            }

            var list = MediaWorkspaceElementViewModels.ToList();

            // Skip placeholders while a frame is maximized
            do
            {
                var index = list.IndexOf(CurrentElement);
                // Example with 3 elements: index 2 moves to 1, and index 0 or -1 wraps to the last
                // element, index 2.
                if (index > 0 && index <= (list.Count - 1))
                {
                    CurrentElement = list[index - 1];
                }
                else
                {
                    CurrentElement = list.LastOrDefault();
                }
            }
            while (hasMaximizedFrame && CurrentElement is PlaceholderViewModel);

            if (!hasMaximizedFrame)
            {
                return;
            }

            // Update maximized frame
            DoMaximizeFrame(new VelnoLin.Presentation.Common.Contracts.Commands.OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
        }

        /// <summary>
        /// With a frame maximized, only that frame is printed; otherwise the whole workspace model
        /// goes to the print workflow.
        /// </summary>
        private void OnPrintFrame()
        {
            if (Model.MaximizedFrame != null)
            {
                PrintWorkflow.Start(Model.MaximizedFrame);
                return;
            }

            PrintWorkflow.Start(Model);
        }

        private void PerformSwappingTaskChain(VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel frame, IScanModel scanModel, IDisposable userInputDisposable)
        {
            // If the frame, its model or its media root is missing, the swap view model gets
            // Guid.Empty.
            var swappingGuid = frame?.Model?.MediaRoot?.Guid ?? Guid.Empty;
            // The swapping view model loads the viewset off the UI thread; the view that lets the
            // user pick the target position is shown once it is ready.
            var task = new Task(() =>
            {
                try
                {
                    SwappingViewModel = new SwappingViewModel(CleanUpSwapping, ViewsetChangedBroker.Signal, UserInputController, LoggerService,
                        ViewsetRepository, ViewboxRenderStrategy, ViewsetMutationService, scanModel, swappingGuid, DispatcherContext) { Disposable = userInputDisposable };
                }
                catch
                {
                    // Without a swapping view the user input lock is released here; the failed task
                    // then cleans up the rest.
                    userInputDisposable?.Dispose();
                    throw;
                }
            });
            // The continuation is attached before Start and runs whether the task succeeds, faults
            // or is cancelled; ShowSwappingView checks which.
            task.ContinueWith(ShowSwappingView);

            task.Start();
        }

        private void PerformUpdateCurrentElementByModel(ILightDeskElementViewModel current)
        {
            var hasRaisedPC = false;
            // The lock covers only the compare and the assignment. Change notification and z-index
            // work happen outside it, and only when the value really changed.
            lock (CurrentElementViewModelLock)
            {
                if (current != _currentElementViewModel)
                {
                    _currentElementViewModel = current;
                    hasRaisedPC = true;
                }
            }

            if (hasRaisedPC)
            {
                OnPropertyChanged(nameof(CurrentElement));
                UpdateCurrentElementZIndex(current, MediaWorkspaceElementViewModels.ToList());
            }
        }

        /// <summary>
        /// Renumbers z-indices from 1 upward in their current order. Example: values 5, 2, 9 become
        /// 2, 1, 3. OrderBy is stable, so ties keep their list order.
        /// </summary>
        private void RearrangeZIndices()
        {
            var zIndex = 0;
            using (IEnumerator<ILightDeskElementViewModel> enumerator = MediaWorkspaceElementViewModels.ToList().OrderBy(m => m.ZIndex).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    enumerator.Current.ZIndex = ++zIndex;
                }
            }
        }

        private void RotateCurrentFrame(double degrees)
        {
            // If the current frame is absent or its inner view model is not a raster image, null
            // is passed to RotateFrame.
            RotateFrame(ManipulationManager, CurrentMediaFrame?.InnerViewModel as IMediaFrameRasterImageViewModel, degrees);
        }

        private void ShowSwappingView(Task previousTask)
        {
            // A failed or cancelled build shows no view, but CleanUpSwapping still runs here; null
            // is passed because no swap result exists.
            if (previousTask.IsFaulted || previousTask.IsCanceled)
            {
                CleanUpSwapping(null);
                return;
            }

            // The view is shown on the UI thread, and this runs on a pool thread; the swapping flag
            // is cleared by CleanUpSwapping once the user has swapped or cancelled.
            DispatcherContext.Invoke(ShowSwappingView);
        }
        #endregion
    }
}
