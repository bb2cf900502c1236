using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Data.Dto.Viewsets;

namespace Evvovik.MediaDisplay.Model
{
    ///<summary>
    /// Session restoring tree node data.
    ///</summary>
    internal sealed class SessionRestoreTreeNodeData
    {
        /// <summary>
        /// References are stored as passed, not copied, so later changes by the caller to any of
        /// these collections show through the getters.
        /// </summary>
        private readonly IList<IMediaFrameModel> frames;
        private readonly IList<IPlaceholderModel> placeholders;
        private readonly IList<LayoutConstraint> layoutConstraints;
        /// <summary>
        /// Keyed by an int whose meaning is set by the code that builds this object; nothing here
        /// checks the keys against the layout constraints list.
        /// </summary>
        private readonly IDictionary<int, LayoutConstraint> expandedConstraints;
        private readonly TreeNode<LightDeskMediaData> viewsetContainer;
        private readonly ViewsetDto viewsetData;
        private readonly IList<Guid> viewsetFrameGuids;

        ///<summary>
        /// Initializes a new instance of the <see cref="Evvovik.MediaDisplay.Model.SessionRestoreTreeNodeData"/> class.
        ///</summary>
        ///<param name="frames">Frames.</param>
        ///<param name="placeholders">Placeholders.</param>
        ///<param name="layoutConstraints">Layout constraints.</param>
        ///<param name="expandedConstraints">Expanded constraints.</param>
        ///<param name="viewsetContainer">Viewset container.</param>
        ///<param name="viewsetData">Viewset data.</param>
        ///<param name="viewsetFrameGuids">Viewset frame GUIDs.</param>
        public SessionRestoreTreeNodeData(
            IList<IMediaFrameModel> frames,
            IList<IPlaceholderModel> placeholders,
            IList<LayoutConstraint> layoutConstraints,
            IDictionary<int, LayoutConstraint> expandedConstraints,
            TreeNode<LightDeskMediaData> viewsetContainer,
            ViewsetDto viewsetData,
            IList<Guid> viewsetFrameGuids)
        {
            // No argument is checked for null, so every getter may return null if the caller
            // passed it.
            this.frames = frames;
            this.placeholders = placeholders;
            this.layoutConstraints = layoutConstraints;
            this.expandedConstraints = expandedConstraints;
            // The container node is held by reference; adding or removing children elsewhere
            // changes what this object exposes.
            this.viewsetContainer = viewsetContainer;
            this.viewsetData = viewsetData;
            this.viewsetFrameGuids = viewsetFrameGuids;
        }

        ///<summary>
        /// Gets the frames.
        ///</summary>
        public IList<IMediaFrameModel> Frames
        {
            get { return this.frames; }
        }

        ///<summary>
        /// Gets the placeholders.
        ///</summary>
        public IList<IPlaceholderModel> Placeholders
        {
            get { return this.placeholders; }
        }

        ///<summary>
        /// Gets the layout constraints.
        ///</summary>
        public IList<LayoutConstraint> LayoutConstraints
        {
            get { return this.layoutConstraints; }
        }

        ///<summary>
        /// Gets the expanded constraints.
        ///</summary>
        public IDictionary<int, LayoutConstraint> ExpandedConstraints
        {
            get { return this.expandedConstraints; }
        }

        ///<summary>
        /// Gets the layout and viewset container.
        ///</summary>
        public TreeNode<LightDeskMediaData> ViewsetContainer
        {
            get { return this.viewsetContainer; }
        }

        ///<summary>
        /// Gets the viewset data.
        ///</summary>
        public ViewsetDto ViewsetData
        {
            get { return this.viewsetData; }
        }

        ///<summary>
        /// Gets the viewset frame GUIDs.
        ///</summary>
        public IList<Guid> ViewsetFrameGuids
        {
            get { return this.viewsetFrameGuids; }
        }
    }
}
