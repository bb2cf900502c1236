/*
 * Shows media summary containers in the layout's current workspace view. DisplayMedia turns the
 * input into a list once and asks that view whether it accepts the list. Only if it does, the
 * focus flag is cleared and the base DoDisplayMedia takes over. CanDisplayMedia reports whether
 * the current view is a data target for summary containers at all.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Types;
using System;

namespace Evvovik.Business.MediaManagement
{
    public class MediaGalleryModel : MediaCatalogModelBase
    {
        private readonly ILayoutManager _layoutManager;

        private bool _isFocusWithin;

        public MediaGalleryModel(IPatientRegistrationManager patientRegistrationManager, IPatientManager patientManager, IMediaManager mediaManager, IMediaSummaryGateway mediaSummaryGateway, IOwsEventAggregator eventAggregator, IMediaWorkspaceSelectionStrategies selectionStrategies, IWorkflowManager workflowManager, ILayoutManager layoutManager, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow, ILoggerService loggerService, Func<IProgressSequence> getLoadMediaProgressSequence)
        : base(patientRegistrationManager, patientManager, mediaManager, mediaSummaryGateway, eventAggregator, selectionStrategies, openPatientAndShowMediaWorkflow, loggerService, getLoadMediaProgressSequence, workflowManager)
        {
            _layoutManager = layoutManager;
        }

        /// <summary>
        /// Plain stored flag; setting it raises no property-change notification.
        /// </summary>
        public bool IsFocusWithin
        {
            get
            {
                return _isFocusWithin;
            }

            set
            {
                _isFocusWithin = value;
            }
        }

        public override void DisplayMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            // A list input is reused as is; any other sequence is materialized once, so CanAdd and
            // DoDisplayMedia see the same items without enumerating twice.
            IList<IMediaSummaryContainer> mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();
            // The hard cast throws if the view is not a data target, which CanDisplayMedia tests
            // for; when the view refuses the list, nothing changes, the focus flag included.
            if (!((IDataTarget<IMediaSummaryContainer>)_layoutManager.CurrentWorkspace.View).CanAdd(mediaList))
            {
                return;
            }

            // The focus flag is reset only on this path, where the media is actually displayed.
            IsFocusWithin = false;
            DoDisplayMedia(mediaList, null);
        }

        public override bool CanDisplayMedia()
        {
            LayoutableView currentWorkspace = _layoutManager.CurrentWorkspace;
            // A missing workspace gives a null view, and "is" yields false for null, so this
            // returns false instead of throwing.
            object view = currentWorkspace != null ? currentWorkspace.View : null;
            return view is IDataTarget<IMediaSummaryContainer>;
        }
    }
}
