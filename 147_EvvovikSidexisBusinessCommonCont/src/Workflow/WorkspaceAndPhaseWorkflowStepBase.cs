using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Base of workflow steps that stand for a phase shown by a workspace of the current media
    /// session: performing the step makes that workspace the current one and shows it.
    /// Derived steps decide which workspace belongs to them.
    /// </summary>
    public abstract class WorkspaceAndPhaseWorkflowStepBase : IWorkflowStep<Void>
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        protected WorkspaceAndPhaseWorkflowStepBase(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager ?? throw new ArgumentNullException(nameof(mediaSessionManager));
        }

        /// <inheritdoc />
        public event Action<object, EventArgs> CanPerformChanged;

        /// <summary>
        /// By default the step can be performed while the current session holds a workspace of it.
        /// </summary>
        public virtual bool CanPerform()
        {
            return TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession) != null;
        }

        public virtual bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// Makes the step's workspace the current workspace of the session and shows it; does nothing
        /// when the session has no workspace of this step.
        /// </summary>
        public virtual void Perform()
        {
            var currentSession = _mediaSessionManager.CurrentMediaSession;
            var workspace = TryGetWorkspaceToShow(currentSession);
            if (workspace == null)
            {
                return;
            }

            if (!ReferenceEquals(currentSession.CurrentMediaWorkspace, workspace))
            {
                currentSession.CurrentMediaWorkspace = workspace;
            }

            workspace.Show();
        }

        public virtual void OnTerminated()
        {
        }

        /// <summary>
        /// The step takes no payload; performing it with <see cref="Void"/> is performing it.
        /// </summary>
        bool IWorkflowStep<Void>.CanPerform(Void input)
        {
            return CanPerform();
        }

        void IWorkflowStep<Void>.Perform(Void input)
        {
            Perform();
        }

        /// <summary>
        /// True when performing this step would show <paramref name="workspace"/>.
        /// </summary>
        public bool IsWorkspaceShownByStep(IMediaWorkspaceModel workspace)
        {
            if (workspace == null)
            {
                return false;
            }

            var workspaceToShow = TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession);
            return workspaceToShow != null && ReferenceEquals(workspaceToShow, workspace);
        }

        /// <summary>
        /// Returns the workspace of <paramref name="currentSession"/> that this step shows, or
        /// <c>null</c> when there is none (also for a <c>null</c> session).
        /// </summary>
        protected abstract IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession);

        protected void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
