using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// A workspace which has a concrete position at which each of its contained frames are placed/arranged.
    /// </summary>
    public interface ILightDeskWorkspaceModel : IMediaWorkspaceModelInternal,
        IDynamicMediaWorkspaceBase,
        ISidexisMediaWorkspaceModel,
        IInteractionHost,
        IZoomableFrameHost,
        IPanableFrameHost,
        IScrollableFrameHost,
        IMaximizableFrameHost
    {
        /// <summary>
        /// Gets or sets if auto layout should performed immediately or not.
        /// </summary>
        bool AutoRequestLayout { get; set; }

        /// <summary>
        /// The container implementing the layout itself
        /// </summary>
        ILightDeskLayoutTemplate LayoutTemplate { get; }

        /// <summary>
        /// Provides a collections of all set up placements/placeholders which are there to represent some kind of preset.
        /// Each Placeholder can also take are referenced media during registration (synchronously).
        /// </summary>
        VelnoLin.Tools.Types.IOwsReadOnlyList<IPlaceholderModel> Placeholders { get; }

        /// <summary>
        /// The current selected placeholder if any provided by any other kind of model
        /// </summary>
        IPlaceholderModel CurrentPlaceholder { get; set; }

        /// <summary>
        /// At least the size of the connected workspace control
        /// </summary>
        Size VisibleSize { get; set; }

        /// <summary>
        /// Whether the workspace is currently closing.
        /// </summary>
        bool IsClosing { get; }

        /// <summary>
        /// If an overlay is currently active
        /// </summary>
        bool IsOverlayInUse { get; set; }

        /// <summary>
        /// Adds a member which are placed representing a new media frame model within this workspace model.
        /// </summary>
        /// <param name="media">A collection of media containers which may be used for adding media to the workspace.</param>
        /// <param name="anchor">Anchor point or top left corner of all new placeholders</param>
        /// <param name="centeredAnchor">Anchor is the center of the media</param>
        void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor);

        /// <summary>
        /// Method should be called when some alterations are made e.g. opening a new view or any other kind
        /// of modification resulting in another set of placeholders without a specific predefined Layout.
        /// This method then requests a new layouting based on some predefined policies and positions the previous items well.
        /// </summary>
        void ElementEdited();

        /// <summary>
        /// Checks if a given media frame is currently displaying its active viewset or a different kind of viewset.
        /// </summary>
        bool IsFrameInViewsetMode(IMediaFrameModel frame);

        /// <summary>
        /// Checks if a given media frame which is not in viewset mode could do a new viewset based on its currently displayed data
        /// </summary>
        bool CanFramePerformViewsetRetake(IMediaFrameModel frame);

        /// <summary>
        /// Checks whether a viewset based on the given <see cref="IScanModel"/> is opened.
        /// </summary>
        bool IsViewsetOpened(IScanModel scanModel);

        /// <summary>
        /// Promotes a given collection of placeholders to get a "real" media frame per placeholder and removes all placeholders from list
        /// </summary>
        void Remove(IEnumerable<IPlaceholderModel> toRemove);

        /// <summary>
        /// Performs overlap removal and scaling of all placeholders to fit in workspace.
        /// </summary>
        void RequestLayout();

        /// <summary>
        /// deltaScale is a relative change applied to the frame's current size, not an absolute
        /// size.
        /// </summary>
        void ScaleFrame(IMediaFrameModel frame, double deltaScale);

        /// <summary>
        /// deltaScale is a relative change applied to the placeholder's current size.
        /// </summary>
        void ScalePlaceholder(IPlaceholderModel placeholder, double deltaScale);

        /// <summary>
        /// X and Y are in the light desk workspace's coordinate space.
        /// </summary>
        void SetFramePosition(IMediaFrameModel frame, double x, double y);

        /// <summary>
        /// Transition for LightDeskLayout based on current viewport and size of the input collection
        /// of placeholders.
        /// </summary>
        /// <param name="layoutTemplate">template that gets applied after animation of scale is finished</param>
        void SetLayout(ILightDeskLayoutTemplate layoutTemplate);

        /// <summary>
        /// X and Y are in the same workspace coordinate space as the X and Y properties of
        /// IPlaceholderModel.
        /// </summary>
        void SetPlaceholderPosition(IPlaceholderModel placeholder, double x, double y);

        /// <summary>
        /// The returned items are identifyable objects held by the workspace.
        /// </summary>
        IList<IIdentifyable> GetItems();

        /// <summary>
        /// Provides the scan model for a given viewset source frame which is used for all additional frames.
        /// This model is providing the currently used viewset, the available ones or all other information as UI layer requirement.
        /// </summary>
        IScanModel TryGetViewsetScanModel(IMediaFrameModel frame);
    }
}
