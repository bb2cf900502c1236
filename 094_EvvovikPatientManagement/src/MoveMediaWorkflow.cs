/*
 * Decides whether a selected media item may be moved and, once the user confirms, shows the move
 * dialog. CanMoveMedia expands the selection to every related viewset root and all their children.
 * It refuses the move if any of those items holds a lock. Otherwise it requires exactly one open
 * workspace showing them, which must be a 3D examination or accept removal of the matching frames.
 * MoveMediaAsync asks for confirmation, then blocks user input while a move view is shown; the
 * view model's close callback ends that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.ViewModel;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;

namespace Evvovik.PatientManagement
{
    public class MoveMediaWorkflow : IMoveMediaWorkflow
    {
        private readonly IMediaSessionManager _sessionManager;
        private readonly IMediaManager _mediaManager;
        private readonly Func<MoveMediaViewModel> _moveMediaViewModelFactory;
        private readonly PatientManagementUiInteractionService _uiInteractionService;

        private IUserInputController _userInputController;
        private readonly ILocker _locker;

        public MoveMediaWorkflow(IUserInputController userInputController, IMediaSessionManager sessionManager, IMediaManager mediaManager, Func<MoveMediaViewModel> moveMediaViewModelFactory, PatientManagementUiInteractionService uiInteractionService, ILocker locker)
        {
            _userInputController = userInputController;
            _sessionManager = sessionManager;
            _mediaManager = mediaManager;
            _moveMediaViewModelFactory = moveMediaViewModelFactory;
            _uiInteractionService = uiInteractionService;
            _locker = locker;
        }
        
        public bool CanMoveMedia(IMediaBaseModel selectedMedia)
        {
            // Checks cover the whole related tree, not just the selected item, so locks and
            // workspaces of every item that would move are seen.
            var completeMediaList = _mediaManager
                .GetAllRelevantViewsetRoots(selectedMedia.RootNode)
                .SelectMany(mediaBaseModelRoot => mediaBaseModelRoot.GetSelfAndAllChildrenModels())
                .ToList();

            var lockGuids = completeMediaList.Select(x => x.Guid).ToList();

            // A held lock on any single item in the tree is enough to refuse the move.
            if (_locker.GetHeldLocks(lockGuids).Any())
            {
                return false;
            }

            // With no current session the list is empty, which reaches the false branch below.
            var openWorkspaces = _sessionManager.CurrentMediaSession?.OpenMediaWorkspaces.Where(workspaceModel => workspaceModel.Media.Intersect(completeMediaList).Any())
                                                .ToList() ?? new List<IMediaWorkspaceModel>();
            
            // No workspace, or the media spread over two or more workspaces, both give false.
            if (openWorkspaces.Count == 1)
            {
                var workspace = openWorkspaces.Single();
                // Workspaces of this type are accepted without asking whether their frames can be
                // removed.
                if (workspace.LogicalTypeName == "Examination3D")
                {
                    return true;
                }

                // Only frames whose root is one of the collected items go to the removal query.
                var mediaFrames =  workspace.MediaFrames.Where(frame => completeMediaList.Contains(frame.MediaRoot));

                return workspace.CanRemoveQuery(mediaFrames).IsUnobjected();
            }
            else
            {
                return false;
            }
        }
        
        public async Task MoveMediaAsync(IMediaBaseModel selectedMedia, CancellationToken cancellationToken = new CancellationToken())
        {
            var userAgreesToMoveMedia = await _uiInteractionService.RequestForMoveMediaConfirmationAsync(cancellationToken).ConfigureAwait(false);
            if (!userAgreesToMoveMedia)
            {
                return;
            }
            
            // Lock passes a disposable to BlockUserInputFunc; input stays blocked until that
            // disposable is disposed.
            _userInputController.Lock(BlockUserInputFunc, shell: false, keepShell: false);

            object BlockUserInputFunc(IDisposable disposable)
            {
                var viewModel = _moveMediaViewModelFactory();

                var moveMediaView = new View.MoveMediaView(viewModel);

                // The close callback disposes the input-block handle first, then the view model,
                // so input is released even though the view model goes away.
                viewModel.Initialize(() =>
                                     {
                                         disposable.Dispose();
                                         
                                         viewModel.Dispose();
                                     }, selectedMedia);

                // The view is handed back to Lock as the result of the blocking function.
                return moveMediaView;
            }
        }
    }
}
