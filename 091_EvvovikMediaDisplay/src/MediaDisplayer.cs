/*
 * Groups incoming media by examination Guid, converts each group into summary containers and sends
 * it through the workflow manager as a display step, one group after another. The session is
 * fetched once per call, and a null session ends the call before anything is grouped. Each group
 * reuses the open workspace whose Guid equals its examination Guid if that workspace accepts the
 * summaries. Otherwise it uses a catalog workspace matching the proposed type name, or no strategy
 * at all. The DTO overload always proposes "Lightdesk" and also passes the frame models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.Extensions.Commands;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.MediaDisplay
{
    public class MediaDisplayer:IMediaDisplayer
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly IOwsEventAggregator _eventAggregator;

        public MediaDisplayer(IMediaSessionManager mediaSessionManager, IWorkflowManager workflowManager,IMediaWorkspaceManager mediaWorkspaceManager, IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, IOwsEventAggregator eventAggregator)
        {
            _mediaSessionManager = mediaSessionManager;
            _workflowManager = workflowManager;
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _baseToSummaryHelper = mediaBaseModelToSummaryHelper;
            _eventAggregator = eventAggregator;
        }
        /// <summary>
        /// Each tuple pairs a model with its examination Guid. The proposed type is consulted only
        /// when no open workspace can take a group, and null leaves the strategy null in that case.
        /// </summary>
        public void AddMediaToWorkspace(IList<Tuple<IMediaBaseModel, Guid>> models, string proposedWorkspaceType = null)
        {
            var session = _mediaSessionManager.GetOrCreateCurrentMediaSession();
            if (session == null)
            {
                return;
            }

            // For example, (A,g1), (B,g2), (C,g1) becomes g1 → [A, C] and g2 → [B]. An empty list
            // yields no keys, so nothing is displayed.
            var myDictionary = BuildDictionary(models);

            foreach (var examGuid in myDictionary.Keys)
            {
                // Models whose summary container is null are dropped, so this list can be empty
                // even when the group is not.
                var summariesForThisExamGuid = GetSummariesForThisExamGuid(myDictionary, examGuid);

                var exisitng = TryGetExisitingOrNewWorkspaceStrategy(session, examGuid, summariesForThisExamGuid);

                // When both lookups fail, the payload carries a null strategy.
                var strategy = exisitng != null ? exisitng : TryGetStrategyForProposedWorkspace(proposedWorkspaceType);

                var payload = new DisplayMediaPayload(summariesForThisExamGuid, strategy);

                // If the step cannot be performed, the group is skipped without notice and the
                // loop moves on to the next examination.
                if (_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload))
                 {
                 _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload);
                 // WaitFor is called before the loop continues, so groups are handled in sequence
                 // rather than being queued together.
                 payload.WaitFor();
                 }
            }
        }

        /// <summary>
        /// Each DTO supplies the examination Guid, a base model used for summaries and a frame
        /// model used for the frames context.
        /// </summary>
        public void AddMediaToWorkspace(IList<IConvertedDdToOwsDto> convertedDdToOwsDtos)
        {
            var session = _mediaSessionManager.GetOrCreateCurrentMediaSession();
            if (session == null)
            {
                return;
            }

            var myDictionary = BuildDictionary(convertedDdToOwsDtos);

            foreach (var examGuid in myDictionary.Keys)
            {
                var summariesForThisExamGuid = GetSummariesForThisExamGuid(myDictionary, examGuid);
                
                var exisitng = TryGetExisitingOrNewWorkspaceStrategy(session, examGuid, summariesForThisExamGuid);

                var strategy = exisitng != null ? exisitng : TryGetStrategyForProposedWorkspace("Lightdesk");

                // Each group receives only the frames of the current examination's items.
                var addFrameContext = new AddFramesContext(convertedDdToOwsDtos.Where(data => data.ExamGuid == examGuid).Select(data => data.MediaFrameModel).ToList(), (IMediaWorkspaceBase)null, true);

                // Unlike the other overload, this payload also receives the summary helper
                // alongside the frames context, which has a null workspace and a true flag.
                var payload = new DisplayFramePayload(_baseToSummaryHelper, addFrameContext, strategy);

                if (_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayFramePayload>(payload))
                {
                    _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayFramePayload>(payload);
                    payload.WaitFor();
                }
            }
        }

        /// <summary>
        /// The indexer needs examGuid to be a key, which holds because both callers iterate this
        /// dictionary's own keys.
        /// </summary>
        private List<IMediaSummaryContainer> GetSummariesForThisExamGuid(Dictionary<Guid, List<IMediaBaseModel>> myDictionary, Guid examGuid)
        {
            return myDictionary[examGuid].Select(mediaBaseModel => GetSummaryContainer(mediaBaseModel)).Where(mediaSummaryContainer => mediaSummaryContainer != null).ToList();
        }

        /// <summary>
        /// Groups by the tuple's Guid and keeps each group's models in input order.
        /// </summary>
        private static Dictionary<Guid, List<IMediaBaseModel>> BuildDictionary(IEnumerable<Tuple<IMediaBaseModel, Guid>> models)
        {
            return models.GroupBy(key => key.Item2, value => value.Item1)
                                .ToDictionary(key => key.Key, value => value.ToList());
        }
        
        private static Dictionary<Guid, List<IMediaBaseModel>> BuildDictionary(IEnumerable<IConvertedDdToOwsDto> convertedDdToOwsDtos)
        {
            return convertedDdToOwsDtos.GroupBy(data => data.ExamGuid, value => value.MediaBaseModel)
                                .ToDictionary(key => key.Key, value => value.ToList());
        }

     
        /// <summary>
        /// The session arrives as object and is cast, so a session that is not an
        /// IMediaSessionModel throws InvalidCastException here. A null return means the group needs
        /// another strategy, either because no open workspace has this Guid or because that
        /// workspace rejects these summaries.
        /// </summary>
        private static IMediaWorkspaceSelectionStrategy TryGetExisitingOrNewWorkspaceStrategy(object session, Guid examGuid, IEnumerable<IMediaSummaryContainer> summariesForThisExamID)
        {
            var existingWorkspace = ((IMediaSessionModel)session).OpenMediaWorkspaces.FirstOrDefault(mediaWorkspaceModel => mediaWorkspaceModel.Guid == examGuid);
            if (existingWorkspace == null)
            {
                return null;
            }

            // The check uses the already filtered summaries, so dropped models do not affect
            // whether the workspace accepts the group.
            if( !((IDataTargetBase<IMediaSummaryContainer>)existingWorkspace).CanAdd(summariesForThisExamID))
            {
                return null;
            }

            return ((IMediaWorkspaceBase)existingWorkspace).AsSelection();
        }

       /// <summary>
       /// Names are compared with string ==, an exact case-sensitive match, and the first matching
       /// catalog entry wins.
       /// </summary>
       private IMediaWorkspaceSelectionStrategy TryGetStrategyForProposedWorkspace(string proposedWorkspaceType)
       {
            if (proposedWorkspaceType == null)
            {
                return null;
            }

            var prototype = _mediaWorkspaceManager.MediaWorkspaceCatalog.FirstOrDefault((candidate) => candidate.LogicalTypeName == proposedWorkspaceType);
            if (prototype == null)
            {
                return null;
            }

            return prototype.AsSelection();
        }

        /// <summary>
        /// May return null for a model; the caller filters those out.
        /// </summary>
        private IMediaSummaryContainer GetSummaryContainer(IMediaBaseModel mediaBaseModel)
        {
            return _baseToSummaryHelper.GetMediaContainerForRepresentative(mediaBaseModel);
        }
    }
}
