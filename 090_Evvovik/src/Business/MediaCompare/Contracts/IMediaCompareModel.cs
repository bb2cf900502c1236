using System;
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
    }
}
