/*
 * Adapts the shared media-catalog behaviour to a gallery that hands media to whatever view the
 * current layout workspace shows. Displaying media first asks that view, as an IDataTarget,
 * whether it accepts the items, and only then clears the focus flag and passes them to the base
 * class's DoDisplayMedia. When a view activates, the active workflow step decides whether the
 * summary set is cleared (media selection) or refreshed (examination), which is the reverse of
 * MediaManagementModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Presentation.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;

namespace Evvovik.Business.MediaManagement
{
    public class MediaGalleryModel : MediaCatalogModelBase, IMediaGalleryModel
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;

        public MediaGalleryModel
        (
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaSummaryGateway mediaSummaryGateway,
            IOwsEventAggregator eventAggregator,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            IMediaSessionManager mediaSessionManager,
            INotificationReceiver notificationReceiver,
            IWorkflowManager workflowManager,
            ILayoutManager layoutManager,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            ILoggerService loggerService,
            TimeoutRunnerFactory timeoutRunnerFactory
        ) : base
        (
            patientManager,
            mediaManager,
            mediaSummaryGateway,
            eventAggregator,
            mediaSessionManager,
            selectionStrategies,
            notificationReceiver,
            openPatientAndShowMediaWorkflow,
            loggerService,
            timeoutRunnerFactory
        )
        {
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
        }

        /// <summary>
        /// Reset to false on each accepted DisplayMedia call; other code can set it freely, and a
        /// rejected display leaves it unchanged.
        /// </summary>
        public bool IsFocusWithin { get; set; }

        public override void DisplayMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            // Reuses the sequence when it is already a list, so CanAdd and DoDisplayMedia see the
            // same items without enumerating the input twice.
            var mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            var workspace = _layoutManager.CurrentWorkspace;
            // A direct cast, so it throws if the workspace view is not an IDataTarget of media
            // summaries; CanDisplayMedia tests the same type without throwing.
            var dataTarget = (IDataTarget<IMediaSummaryContainer>)workspace.View;
            if (!dataTarget.CanAdd(mediaList))
            {
                return;
            }

            IsFocusWithin = false;
            // Passes no workspace selection, unlike
            // MediaManagementModel.OpenSelectedMediaInWorkspace, which supplies the target
            // workspace.
            DoDisplayMedia(mediaList, null);
        }

        public override bool CanDisplayMedia()
        {
            var currentWorkspace = _layoutManager.CurrentWorkspace;
            // The null-conditional makes this false when there is no current workspace.
            return currentWorkspace?.View is IDataTarget<IMediaSummaryContainer>;
        }

        protected override void OnViewActivated(LayoutableView obj)
        {
            base.OnViewActivated(obj);

            // Leaving the examination flow for media selection empties this gallery's summary set.
            if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep)
            {
                ClearMediaSummarySet();
            }

            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                TryUpdateItems();
            }
        }
    }
}
