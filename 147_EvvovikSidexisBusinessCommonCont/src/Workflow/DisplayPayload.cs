using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using System;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Threading;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Base <see langword="class" /> for data container types used for display purposes.
    /// </summary>
    public abstract class DisplayPayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayPayload"/> class.
        /// </summary>
        /// <param name="workspaceSelectionStrategy"></param>
        protected DisplayPayload(IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null)
        {
            // Null is allowed, and it means the step has no workspace selection strategy.
            WorkspaceSelectionStrategy = workspaceSelectionStrategy;
        }

        /// <summary>
        /// Gets the <see cref="IMediaWorkspaceSelectionStrategy"/> used at the end of this workflow step to select the best media for display.
        /// </summary>
        public IMediaWorkspaceSelectionStrategy WorkspaceSelectionStrategy
        {
            // Set only in the constructor, so the strategy is fixed for the payload's lifetime.
            get;
            private set;
        }

        /// <summary>
        /// The list of media to display.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public IReadOnlyList<IMediaSummaryContainer> MediaToDisplay => GetMediaToDisplay();

        /// <summary>
        /// Base method to retrieve the wrapped media.
        /// </summary>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        protected abstract IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay();
        
        /// <summary>
        /// Holder field to wait for the presentation on the UI thread.
        /// </summary>
        [NotNull]
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);

        /// <summary>
        /// Waits for the presentation on the UI thread. Use and call this method only in combination with ICaptureModuleViewModel.GetViewsOfWorkflow. An all other cases
        /// the application might hang! Note that this method cannot be called from the UI thread and will throw an exception if it's called from there.
        /// </summary>
        /// <exception cref="Exception">Thrown if method is called from UI thread.</exception>
        public void WaitFor()
        {
            EnsureThreadIsNotUiThread();
            // Blocks until Signal is called, with no timeout. If the UI never signals, this thread
            // waits forever.
            _waitEvent.WaitOne();
        }

        /// <summary>
        /// Signalizes that the UI has finished processing.
        /// </summary>
        public void Signal()
        {
            // The event is manual-reset and is never reset, so once Set, every current and later
            // WaitFor returns at once. A payload can therefore be awaited only a single time.
            _waitEvent.Set();
        }

        /// <summary>
        /// Validates that we are not on the UI thread and throws an exception if we are.
        /// </summary>
        /// <exception cref="Exception">Thrown if method is called from UI thread.</exception>
        private static void EnsureThreadIsNotUiThread()
        {
            UIDispatcherContext context = new UIDispatcherContext();
            // No dispatch required means the caller already is the UI thread. Blocking it there
            // would deadlock, because the UI could never call Signal.
            if (!context.IsDispatchRequired)
            {
                throw new Exception("Waiting for the display media operation to be finished is only possible from non-UI threads.");
            }
        }
    }
}
