using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.MediaCompare.Contracts
{
    /// <summary>
    /// The compare desk workspace model as its view model and view see it.
    /// </summary>
    public interface IMediaCompareModel : IDynamicMediaWorkspaceBase
    {
        /// <summary>
        /// True while zoom, panning and display settings of the compared frames move together.
        /// </summary>
        bool IsFocusSynchronized { get; }

        /// <summary>
        /// Switches <see cref="IsFocusSynchronized"/>.
        /// </summary>
        void ToggleSynchronizeFocus();

        /// <summary>
        /// Called by the view once the frames it shows are laid out.
        /// </summary>
        Action VisibleElementsChanged { get; }

        /// <summary>
        /// Adds the media as new frames; throws when the workspace cannot take them (see CanAdd).
        /// </summary>
        void Add(IEnumerable<IMediaSummaryContainer> media);
    }
}
