/*
 * Handles dragging media frames onto viewset placeholders, adding a dropped image to a viewset
 * slot, multi-selection, view changes and stacking order in the light desk workspace. During a
 * drag, ProvideDragVisualFeedback resets every placeholder, then marks the one under the cursor
 * and shows the frame's preview on it. UpdateViewSet then asks the user to confirm and checks the
 * medium and its order. It writes the image guid into the matching view box, links the image's
 * order to the viewset order and asks the model to merge the image. The override hooks pass frame
 * checks and changes to the workspace model, and ModelChanged moves the property listener and
 * element collection to a new model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using Evvovik.MediaDisplay.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using MediaDisplayResources = Evvovik.MediaDisplay.Resources.Properties.Resources;

namespace Evvovik.MediaDisplay
{
    /// <summary>
    /// Implementation of the light desk media workspace supporting the composition of multiple frames in one workscreen
    /// </summary>
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>,
        IDataTarget<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer>,
        IClosable
    {
        /// <summary>
        /// Called while a light desk element is dragged, so that at most one placeholder (the one
        /// under the cursor) shows a drop preview.
        /// </summary>
        public void ProvideDragVisualFeedback(ILightDeskElementViewModel element, Point cursorPosition)
        {
            // Only media frames can be dropped into placeholders, so any other element gets no
            // feedback.
            var mediaFrame = element as LightDeskMediaFrameViewModel;
            if (mediaFrame == null)
                return;

            // Clears the previous hit so a placeholder the cursor has left loses its highlight and
            // preview; the frame's ghost flag is reset inside this loop, so with no placeholders
            // it keeps its value.
            foreach (var placeholderViewModel in MediaWorkspaceElementViewModels.OfType<PlaceholderViewModel>())
            {
                placeholderViewModel.IsReadyForDrop = false;
                placeholderViewModel.PreviewImageSource = null;
                mediaFrame.IsInGhostMode = false;
            }

            // Picks the first placeholder whose on-screen area touches the cursor square.
            // Rect.Scale multiplies position as well as size, so an area at (10,10) offset by
            // (5,5) ends at (30,30) when scaled by 2.
            var viewSetPlaceholder = MediaWorkspaceElementViewModels.OfType<PlaceholderViewModel>().FirstOrDefault(x =>
            {
                var sensibleArea = x.CalculateSensibleElementArea();
                sensibleArea.Offset(x.CoordinateOffset.X, x.CoordinateOffset.Y);
                sensibleArea.Scale(x.SizeTransform.ScaleX, x.SizeTransform.ScaleY);

                // A 40x40 square centred on the cursor makes the hit tolerant. A cursor at
                // (100,50) gives x 80 to 120 and y 30 to 70.
                var dragArea = new Rect(cursorPosition.X - 20, cursorPosition.Y - 20, 40, 40);
                return dragArea.IntersectsWith(sensibleArea);
            });

            // Without a hit, clearing the override restores the normal cursor; the frame's
            // ready-for-drop flag is not reset on this path.
            if (viewSetPlaceholder == null)
            {
                Mouse.OverrideCursor = null;
                return;
            }

            viewSetPlaceholder.IsReadyForDrop = true;
            mediaFrame.IsReadyForDrop = true;

            // A bitmap bound to another thread's dispatcher can't be used here, so it is
            // re-encoded through a PNG stream into a new frame. A bitmap with a null Dispatcher,
            // such as a frozen one, is used as is.
            var imageSource = (BitmapSource) mediaFrame.InnerViewModel.Model.MediaRoot.PreviewImage;
            if (imageSource.Dispatcher != null && !imageSource.Dispatcher.CheckAccess())
                viewSetPlaceholder.PreviewImageSource = BitmapFrame.Create(imageSource.ToPngStream());
            else
                viewSetPlaceholder.PreviewImageSource = imageSource;

            // The hand cursor stays until another call clears the override.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        /// <summary>
        /// Flips the frame's own flag first, then mirrors the new state into the model's
        /// multi-selection list; a null frame is ignored.
        /// </summary>
        public void ToggleMultiSelection(ILightDeskMediaFrameViewModel mediaFrameViewModel)
        {
            if (mediaFrameViewModel == null)
                return;

            mediaFrameViewModel.ToggleMultiSelection();

            if (mediaFrameViewModel.IsMultiSelected)
                Model.MultiSelectedFramesAdd((IMediaFrameModel)mediaFrameViewModel.InnerViewModel?.Model);
            else
                Model.MultiSelectedFramesRemove(mediaFrameViewModel.InnerViewModel?.Model);
        }

        /// <summary>
        /// Runs when a frame is dropped on a placeholder: confirm, validate, update viewset
        /// metadata, parent the image's order, then merge into the viewset.
        /// </summary>
        public void UpdateViewSet( ILightDeskMediaFrameViewModel frame, PlaceholderViewModel placeholderViewModel)
        {

            IOrderModel order;

            var frameViewModel = frame.InnerViewModel;

            // Clears the hand cursor set during drag feedback before the modal dialog appears.
            Mouse.OverrideCursor = null;

            // show dialog
            var okOption = new Option(MediaDisplayResources.ApplyButton, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"));
            var dontDoAnything = new Option(MediaDisplayResources.CancelButton, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconCancel_active.png") ,true ,true);

            var dialogResult = _dialogService.ShowOptionsDialog(new OptionsDialogData(MediaDisplayResources.EditFMX, MediaDisplayResources.EditFMXDialogQuestion, new Option[]
            { dontDoAnything, okOption }, default(OptionsIcon)));

            // Ghost and preview state is cleared before the answer is checked, so a cancel also
            // removes the drag visuals.
            if (frame is LightDeskMediaFrameViewModel ferti)
                ferti.IsInGhostMode = false;

            placeholderViewModel.IsInGhostMode = false;
            placeholderViewModel.PreviewImageSource = null;

            // Compared by reference with the apply option, so cancel or any other result aborts
            // without changes.
            if (dialogResult != okOption)
                return;

            var mediaRoot = (IMediaBaseModel) frameViewModel.Model.MediaRoot;

            // Only media whose category equals the enum's default value are accepted; any other
            // category is rejected with an error.
            if (((IMediaBaseDescriptorModel) mediaRoot.MediaDescriptor).Category != default(MediaCategory))
            {
                _dialogService.ShowUserMessage(MediaDisplayResources.EditFMX,
                    MediaDisplayResources.WarnInvalidViewsetMedium,
                    OptionsIcon.Error);

                return;
            }

            // Only cephalometric, panorama and FMX classifications can be placed in a viewset.
            switch (mediaRoot.MediaDescriptor.Classification)
            {
                case MediaClassification.Cephalon:
                case MediaClassification.Panorama:
                case MediaClassification.FMX:
                    break;

                default:
                    _dialogService.ShowUserMessage(MediaDisplayResources.EditFMX,
                        MediaDisplayResources.WarnInvalidViewsetMedium,
                        OptionsIcon.Error);

                    return;
            }

            var orderPosition = placeholderViewModel.OrderPosition;

            // Without the scan, neither the viewset order nor its metadata can be reached, so the
            // drop is logged and abandoned.
            if (placeholderViewModel.Scan == null )
            {
                Logger.Error("The viewsetscan of the underlying placeholder is null! Cannot get info to add viewset frame...");
                return;
            }

            var viewsetOrder = (IOrderModel) placeholderViewModel.Scan.Order;

            order = (IOrderModel) ((IMediaBaseModel) frameViewModel?.Model?.MediaRoot)?.Order;

            // An image that has no order gets a new one for the registered patient. It is saved
            // here so the reload by guid below can find it.
            if (order == null)
            {
                order = (IOrderModel) _orderManager.CreateOrderModel(_patientRegistrationManager.RegisteredPatient,
                    mediaRoot.MediaDescriptor, default(OrderExecutionMode));

                _orderManager.SaveOrder(order);
            }

            // Reloads the order from the manager so the parent check below uses the stored state.
            order = (IOrderModel) _orderManager.GetOrderModel(order.Guid);

            // A non-empty parent guid means the image already belongs to a viewset.
            if (order.Parent != null && order.Parent != Guid.Empty)
            {
                _dialogService.ShowUserMessage(MediaDisplayResources.EditFMX,
                    MediaDisplayResources.WarnImageAlreadyAssociatedToViewset,
                    OptionsIcon.Error);

                return;
            }

            var viewset = _viewsetRepository.LoadMetadata((IScanModel) placeholderViewModel.Scan);

            // The view box is matched by the placeholder's order position. If none matches, the
            // metadata is saved unchanged and the order is still parented.
            var viewBox = viewset.ViewBoxes.FirstOrDefault(x => x.OrderPosition == orderPosition);

            if (viewBox != null)
            {
                // An occupied slot is rejected so an existing assignment is never overwritten.
                if (viewBox.AssociatedImageGuid != Guid.Empty)
                {
                    _dialogService.ShowUserMessage(MediaDisplayResources.EditFMX,
                        MediaDisplayResources.WarnInvalidViewsetMediumNotEmpty,
                        OptionsIcon.Error);

                    return;
                }

                viewBox.AssociatedImageGuid = mediaRoot.Guid;
            }

            // The metadata is saved before the order is re-parented and the model merge runs.
            _viewsetRepository.SaveMetadata((IScanModel) placeholderViewModel.Scan, viewset);

            order.Parent = viewsetOrder.Guid;

            _orderManager.SaveOrder(order);

            // The model merges the frame into the viewset, using the scan guid and slot position
            // carried in the payload.
            Model.MergeRasterImageIntoViewset(frameViewModel.Model, 
                new ViewsetChangedPayload(false, placeholderViewModel.Scan.Guid,
                    orderPosition, true, true));
        }

        /// <summary>
        /// Delegates the decision to the workspace model for the frame's model and target type.
        /// </summary>
        protected override bool CanExecuteChangeView( IMediaFrameViewModelVolProjection frame,
            MFType toType)
        {
            return Model.CanChangeMediaFrame(frame.Model, toType);
        }

        /// <summary>
        /// Returns false whenever the model does not implement ILightDeskWorkspaceModel.
        /// </summary>
        protected override bool CanFramePerformFmxRetake( IMediaFrameViewModel frameViewModel,
            IOrderModel viewsetScanOrder)
        {
            if  (Model is ILightDeskWorkspaceModel model)
            {
                return model.CanFramePerformViewsetRetake(frameViewModel?.Model);
            }

            return false;
        }

        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame,
                                                  MFType toType)
        {
           Model.ChangeMediaFrame(frame.Model, toType);
        }

        /// <summary>
        /// Same pattern: viewset-mode detection is delegated to the light desk model, and false is
        /// returned otherwise.
        /// </summary>
        protected override bool IsFrameInFmxMode( IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            if ( Model is ILightDeskWorkspaceModel model )
            {
                return model.IsFrameInViewsetMode(frameViewModel?.Model);
            }

            return false;
        }

        /// <summary>
        /// The base runs first, then the listener is moved from the old model to the new one so
        /// events from a replaced model are no longer handled.
        /// </summary>
        protected override void ModelChanged( ILightDeskWorkspaceModel oldModel, ILightDeskWorkspaceModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            if ( oldModel != null )
            {
                _propertyListener.Detach(oldModel);
            }

            if ( newModel != null )
            {
                AttachToModel( newModel);

                // Rebuilds the frame view models from the new model's items before the current
                // element is chosen, so the lookup can find them.
                _mediaFrameViewModelCollectionSynchronizer.Synchronize( newModel.GetItems());

                // The current media frame is preferred; the current placeholder is the fallback
                // when no frame is current.
                UpdateCurrentElementByModel((IIdentifyable) newModel.CurrentMediaFrame ?? newModel.CurrentPlaceholder);

                UpdateMaximizedFrame();
            }
        }

        /// <summary>
        /// Maximizing a specific frame is always allowed.
        /// </summary>
        private static bool CanExecuteMaximizeSpecificFrame(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> commandArgument)
        {
            return true;
        }

        /// <summary>
        /// Brings the current element in front of all others by giving it one more than the highest
        /// z-index.
        /// </summary>
        private static void UpdateCurrentElementZIndex(object current, IReadOnlyList<ILightDeskElementViewModel> all)
        {
            if ( current == null)
                return;

            // An empty list yields 1; with a maximum of 3 the current element gets 4, and at
            // int.MaxValue it keeps that value to avoid overflow, tying with the top element.
            var maxZIndex = all.Any() ? all.Max(x => x.ZIndex) : 0;

            ((ILightDeskElementViewModel) current).ZIndex = int.MaxValue == maxZIndex ? maxZIndex : maxZIndex + 1;
        }
    }
}
