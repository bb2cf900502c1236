using System;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Api.Planning.V5.Runtime.QueryService;

namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// The workspace an extension module adds to the plan-and-treat phase: its names, its view and the callbacks the
    /// program calls when media are added and the workspace is activated, deactivated or closed. Callbacks left
    /// null do nothing (a workspace then takes every medium, costs no extra memory and may always close).
    /// </summary>
    public class WorkspaceConfiguration
    {
        public WorkspaceConfiguration(string logicalTypeName, string title, string workspaceIconResourceKey, Func<IWorkspaceContext, UIElement> viewFactory)
        {
            LogicalTypeName = logicalTypeName ?? throw new ArgumentNullException(nameof(logicalTypeName));
            Title = title;
            WorkspaceIconResourceKey = workspaceIconResourceKey;
            ViewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
        }

        /// <summary>
        /// The unique name the workspace's type is registered under.
        /// </summary>
        public string LogicalTypeName { get; }

        /// <summary>
        /// The category the workspace's memory cost is counted in; its type name when not set.
        /// </summary>
        public string LogicalCategoryName { get; set; }

        public string Title { get; }

        public string WorkspaceIconResourceKey { get; }

        public Func<IWorkspaceContext, UIElement> ViewFactory { get; }

        public ToolboxConfiguration ToolboxConfiguration { get; set; }

        public SessionPersistenceConfiguration SessionPersistenceConfiguration { get; set; }

        public Func<IWorkspaceContext, UIElement, ContextHelp> ShowContextHelp { get; set; }

        public Func<IQueryService, IEnumerable<MediaInfo>, bool> CanAddMediaCallback { get; set; }

        public Action<IMediaFactory, UIElement, IEnumerable<MediaInfo>> AddMediaCallback { get; set; }

        public Func<IQueryService, IEnumerable<MediaInfo>, int> OpenInOrderCallback { get; set; }

        public Func<IQueryService, IEnumerable<MediaInfo>, MemCost> MemCostCallback { get; set; }

        public Func<IWorkspaceContext, UIElement, WorkspaceCloseResult> CanCloseCallback { get; set; }

        public Action<IWorkspaceContext, UIElement> Activated { get; set; }

        public Action<IWorkspaceContext, UIElement> Deactivated { get; set; }

        public Action<IWorkspaceContext, UIElement> Closed { get; set; }

        public bool CanAddMedia(IQueryService queryService, IEnumerable<MediaInfo> media)
            => CanAddMediaCallback == null || CanAddMediaCallback(queryService, media);

        public void AddMedia(IMediaFactory mediaFactory, UIElement view, IEnumerable<MediaInfo> media)
            => AddMediaCallback?.Invoke(mediaFactory, view, media);

        /// <summary>
        /// Where the workspace stands among the workspaces that can open the media (lower first).
        /// </summary>
        public int GetOpenInOrder(IQueryService queryService, IEnumerable<MediaInfo> media)
            => OpenInOrderCallback?.Invoke(queryService, media) ?? int.MaxValue;

        public MemCost CalcMemCost(IQueryService queryService, IEnumerable<MediaInfo> media)
            => MemCostCallback?.Invoke(queryService, media) ?? new MemCost(0, 0);

        public WorkspaceCloseResult CanCloseWorkspace(IWorkspaceContext workspaceContext, UIElement view)
            => CanCloseCallback?.Invoke(workspaceContext, view) ?? WorkspaceCloseResult.Allowed;

        public void WorkspaceActivated(IWorkspaceContext workspaceContext, UIElement view) => Activated?.Invoke(workspaceContext, view);

        public void WorkspaceDeactivated(IWorkspaceContext workspaceContext, UIElement view) => Deactivated?.Invoke(workspaceContext, view);

        public void WorkspaceClosed(IWorkspaceContext workspaceContext, UIElement view) => Closed?.Invoke(workspaceContext, view);
    }

    /// <summary>
    /// The toolbox shown beside the workspace: its title and the view built for the workspace's view.
    /// </summary>
    public class ToolboxConfiguration
    {
        public ToolboxConfiguration(string title, Func<UIElement, UIElement> viewFactory)
        {
            Title = title;
            ViewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
        }

        public string Title { get; }

        public Func<UIElement, UIElement> ViewFactory { get; }
    }

    /// <summary>
    /// How the workspace is kept with the patient's session: whether it is saved, its saved bytes and how they are
    /// restored.
    /// </summary>
    public class SessionPersistenceConfiguration
    {
        public SessionPersistenceConfiguration(Func<IWorkspaceContext, UIElement, bool> shouldBeSaved, Func<IWorkspaceContext, UIElement, byte[]> saveWorkspace, Action<IWorkspaceContext, UIElement, byte[]> restoreWorkspace)
        {
            _shouldBeSaved = shouldBeSaved ?? throw new ArgumentNullException(nameof(shouldBeSaved));
            _saveWorkspace = saveWorkspace ?? throw new ArgumentNullException(nameof(saveWorkspace));
            _restoreWorkspace = restoreWorkspace ?? throw new ArgumentNullException(nameof(restoreWorkspace));
        }

        private readonly Func<IWorkspaceContext, UIElement, bool> _shouldBeSaved;
        private readonly Func<IWorkspaceContext, UIElement, byte[]> _saveWorkspace;
        private readonly Action<IWorkspaceContext, UIElement, byte[]> _restoreWorkspace;

        public bool ShouldBeSaved(IWorkspaceContext workspaceContext, UIElement view) => _shouldBeSaved(workspaceContext, view);

        public byte[] SaveWorkspace(IWorkspaceContext workspaceContext, UIElement view) => _saveWorkspace(workspaceContext, view);

        public void RestoreWorkspace(IWorkspaceContext workspaceContext, UIElement view, byte[] data) => _restoreWorkspace(workspaceContext, view, data);
    }

    /// <summary>
    /// Whether a workspace may close now, and if not the message telling the user why.
    /// </summary>
    public class WorkspaceCloseResult
    {
        public static readonly WorkspaceCloseResult Allowed = new WorkspaceCloseResult(true, null);

        private readonly string _localizedObjectionMessage;

        public WorkspaceCloseResult(bool isAllowedToClose, string localizedObjectionMessage)
        {
            IsAllowedToClose = isAllowedToClose;
            _localizedObjectionMessage = localizedObjectionMessage;
        }

        public bool IsAllowedToClose { get; }

        public string GetLocalizedObjectionMessage() => _localizedObjectionMessage ?? string.Empty;
    }

    /// <summary>
    /// The memory a workspace needs beyond its media: kept while open, and at the peak of loading.
    /// </summary>
    public class MemCost
    {
        public MemCost(long permanentCostInByte, long loadPeakCostInByte)
        {
            PermanentCostInByte = permanentCostInByte;
            LoadPeakCostInByte = loadPeakCostInByte;
        }

        public long PermanentCostInByte { get; }

        public long LoadPeakCostInByte { get; }
    }

    /// <summary>
    /// The help file shown for the workspace.
    /// </summary>
    public class ContextHelp
    {
        public ContextHelp(string helpFileName)
        {
            HelpFileName = helpFileName;
        }

        public string HelpFileName { get; }
    }
}
