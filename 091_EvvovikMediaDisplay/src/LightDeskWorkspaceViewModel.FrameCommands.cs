/*
 * Handles the light desk's per-frame commands: checking whether two images may be swapped and
 * resetting swap state afterwards, building each frame's bottom context menu, maximizing frames,
 * turning frame and placeholder models into element view models, and closing or scaling elements.
 * Swap state is shared across these methods through IsSwapOngoing (guarded by IsSwapOngoingLock),
 * _swappingLock, SwappingViewModel and the model's IsOverlayInUse flag. The swap context-menu item
 * calls CanSwapImages before SwapImages, and CleanUpSwapping resets that state when a swap ends or
 * its task fails. Maximizing stores the scroll position and raises change notifications for the
 * properties that depend on MaximizedFrame.
 */
using System;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.MediaCompare.Resources;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>,
        IDataTarget<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer>
    {
        /// <summary>
        /// Returns whether the images can be swapped.
        /// </summary>
        /// <param name="scanModel">the scan model which determined whether or not the images can be swapped, otherwise null.</param>
        private bool CanSwapImages(IMediaFrameViewModel frame, bool ignoreIsSwapOngoing, out IScanModel scanModel,
            ContextMenuItem contextMenuItem = null)
        {
            // The generic disabled tooltip is set first, so a failure in any of the early checks
            // below leaves this text on the item.
            if (contextMenuItem != null)
            {
                contextMenuItem.DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledSwapImagesContextMenuTooltip;
            }

            // Passing true for ignoreIsSwapOngoing skips only this check; every later check still
            // applies.
            if (!ignoreIsSwapOngoing && IsSwapOngoing)
            {
                scanModel = null;
                return false;
            }

            // No swap is offered while any frame is maximized, whichever frame was clicked.
            if (MaximizedFrame != null)
            {
                scanModel = null;
                return false;
            }

            var model = Model;
            // A null model or frame gives a null scan model through the null-conditional calls,
            // and the method then returns false.
            scanModel = model?.TryGetViewsetScanModel(frame?.Model);
            var scanInformation = scanModel;
            if (scanInformation == null)
            {
                return false;
            }

            // Once a scan model is found, the item's tooltip is switched, so any disabled state
            // from the lock checks below shows this second text.
            if (contextMenuItem != null)
            {
                contextMenuItem.DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledSwapImagesForMaximizedViewContextMenuTooltip;
            }

            // If the current owner already holds a lock on the scan's Guid, the swap is refused.
            if (Locker.GetHeldLocks(new List<Guid> { scanInformation.Guid }, LockOwnerScope.Own).Any())
            {
                return false;
            }

            // Also refused if any other open light desk workspace is locked under the own scope.
            // For example, with two light desks open and the other one locked, this returns false
            // even when this one is free. The cast throws if MediaSessionManager is not an
            // IMediaSessionModel.
            return !((IMediaSessionModel)MediaSessionManager).OpenMediaWorkspaces.OfType<ILightDeskWorkspaceModel>()
                .Where(workspace => workspace != model)
                .Where(workspace => Locker.GetHeldLocks(new List<Guid> { workspace.Guid }, LockOwnerScope.Own)
                    .Any())
                .Any();
        }

        /// <summary>
        /// Resets every piece of swap state. IsSwapOngoing is cleared last and under its lock, so
        /// the lock, the view model, the caller's disposable and the overlay flag are all released
        /// before a new swap can pass the ongoing check.
        /// </summary>
        private void CleanUpSwapping(IDisposable disposable)
        {
            // The null check and reset let this run more than once without disposing the swapping
            // lock twice.
            if (_swappingLock != null)
            {
                _swappingLock.Dispose();
                _swappingLock = null;
            }

            SwappingViewModel = null;

            if (disposable != null)
            {
                disposable.Dispose();
            }

            var model = Model;
            if (model != null)
            {
                model.IsOverlayInUse = false;
            }

            lock (IsSwapOngoingLock)
            {
                IsSwapOngoing = false;
            }
        }

        /// <summary>
        /// Shaped as a task continuation. A faulted or canceled previous task triggers a full
        /// cleanup, and the given disposable is disposed in every case. Cleanup receives null, so
        /// the disposable is disposed only here.
        /// </summary>
        private void CloseCurrentDisposable(Task previousTask, IDisposable disposable)
        {
            if (previousTask.IsFaulted || previousTask.IsCanceled)
            {
                CleanUpSwapping(null);
            }

            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Adds five items at the bottom position: hide, unhide, delete, undelete and swap. Each
        /// item forwards execution to the matching command, and its can-execute predicate is bound
        /// to this frame.
        /// </summary>
        private void CreateMediaFrameContextMenu(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.SetContextMenuItem(ContextMenuPosition.Bottom,
                new ContextMenuItem(null, ai => HideMediaFrameCommand.Execute(frame), ai => CanHideMediaFrame(frame),
                    frame)
                {
                    IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconHideMedia.png",
                    IconBrushResourceKey = "UIControls_IconHidden",
                    Header = Evvovik.MediaDisplay.Resources.Properties.Resources.HideMediaContextMenu,
                    Tooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.HideMediaContextMenuTooltip,
                    DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledHideMediaContextMenuTooltip
                });
            frame.ContextMenuConfig.SetContextMenuItem(ContextMenuPosition.Bottom,
                new ContextMenuItem(null, ai => UnhideMediaFrameCommand.Execute(frame),
                    ai => CanUnhideMediaFrame(frame), frame)
                {
                    IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconVisible.png",
                    IconBrushResourceKey = "UIControls_IconVisible",
                    Header = Evvovik.MediaDisplay.Resources.Properties.Resources.UnHideMediaContextMenu,
                    Tooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.UnHideMediaContextMenu
                });
            frame.ContextMenuConfig.SetContextMenuItem(ContextMenuPosition.Bottom,
                new ContextMenuItem(null, ai => DeleteMediaFrameCommand.Execute(frame), ai => CanDeleteMediaFrame(frame),
                    frame)
                {
                    IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                    IconBrushResourceKey = "UIControls_IconDeleteTb",
                    Header = Evvovik.MediaDisplay.Resources.Properties.Resources.DeleteMediaContextMenu,
                    Tooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DeleteMediaContextMenuTooltip,
                    DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledDeleteMediaContextMenuTooltip
                });
            frame.ContextMenuConfig.SetContextMenuItem(ContextMenuPosition.Bottom,
                new ContextMenuItem(null, ai => UndeleteFrameCommand.Execute(frame),
                    ai => CanUndeleteCurrentFrame(frame), frame)
                {
                    IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                    IconBrushResourceKey = "UIControls_IconDeleteTb",
                    Header = Evvovik.MediaDisplay.Resources.Properties.Resources.UndeleteMediaContextMenu,
                    Tooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.UndeleteMediaContextMenu,
                    DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledDeleteMediaContextMenuTooltip
                });

            // Declared before it is assigned so the execute lambda can capture the item and pass
            // it to CanSwapImages, which rewrites the item's DisabledStateTooltip.
            ContextMenuItem swapImagesContextMenu = null;
            swapImagesContextMenu = new ContextMenuItem(null, ai =>
            {
                // Eligibility is checked again at click time, because it may have changed since
                // the menu was shown; if swapping is no longer allowed, the click does nothing.
                if (!CanSwapImages(frame, false, out var swappableScan, swapImagesContextMenu))
                {
                    return;
                }

                SwapImages(frame);
            }, ai => CanSwapImages(frame, false, out _), frame)
            {
                Tooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.SwapImagesContextMenuTooltip,
                DisabledStateTooltip = Evvovik.MediaDisplay.Resources.Properties.Resources.DisabledSwapImagesContextMenuTooltip,
                IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconResetAll.png",
                IconBrushResourceKey = "UIControls_IconResetAll",
                Header = Evvovik.MediaDisplay.Resources.Properties.Resources.SwapImagesContextMenu
            };
            frame.ContextMenuConfig.SetContextMenuItem(ContextMenuPosition.Bottom, swapImagesContextMenu);
        }

        private object CreateSwappingView(IDisposable modalScreenDisposal)
        {
            var swappingViewModel = SwappingViewModel;
            // Even with no swapping view model, a view is still returned, built on null.
            if (swappingViewModel == null)
            {
                return new SwappingView(swappingViewModel);
            }

            // Finishing the swap releases both the user input lock taken when swapping started and
            // the modal screen.
            var userInputDisposal = swappingViewModel.Disposable;
            // The previous Disposable is captured before it is replaced, so the new handle chains
            // both. Disposing it releases the user input lock first and the modal screen second;
            // either one may be null.
            swappingViewModel.Disposable = new DisposableHandle(() =>
            {
                userInputDisposal?.Dispose();
                modalScreenDisposal?.Dispose();
            });
            return new SwappingView(swappingViewModel);
        }

        private void DoMaximizeFrame(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            ILightDeskMediaFrameViewModel mediaFrameViewModel = commandArgument.SourceContext;
            // Ignored for a null source or a frame not shown in this workspace.
            if (mediaFrameViewModel == null || !MediaWorkspaceElementViewModels.Contains(mediaFrameViewModel))
            {
                return;
            }

            this.CurrentElement = mediaFrameViewModel;
            // The current scroll position is kept so it can be restored when the frame is
            // un-maximized.
            _scrollPositionBeforeMaximize = new Point(_horizontalScrollOffset, _verticalScrollOffset);
            ((IMaximizableFrameHost)this.Model).MaximizeFrame(mediaFrameViewModel.InnerViewModel.Model);

            IMediaFrameModel model = mediaFrameViewModel.InnerViewModel?.Model;
            if (model != null)
            {
                // The frame model takes over the workspace scroll offsets as its X and Y.
                model.X = HorizontalScrollOffset;
                model.Y = VerticalScrollOffset;
            }

            // These properties depend on the maximized state, so bindings are told to refresh
            // them.
            RaisePropertyChanged(nameof(HasMaximizedFrame));
            RaisePropertyChanged(nameof(CanMaximizedFrameBeScrolled));
            RaisePropertyChanged(nameof(IsOrderPositionShown));
        }

        /// <summary>
        /// Maps a model to its element view model. A frame model gets an inner view model from the
        /// factory, wrapped in a new outer frame view model. A placeholder model gets a placeholder
        /// view model. Any other type throws.
        /// </summary>
        private ILightDeskElementViewModel ElementViewModelConstructFunc(object model)
        {
            if (model is IMediaFrameModel frameModel)
            {
                var innerViewModel = MediaFrameViewModelFactory.CreateViewModel(frameModel);
                var frameViewModel = OuterMediaFrameViewModelFactory();
                frameViewModel.InnerViewModel = innerViewModel;

                // A missing title is built from the media root's creation timestamp in the current
                // UI culture; for a volume, the root's ToString text and a space come first.
                if (string.IsNullOrEmpty(frameViewModel.InnerViewModel.Title))
                {
                    if (frameViewModel.InnerViewModel.Model.MediaRoot is VolumeModel)
                    {
                        frameViewModel.InnerViewModel.Title =
                            frameViewModel.InnerViewModel.Model.MediaRoot.ToString() + " " +
                            frameModel.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        frameViewModel.InnerViewModel.Title =
                            frameViewModel.InnerViewModel.Model.MediaRoot
                                .CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
                    }
                }


                // Each frame zooms with the mouse wheel and fits its content on a double click, as in
                // the other workspaces.
                frameViewModel.InnerViewModel.AddInteractor(f => CreateInteractorZoom(f.Model));

                return frameViewModel;
            }

            // The placeholder view model receives the same model instance it was built for.
            if (model is PlaceholderModel placeholderItem)
            {
                var dmrVm = PlaceholderViewModelFactory();
                dmrVm.Model = placeholderItem;
                return dmrVm;
            }

            // A null model matches neither pattern, so model.GetType() throws a
            // NullReferenceException here instead of the typed exception.
            throw new OwsInvalidTypeException("Type of Model is not recognized:" + model.GetType());
        }

        private void ExecuteCloseSpecificFrame(
            OwsSourceContextUICommandArg<ILightDeskElementViewModel> commandArgument)
        {
            // A maximized frame is reset before anything is removed from the workspace.
            if (this.MaximizedFrame != null)
            {
                ExecuteResetMaximizedFrame();
            }

            // A placeholder is removed as itself, while a media frame is removed through its inner
            // model via the IMediaWorkspaceModel interface. Any other element type is left in
            // place.
            if (commandArgument.SourceContext is PlaceholderViewModel elementViewModel)
            {
                this.Model.Remove(new[] { elementViewModel.Model });
            }
            else if (commandArgument.SourceContext is ILightDeskMediaFrameViewModel frameViewModel)
            {
                ((IMediaWorkspaceModel)this.Model).Remove(new[] { frameViewModel.InnerViewModel.Model });
            }
        }

        private void ExecuteCurrentElementScale(double param)
        {
            // Scales only the current element; when there is none, or it is of another type,
            // nothing happens.
            if (CurrentElement is PlaceholderViewModel elementViewModel)
            {
                this.Model.ScalePlaceholder(elementViewModel.Model, param);
            }
            else if (CurrentElement is ILightDeskMediaFrameViewModel frameViewModel)
            {
                this.Model.ScaleFrame(frameViewModel.InnerViewModel.Model, param);
            }
        }

        private void ExecuteMaximizeRasterImage(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            if (!CanExecuteMaximizeRasterImage(commandArgument))
            {
                return;
            }

            // When the current frame is already the maximized one, the toggle command runs once
            // and the order position is left unchanged.
            if (this.MaximizedFrame == this.CurrentMediaFrame)
            {
                ExecuteToggleCurrentFrameMaximizeCommand();
                return;
            }

            ExecuteToggleCurrentFrameMaximizeCommand();

            // determine order of current frame
            if (CanShowOrderPosition(commandArgument.SourceContext.InnerViewModel.Model))
            {
                this.CurrentFrameOrderPosition = this.Model.TryGetOrderPositionOfCurrentElement();
            }
            else
            {
                this.CurrentFrameOrderPosition = 0;
            }
        }

        private void ExecuteMaximizeSpecificFrame(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            // The raster path is taken when it is allowed; otherwise DoMaximizeFrame runs, which
            // performs its own null and membership checks.
            if(CanExecuteMaximizeRasterImage(commandArgument))
            {
                ExecuteMaximizeRasterImage(commandArgument);
            }
            else
            {
                this.DoMaximizeFrame(commandArgument);
            }
        }
    }
}
