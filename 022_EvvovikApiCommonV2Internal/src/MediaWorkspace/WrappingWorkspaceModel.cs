using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V2.Internal.Media;
using MediaWorkspaceTypeConfiguration = Evvovik.Api.Common.V2.MediaWorkspace.WorkspaceTypeConfiguration;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    /// <summary>
    /// A workspace of an add-on's registered workspace type. It holds no frames of its own: media
    /// added to it are handed to the add-on's AddMedia as API containers, and its view is the one
    /// the add-on's ViewFactory builds for the workspace's controller. A closed instance stays closed.
    /// </summary>
    internal class WrappingWorkspaceModel : MediaWorkspaceBase
    {
        private readonly MediaWorkspaceTypeConfiguration _configuration;
        private readonly ILayoutManager _layoutManager;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly MediaContainerFactory _mediaContainerFactory;

        private UIElement _workspaceView;
        private LayoutableView _layoutableView;
        private bool _isClosed;

        public WrappingWorkspaceModel(MediaWorkspaceBaseDIArgs args,
                                      ILayoutManager layoutManager,
                                      IUIDispatcherContext dispatcherContext,
                                      MediaContainerFactory mediaContainerFactory,
                                      MediaWorkspaceTypeConfiguration configuration)
            : base(args, configuration?.LogicalTypeName, "Evvovik.Api.Common.V2.Internal", configuration?.Title)
        {
            // The base constructor reads configuration through ?., so a null configuration gets
            // here and throws ArgumentNullException.
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _layoutManager = layoutManager;
            _dispatcherContext = dispatcherContext;
            _mediaContainerFactory = mediaContainerFactory;
            WorkspaceController = new WorkspaceController();
        }

        /// <summary>The controller handed to the add-on; WorkspaceFactory sets its actions.</summary>
        public WorkspaceController WorkspaceController { get; }

        public bool IsClosed => _isClosed;

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            // The containers are converted to API containers on every call, and the list is built
            // in full before the add-on sees it.
            return _configuration.CanAddMedia(media.Select(container => _mediaContainerFactory.ToApi(container)).ToList());
        }

        public override bool CanAdd(AddFramesContext addFramesContext)
        {
            return _configuration.CanAddMedia(addFramesContext.Frames.Select(frame => _mediaContainerFactory.ToApi(frame.MediaRoot)).ToList());
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            _configuration.AddMedia(media.Select(container => _mediaContainerFactory.ToApi(container)).ToList());
            // No frames come back: the add-on takes the media, and this workspace keeps none.
            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            _configuration.AddMedia(addFramesContext.Frames.Select(frame => _mediaContainerFactory.ToApi(frame.MediaRoot)).ToList());
            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // This workspace holds no memory for added media, so no cost is reported.
            return new MemCostToken[] { };
        }

        /// <summary>
        /// Builds the add-on's view on first show (on the UI thread) and puts it into the layout.
        /// </summary>
        public override void Show()
        {
            if (_isClosed)
            {
                throw new InvalidOperationException("This workspace instance has already been closed and cannot be shown again.");
            }

            // The view is built only once; later Show calls reuse it and only register it with the
            // layout again.
            if (_layoutableView == null)
            {
                UIElement view = null;
                // ViewFactory runs through the dispatcher; view is set inside the delegate and
                // read once Invoke has returned.
                _dispatcherContext.Invoke(() => view = _configuration.ViewFactory(WorkspaceController));
                _workspaceView = view;
                _layoutableView = new LayoutableView(view, ContextCategory.Workspace);
            }

            _layoutManager.TryRegisterView(_layoutableView);
            base.Show();
        }

        public override UIElement TryGetWorkspaceView()
        {
            return _workspaceView;
        }

        public override void OnClosing()
        {
            // Set before the base call, so IsClosed is already true and Show refuses while the
            // rest of closing runs.
            _isClosed = true;
            base.OnClosing();
            if (_layoutableView != null)
            {
                // Only a shown workspace has a view in the layout; one never shown has nothing to
                // remove.
                _layoutManager.TryUnregisterView(_layoutableView);
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // The add-on's callback is optional and runs after the base close.
            _configuration.OnClosed?.Invoke();
        }
    }
}
