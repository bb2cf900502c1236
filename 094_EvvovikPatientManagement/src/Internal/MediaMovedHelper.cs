/*
 * Removes moved media from the current media session. It first drops frames whose media root lies
 * in any moved tree from dynamic workspaces. It then closes each open workspace that still lists
 * media from a moved root's tree, working one root at a time. Both passes compare by Guid, using
 * the root and all its descendant models. If no workspace is left open, it creates an empty
 * workspace and shows it, as long as creating it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.PatientManagement.Internal
{
    public partial class MediaMovedHelper
    {
        private readonly IMediaSessionManager _sessionManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly ILogger _logger;
        

        /// <summary>
        /// This method will make sure that media, which has been moved and is currently displayed, is removed.
        /// </summary>
        public void OnMediaMoved(IEnumerable<IMediaBaseModelRoot> movedMedia)
        {
            // The session is read once, so every pass below works on the same session object.
            var currentSession = _sessionManager.CurrentMediaSession;
            // Frame removal runs first. The close pass then handles any workspace that still lists
            // moved media, such as a dynamic one whose frame removal was objected to.
            RemoveMediaFromDynamicWorkspaces(currentSession, movedMedia);
            foreach (var mediaGuid in movedMedia)
            {
                RemoveWholeWorkspaces(currentSession, mediaGuid);
            }

            // This runs after all removals because it only acts when no workspace remains open.
            GuardAtLeastOneWsOpen(_selectionStrategies, _showCurrentWorkspaceWorkflow, currentSession);
        }

        private static IEnumerable<Guid> GetAllTreeGuids(IMediaBaseModel mediaRoot)
        {
            // The list is built once, so the callers' repeated Contains checks do not walk the
            // model tree again.
            return mediaRoot.GetSelfAndAllChildrenModels()
                .Select(mediaBaseModel => mediaBaseModel.Guid)
                .ToList();
        }

        private static IEnumerable<IMediaWorkspaceModel> GetWorkspacesWithMovedMedia(IMediaSessionModel currentSession, IMediaBaseModel mediaRoot)
        {
            var allMediaGuids = GetAllTreeGuids(mediaRoot);
            // ToList takes a snapshot, so the caller can remove workspaces from the session while
            // iterating the result without enumerating the live collection.
            return currentSession.OpenMediaWorkspaces.Where(
                    workspaceModel => workspaceModel.Media.Any(mediaBaseModel => allMediaGuids.Contains(mediaBaseModel.Guid)))
                .ToList();
        }

        private static void GuardAtLeastOneWsOpen(IMediaWorkspaceSelectionStrategies selectionStrategies, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow, IMediaSessionModel currentSession)
        {
            IMediaWorkspaceModel selectedWorkspace;
            if (currentSession.OpenMediaWorkspaces.Any())
                return;

            // Asks the session to add an empty media list using the OpenThenCatalog strategy. If
            // that fails, nothing is selected or shown.
            if (!currentSession.TryAddMedia(
                    selectionStrategies.OpenThenCatalog, new List<IMediaSummaryContainer>(), out selectedWorkspace,
                    out _))
                return;

            // The new workspace becomes current before the workflow runs, so the workflow acts on
            // it.
            currentSession.CurrentMediaWorkspace = selectedWorkspace;
            showCurrentWorkspaceWorkflow.TryExecute();
        }




        private void RemoveMediaFromDynamicWorkspaces(IMediaSessionModel currentSession, IEnumerable<IMediaBaseModelRoot> mediaRoots)
        {
            var allMediaGuids = new List<Guid>();
            

            // Guids from all moved trees go into one list, so each dynamic workspace is scanned
            // only once.
            mediaRoots.ForEach(medium => allMediaGuids.AddRange(GetAllTreeGuids(medium)));
            
            
            foreach (var container in currentSession.OpenMediaWorkspaces.OfType<IDynamicMediaWorkspaceBase>())
            {
                var affectedMedia = new List<IMediaFrameModel>();
                // Frames are matched by their media root's Guid. A frame counts if its root is a
                // moved root or any descendant of one.
                affectedMedia.AddRange(container.MediaFrames.Where(frameModel => allMediaGuids.Contains(frameModel.MediaRoot.Guid)).ToList());
            

                // A dynamic workspace with no matching frame is logged and skipped, even one that
                // never showed moved media.
                if (!affectedMedia.Any())
                {
                    _logger.WarnFormat("Media that was contained in the media list of a workspace (type {0}) didn't have any frames in that workspace.", container.LogicalTypeName);
                    continue;
                }

                // Objections are built once, so the same list is both tested and, when removal is
                // refused, joined into the warning.
                var removalObjections = container.CanRemoveQuery(affectedMedia).ToList();

                if (removalObjections.IsUnobjected())
                {
                    container.Remove(affectedMedia);
                }
                else
                {
                    _logger.WarnFormat("Removal of frame which shows moved media failed. Reason: {0}. Trying to close entire workspace instead.", string.Join(",", removalObjections));
                }
            }
        }

        private void RemoveWholeWorkspaces(IMediaSessionModel currentSession, IMediaBaseModelRoot mediaGuid)
        {
            // Iterates a snapshot of the workspaces that list media from this root's tree, so
            // closing one does not disturb the loop.
            using (var workspaces = GetWorkspacesWithMovedMedia(currentSession, mediaGuid).GetEnumerator())
            {
                // if the media guid is not contained in any workspace we are done.
                while (workspaces.MoveNext())
                {
                    var workspace = workspaces.Current;
                    var removalObjections = workspace.CanCloseQuery().ToList();

                    // A workspace is removed from the session only when nothing objects. Otherwise
                    // it stays open and the comma-joined objections are logged as an error.
                    if (removalObjections.IsUnobjected())
                    {
                        currentSession.Remove(workspace);
                    }
                    else
                    {
                        _logger.ErrorFormat("Closing of Workspace {0} which contains moved media failed. Reason: {1}", workspace, string.Join(",", removalObjections));
                    }
                }
            }
        }
    }
}
