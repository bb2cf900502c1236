/*
 * Adds media to a light desk workspace and answers several questions about viewsets shown in it.
 * PerformAdd drops containers that do not represent media, checks that the rest can be added and
 * that memory suffices, builds tree nodes, updates the models and creates frames, calling an
 * optional external dependency before and after. Viewset changes are applied under a process lock:
 * maximization is cleared, containers and media are refreshed, layout is requested and the
 * previously maximized frame is restored if it still exists. The retake and "is opened" checks
 * walk the representation tree and consult the reflection locker's held locks.
 */
using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay.Model;

/// <summary>The light desk workspace model implementation.</summary>
public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
{
    #region Add

    /// <summary>Performs the add.</summary>
    /// <param name="media">The scans.</param>
    /// <param name="anchor">The anchor.</param>
    /// <param name="centeredAnchor">Defines whether the anchor is centered.</param>
    /// <param name="enforceLayout">Defines whether the layout should be enforced after adding or not.</param>
    /// <returns>IEnumerable IMediaFrameModel.</returns>
    protected IEnumerable<IMediaFrameModel> PerformAdd(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor,
                                                       bool enforceLayout)
    {
        // User input stays locked with progress for the whole add, and the lock is released on
        // return or on an exception.
        using ( UserInputController.LockWithProgress() )
        {
            // Containers that do not represent media are removed here, so they never reach CanAdd,
            // the memory check or tree node creation.
            List<IMediaSummaryContainer> containers = media.Where(m => m is not INonMediaRepresentingContainer).ToList();

            if ( !CanAdd(containers) ) { throw new OwsInvalidDataException("The provided data cannot be added to the workspace (" + LogicalTypeName + "): " + String.Join(", ", containers)); }

            // Each created node keeps its source container: the keys later become frames, and the
            // values feed the memory estimate and the model update.
            IDictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer> createdTreeNodes = CreateInitialTreeNodesOnAdd(containers);

            List<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> mediaRepresentationTuples
                    = createdTreeNodes.Where(t => t.Value is IMediaRepresentingSummaryContainer).ToList();

            // The memory estimate uses plain containers as they are, expands each viewset summary
            // container into its inner containers, and keeps any other media-representing
            // container as itself; for example, one plain container plus a viewset holding three
            // gives four entries.
            List<IMediaSummaryContainer> relevantContainers
                    = createdTreeNodes.Select(c => c.Value)
                                      .Where(c => c is not IMediaRepresentingSummaryContainer)
                                      .Concat(mediaRepresentationTuples.SelectMany(c => c.Value is IMediaRepresentingSummaryContainer.IViewsetSummaryContainer milvsc ? milvsc.Containers : new[] { c.Value }))
                                      .ToList();

            // This check comes before the models are updated and before any frame is created, so a
            // shortage throws before frames exist.
            if ( !IsEnoughMemoryAvailableToOpenMedia(relevantContainers) )
            {
                throw new OwsInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + String.Join(", ", relevantContainers));
            }

            // Null models from the update are dropped so that PreAdd and the acquisition check
            // only see real models; the second filter passes every non-null container.
            List<IMediaBaseModel> toAddMedia = UpdateAndCreateTreeNodesOnAdd(mediaRepresentationTuples, createdTreeNodes.Where(t => t.Value is IMediaSummaryContainer)).Where(m => m is not null).ToList();

            // The dependency is read once so that PreAdd and PostAdd reach the same instance, and
            // both calls are skipped when none is set.
            IMediaWorkspaceInstanceExternalDependency instanceDependencies = InstanceExternalDependency;
            instanceDependencies?.PreAdd(toAddMedia);

            // The placement settings for the new frames come straight from the parameters.
            LightDeskWorkspaceModelAddMediaData data = new()
            {
                    Anchor = anchor, CenteredAnchor = centeredAnchor, ApplyAutoLayout = enforceLayout, SetProperties = true,
            };

            IList<IMediaFrameModel> addedFrames = PerformAddFrames(createdTreeNodes.Keys, data);

            // Interrupted acquisitions are checked only after the frames have been added, and
            // PostAdd then receives those frames.
            MediaCheck.CheckAcquisitionWasInterrupted(toAddMedia);
            instanceDependencies?.PostAdd(addedFrames);

            Logger.Info("######## Images opened in Lightdesk");

            return addedFrames;
        }
    }

    #endregion
    #region Can Add

    /// <summary>Performs the can frame perform viewset retake.</summary>
    /// <param name="frame">The frame.</param>
    /// <returns>true if it succeeds, false if it fails.</returns>
    protected bool PerformCanFramePerformViewsetRetake(IMediaFrameModel frame)
    {
        // A frame with no tree node cannot retake.
        TreeNode<LightDeskMediaData> treeNode = TryGetTreeNodeByFrame(frame);

        if ( treeNode is null ) { return false; }

        // The parent's data decides, and a missing parent or missing data yields null, which the
        // next check treats as false.
        bool? isScan = treeNode.Parent?.Data?.RepresentsViewset();

        if ( isScan is null or false ) { return false; }

        IScanModel scan = treeNode.Parent.Data.Model as IScanModel;

        IScanModel containerScan = scan;

        // A lock held on the scan by another owner blocks the retake.
        if ( containerScan is not null && ReflectionLocker.GetHeldLocks(new List<Guid> { containerScan.Id }, LockOwnerScope.Others).Any() )
        {
            return false;
        }

        ViewsetDto viewset = ViewsetRepository.GetViewset(scan);

        // The template is found by the viewset's media descriptor name, and if none is found there
        // is no retake.
        ViewsetTemplateDto template = LoadViewsetTemplate(viewset.AssociatedMediaDescriptorName);

        if ( template is null ) { return false; }

        return CanFramePerformRetake(scan, template);
    }

    /// <summary>Performs the can set view focus.</summary>
    /// <param name="info">The information.</param>
    /// <returns>true if it succeeds, false if it fails.</returns>
    protected bool PerformCanSetViewFocus(ViewFocusState info) { return CurrentMediaFrame is not null && CurrentMediaFrame.MediaRoot is not null && info is not null && CurrentMediaFrame.MediaRoot.Id == info.MediaId; }
    #endregion

    /// <summary>Performs the handle viewset changed.</summary>
    /// <param name="payload">The payload.</param>
    /// <returns>true if it succeeds, false if it fails.</returns>
    protected bool PerformHandleViewsetChanged(ViewsetChangedPayload payload)
    {
        // The payload is used without a null check, and changes that come from the view model are
        // asserted not to arrive here.
        VelnoLin.Tools.Assertions.Assert.AssertIsFalse(payload.IsFromViewModel);

        IList<TreeNode<LightDeskMediaData>> viewsetContainers = GetViewsetContainers(payload);

        // When no container is affected, the method returns false before input is locked.
        if ( !viewsetContainers.Any() ) { return false; }

        using IDisposable _ = UserInputController.LockWithProgress();

        IMediaFrameModel maximizedFrame = MaximizedFrame;
        PerformMaximizeFrame(null);
        UpdateViewsetContainerRelatedData(viewsetContainers);
        UpdateMedia();
        SetSelectedElementForViewsetUpdate(viewsetContainers, payload);

        bool enforceLayout = payload.EnforceLayout;
        PerformRequestLayout(enforceLayout);

        if ( maximizedFrame is not null && MediaFrames.Contains(maximizedFrame) ) { PerformMaximizeFrame(maximizedFrame); }

        // Enforcing layout switches AutoRequestLayout on, and the notification is raised only when
        // the value actually flips from false.
        if ( !ProtectedAutoRequestLayout && enforceLayout )
        {
            ProtectedAutoRequestLayout = true;
            Logger?.DebugFormat("Setting {0} to {1}.", "AutoRequestLayout", true);
            OnPropertyChanged("AutoRequestLayout");
        }

        // MediaFrames change notification is raised for every handled change.
        OnPropertyChanged("MediaFrames");

        return true;
    }

    /// <summary>Performs the handle viewset changed.</summary>
    /// <param name="state">The state.</param>
    protected void PerformHandleViewsetChanged(object state)
    {
        // Because state arrives as object, a state that is not a payload becomes null here.
        ViewsetChangedPayload payload = state as ViewsetChangedPayload;

        // Runs the bool overload under the process lock and discards its result; any exception is
        // logged and not rethrown.
        try { ExecuteWithProcessLock(x => PerformHandleViewsetChanged(payload), null); }
        catch ( ThreadAbortException ex )
        {
            // ResetAbort cancels the pending abort, so the thread keeps running after the error is
            // logged.
            Thread.ResetAbort();
            Logger?.Error("Updating the viewset data failed due to a thread abort exception. Thread abortion has been reset.", ex);
        }
        catch ( Exception ex2 ) { Logger?.Error("Updating the viewset data failed due to an exception.", ex2); }
    }

    /// <summary>Performs the is viewset opened.</summary>
    /// <param name="scanModel">The scan model.</param>
    /// <returns>true if it succeeds, false if it fails.</returns>
    protected bool PerformIsViewsetOpened(IScanModel scanModel)
    {
        if ( scanModel is null ) { return false; }

        List<IMediaBaseModel> fittingModels    = new();

        // A node matches when its model is a container with the scan's id, or when its data is
        // viewset data whose viewset id equals the scan's id.
        RepresentationTree.Traverse(delegate(TreeNode<LightDeskMediaData> node)
        {
            if ( ( node.Data.Model as IContainerModel )?.Id == scanModel.Id || ( node.Data as ViewsetData )?.ViewsetId == scanModel.Id )
            {
                fittingModels.Add(node.Data.Model);
            }
        });
        // The result is true only if the id of some matching model appears among the held locks.
        return fittingModels.Any(m => ReflectionLocker.HeldLocks.Any(l => l == m.Id));
    }
}
