/*
 * Binds the light-desk frame commands for hide, unhide, delete, restore and swap images to
 * handlers, and implements the image-swap flow. Each command is enabled unless its hider or eraser
 * check is rejected. A swap closes any open viewset for the scan and pushes a user-input scope. It
 * then builds a SwappingViewModel on the UI dispatcher and closes that scope in a continuation.
 * The swap context menu's argument focuses the frame showing the chosen scan, opens its
 * placeholders, simulates a zoom click and queries magnification.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>,
        IDataTarget<IMediaSummaryContainer>
    {
        #region DynamicMediaWorkspaceViewModelBase
        /// <summary>
        /// Base bindings are added first and these are appended. Every handler hard-casts its
        /// parameter to IMediaFrameViewModel, so any other parameter type throws
        /// InvalidCastException instead of disabling the command.
        /// </summary>
        protected override void SetupCommandBindings()
        {
            base.SetupCommandBindings();

            // The execute path passes the root through "as IMediaBaseModel", which yields null for
            // other types. The check path passes MediaRoot uncast.
            CommandBindings.Add(_EditLightDeskViewModel.HideMediaFrameCommand.GetExecutedRoutedUiCommand(
                (param) => MediaHider.HideMedia(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel),
                (param) => !MediaHider.CanHideMedia(((IMediaFrameViewModel)param).Model.MediaRoot).IsRejected()));
            CommandBindings.Add(_EditLightDeskViewModel.UnHideMediaFrameCommand.GetExecutedRoutedUiCommand(
                (param) => MediaHider.UnHideMedia(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel),
                (param) => !MediaHider.CanUnHideMedia(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel).IsRejected()));

            // Delete stays disabled while any frame is maximized. With ConfigureAwait(false), code
            // after the awaited delete may not resume on the UI thread.
            CommandBindings.Add(_EditLightDeskViewModel.DeleteMediaFrameCommand.GetExecutedRoutedUiCommand(
                async (param) => await MediaEraser.DeleteMediaAsync(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel).ConfigureAwait(false),
                (param) => !HasMaximizedFrame
                    && !MediaEraser.CanDeleteMedia(((IMediaFrameViewModel)param).Model.MediaRoot).IsRejected()));
            CommandBindings.Add(_EditLightDeskViewModel.RestoreMediaFrameCommand.GetExecutedRoutedUiCommand(
                (param) => MediaEraser.RestoreMedia(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel),
                (param) => !MediaEraser.CanRestoreMedia(((IMediaFrameViewModel)param).Model.MediaRoot as IMediaBaseModel).IsRejected()));

            // The menu is built once here and captured by the CanSwapImages closure, so every
            // can-execute query reuses the same instance.
            var swapImagesContextMenu = CreateContextMenu("LightDeskWorkspaceViewModel_SwapImagesMenu_CtxMenu",
                ContextMenuGroup.Default, onSelectionChanged:null, CreateSwapImagesArgument());

            CommandBindings.Add(_EditLightDeskViewModel.SwapImagesCommand.GetExecutedRoutedUiCommand((param) =>
                SwapImages((IMediaFrameViewModel)param), (param) => CanSwapImages((IMediaFrameViewModel)param, swapImagesContextMenu)));
        }
        #endregion
    }

    //Swapping Image Methods
    public partial class LightDeskWorkspaceViewModel
    {
        /// <summary>
        /// The hard cast means swapping only works on frames whose root is an IScanModel. Any other
        /// root throws.
        /// </summary>
        private void SwapImages(IMediaFrameViewModel param)
        {
            LastUsedLightDeskViewModel = LightDeskViewType.ListView_View;
            var scanModel = (IScanModel)param.Model.MediaRoot;

            bool isViewSetOpened = ModelInstance.IsViewsetOpened(scanModel);

            // An open viewset for the scan is closed before the swapping model is created.
            if (isViewSetOpened)
            {
                ModelInstance.CloseViewset(scanModel);
            }

            // If UserInputController is null, the disposable is null and is passed on as null.
            var userInputDisposable = UserInputController?.PushViewboxUserInput();
            // Every swap uses this same fixed identifier.
            var swappingGuid = new Guid("b6eb98ee-c972-41d8-b26b-7c9ae1d9a141");

            // Construction is queued on the UI dispatcher, so the method returns before
            // SwappingViewModel exists. The continuation runs once the queued work finishes or
            // faults and receives the disposable to close. CleanUpSwapping is handed over as a
            // callback, and viewset changes are forwarded to ViewsetChangedBroker.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                SwappingViewModel = new SwappingViewModel(
                    CleanUpSwapping,
                    (viewsetChangedPayload) => ViewsetChangedBroker.Signal(viewsetChangedPayload), 
                    UserInputController,
                    LoggerService,
                    ViewsetRepository,
                    ViewboxRenderStrategy,
                    ViewsetMutationService,
                    scanModel,
                    swappingGuid,
                    DispatcherContext);
            }).Task.ContinueWith(task => CloseCurrentDisposable(task, userInputDisposable));
        }

        private OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> CreateSwapImagesArgument()
        {
            // The first predicate always returns true. The second is the action run for the chosen
            // menu item.
            return new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>((lightDeskMediaFrameViewModel) => true,
                (lightDeskMediaFrameViewModel) =>
                {
                    var viewsetScanModel = lightDeskMediaFrameViewModel.SourceContext.InnerViewModel.Model.MediaRoot as IScanModel;
                    // The action stops silently when the chosen item's root is not a scan.
                    if (viewsetScanModel == null) return;

                    // Takes the first active frame showing the same scan. If none exists, nothing
                    // is focused or selected.
                    var nextFrame = ModelInstance.ActiveMediaFrames
                        .FirstOrDefault(mediaFrame => mediaFrame.Model.MediaRoot == viewsetScanModel)?.Model;

                    if (nextFrame == null) return;

                ActivationService.MediaFrameActivityManager.SetFocusedMediaFrame(nextFrame);
                _Screening3DViewModel.ScreeningFilterViewModel.ScreeningFilter?.Preset();

                    // Cast throws if any item in the collection is not a PlaceholderViewModel.
                    // Each placeholder for the scan is selected and then opened through the
                    // double-click action.
                    foreach (var selectedPlaceHolder in _EditLightDeskViewModel.LightDeskActiveItemsViewModel.GetColl
                                 .Cast<PlaceholderViewModel>()
                                 .Where(placeHolder => placeHolder.ScanModel == viewsetScanModel))
                    {
                        selectedPlaceHolder.IsSelected = true;
                        LightDeskListMouseDoubleClickHelper.DoubleClickAction(_EditLightDeskViewModel.LightDeskActiveItemsViewModel.GetColl, selectedPlaceHolder).Execute(selectedPlaceHolder);
                    }

                    foreach (var focusedFrameViewModel in MediaWorkspaceAdapter.MediaPresented.CurrentFrames.OfType<LightDeskMediaFrameViewModel>()
                                 .Where(frameViewModel => frameViewModel.InnerViewModel.Model == nextFrame))
                    {
                        // The zoom-by-click interactor, with priority 0.15, only applies while the
                        // current frame's scene interactor is not responsible. The simulated click
                        // on the next line triggers it.
                        UiInteractorContainer.StashInteractor(item => new InteractorZoomByClick(new PriorityInfo(0.15),
                            item, () => !CurrentMediaFrame.SceneInteractorIsResponsible,
                            SidexisCommonConfiguration.ClickZoomStep, null));
                        focusedFrameViewModel.TriggerMouseClickThroughInputBindings();

                        // Runs once per presented frame bound to nextFrame, using the scan's
                        // patient pseudonym.
                        QueryScreeningMagnification(viewsetScanModel.PatientModel.Pseudonym);
                    }

                    // Reached only when a matching scan and frame were found past both early
                    // returns.
                    LastUsedComparisonMediaFrame = LastUsedMediaFrame;
                });
        }
    }
}
