using VelnoLin.Business.MediaManagement.Contracts.Filters;
namespace Evvovik.Api.Common.V2.Internal.RemoteControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Evvovik.Api.Common.V2.RemoteControl;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

    using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.Model.Contracts.Workflow;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using VelnoLin.Tools.Types;

    /// <summary>PACS API internal IRemoteController implementation</summary>
    internal class RemoteController : IRemoteController
    {
        /// <summary>
        /// The DispatcherContext
        /// </summary>
        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// The MediaSessionManager
        /// </summary>
        private readonly IMediaSessionManager _mediaSessionManager;

        /// <summary>
        /// The FilterLocator
        /// </summary>
        private readonly IFilterLocator _filterLocator;

        /// <summary>
        /// The layoutable frame adapters
        /// </summary>
        private readonly IEnumerable<ILayoutableFrameAdapter> _layoutableFrameAdapters;

        /// <summary>
        /// Logger for logging
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The MainWorkflowModel
        /// </summary>
        private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;

        /// <summary>Initializes a new instance of the <see cref="RemoteController"/> class.</summary>
        /// <param name="dispatcherContext">The dispatcher context.</param>
        /// <param name="mediaSessionManager">The media session manager</param>
        /// <param name="filterLocator">The filter locator.</param>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="mainWorkflowPhaseModel">The workflow model.</param>
        /// <param name="layoutableFrameAdapters">All layoutable frame adapters</param>
        public RemoteController(
            IUIDispatcherContext dispatcherContext,
            IMediaSessionManager mediaSessionManager,
            IFilterLocator filterLocator,
            ILoggerService loggerService,
            IMainWorkflowPhaseModel mainWorkflowPhaseModel,
            IEnumerable<ILayoutableFrameAdapter> layoutableFrameAdapters)
        {
            this._mainWorkflowPhaseModel = mainWorkflowPhaseModel;
            this._dispatcherContext = dispatcherContext;
            this._mediaSessionManager = mediaSessionManager;
            _filterLocator = filterLocator;
            this._layoutableFrameAdapters = layoutableFrameAdapters;
            this._logger = loggerService.GetLogger(this.GetType());
        }

        /// <summary>
        /// Toggles the maximized mode of the current frame.
        /// </summary>
        public void ToggleMaximizeCurrentFrame()
        {
            // All workspace work is posted to the UI dispatcher, so this call returns before the
            // action runs and errors never reach the caller.
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    // Workspaces that cannot host a maximized frame ignore the request.
                    var maxFrameHost = currentMediaWorkspace as IMaximizableFrameHost;
                    if (maxFrameHost == null)
                    {
                        return;
                    }

                    // Toggles: with nothing maximized the current frame is maximized, otherwise
                    // the maximized frame is restored.
                    if (maxFrameHost.MaximizedFrame == null)
                    {
                        maxFrameHost.MaximizeFrame(currentMediaWorkspace.CurrentMediaFrame);
                    }
                    else
                    {
                        maxFrameHost.DemaximizeFrame();
                    }
                });
        }

        /// <summary>
        /// Cycles the displayed frame.
        /// </summary>
        public void CycleFrame()
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    // Copied to a list so the index lookup and access by index work on a fixed
                    // sequence.
                    var frames = currentMediaWorkspace.MediaFrames.ToList();
                    if (!frames.Any())
                    {
                        return;
                    }

                    // If the current frame is null or not in the list, IndexOf gives -1, so
                    // cycling starts at the first frame.
                    int nextFrameIndex = frames.IndexOf(currentMediaWorkspace.CurrentMediaFrame) + 1;
                    // Wraps around: with 3 frames and the current one at index 2, the next index 3
                    // becomes 0.
                    if (nextFrameIndex >= frames.Count)
                    {
                        nextFrameIndex = 0;
                    }

                    IMediaFrameModel nextFrame = frames[nextFrameIndex];
                    currentMediaWorkspace.CurrentMediaFrame = nextFrame;
                });
        }

        /// <summary>
        /// Closes the current media frame.
        /// </summary>
        public void CloseCurrentFrame()
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame != null)
                    {
                        currentMediaWorkspace.Remove(new[] { currentMediaWorkspace.CurrentMediaFrame });
                    }
                });
        }

        /// <summary>
        /// Closes all media frames.
        /// </summary>
        public void CloseAllFrames()
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    // Copied to a list first so the collection being removed from is not
                    // enumerated during removal.
                    currentMediaWorkspace.Remove(currentMediaWorkspace.MediaFrames.ToList());
                });
        }

        /// <summary>
        /// Arranges all media frames in a media session side by side.
        /// </summary>
        public void ArrangeFramesSideBySide()
        {
            this.ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesSideBySide(workspace));
        }

        /// <summary>
        /// Arranges all media frames in a media session according to tooth state
        /// </summary>
        public void ArrangeFramesByToothState()
        {
            this.ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesByToothState(workspace));
        }

        /// <summary>
        /// Arranges all media frames in a media session overlapped.
        /// </summary>
        public void ArrangeFramesOverlapped()
        {
            this.ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesOverlapped(workspace));
        }

        /// <summary>
        /// Let all adapters try to layout the frame according to the method
        /// </summary>
        /// <param name="arrangeMethod">The arrangement method</param>
        private void ArrangeFrames(Action<IMediaWorkspaceBase, ILayoutableFrameAdapter> arrangeMethod)
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    // Only the first adapter that accepts this workspace arranges it; if none
                    // does, nothing happens.
                    this._layoutableFrameAdapters.FirstOrDefault(
                        layoutableFrameAdapter => layoutableFrameAdapter.IsLayoutableFrameHost(currentMediaWorkspace))
                        .InvokeOnInstanceIfNotNull(
                            layoutableFrameAdapter =>
                            arrangeMethod(currentMediaWorkspace, layoutableFrameAdapter));
                });
        }

        /// <summary>
        /// Zooms in.
        /// </summary>
        public void ZoomIn()
        {
            this.DoZoom(1);
        }

        /// <summary>
        /// Zooms out.
        /// </summary>
        public void ZoomOut()
        {
            this.DoZoom(-1);
        }

        /// <summary>
        /// Performs the zoom.
        /// </summary>
        /// <param name="deltaZoom">The delta in a linear order.</param>
        private void DoZoom(double deltaZoom)
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame == null)
                    {
                        return;
                    }

                    var zoomableFrameHost = currentMediaWorkspace as IZoomableFrameHost;
                    if (zoomableFrameHost == null)
                    {
                        return;
                    }

                    // Stays 0 when the delta is 0, which then requests a zoom of 0.
                    double resultZoom = 0.0;
                    // Each step is doubled, so ZoomIn and ZoomOut use exponents of +2 and -2.
                    deltaZoom = 2.0 * deltaZoom;

                    IMediaFrameModel frame = currentMediaWorkspace.CurrentMediaFrame;
                    if (deltaZoom < 0)
                    {
                        // With delta -2 the factor is 0.975^-2, about 1.052, so a zoom of 1.0
                        // gives about -0.052; the value passed on is a change, not an absolute
                        // zoom.
                        resultZoom = frame.Zoom - (frame.Zoom * Math.Pow(0.975, deltaZoom));
                    }
                    else if (deltaZoom > 0)
                    {
                        // With delta 2 the factor is (1/0.975)^-2 = 0.975^2, about 0.951, so a
                        // zoom of 1.0 gives about +0.049.
                        resultZoom = frame.Zoom - (frame.Zoom * Math.Pow(1.0 / 0.975, -deltaZoom));
                    }

                    zoomableFrameHost.ZoomCurrentMediaFrame(resultZoom);
                });
        }

        /// <summary>
        /// Rotates the current frame left.
        /// </summary>
        public void RotateLeft()
        {
            this.DoRotate(-90);
        }

        /// <summary>
        /// Rotates the current frame right.
        /// </summary>
        public void RotateRight()
        {
            this.DoRotate(90);
        }

        /// <summary>
        /// Rotates the current frame by 180deg.
        /// </summary>
        public void RotateHalfCircle()
        {
            this.DoRotate(180);
        }

        /// <summary>
        /// Performs the rotation.
        /// </summary>
        /// <param name="angle">The absolute angle by which to rotate.</param>
        private void DoRotate(int angle)
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame == null)
                    {
                        return;
                    }

                    var rotatable = currentMediaWorkspace.CurrentMediaFrame as VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameRasterImageModel;
                    if (rotatable == null)
                    {
                        return;
                    }

                    // The frame decides which angles it accepts; unsupported angles are ignored
                    // silently.
                    if (!rotatable.CanRotateByAngle(angle))
                    {
                        return;
                    }

                    rotatable.RotateByAngle(angle);
                });
        }

        /// <summary>
        /// Adds a contrast optimization filter.
        /// </summary>
        public void AddContrastOptimizationFilter()
        {
            // The four public filter methods differ only in the handle passed; the locator
            // resolves it to a view filter instance.
            this.DoAddFilter(new ClaHeFilterParameters());
        }

        /// <summary>
        /// Adds a relief filter.
        /// </summary>
        public void AddReliefFilter()
        {
            this.DoAddFilter(new FilterHandle("ReliefFilter"));
        }

        /// <summary>
        /// Adds a blur filter.
        /// </summary>
        public void AddBlurFilter()
        {
            this.DoAddFilter(new FilterHandle("LowPassFilter"));
        }

        /// <summary>
        /// Adds a sharpen filter.
        /// </summary>
        public void AddSharpenFilter()
        {
            this.DoAddFilter(new UnsharpFilterParameters());
        }

        /// <summary>
        /// Performs the add filter.
        /// </summary>
        /// <param name="filterHandle">The filter handle.</param>
        private void DoAddFilter(IFilterHandle filterHandle)
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame == null)
                    {
                        return;
                    }

                    IOwsViewFilter filter = this._filterLocator.TryGetViewFilterInstance(filterHandle);

                    // An unknown handle gives no filter, and the request is ignored.
                    if (filter == null)
                    {
                        return;
                    }

                    // The frame can reject the filter, for example by its own rules, so adding is
                    // checked first.
                    if (!currentMediaWorkspace.CurrentMediaFrame.CanAdd(new[] { filter }))
                    {
                        return;
                    }

                    currentMediaWorkspace.CurrentMediaFrame.Add(new[] { filter });
                });
        }

        /// <summary>
        /// Removes the last filter.
        /// </summary>
        public void RemoveLastFilter()
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame == null)
                    {
                        return;
                    }

                    // Guards Last(), which would throw on an empty filter chain.
                    if (!currentMediaWorkspace.CurrentMediaFrame.Filters.Any())
                    {
                        return;
                    }

                    currentMediaWorkspace.CurrentMediaFrame.Remove(
                        new[] { currentMediaWorkspace.CurrentMediaFrame.Filters.Last().Filter });
                });
        }

        /// <summary>
        /// Removes all filters of the current frame.
        /// </summary>
        public void ResetFilter()
        {
            this.ExecuteInDispatcherContext(
                () =>
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (!this.TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        return;
                    }

                    if (currentMediaWorkspace.CurrentMediaFrame == null)
                    {
                        return;
                    }

                    // Skips the reset when the chain already matches the default, so nothing is
                    // changed needlessly.
                    if (!currentMediaWorkspace.CurrentMediaFrame.FilterChainDiffersFromDefault)
                    {
                        return;
                    }

                    currentMediaWorkspace.CurrentMediaFrame.SetFilterChainToDefault();
                });
        }

        /// <summary>
        /// Gets the active media workspace
        /// </summary>
        /// <param name="currentMediaWorkspace">Current media workspace or null if there is none</param>
        /// <returns>True if there is an active workspace</returns>
        private bool TryGetCurrentWorkspace(out IMediaWorkspaceModel currentMediaWorkspace)
        {
            currentMediaWorkspace = null;

            // A workspace is only available while the active main workflow phase is NoPhase; any
            // other phase, or none set, blocks every remote action.
            if (this._mainWorkflowPhaseModel.ActiveMainWorkflowPhase == null
                || this._mainWorkflowPhaseModel.ActiveMainWorkflowPhase != MainWorkflowPhases.NoPhase)
            {
                return false;
            }

            if (this._mediaSessionManager.CurrentMediaSession == null)
            {
                return false;
            }

            // May still be null if the session has no current workspace, in which case false is
            // returned.
            currentMediaWorkspace = this._mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace;

            return currentMediaWorkspace != null;
        }

        /// <summary>
        /// Execute an action in the dispatcher context
        /// </summary>
        /// <param name="action">The action to execute</param>
        private void ExecuteInDispatcherContext(Action action)
        {
            this._dispatcherContext.BeginInvoke(
                () =>
                    {
                        // Locks on this instance without waiting; if another action holds the
                        // lock, this one is dropped, not queued.
                        if (!Monitor.TryEnter(this))
                        {
                            return;
                        }

                        try
                        {
                            action();
                        }
                        catch (OwsNotSupportedException ex)
                        {
                            this._logger.Error("Could not invoke RemoteController Action", ex);
                        }
                        catch (Exception exception)
                        {
                            this._logger.Error("Could not invoke RemoteController Action", exception);
                            // Any other exception is logged and rethrown on the dispatcher thread.
                            throw;
                        }
                        finally
                        {
                            // Releases the lock even when the action throws, so later actions are
                            // not all dropped.
                            Monitor.Exit(this);
                        }
                    });
        }
    }
}
