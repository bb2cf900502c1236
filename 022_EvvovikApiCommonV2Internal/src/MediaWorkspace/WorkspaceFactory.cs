/*
 * Creates workspace instances from registered creation handles and links them to the current media
 * session and the workflow. CreateWorkspaceController asks the registrar for the prototype
 * matching the handle's configuration and builds a new instance from it. It binds the instance's
 * controller to show and close actions for that instance, then adds the instance to the session.
 * Showing makes the instance the session's current workspace; closing removes it from the session
 * and advances the workflow.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Common.V2.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
	internal class WorkspaceFactory : IWorkspaceFactory
	{
		private readonly WorkspaceRegistrar _workspaceRegistrar;
		private readonly IWorkflowManager _workflowManager;
        private readonly IMediaSessionManager _mediaSessionManager;

		public WorkspaceFactory(WorkspaceRegistrar workspaceRegistrar, IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager)
		{
			_workspaceRegistrar = workspaceRegistrar;
			_workflowManager = workflowManager;
            _mediaSessionManager = mediaSessionManager;
		}

		public IWorkspaceController CreateWorkspaceController(IWorkspaceCreationHandle workspaceCreationHandle)
		{
			// Handles from any other IWorkspaceCreationHandle implementation are rejected, because
			// only this type carries the configuration the registrar is keyed by.
			if(!(workspaceCreationHandle is WorkspaceCreationHandle p))
            {
				throw new Exception("Cannot show workspace because the handle wasn't registered at the system.");
			}

			// The instance must be a WrappingWorkspaceModel; any other type returned by the
			// prototype throws an InvalidCastException here.
			var workspaceModel = (WrappingWorkspaceModel)_workspaceRegistrar.GetPrototypeFor(p.WorkspaceTypeConfiguration).GetInstance();
            workspaceModel.WorkspaceController.ShowAction = () => DefaultShowAction(workspaceModel);
            workspaceModel.WorkspaceController.CloseAction = () => DefaultCloseAction(workspaceModel);

            // Add the instance to the mediaSession
            _mediaSessionManager.GetOrCreateCurrentMediaSession().Add(workspaceModel);

			return workspaceModel.WorkspaceController;
		}

        private void DefaultCloseAction(WrappingWorkspaceModel workspaceModel)
        {
            _mediaSessionManager.GetOrCreateCurrentMediaSession().Remove(workspaceModel);

            // The examination step is tried first, and patient selection only when examination
            // cannot run. If neither can run, the workflow is left as it is.
            if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
            }
            else if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            }
        }

        private void DefaultShowAction(WrappingWorkspaceModel workspaceModel)
		{
            // A closed instance cannot be shown again; a new one has to be created through
            // CreateWorkspaceController.
            if(workspaceModel.IsClosed)
            {
                throw new Exception("This workspace instance has already been closed and cannot be shown again.");
            }

			// The session's current workspace is set before the model's own Show runs.
			_mediaSessionManager.GetOrCreateCurrentMediaSession().CurrentMediaWorkspace = workspaceModel;

            workspaceModel.Show();
        }

		public void CreateAndShowWorkspace(IWorkspaceCreationHandle workspaceCreationHandle)
        {
			// Each call builds and registers a new instance before showing it.
			CreateWorkspaceController(workspaceCreationHandle).Show();
		}
	}
}
