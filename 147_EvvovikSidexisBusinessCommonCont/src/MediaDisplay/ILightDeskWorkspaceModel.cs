/*
 * Declares the model of a workspace that places media frames and placeholder models on a
 * two-dimensional surface, combining eight base contracts that include interaction, frame
 * maximizing and viewset hosting. Media is added at a WPF Point anchor. Frames and placeholders
 * are then moved by coordinates and scaled by delta factors, and the arrangement can be switched
 * to another layout template. Multi-selection of frames has separate add, remove, get and clear
 * members. Viewset queries take a frame, an order position or a scan model.
 */
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

public interface ILightDeskWorkspaceModel :
    IMediaWorkspaceModelInternal,
    ISessionPersistenceAware,
    IMediaWorkspacePrototype,
    IDynamicMediaWorkspaceBase,
    ISidexisMediaWorkspaceModel,
    IInteractionHost,
    IMaximizableFrameHost,
    IViewsetHost
{
    bool AutoRequestLayout { get; set; }
        
    ILightDeskLayoutTemplate LayoutTemplate { get; }
        
    /// <summary>
    /// Placeholders are exposed read-only here; the interface declares Remove,
    /// SetPlaceholderPosition and ScalePlaceholder for changing them.
    /// </summary>
    IOwsReadOnlyList<IPlaceholderModel> Placeholders { get; }

    IPlaceholderModel CurrentPlaceholder { get; set; }
        
    /// <summary>
    /// The anchor is a WPF Point, and centeredAnchor is a separate flag passed with it.
    /// </summary>
    void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor);
        
    Size VisibleSize { get; set; }
        
    void ElementEdited();

    void MultiSelectedFramesAdd(IMediaFrameModel model);

    void MultiSelectedFramesRemove(IMediaFrameModel model);

    bool IsClosing { get; }

    bool IsOverlayInUse { get; set; }

    bool IsFrameInViewsetMode(IMediaFrameModel frame);

    bool CanFramePerformViewsetRetake(IMediaFrameModel frame);

    bool IsViewsetOpened(IScanModel scanModel);

    void Remove(IEnumerable<IPlaceholderModel> toRemove);

    void RequestLayout();

    void ScaleFrame(IMediaFrameModel frame, double deltaScale);

    void ScalePlaceholder(IPlaceholderModel placeholder, double deltaScale);

    void SetFramePosition(IMediaFrameModel frame, double x, double y);

    void SetLayout(ILightDeskLayoutTemplate layoutTemplate);

    void SetPlaceholderPosition(IPlaceholderModel placeholder, double x, double y);

    /// <summary>
    /// The result is a plain int, not a nullable value, so the value that means no position was
    /// found is set by the implementation.
    /// </summary>
    int TryGetOrderPositionOfCurrentElement();

    IScanModel TryGetViewsetScanModel(IMediaFrameModel frame);

    /// <summary>
    /// Takes the current order position, the list of viewset order positions and a direction flag,
    /// returns a frame, and passes the chosen position back through the out parameter.
    /// </summary>
    IMediaFrameModel GetNextViewsetFrameByOrderPosition(
        int currentOrderPosition,
        IList<int> viewsetOrderPositions,
        bool increasing,
        out int nextOrderPosition);

    IList<VelnoLin.Tools.IIdentifyable> GetItems();

    void OnLightDeskViewLoaded();

    void MergeRasterImageIntoViewset(IMediaFrameModel rasterImage, Viewsets.ViewsetChangedPayload viewsetUpdateInformation);

    IReadOnlyCollection<IMediaFrameModel> MultiSelectedFramesGet();

    void ClearMultiSelection();
}
