using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// Returns information about a media workspace.
    /// </summary>
    public class MediaWorkspaceSnapshot
    {
        /// <summary>
        /// Creates an instance of the <see cref="MediaWorkspaceSnapshot"/> class.
        /// </summary>
        /// <param name="workspaceGuid">
        /// The workspace unique identifier that uniquely identifies a workspace instance.
        /// </param>
        /// <param name="title">The title of the workspace that is set by the workspace type.</param>
        /// <param name="framesInWorkspace">
        /// The frames that are contained in this workspace. If this collection is <see langword="null" /> then the workspace does
        /// not contain any media frames.
        /// </param>
        /// <returns>An instance of the <see cref="MediaWorkspaceSnapshot"/> class.</returns>
        public MediaWorkspaceSnapshot(Guid workspaceGuid, string title, IReadOnlyCollection<FrameInWorkspace> framesInWorkspace)
        {
            // Passing null frames means the workspace has no frames; readers must check for null
            // rather than expect an empty collection.
            WorkspaceGuid = workspaceGuid;
            Title = title;
            FramesInWorkspace = framesInWorkspace;
        }

        /// <summary>
        /// The workspace unique identifier.
        /// </summary>
        public Guid WorkspaceGuid { get; set; }

        /// <summary>
        /// The frames contained in this particular workspace (<see cref="FrameInWorkspace"/>).
        /// </summary>
        public IReadOnlyCollection<FrameInWorkspace> FramesInWorkspace { get; }

        /// <summary>
        /// The title of the workspace that is typically defined by the workspace type via the 
        /// <see cref="WorkspaceTypeConfiguration.Title"/> property.
        /// </summary>
        public string Title { get; set; }
    }
}
