using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// Performs the workflow steps the SLIDA tokens ask for (patient registration and selection, media selection
    /// and display) on the UI thread, each only when the workflow manager allows it.
    /// </summary>
    public class SlidaWorkflowService : ISlidaWorkflowService
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;

        public SlidaWorkflowService(IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext,
            IPatientRegistrationManager patientRegistrationManager, IMediaSessionManager mediaSessionManager,
            IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder)
        {
            _workflowManager = workflowManager;
            _uiDispatcherContext = uiDispatcherContext;
            _patientRegistrationManager = patientRegistrationManager;
            _mediaSessionManager = mediaSessionManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
        }

        public bool IsMediaAlreadyOpenedInAnyMediaWorkspace(Guid mediaId)
        {
            return _mediaSessionManager.CurrentMediaSession?.OpenMediaWorkspaces
                       .Any(workspace => workspace.Media.Any(medium => medium.Guid == mediaId)) == true;
        }

        public bool PerformWorkflowStepPatientRegistration(Guid patientId)
        {
            Perform<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(patientId));
            return _patientRegistrationManager.RegisteredPatient?.Guid == patientId;
        }

        public void PerformWorkflowStepPatientSelection(Guid patientId)
        {
            Perform<PatientSelectionWorkflowStep, Guid>(patientId);
        }

        /// <summary>
        /// Shows the media of the registered patient to choose from; the medium is not preselected.
        /// </summary>
        public void PerformWorkflowStepMediaSelection(Guid mediaId)
        {
            Perform<MediaSelectionWorkflowStep, Contracts.Workflow.Void>(new Contracts.Workflow.Void());
        }

        public void PerformWorkflowStepDisplayMedia(Guid mediaId)
        {
            PerformWorkflowStepDisplayMediaList(new List<Guid> { mediaId });
        }

        public void PerformWorkflowStepDisplayMediaList(List<Guid> mediaIds)
        {
            var media = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(mediaIds), true);
            Perform<DisplayMediaWorkflowStep, DisplayPayload>(new DisplayMediaPayload(media));
        }

        private void Perform<TStep, TPayload>(TPayload payload) where TStep : IWorkflowStep<TPayload>
        {
            Perform<TStep, TPayload>(_workflowManager, _uiDispatcherContext, payload);
        }

        internal static void Perform<TStep, TPayload>(IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext, TPayload payload)
            where TStep : IWorkflowStep<TPayload>
        {
            uiDispatcherContext.Invoke(() =>
            {
                if (workflowManager.CanPerformWorkflowStep<TStep, TPayload>(payload))
                {
                    workflowManager.PerformWorkflowStep<TStep, TPayload>(payload);
                }
            });
        }
    }
}
