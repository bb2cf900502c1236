/*
 * Holds the light desk workspace view model's private helpers: z-order renumbering that keeps
 * maximized frames on top, wiring of model property changes to view-model updates, and the
 * can-execute predicates behind its commands. AttachToModel subscribes through _propertyListener.
 * Frame and placeholder changes resynchronize the element view models, and changes to the current
 * or maximized frame are mirrored into this view model. The predicates read CurrentElement,
 * CurrentMediaFrame, MaximizedFrame and the model. CanExecuteCloseSpecificFrame also writes
 * IsCloseable and DisabledToolTip on the frame it checks, so evaluating it changes that frame's
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Resources;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>,
        IDataTarget<IMediaSummaryContainer>
    {
        #region Private methods

        /// <summary>
        /// Updates the zindices of the elements depending on their
        /// zindex: the maximized frames above all others.
        /// </summary>
        private static void UpdateZIndices(IReadOnlyList<ILightDeskElementViewModel> elements)
        {
            //Sort elements that can be reordered depending on their ZIndex.
            var positiveList = elements.Where(e => !IsMaximized(e)).OrderBy(e => e.ZIndex).ToList();

            //The maximized ones always have greater zindex.
            var maximizedDeviceList = elements.Where(IsMaximized).ToList();

            // Numbering restarts at 1 on every call, so the resulting indices are always
            // contiguous: for three free elements and one maximized frame they become 1-3 and 4.
            var zIndex = 0;
            foreach (var element in positiveList.Concat(maximizedDeviceList))
                element.ZIndex = ++zIndex;
        }

        /// <summary>
        /// True only for light desk media frames whose IsMaximized is set; placeholders and other
        /// element kinds never count as maximized.
        /// </summary>
        private static bool IsMaximized(ILightDeskElementViewModel element)
        {
            return element is ILightDeskMediaFrameViewModel frame && frame.IsMaximized;
        }


        /// <summary>
        /// A null model is ignored and no listener is attached. A change to either MediaFrames or
        /// Placeholders resynchronizes the whole element list from model.GetItems(), not just the
        /// changed collection.
        /// </summary>
        private void AttachToModel(ILightDeskWorkspaceModel model)
        {
            if (model != null)
            {
                _propertyListener.Attach(model, property => property.MediaFrames,
                    () => _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems()));
                _propertyListener.Attach(model, property => property.Placeholders,
                    () => _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems()));
                _propertyListener.Attach(model, property => property.CurrentMediaFrame, () =>
                {
                    // The current frame is matched by reference identity, while CurrentElement is
                    // matched with Equals. When no view model wraps the model's current frame,
                    // both become null.
                    CurrentMediaFrame =
                        MediaWorkspaceElementViewModels.OfType<ILightDeskMediaFrameViewModel>().FirstOrDefault(f =>
                            ReferenceEquals(f.InnerViewModel.Model, model.CurrentMediaFrame));
                    CurrentElement = MediaWorkspaceElementViewModels.FirstOrDefault(vm =>
                        vm is ILightDeskMediaFrameViewModel frame && Equals(frame.InnerViewModel.Model,
                            model.CurrentMediaFrame));
                });
                _propertyListener.Attach(model, property => property.IsClosing, OnClosing);
                _propertyListener.Attach(model, property => property.CurrentPlaceholder, () =>
                {
                    // Only a change notification is raised here; no view-model state is updated.
                    RaisePropertyChanged(nameof(CurrentPlaceholder));
                });
                // Closing and maximized-frame changes are handed to OnClosing and
                // UpdateMaximizedFrame rather than handled inline.
                _propertyListener.Attach(model, property => property.MaximizedFrame, UpdateMaximizedFrame);
            }
        }

        /// <summary>
        /// A placeholder can be closed while the model still lists its model. A source that is
        /// neither a placeholder nor a light desk frame is always allowed. A frame asks the model
        /// whether its inner model may be removed.
        /// </summary>
        private bool CanExecuteCloseSpecificFrame(OwsSourceContextUICommandArg<ILightDeskElementViewModel> commandArgument)
        {
            if (commandArgument.SourceContext is PlaceholderViewModel p)
                return Model.Placeholders.Contains(p.Model);

            var senderViewModel = commandArgument.SourceContext as ILightDeskMediaFrameViewModel;

            if (senderViewModel == null)
                return true;

            var queryResult = Model.CanRemoveQuery(new[] { senderViewModel.InnerViewModel.Model });

            // With no query result, IsCloseable keeps its previous value. Every frame branch also
            // requires some element to be maximized, so with nothing maximized this returns false.
            if (queryResult == null)
            {
                return MediaWorkspaceElementViewModels.Any(IsMaximized)
                       && senderViewModel.IsCloseable;
            }

            // The objections are materialized once so that IsObjected and FirstOrDefault do not
            // enumerate the query twice.
            var queryObjections = queryResult as QueryObjection[] ?? queryResult.ToArray();

            senderViewModel.IsCloseable = !queryObjections.IsObjected();

            if (senderViewModel.IsCloseable)
            {
                return MediaWorkspaceElementViewModels.Any(IsMaximized)
                       && senderViewModel.IsCloseable;
            }


            // The first objection's description becomes the tooltip explaining why closing is
            // disabled. If the sequence is empty, the tooltip is set to null.
            var firstOrDefault = queryObjections.FirstOrDefault();
            senderViewModel.DisabledToolTip = firstOrDefault?.Description;
            return MediaWorkspaceElementViewModels.Any(IsMaximized)
                   && senderViewModel.IsCloseable;

        }

        private bool CanExecuteMaximizeRasterImage(
            OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            // Maximizing needs a raster image frame whose own interaction is idle.
            var canEdit = commandArgument.SourceContext.InnerViewModel.Model is IMediaFrameRasterImageModel frame &&
                          (frame.Interaction == null || frame.Interaction is NoSpecificInteraction);
            return canEdit;
        }

        private bool CanExecuteOnCurrentElement()
        {
            return CurrentElement != null;
        }

        private bool CanExecuteOnCurrentFrame()
        {
            return CurrentMediaFrame != null;
        }

        private bool CanExecuteResetMaximizedFrame()
        {
            return HasMaximizedFrame;
        }

        private bool CanExecuteToggleCurrentFrameMaximizeCommand()
        {

            // When the current frame is already the maximized one, toggling means resetting, so
            // only HasMaximizedFrame matters. With both null, null equals null, so the reset check
            // is used as well. Otherwise the maximize check runs with the current frame as its
            // source context.
            if (MaximizedFrame == CurrentMediaFrame)
                return CanExecuteResetMaximizedFrame();

            return CanExecuteMaximizeSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));
        }

        private bool CanOpenNextViewsetFrame()
        {
            // Stepping to the next viewset frame needs a maximized raster-image frame. The lookup
            // uses the current order position and that frame's viewset positions, and it discards
            // the found position.
            if (MaximizedFrame == null)
                return false;

            if (!(MaximizedFrame.InnerViewModel.Model is IMediaFrameRasterImageModel))
                return false;

            return Model.GetNextViewsetFrameByOrderPosition(CurrentFrameOrderPosition, GetViewsetOrderPositions(MaximizedFrame), true, out _) != null;
        }

        private bool CanRotateCurrentFrame(double degrees)
        {
            // The inner view model becomes null when there is no current frame or it is not a
            // raster-image view model; that null is passed on as is.
            return CanRotateFrame(ManipulationManager, CurrentMediaFrame?.InnerViewModel as IMediaFrameRasterImageViewModel, degrees);
        }

        /// <summary>
        /// An order position is shown only for raster-image frame models whose media root is
        /// classified as RasterImage, Volume3D or StlSurface. A null frame returns false.
        /// </summary>
        private bool CanShowOrderPosition(IMediaFrameModel mediaFrame)
        {
            if (mediaFrame == null)
                return false;

            if (!(mediaFrame is IMediaFrameRasterImageModel))
                return false;

            if (mediaFrame.MediaRoot.MediaDescriptor.Classification == MediaClassification.RasterImage)
                return true;

            if (mediaFrame.MediaRoot.MediaDescriptor.Classification == MediaClassification.Volume3D)
                return true;

            return mediaFrame.MediaRoot.MediaDescriptor.Classification == MediaClassification.StlSurface;
        }

        /// <summary>
        /// Delegates to the fuller overload with its flag set to false and its out value discarded.
        /// </summary>
        private bool CanSwapImages(IMediaFrameViewModel frame, ContextMenuItem contextMenuItem)
        {
            return CanSwapImages(frame, false, out _, contextMenuItem);
        }
        #endregion Private methods
    }
}
