using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// A selection strategy that names one workspace: an open workspace to show the media in, or a
    /// prototype (<see cref="IMediaWorkspacePrototype"/>) to create a new workspace from.
    /// </summary>
    public sealed class SingleMediaWorkspaceSelectionStrategy : IMediaWorkspaceSelectionStrategy
    {
        public SingleMediaWorkspaceSelectionStrategy(IMediaWorkspaceBase workspace)
        {
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
        }

        public IMediaWorkspaceBase Workspace { get; }
    }

    public static class MediaWorkspaceSelectionExtensions
    {
        /// <summary>
        /// A selection strategy that picks exactly <paramref name="workspace"/>.
        /// </summary>
        public static IMediaWorkspaceSelectionStrategy AsSelection(this IMediaWorkspaceBase workspace)
        {
            return new SingleMediaWorkspaceSelectionStrategy(workspace);
        }
    }
}
