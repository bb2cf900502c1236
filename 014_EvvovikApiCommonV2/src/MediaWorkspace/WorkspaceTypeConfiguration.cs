using System;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// Defines a media workspace type.
    /// </summary>
    public sealed class WorkspaceTypeConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceTypeConfiguration"/> class.
        /// </summary>
        /// <param name="logicalTypeName">Logical type name of the media workspace type.</param>
        /// <param name="title">The title of the workspace.</param>
        /// <param name="workspaceIconResourceKey">The icon resource key of the workspace.</param>
        /// <param name="viewFactory">The view factory for the workspace.</param>
        /// <param name="onClosed">Callback that is executed by the host if the specific workspace is closed.</param>
        /// <param name="getOpenInOrder">
        /// This callback is executed when the request to open medias is received by the host. It allows to provide the desire
        /// positiong of the new workspace for these medias.
        /// </param>
        /// <param name="canAddMedia">This callback is executed when the host queries if the workspace allows to add the given medias. If this implementation returns <code>false</code> then addMedia will not be called. In this case the view will be moved away. In addition, for each media a new workspace will be opened.</param>
        /// <param name="addMedia">
        /// This callback is executed when the host has requested to open a medias. It is guaranteed that canAddMedia
        /// returned <code>true</code> for at least one media container.
        /// </param>
        /// <returns>An instance of the <see cref="WorkspaceTypeConfiguration" /> class.</returns>
        public WorkspaceTypeConfiguration(string logicalTypeName, string title, string workspaceIconResourceKey,
            Func<IWorkspaceController, UIElement> viewFactory, Action onClosed, Func<IEnumerable<IMediaContainer>, int> getOpenInOrder,
            Func<IEnumerable<IMediaContainer>, bool> canAddMedia, Action<IEnumerable<IMediaContainer>> addMedia)
        {
            // No callback is checked, so a null one fails only when the host calls it.
            LogicalTypeName = logicalTypeName;
            Title = title;
            WorkspaceIconResourceKey = workspaceIconResourceKey;
            ViewFactory = viewFactory;
            OnClosed = onClosed;
            GetOpenInOrder = getOpenInOrder;
            // When CanAddMedia returns false, AddMedia is not called and each media opens in its
            // own new workspace.
            CanAddMedia = canAddMedia;
            AddMedia = addMedia;
        }

        ///<summary>
        ///The logical type of the type.
        ///</summary>
        public string LogicalTypeName { get; }

        ///<summary>
        ///The title of the workspace.
        ///</summary>
        ///<code>
        ///Title = "Review";
        ///</code>
        public string Title { get; }

        ///<summary>
        ///The icon resource key of the workspace.
        ///</summary>
        public string WorkspaceIconResourceKey { get; }

        ///<summary>
        ///The view factory for the workspace.
        ///</summary>
        public Func<IWorkspaceController, UIElement> ViewFactory { get; }

        ///<summary>
        ///Callback that is executed by the host if the specific workspace is closed.
        ///</summary>
        public Action OnClosed { get; }

        ///<summary>
        ///This callback is executed when the request to open medias is received by the host.
        ///It allows to provide the desire positiong of the new workspace for these medias.
        ///</summary>
        public Func<IEnumerable<IMediaContainer>, int> GetOpenInOrder { get; }

        ///<summary>
        ///This callback is executed when the host queries if the workspace allows
        ///to add the given medias. If this implementation returns <code>false</code> then
        ///addMedia will not be called. In this case the view will be moved away. In addition, for each
        ///media a new workspace will be opened.
        ///</summary>
        public Func<IEnumerable<IMediaContainer>, bool> CanAddMedia { get; }

        ///<summary>
        ///This callback is executed when the host has requested to open a medias.
        ///It is guaranteed that canAddMedia returned <code>true</code> for at least
        ///one media container.
        ///</summary>
        public Action<IEnumerable<IMediaContainer>> AddMedia { get; }
    }
}
