using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using static Evvovik.MediaDisplay.Model.LightDeskWorkspaceModelExtensions;
using static VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaBaseModelTreeExtensions;
using IMediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer;
using static VelnoLin.Business.MediaManagement.Contracts.ViewsetModel.ImteractionRelatedViewsetModelExtensions;
using static VelnoLin.Business.MediaManagement.Model.ImageManipulation.MediaFrameManipulationProcessExtensions;
using static Evvovik.Sidexis.Business.Common.Contracts.MediaManagement.MediaViewModelContracts;
using static Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MediaSourceViewModel;
using static Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MFTypeExtensions;
using static System.Environment;
using Expression = System.Linq.Expressions.Expression;

namespace Evvovik.MediaDisplay;

/// <summary>
/// View model of the light desk workspace.
/// </summary>
public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, IDataTarget<IMediaSummaryContainer>, IClosable
{
    #region constructors

    /// <summary>
    /// Initializes a new LightDeskWorkspaceViewModel...
    /// </summary>
    /// <param name="baseDiArgs"> contains the implementations for the dependency injection. </param>
    public LightDeskWorkspaceViewModel(DynamicMediaWorkspaceViewModelBaseDIArgs baseDiArgs)
        : base(baseDiArgs)
    {
        // 1. Wire the external triggered events in the model to the view model
        Model.LightDeskViewLoaded.Subscribe(this, s => s.OnLightDeskViewLoaded());
        // The model raises only a frame id; GetCurrentFrameAndUpdateMediaSessionManager resolves
        // it to the frame model before the handler runs, so the handler always receives a resolved
        // frame.
        Model.CurrentMediaFrameChanged.Subscribe(this, (s, id) => OnCurrentMediaFrameChanged(s.GetCurrentFrameAndUpdateMediaSessionManager(id)));
        // Same pattern as for frames: the id is resolved to a placeholder model first, and null is
        // passed on when no placeholder applies, which OnCurrentPlaceholderChanged treats as a
        // separate case.
        Model.CurrentPlaceholderChanged.Subscribe(this, id => OnCurrentPlaceholderChanged(Model.GetCurrentPlaceholderAndUpdateMediaSessionManager(id)));
        // A patient change invalidates cached patient data in the print workflow, so the next
        // print rebuilds it.
        Model.PatientChanged.Subscribe(this, () => PrintWorkflow.ClearPatientCache());
        // A scan change invalidates only the cached media of the print workflow; the patient cache
        // is kept.
        Model.ScanChanged.Subscribe(this, () => PrintWorkflow.ClearMediaCache());

        // 2. Wire the MediaWorkspace Commands
        MediaOrganizer.PlaceholderVisibilityUpdated.Subscribe(this, s => s.ExecuteUpdatePlaceholderVisibility());
    }
    #endregion

    #region public method

    /// <summary>
    /// Sets the passed in position to lightDeskWorkspaceModel (usually on right lick or move in gui).
    /// </summary>
    /// <param name="placeholder"> position of the placeholder </param>
    /// <param name="widthOffset"> width of variable </param>
    /// <param name="heightOffset"> height of variable </param>
    public void SetPlaceholderPosition(PlaceholderViewModel placeholder, double widthOffset, double heightOffset)
    {
        Model.SetPlaceholderPosition(placeholder.Model, widthOffset, heightOffset);
    }

    /// <summary>
    /// Will perform a request to change a media frame.
    /// </summary>
    /// <param name="currentFrame">current shown frame</param>
    /// <param name="mediaFrameType">requested frame view type</param>
    public void ChangeMediaFrame(IMediaFrameModel currentFrame, MFType mediaFrameType)
    {
        Model.ChangeMediaFrame(currentFrame, mediaFrameType);
    }

    /// <summary>
    /// Will check if the current frame view can be changed.
    /// </summary>
    /// <param name="currentFrame">current shown frame</param>
    /// <param name="mediaFrameType">requested frame view type</param>
    /// <returns>true if view can be changed</returns>
    public bool CanChangeMediaFrame(IMediaFrameModel currentFrame, MFType mediaFrameType)
    {
        return Model.CanChangeMediaFrame(currentFrame, mediaFrameType);
    }

    /// <summary>
    /// Will check if the given frame GUID is a viewset scan media GUID.
    /// </summary>
    /// <param name="frame">media frame to be checked</param>
    /// <returns>true if media frame is viewset</returns>
    public bool IsFrameInViewsetMode(IMediaFrameModel frame)
    {
        return Model.IsFrameInViewsetMode(frame);
    }

    /// <summary>
    /// Will check if the given frame can be retaken.
    /// </summary>
    /// <param name="frame">media frame to be retaken</param>
    /// <returns>true if media frame can be retaken</returns>
    public bool CanFramePerformViewsetRetake(IMediaFrameModel frame)
    {
        return Model.CanFramePerformViewsetRetake(frame);
    }

    /// <summary>
    /// Registers the <see cref="MultiSelectedFrames"/> changed event.
    /// </summary>
    public void RegisterMultiSelectedItemsChanged(OnMultiSelectionChanged<LightDeskMediaFrameViewModel> action)
    {
        MultiSelectionManager.OnSelectionChanged.Subscribe(this, (s, e) => action(s));
    }

    /// <summary>
    /// Temporary interim data target to load a viewset.
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    public void Load(IMediaSummaryContainer data)
    {
    }

    /// <summary>
    /// Close removes only the model subscriptions made in the constructor; the MediaOrganizer
    /// subscription and any RegisterMultiSelectedItemsChanged subscriptions stay in place.
    /// </summary>
    public void Close()
    {
        // The overlay flag is cleared before unsubscribing so the model does not keep reporting
        // the overlay as in use after this workspace is gone.
        Model.IsOverlayInUse = false;
        Model.LightDeskViewLoaded.Unsubscribe(this);
        Model.CurrentMediaFrameChanged.Unsubscribe(this);
        Model.CurrentPlaceholderChanged.Unsubscribe(this);
        Model.PatientChanged.Unsubscribe(this);
        Model.ScanChanged.Unsubscribe(this);
    }
    #endregion





    #region event handler






    /// <summary>
    /// Action called when the current placeholder has changed.
    /// Resets the old one and sets the new one as well as the media session.
    /// </summary>
    /// <param name="placeholderModel">Selects the the new current placeholder.</param>
    private void OnCurrentPlaceholderChanged(IPlaceholderModel placeholderModel)
    {
        PlaceholderViewModel newSelectedPlaceholder;
        // A null placeholder means no explicit selection; the code then falls back to the first
        // organizer placeholder whose media belongs to the current media session.
        if (placeholderModel is null)
        {
            // Without a current session there is nothing to match against, so the selection is
            // left unchanged.
            if (MediaSessionManager.CurrentMediaSession is null)
            {
                return;
            }
            newSelectedPlaceholder = MediaOrganizer.MediaSource.FirstOrDefault(p => MediaSessionManager.CurrentMediaSession.IsMediaFrameInSession(p.Model.Media));

            // Setting the model property raises CurrentPlaceholderChanged again, this time with a
            // non-null placeholder, and that second call does the actual selection work.
            if (newSelectedPlaceholder is not null) Model.CurrentPlaceholder = newSelectedPlaceholder.Model;
            return;
        }
        // Any reorder in progress or pending 2D viewport adaptation is dropped, because the
        // selection it belonged to is being replaced.
        MediaOrganizer.PlaceholderBeingReordered = false;
        MediaOrganizer.AdaptActiveViewPortRegion2D = null;
        // The placeholder is looked up first among the visible organizer placeholders and then
        // among the hidden ones.
        newSelectedPlaceholder = MediaOrganizer.MediaSource.FirstOrDefault(p => p.Model == placeholderModel);
        if (newSelectedPlaceholder is not null)
        {
            MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(newSelectedPlaceholder.Model);
        }
        else
        {
            // First throws when the placeholder is in neither collection, so every non-null
            // placeholder passed in must belong to the organizer or the hider.
            newSelectedPlaceholder = MediaHider.MediaSource.First(p => p.Model == placeholderModel);
            MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(newSelectedPlaceholder.Model);
        }

        // This check does not trigger after the hider lookup, because First never returns null.
        if (newSelectedPlaceholder is null)
        {
            return;
        }
        // Reselecting the already selected placeholder would only deselect and reselect the same
        // item, so it returns early; the media session has already been updated above.
        if (newSelectedPlaceholder.IsSelected)
        {
            return;
        }

        // Tree selection is cleared before the new placeholder is marked, so only one selection
        // stays visible.
        DeselectTreeItems(newSelectedPlaceholder);

        if (CurrentPlaceholder is not null)
        {
            CurrentPlaceholder.IsSelected = false;
        }

        IMediaFrameOrOverlayModel newSelectedFrame = newSelectedPlaceholder.Model.Media.CastTo<IMediaFrameOrOverlayModel>();
        // CurrentMediaFrame becomes null when the new frame is not among the multi-selected items,
        // and SetCurrentSelected then also receives null.
        CurrentMediaFrame = MultiSelectionManager.MultiSelectedItems.FirstOrDefault(frame => frame.Model == newSelectedFrame);
        MultiSelectionManager.SetCurrentSelected((LightDeskMediaFrameViewModel)CurrentMediaFrame);

        // The old placeholder was deselected above, so at most one placeholder has IsSelected set.
        CurrentPlaceholder = newSelectedPlaceholder;
        CurrentPlaceholder.IsSelected = true;
    }

    /// <summary>
    /// Action called when the current frame of the model has changed.
    /// Sets the preview image, selects it and causes a redraw.
    /// </summary>
    /// <param name="mediaFrame">Selects the current frame. (Used for calling from the GUI)</param>
    private void OnCurrentMediaFrameChanged(IMediaFrameOrOverlayModel mediaFrame)
    {
        // Reorder state and pending viewport adaptation are reset for the same reason as on a
        // placeholder change.
        MediaOrganizer.PlaceholderBeingReordered = false;
        MediaOrganizer.AdaptActiveViewPortRegion2D = null;

        // ContainsContent matches overlays as well, so an overlay selection resolves to the
        // placeholder that holds it.
        var frame = MediaOrganizer.MediaSource.FirstOrDefault(f => f.Model.ContainsContent(mediaFrame));
        if (frame != null)
        {
            MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(frame.Model.Media);
        }
        else
        {
            frame = MediaHider.MediaSource.FirstOrDefault(f => f.Model.ContainsContent(mediaFrame));
            // A frame in neither collection leaves the session as it is and is ignored below.
            if (frame != null)
            {
                MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(frame.Model.Media);
            }
        }

        if (frame is not null)
        {
            PlaceholderViewModel placeholder;

            //This check is for covering the case in a video is maximized and a different frame on the lightdesk is double clicked
            //to open in it also. If this frame was visible in the centerview before and is then moved to the top area, it will not yet be in the centerview. In this case
            //to execute the ChangeViewCommand leads to unpredictable state
            var fittingCenterViewFromQueue = CenterViewModelStack.FirstOrDefault(cv => cv.Frame == frame.Model);
            // The frame is not queued for the center view, and the center view currently shows a
            // different frame: that shown frame is removed first, then the view is switched to the
            // requested frame.
            if (fittingCenterViewFromQueue == null && CenterViewModelStack.First().Frame != frame.Model)
            {
                // CenterViewModelStack.First throws on an empty stack, so at least one center view
                // must exist whenever a frame changes.
                placeholder = MediaOrganizer.GetPlaceholderOfFrame(CenterViewModelStack.First().Frame);
                if (placeholder != null)
                {
                    // The removal is skipped when the shown frame has no organizer placeholder,
                    // for example when it is hidden.
                    ExecuteRemoveImageFrameFromCenterView(placeholder);
                }
                // This calls the ExecuteChangeView overload that takes a placeholder view model;
                // that overload is defined in another part of the class.
                ExecuteChangeView(frame);
            }
            else if (fittingCenterViewFromQueue == null && CenterViewModelStack.First().Frame == frame.Model)
            {
                // if the frame with changed order is not in Center View yet
                ExecuteRemoveImageFrameFromCenterView(MediaOrganizer.GetPlaceholderOfFrame(CenterViewModelStack.First().Frame));
                // Here the stack top already holds this frame but no queue entry matched it, which
                // happens when a reordered frame has not reached the center view yet; the top
                // entry is removed and the view is rebuilt for it.
                ExecuteChangeView(frame);
            }
            else
            {
                // select frame in center view
                placeholder = GetPlaceholderOfFrame(fittingCenterViewFromQueue.Frame);

                // The frame is already queued, so only the selection moves to it; the pending
                // background redraw lists are cleared before the redraw so stale viewport updates
                // are not replayed.
                ChangeFrameSelection(placeholder, fittingCenterViewFromQueue.Frame, frame.Model);
                BackgroundQueue.ViewportUpdateImageExisting.Clear();
                BackgroundQueue.UpdatedPlaceholdersForRedraw.Clear();
                RedrawPlaceholders();
                // The queued entry is removed only after the redraw, because it is still needed to
                // resolve the placeholder and frame above.
                ExecuteRemoveImageFrameFromCenterView(fittingCenterViewFromQueue);
            }
        }
    }
    #endregion



    #region PlaceholderExecuteMethods
    /// <summary>
    /// This method is called whenever a left mouse button down action on a
    /// placeholder control happened. The incoming Args parameter contains therefore
    /// the current placeholder view model from which this action results.
    /// </summary>
    /// <param name="args">source context command argument which provides the source placeholder view model</param>
    public void ExecutePlaceholderPreview(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        // The view model is updated before the model, so the CurrentPlaceholderChanged handler
        // finds the placeholder already set and returns early.
        CurrentPlaceholder = args.SourceContext;

        if (args.SourceContext is ILightDeskMediaFrameViewModel frame)
        {
            CurrentMediaFrame = frame;
        }
        // Assigning the model property triggers OnCurrentPlaceholderChanged, which updates the
        // media session and deselects the tree items.
        Model.CurrentPlaceholder = args.SourceContext.Model;
    }

    /// <summary>
    /// This method is called whenever a placeholder is going to be moved.
    /// The incoming Args parameter contains therefore the current placeholder view model, 
    /// to the position of the mouse.
    /// </summary>
    /// <param name="args">source context command argument which provides the underlying placeholder view model,
    /// width, height, x and y offset</param>
    public void ExecuteMovePlaceholder(OwsSourceContextUICommandArg<PlaceholderViewModel, (double width, double height, double xOffset, double yOffset)> args)
    {
        if (args is null)
        {
            return;
        }

        // Only the x and y offsets are forwarded; width and height are not used here.
        SetPlaceholderPosition(args.SourceContext, args.Parameter.xOffset, args.Parameter.yOffset);
    }

    /// <summary>
    /// This method is called whenever the operator requests to swap
    /// two or more ILightDeskElementViewModel items.
    /// </summary>
    /// <param name="args">
    /// source context command argument which provides the item to be switched
    /// </param>
    public void ExecuteSwapPlaceholder(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        // The drop target is found from the dragged placeholder itself, which is passed as both
        // source and context.
        PlaceholderViewModel targetPlaceholder = MediaOrganizer.GetDropTarget(new OwsSourceContextSourceCommandArg<PlaceholderViewModel, PlaceholderViewModel>(args.Sender, args.SourceContext, args.SourceContext));
        if (targetPlaceholder is null)
        {
            return;
        }

        // When the drag started on an item other than the current selection, that selection is
        // dropped so it does not take part in the swap.
        if (MultiSelectionManager.CurrentSelected.Model != args.SourceContext.Model)
        {
            MultiSelectionManager.UnSelect(MultiSelectionManager.CurrentSelected);
        }

        // The mouse-up handling may change CurrentSelected, so the swap below reads it again after
        // this call.
        MultiSelectionManager.ResolveMultipleItemUIMouseUpEvent(args);

        // A selection that is itself a swapping container cannot be swapped again.
        if (MultiSelectionManager.CurrentSelected.Model.Media is SwappingViewModel)
        {
            return;
        }

        SwapFrames(targetPlaceholder, MultiSelectionManager.CurrentSelected);
    }

    /// <summary>
    /// Occurs when item is currently dragged and a quick compare gets requested, which will lead to the
    /// method call of CanQuickCompare to determine whether the request can be served or not.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteQuickCompare(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        // IsReadyForDrop is set only by the check handlers while the cursor hovers a valid target,
        // so a drop outside a confirmed target is ignored.
        if (!args.SourceContext.IsReadyForDrop)
        {
            return;
        }

        QuickCompare(MultiSelectionManager.CurrentSelected, args.SourceContext);
    }

    /// <summary>
    /// Occurs when item is currently dragged and a quick swap gets requested, which will lead to the
    /// method call of CanQuickSwap to determine whether the request can be served or not.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteQuickSwap(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        if (!args.SourceContext.IsReadyForDrop)
        {
            return;
        }

        QuickSwap(MultiSelectionManager.CurrentSelected, args.SourceContext);
    }

    /// <summary>
    /// Occurs when the mouse cursor hovers an placeholder, quick swap should be still possible at that point.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteCheckQuickCompare(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        IMediaFrameModel currentModel = MultiSelectionManager.CurrentSelected.Model.Media.TryCastTo<IMediaFrameModel>();
        if (currentModel is null)
        {
            return;
        }
        // Quick compare needs an order; a frame whose order has no requested procedure id is never
        // a valid drag source.
        if (string.IsNullOrWhiteSpace(currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId))
        {
            return;
        }
        if (args.SourceContext.Model.Media is not IMediaFrameModel targetModel)
        {
            return;
        }
        // The condition is true when the ids differ; the second part can never hold because the
        // current id was shown not to be blank above. Only then is a target inside a SwappingModel
        // rejected.
        if (targetModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId != currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId ||
           targetModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId is null && currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId is null)
        {
            if (targetModel.Parent is SwappingModel)
            {
                return;
            }
        }
        // A session is created from the dragged frame if none exists, so the membership test below
        // has something to check against.
        if (MediaSessionManager.CurrentMediaSession == null)
        {
            MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(currentModel);
        }
        // Within one session, the drop is refused when the source viewset holds a single stored
        // medium or the target's medium is already stored.
        if (MediaSessionManager.CurrentMediaSession.IsMediaFrameInSession(targetModel))
        {
            // Only the first registered storage is taken, and it must be an IViewsetRepository,
            // otherwise the cast throws.
            if (((IViewsetRepository)currentModel.SeriesWrapper.Scan.DataService.Storages.First().Value).HasSingleMediaStored(currentModel.ViewsetScan))
            {
                return;
            }
            if (((IViewsetRepository)targetModel.SeriesWrapper.Scan.DataService.Storages.First().Value).IsMediaStored(targetModel.ViewsetScan))
            {
                return;
            }
        }
        // Setting this marks the target for ExecuteQuickCompare; the matching exit handler clears
        // it again.
        args.SourceContext.IsReadyForDrop = true;
    }

    /// <summary>
    /// Occurs when the mouse cursor has moved away from a target placeholder.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteCheckQuickCompareExit(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        args.SourceContext.IsReadyForDrop = false;
    }

    /// <summary>
    /// Occurs when the mouse cursor hovers an placeholder, quick swap should be still possible at that point.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteCheckQuickSwap(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        IMediaFrameModel currentModel = MultiSelectionManager.CurrentSelected.Model.Media.TryCastTo<IMediaFrameModel>();
        if (currentModel is null)
        {
            return;
        }
        if (string.IsNullOrWhiteSpace(currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId))
        {
            return;
        }
        // Unlike the compare check, the target is taken from the nested SourceContext of the
        // placeholder.
        if (args.SourceContext.SourceContext.Model.Media is not IMediaFrameModel targetModel)
        {
            return;
        }
        if (targetModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId != currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId ||
           targetModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId is null && currentModel.ViewsetScan.TryGetOrderFromTree().RequestedProcedureId is null)
        {
            if (targetModel.Parent is SwappingModel)
            {
                return;
            }
        }

        if (MediaSessionManager.CurrentMediaSession == null)
        {
            MediaSessionManager.CurrentMediaSession = MediaViewModelCreator.GetMediaSessionOfMediaFrame(currentModel);
        }

        if (MediaSessionManager.CurrentMediaSession.IsMediaFrameInSession(targetModel))
        {
            // This mirrors the compare check, except that the single-media test here is made on
            // the target's viewset scan rather than the source's.
            if (((IViewsetRepository)currentModel.SeriesWrapper.Scan.DataService.Storages.First().Value).HasSingleMediaStored(targetModel.ViewsetScan))
            {
                return;
            }
            if (((IViewsetRepository)targetModel.SeriesWrapper.Scan.DataService.Storages.First().Value).IsMediaStored(targetModel.ViewsetScan))
            {
                return;
            }
        }
        args.SourceContext.IsReadyForDrop = true;
    }

    /// <summary>
    /// Occurs when the mouse cursor has moved away from a target placeholder.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteCheckQuickSwapExit(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        args.SourceContext.IsReadyForDrop = false;
    }

    /// <summary>
    /// Occurs when an item is currently dragged and a quick compare gets requested, which will lead to the
    /// method call of CanQuickCompare to determine whether the request can be served or not.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteViewportQuickCompare(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        // args.SourceContext is dereferenced here before its null check below, so that check can
        // never catch a null context.
        if (!args.SourceContext.IsReadyForDrop)
        {
            return;
        }

        if (args.SourceContext is null)
        {
            return;
        }

        // The nested context must be a source of placeholders; otherwise there is nothing to
        // compare against and the drop is ignored.
        if (args.SourceContext.SourceContext is not ISource<PlaceholderViewModel> target)
        {
            return;
        }

        // The inner placeholder becomes current before the compare so the compare works on the
        // viewport's placeholder.
        CurrentPlaceholder = args.SourceContext.SourceContext;

        QuickCompare(MultiSelectionManager.CurrentSelected, args.SourceContext);
    }

    /// <summary>
    /// Occurs when an item is currently dragged and a quick swap gets requested, which will lead to the
    /// method call of CanQuickSwap to determine whether the request can be served or not.
    /// </summary>
    /// <param name="args">source context command argument which provides the current placeholder view model</param>
    public void ExecuteViewportQuickSwap(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        if (!args.SourceContext.IsReadyForDrop)
        {
            return;
        }

        if (args.SourceContext is null)
        {
            return;
        }

        if (args.SourceContext.SourceContext is not ISource<PlaceholderViewModel> target)
        {
            return;
        }

        CurrentPlaceholder = args.SourceContext.SourceContext;

        QuickSwap(MultiSelectionManager.CurrentSelected, args.SourceContext);
    }

    /// <summary>
    /// This method is called whenever an item has been dropped on a placeholder control. The incoming Args parameter
    /// contains therefore the current placeholder view model.
    /// </summary>
    /// <param name="args">source context command argument which provides the underlying placeholder view model</param>
    public void ExecuteDropPlaceholder(OwsSourceContextCommandArgs<PlaceholderViewModel, PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }
        // Each failed drop resets the cursor to the hand so no drag cursor is left behind.
        if (CurrentDraggedItem == null || CurrentDropTarget == null)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            return;
        }
        if (CurrentDropTarget.IsReadyForDrop == false)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            return;
        }

        // The dragged item is resolved again through the organizer by its guid and the desk index
        // of the current selection, so a stale drag reference is not swapped.
        PlaceholderViewModel draggedPlaceholder = MediaOrganizer.GetMediaByGuid(CurrentDraggedItem.Model.Guid, MultiSelectionManager.CurrentSelected.FrameDeskIndex, MultiSelectionManager.CurrentSelected.Model.Guid);
        if (draggedPlaceholder == null)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            return;
        }

        SwapFrames(CurrentDropTarget, draggedPlaceholder);
    }

    /// <summary>
    /// Will update the placeholder visibility and alignment.
    /// </summary>
    public void ExecuteUpdatePlaceholderVisibility()
    {
        // Both collections are updated against the same session; this throws when no media session
        // is current.
        Model.UpdatePlaceholderVisibility(MediaOrganizer.MediaSource, MediaSessionManager.CurrentMediaSession, MediaSessionManager.CurrentMediaSession.MediaFrames);
        Model.UpdatePlaceholderVisibility(MediaHider.MediaSource, MediaSessionManager.CurrentMediaSession, MediaSessionManager.CurrentMediaSession.MediaFrames);
        // Alignment runs after both visibility passes so hidden and shown placeholders are laid
        // out once.
        AlignPlaceholders();
    }

    /// <summary>
    /// Call selected item of multi selecion tree
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Pending>")]
    public void ExecuteToggleIsOnlyToTreeSelected(OwsSourceContextUICommandArg<LightDeskMediaFrameViewModel, bool> args)
    {
        // The argument is ignored; the selection is always recomputed from CurrentMediaFrame.
        this.ChangeMediaFrameSelection(CurrentMediaFrame);
    }

    /// <summary>
    /// Adds selected or unselected item to multi selecion tree
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "<Pending>")]
    public void ExecuteAddOrRemoveItemInMultiSelectedItems(OwsSourceContextUICommandArg<LightDeskMediaFrameViewModel, bool> args)
    {
        if (args.Parameter)
        {
            MultiSelectionManager.AddToClicked(args.SourceContext);
            // The limit handlers are registered on both add and remove, so every change is checked
            // against the multi-selection limit.
            DataTargetHelper<IMediaFrameModel>.Add(ExceedsMultiSelectedFramesLimit, ExceedsMultiSelectedFramesLimitHandled);
            Model.MultiSelectedFramesAdd(args.SourceContext.Model);
        }
        else
        {
            MultiSelectionManager.RemoveFromClicked(args.SourceContext);
            DataTargetHelper<IMediaFrameModel>.Add(ExceedsMultiSelectedFramesLimit, ExceedsMultiSelectedFramesLimitHandled);
            Model.MultiSelectedFramesRemove(args.SourceContext.Model);
        }

        // The toggled item becomes current even when it was just removed from the selection.
        MultiSelectionManager.CurrentSelected = args.SourceContext;
    }



    public void ExecuteSwapImageFrames(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> args)
    {
    }

    /// <summary>
    /// This method is called whenever the original image of a viewset scan
    /// shall be restored for a specific placeholder.
    /// </summary>
    /// <param name="arg">command argument with sender and the frame view model 
    /// which points to the placeholder</param>
    public void ExecuteRestoreOriginalImage(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        IMediaFrameModel mediaFrameModel = args.SourceContext.Model.Media.CastTo<IMediaFrameModel>();
        if (mediaFrameModel is null)
        {
            return;
        }

        IClientViewsetScanSeriesMediaModel viewsetScanSeriesMediaModel = mediaFrameModel.ViewsetScan.TryGetCastFromTree<IClientViewsetScanSeriesMediaModel>();
        if (viewsetScanSeriesMediaModel is null)
        {
            return;
        }

        // An associated image index of 1 is taken to mean the original image is already shown, so
        // there is nothing to restore.
        if (viewsetScanSeriesMediaModel.AssociatedImageIndex == 1)
        {
            return;
        }
        List<IScanModel> seriesMedias = viewsetScanSeriesMediaModel.Series.GetMedia().ToList();
        if (seriesMedias is null)
        {
            return;
        }

        foreach (IScanModel seriesMedia in seriesMedias)
        {
            // Each medium in the series is searched in turn; a medium without metadata is skipped.
            ViewsetDto viewsetDto = ((IViewsetRepository)viewsetScanSeriesMediaModel.Scan.DataService.TryGetAnyDataStore()).LoadMetadata(seriesMedia);
            if (viewsetDto is null)
            {
                continue;
            }

            OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType> modifiedArgs = new(args.Sender, args.SourceContext, MFType.TwoDimensional);
            // When the frame cannot be switched to 2D, the whole restore stops rather than trying
            // further media.
            if (!CanExecuteChangeView(modifiedArgs))
            {
                return;
            }

            ViewBoxDto viewBoxDto = viewsetDto.TryGetOriginalImage();
            if (viewBoxDto is null)
            {
                return;
            }

            // When the original view box already refers to this medium, the restore stops without
            // a switch.
            if (viewsetScanSeriesMediaModel.Guid == viewBoxDto.AssociatedImageGuid)
            {
                return;
            }

            // A series medium that lacks the associated image is skipped, and the next one is
            // tried.
            IClientViewsetScanImageModel associatedImage = seriesMedia.TryGetClientViewsetScanByAssociatedImageGuid(viewBoxDto.AssociatedImageGuid);
            if (associatedImage is null)
            {
                continue;
            }

            // Only the first matching medium is switched; the loop ends there.
            SwitchViewsetScanSeriesMedia(modifiedArgs, associatedImage);
            return;
        }
    }

    /// <summary>
    /// Will return true if all media frames are fully zoomed out.
    /// </summary>
    /// <returns>true if all media frames are fully zoomed out.</returns>
    public bool AreAllMediaFramesFullyZoomedOut()
    {
        // are all frames fitted?
        if (MediaOrganizer.MediaSource.Any(p => !(p.Model.Media is IMediaFrameModel mfm && mfm.IsFitted)))
        {
            // One frame that is not fitted, or one placeholder that holds no media frame, is
            // enough to count as not zoomed out.
            return false;
        }

        // are all overlays not gridfitted?
        return MediaOrganizer.MediaSource
                             .SelectMany(p => p.Model
                                               .DescendantsAndSelfSplit<IMediaModel, IAnnotationModel>()
                                               .Item2
                                               .Union(((p.Model.Media as IMediaFrameModel)?.Overlays)
                                                                 ?.TraverseMultipleResultRecursive(t => ((IAnnotationModel)t).Children.OfType<IAnnotationModel>())))
                             .Where(a => a is IGridAnnotationModel)
                             .Cast<IGridAnnotationModel>()
                             .All(gam => !gam.GridFitted);
    }

    /// <summary>
    /// This method is called whenever a certain placeholder maximize interaction (e.g. maximizing)
    /// a raster image has been requested by the operator.
    /// </summary>
    /// <param name="arg">command argument with sender and the frame view model 
    /// which points to the placeholder</param>
    public void ExecuteMaximizeRasterImage(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        if (!CanExecuteMaximizeRasterImage(args))
        {
            return;
        }

        try
        {
            // 1. Initializes the maximize mode process
            MediaMover.IsMaximized = true;
            CurrentMediaFrame = args.SourceContext;

            // 2. Unselect current tree items
            DeselectTreeItems(null);

            // 3. Prepares the specific viewer for the new maximized mode view type (2D, 3D or any other existing view type)
            HandleMaximizedMode();

            // A frame that already ran in the maximized viewer is reassigned directly instead of
            // being added again, so it is not added twice.
            if (args.SourceContext.ManipulationProcess.LastPerformedManipulation != ViewerType.MaximizedViewer)
            {
                // 4. Adds the currently selected placeholder to the maximized viewer instance
                MediaMover.AddNewImageFrameToMaximizedViewer(CurrentMediaFrame);
            }
            else
            {
                MediaMover.FrameToMaximizedViewer = args.SourceContext;
            }

            // 5. Now we manipulate the current media frame that it will be maximized by ...
            CurrentMediaFrame.IsParentInMaximizedMode = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// This method is called whenever a specific placeholder has been chosen by the operator.
    /// Per definition the current placeholder is the currently selected one. This method is 
    /// also used to maximize the specific placeholder. The method itself is also used through
    /// the context menu which is bound to any kind of placeholders at all.
    /// </summary>
    /// <param name="args">command argument with sender and the frame view model 
    /// which points to the placeholder</param>
    public void ExecuteMaximizeSpecificFrame(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        if (!CanExecuteMaximizeSpecificFrame(args))
        {
            return;
        }

        try
        {
            // 1. Initializes the maximize mode process
            MediaMover.IsMaximized = true;
            CurrentMediaFrame = args.SourceContext;

            // 2. Unselect current tree items
            DeselectTreeItems(null);

            // 3. Prepares the specific viewer for the new maximized mode view type (2D, 3D or any other existing view type)
            HandleMaximizedMode();

            // 4. Now we manipulate the current media frame that it will be maximized by ...
            CurrentMediaFrame.IsParentInMaximizedMode = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Is called when a specific imageframe requested to close itself.
    /// Will reset the maximize mode and move the placeholder to the hiding queue.
    /// </summary>
    /// <param name="arg">command argument that holds the sender and the placeholder</param>
    public void ExecuteCloseSpecificFrame(OwsSourceContextUICommandArg<ILightDeskElementViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        if (args.SourceContext is not ILightDeskMediaFrameViewModel element)
        {
            return;
        }
        // Only frames last shown in the maximized viewer can be closed this way.
        if (element.ManipulationProcess.LastPerformedManipulation != ViewerType.MaximizedViewer)
        {
            return;
        }

        // is the tree panel open, let it get unmaximized rather than closing the panel (DE18892)
        if (MediaMover.IsMaximized)
        {
            return;
        }

        SwappingViewModel = null;

        // The flag is cleared before normal mode is restored so the redraw sees the non-maximized
        // state.
        MediaMover.IsMaximized = false;
        MediaMover.RestoreNormalMode();

        // The selected items are disposed before the frame is hidden; the selection is cleared
        // last so the hide still sees the old state.
        MultiSelectionManager.MultiSelectedItems?.DisposeAllItems();
        ExecuteHideImageFrame(new OwsSourceContextUICommandArg<PlaceholderViewModel>(args.Sender, element));
        MultiSelectionManager.SetCurrentSelected(null);
    }

    /// <summary>
    /// Executes the select next viewset frames command
    /// </summary>
    /// <param name="isForward">determines next or previous scan</param>
    public void ExecuteSelectNextViewsetFrames(OwsSourceContextUICommandArg<bool> args)
    {
        if (args is null)
        {
            return;
        }

        // force redraw of ontop viewports
        MediaMover.IsMaximized = false;
        MediaMover.RestoreNormalMode();

        // When a frame is still assigned to the maximized viewer after the reset, frame stepping
        // is skipped.
        if (MediaMover.FrameToMaximizedViewer != null)
        {
            return;
        }

        SelectNextViewsetFrame(args.Parameter);
    }

    /// <summary>
    /// Executes the change view command.
    /// </summary>
    public void ExecuteChangeView(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType> arg)
    {
        // Passing requirement is meant to be done through the Dispatcher call because
        // otherwise it will not work correctly - sometimes the thread will simply
        // crash .... also it is not possible to jump from houndreds of images directly 
        // to the maximized view mode
        if (CanExecuteChangeView(arg))
        {
            if (arg is OwsSourceContextSourceCommandArg<ILightDeskMediaFrameViewModel, OwsSourceContextUICommandArg, MFType> preGridsArg)
            {
                // The grid check runs only once per context: when grid points of the selected
                // frames intersect, the user chooses between unifying them and keeping them as
                // they are.
                if (!GridMoved.IsContextRegistered(this) &&
                    preGridsArg.Source is ILightDeskMediaFrameViewModel gridSource && AreSelectedGridElementsIntersecting(gridSource))
                {
                    if (DialogService.ShowOptionsDialog(GetNeedToUnifyGridsDialog()).SelectedOptionEnum == UnifyGrids)
                    {
                        UnifyGridPoints(gridSource);
                    }
                    else
                    {
                        GridMoved.FirePayload();
                    }
                }
            }

            // Handling context - specifically when changing the view during viewset mode
            if (arg.SourceContext is not null && arg.SourceContext.SourceContext is not null && arg.SourceContext.SourceContext.Model
                                                                                            .Media is SwappingModel)
            {
                // In viewset mode the frame is closed first, and the type change is queued on the
                // dispatcher so it runs after the close has been processed.
                if (MediaOrganizer.GetPlaceholderOfFrame(CurrentMediaFrame) != null)
                {
                    ExecuteCloseSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskElementViewModel>(arg.SourceContext, arg.SourceContext.SourceContext));
                    CurrentMediaFrame.Dispatcher.Invoke(() =>
                    {
                        IMediaFrameModel targetFrame = CurrentMediaFrame
                        .Model.Media.CastTo<SwappingModel>()
                                      .MediaFrames
                                      .First(x => GetMFType(x.CastTo<IMediaFrameModel>())
                                           is MFType.Video)
                                      .CastTo<IMediaFrameModel>();

                        CurrentMediaFrame.Dispatcher.Invoke(() =>
                        {
                            arg.SourceContext.Children.First()
                               .Parent.Model.CastTo<OverlayFrameModel>()
                               .GetFrame()
                               .ViewerType = CurrentMediaFrame.MediaRoot.Media.CastTo<IMediaFrameModel>().ViewerType;

                            if (MediaOrganizer.GetPlaceholderOfFrame(CurrentMediaFrame) != null)
                            {
                                ExecuteChangeMediaFrameType(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>(arg.SourceContext.Sender, CurrentMediaFrame, GetMFType(targetFrame)));
                            }
                        });
                    });
                    return;
                }
                // A hidden frame gets no view change.
                if (MediaHider.GetPlaceholderOfFrame(CurrentMediaFrame) != null)
                {
                    return;
                }
            }

            // Center view queueing is paused, and the model change runs only after the queue is
            // flushed; the handler unsubscribes itself so it runs once per request.
            MediaOrganizer.CenterViewQueueingToggle.FirePayload(false);
            MediaOrganizer.CenterViewQueueingFlushed.Subscribe(this, s =>
            {
                s.Model.ChangeMediaFrame(arg.SourceContext.Model.Media, arg.Parameter); // object is missing in most cases
                                                                                        // (because the other operations from this class are not finished yet)
                MediaOrganizer.CenterViewQueueingToggle.FirePayload(true); // allow the hiding of images via swiping again
                MediaOrganizer.CenterViewQueueingFlushed.Unsubscribe(this);
            });
        }
    }

    /// <summary>
    /// This method is called whenever raster image frame view needs
    /// to be switched to 3D, multiplanar 2D or volume based 2D.
    /// </summary>
    /// <param name="arg">command argument with sender and the frame view model 
    /// which points to the raster image</param>
    /// 
    /// <remarks>See also method CanExecuteShowRasterImageFrameType which acts a
    /// general indicator for all context menu bindings used for this method</remarks>
    public void ExecuteShowRasterImageFrameType(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType> args)
    {
        if (args is null)
        {
            return;
        }

        if (GetMFType(args.SourceContext.MediaRoot.Media.CastTo<IMediaFrameModel>())
            == args.Parameter)
        {
            return;
        }

        if (args.Parameter is not MFType.TwoDimensional)
        {
            ExecuteChangeView(args);
        }
        else
        {
            IList<IMediaFrameOrOverlayModel> allOverlaysOnFrame = args.SourceContext.Model.DescendantsSplit()
                                                                      .Item2;
            // Switching to 2D is done only when the frame has overlays.
            if (allOverlaysOnFrame.Count == 0)
            {
                return;
            }

            ExecuteChangeView(args);
        }
    }

    /// <summary>
    /// This method is called whenever a certain placeholder view needs to be updated.
    /// </summary>
    /// <param name="args">command arguments with sender and the frame view model 
    /// which points to the raster image</param>
    public void ExecuteUpdatePlaceholder(OwsSourceContextUICommandArg<PlaceholderViewModel> args)
    {
        if (args is null)
        {
            return;
        }

        ExecuteUpdatePlaceholderVisibility();
    }

    /// <summary>
    /// This method is called whenever a media frame view type 
    /// need to be changed into something else. As an example:
    /// Satz replace 2D view against 3D view and vice versa.
    /// 
    /// This method only works if the operator had requested to
    /// change the current opened imagemodel into a different one. 
    /// Subjected to this condition it is also not possible to go 
    /// from a "higher up" level into a deeper one. Images therefore
    /// will run only in one direction: 2D -> 3D and vice versa.
    /// </summary>
    /// <param name="arg">command argument which provides the target 
    /// frame view model</param>
    /// 
    /// <remarks>See also method CanExecuteShowRasterImageFrameType 
    /// which acts a general indicator for all context menu bindings
    /// used for this method</remarks>
    public void ExecuteChangeMediaFrameType(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType> arg)
    {
        if (!CanExecuteChangeMediaFrameType(arg))
        {
            return;
        }

        try
        {
            if (arg.Parameter == MFType.TwoDimensional)
            {
                arg.SourceContext.Model.ViewerType = ViewerType.TwoDimensional;
            }
            else if (arg.Parameter == MFType.Axial)
            {
                arg.SourceContext.Model.ViewerType = ViewerType.ThreeDimensional;
            }
            else if (arg.Parameter == MFType.Video)
            {
                arg.SourceContext.Model.ViewerType = ViewerType.Video;
            }
            {
                if (IsMaximizedMode == false)
                {
                    ExecuteChangeView(arg);
                }
            }
        }
        catch
        {
            // Something went completely wrong!
            // Cancels the whole operation  
            return;
        }
    }

    /// <summary>
    /// This method is called whenever the user requests to show two validity images.
    /// </summary>
    /// <param name="arg">command argument which provides the target 
    /// frame view model</param>
    /// 
    /// <remarks>See also method CanExecuteShowRasterImageFrameType 
    /// which acts a general indicator for all context menu bindings
    /// used for this method</remarks>
    public void ExecuteShowValidity(OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType> arg)
    {
        if (!CanExecuteChangeView(arg))
        {
            return;
        }

        // The viewer is forced to 2D whatever type was requested.
        arg.SourceContext.Model.ViewerType = ViewerType.TwoDimensional;
        if (IsMaximizedMode == false)
        {
            ExecuteChangeView(arg);
        }
    }

    /// <summary>
    /// Event handler method for the event LightDeskMediaFrameViewModelCollectionChanged.
    /// Will be used to limit the number of selectable items.
    /// </summary>
    /// <param name="sender"> The sender of the <see cref="LightDeskMediaFrameViewModelCollectionChanged"/> event.</param>
    /// <param name="e"> The payload of the <see cref="LightDeskMediaFrameViewModelCollectionChanged"/> event.</param>
    public void LightDeskMediaFrameViewModelCollectionChanged_EventHandler(object sender, MediaFrameViewModelCollectionChangedEventArgs e)
    {
        // is restrictive mode enabled && was an item added?
        if (MultiSelectionManager.RestrictiveMode && e is MediaFrameViewModelCollectionAddEventArgs addItemTypedEvent)
        {
            // is there already the same number of array length as the elements in the selected items list plus the new one?
            // die neue liste ist anders als die alte (nur vorher, immer länger)= der 5. ist hinzugefügt worden
            // to late for an event to intercept the changing

            List<LightDeskMediaFrameViewModel> views = MultiSelectionManager.MultiSelectedItems;
            // Wir wollen das CollectionChanged Event solange "interceptieren" bis die Abdingung für die Item-Begrenzung gegeben ist
            // Das machen wir, indem wir eigenhändig die View SelectedItems ändern und dann die VM für den NotifyPropertyChangedListener
            // dazu bringen ihre PropertyChanged Methoden zu feuern. Aus irgendwelchen Gründen (undokumentiert) wird aber jetzt der NotifyPropertyChanged WPF Event auch durch Framework bedingt
            // wieder gefeuert, weswegen man intern eine Methode braucht, der das Event signalisiert, dass das Event nicht benötigt
            // werden soll. Wir sehen bei der fix codierten Attachung an den ObservableCollection in OwsMultipleSelectItemsControl einen Kollege des internen NoAttempt Flags vor.
            // was natürlich eine male practice ist und auch einen zusätzlichen State darstellt, der je nach Use Case ignoriert wird. Da es genau für unseren Use Case ursprünglich gedacht war, sind
            // wir deswegen mit diesem Vorgehen zufrieden. Sollte es ursprünglich nicht dafür gedacht sein, sollte also der NoAttempt nicht in der Zukunft nur unvollständig ge-updatet werden, sollte
            // erwogen werden, das Design von der SelectedItems Collection in OwsMultipleSelectItemsControl zu überdenken.
            if (addItemTypedEvent.AddedItems.Count > 1)
            {
                // Only one added item over the previous count is taken back: the first added item
                // is removed from both lists and a revert is flagged, so the selected-items
                // control ignores the change event it triggers.
                if (views.Count - 1 == e.OldItems.Count && addItemTypedEvent.AddedItems.Count > 1)
                {
                    views.Remove(addItemTypedEvent.AddedItems.First());
                    addItemTypedEvent.AddedItems.Remove(addItemTypedEvent.AddedItems.First());
                    MultiSelectionManager.NoAttemptType = MultipleItemAttempt.Revert;

                    MultiSelectionManager.MultiSelectedItems?.DisposeAllItems();

                    // We need to simulate a LostFocus since this action is fired later than the SelectionChanged event and then
                    // surely there will not follow a LostFocus event
                    foreach (LightDeskMediaFrameViewModel selectedItem in MultiSelectionManager.MultiSelectedItems)
                    {
                        OwsSourceContextUICommandArg<LightDeskMediaFrameViewModel, bool> ca = new(null, selectedItem, false);

                        // A lost focus is simulated for each remaining item, because no real lost
                        // focus follows this late event.
                        void Action() => ExecuteToggleIsOnlyToTreeSelected(ca);

                        ExecuteDropped(Action);
                    }

                    // Same requirement as in the above NoAttempt property setting method, can be observed with quick clicking between
                    // a one selected item state and a two selected one.
                    MultiSelectionManager.NoAttemptType = MultipleItemAttempt.None;
                }
            }
        }
    }

    /// <summary>
    /// Event handler method for the event MediaFrameImageSizeChanged.
    /// </summary>
    /// <param name="sender">The sender of the <see cref="MediaFrameImageSizeChanged" /> event.</param>
    /// <param name="e">The payload of the <see cref="MediaFrameImageSizeChanged" /> event.</param>
    public void MediaFrameImageSizeChangedEventHandler(object sender, MediaFrameImageSizeChangedEventArgs e)
    {
    }
    #endregion
}
