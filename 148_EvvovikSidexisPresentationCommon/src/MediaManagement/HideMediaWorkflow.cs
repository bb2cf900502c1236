/*
 * Hides or unhides a media item after a yes/no confirmation, checking query objections first and
 * reporting rejections or lock failures as confirm-message events. HideMedia asks the media
 * manager to hide the item, gets back the guids of the affected media, and then OnHideMedia clears
 * frames showing those media from the current session's open workspaces. If frames cannot be
 * removed, it closes the whole workspace instead. UnHideMedia follows the same dialog, query and
 * manager-call order but does no workspace cleanup. With suppressUserMessage set, hiding skips the
 * dialog and throws instead of publishing messages.
 */
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement
{
    /// <summary>
    /// Workflow on a media that hides and unhides a media completely.
    /// </summary>
    public sealed partial class HideMediaWorkflow : IHideMediaWorkflow
    {
        /// <summary>
        /// Injected collaborators, assigned only in the constructor.
        /// </summary>
        private readonly IMediaSessionManager _sessionManager;
        private readonly IMediaManagerInternal _mediaManager;
        private readonly IDialogService _dialogService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly ILogger _logger;
        private readonly ILocker _locker;

        /// <summary>
        /// c-tor
        /// </summary>
        public HideMediaWorkflow(
            ILoggerService loggerService,
            IMediaSessionManager sessionManager,
            IMediaManagerInternal mediaManager,
            IDialogService dialogService,
            IOwsEventAggregator eventAggregator,
            IViewsetQueryService viewsetQueryService,
            ILocker locker)
        {
            _sessionManager = sessionManager;
            _mediaManager = mediaManager;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;
            _viewsetQueryService = viewsetQueryService;
            // The logger is resolved for the runtime type of this instance.
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
        }

        /// <summary>
        /// Query method for a possibly blocked unhide operation
        /// </summary>
        public IEnumerable<QueryObjection> CanUnHideMedia(IMediaBaseModel mediaBaseModel)
        {
            // Media that is deleted, or not currently hidden, gets a single rejection. For
            // example, IsDeleted false with IsHidden false is rejected, while IsDeleted false with
            // IsHidden true yields the empty sequence, meaning no objection.
            if (mediaBaseModel.IsDeleted || !mediaBaseModel.IsHidden)
            {
                return new[] { new QueryRejection(WidgetResources.MediaEraser_MediaNotHidden) };
            }

            return Enumerable.Empty<QueryObjection>();
        }

        /// <summary>
        /// Hides a media.
        /// </summary>
        public void HideMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false)
        {
            // let user decide
            if (!suppressUserMessage)
            {
                // The Yes and No options pass their two boolean flags in opposite order (true,
                // false versus false, true).
                var hideButton = new Option(BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"), true, false);
                var cancelButton = new Option(BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"), false, true);
                // The dialog result is compared by reference with the cancelButton instance. Any
                // other result continues with the hide.
                if (_dialogService.ShowOptionsDialog(new OptionsDialogData(BasicResources.HideMediaTitle, BasicResources.HideMediaDescription, new[] { hideButton, cancelButton }.ToList())) == cancelButton)
                {
                    return;
                }
            }

            // query
            var queryObjections = CanHideMedia(mediaBaseModel).ToList();

            // The hide goes ahead unless IsRejected reports the objection list as rejected.
            // Objections that do not count as rejections do not block it.
            if (!queryObjections.IsRejected())
            {
                try
                {
                    // The manager returns, through the out parameter, the guids of the media
                    // affected by the hide. Workspace cleanup runs only if this call did not
                    // throw.
                    _mediaManager.HideMedia(mediaBaseModel, out var mediaGuids);

                    OnHideMedia(mediaGuids);
                }
                catch (LockException)
                {
                    // In silent mode a lock failure is rethrown unchanged, so the caller sees it
                    // instead of a message.
                    if (suppressUserMessage)
                    {
                        throw;
                    }
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(WidgetResources.MediaDeleteDialog_CannotHideDueToFailedLock));
                }
            }
            else
            {
                if (suppressUserMessage)
                {
                    // The objection descriptions are joined by newlines, so descriptions "A" and
                    // "B" become "A", a newline, then "B".
                    throw new InvalidOperationException("Media cannot be hidden: " + queryObjections.Select(queryObjection => queryObjection.Description).Aggregate((current, next) => current + Environment.NewLine + next));
                }
                // All objection descriptions are published together in one confirm message.
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(queryObjections.Select(objection => objection.Description), null));
            }
        }

        /// <summary>
        /// UnHides a media.
        /// </summary>
        public void UnHideMedia(IMediaBaseModel mediaBaseModel)
        {
            // let user decide
            var unhideButton = new Option(BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"), true, false);
            var cancelButton = new Option(BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"), false, true);
            if (_dialogService.ShowOptionsDialog(new OptionsDialogData(WidgetResources.MediaRestoreDialog_UnHideMedia, WidgetResources.MediaRestoreDialog_QuestionUnHideMedia, new[] { unhideButton, cancelButton }.ToList())) == cancelButton)
            {
                return;
            }

            // query
            var queryObjections = CanUnHideMedia(mediaBaseModel).ToList();

            if (!queryObjections.IsRejected())
            {
                try
                {
                    // The returned guids are not used. Unhiding leaves open workspaces as they
                    // are.
                    _mediaManager.UnHideMedia(mediaBaseModel, out var mediaGuids);
                }
                catch (LockException)
                {
                    // A lock failure is reported through a confirm message that uses the restore
                    // dialog's question resource.
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(WidgetResources.MediaRestoreDialog_QuestionUnHideMedia));
                }
            }
            else
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(queryObjections.Select(objection => objection.Description), null));
            }
        }

        private void OnHideMedia(IEnumerable<Guid> mediaGuids)
        {
            // Reuses the input when it is already an array, so the sequence is not enumerated
            // repeatedly in the lookups below.
            var mediaGuidsArray = mediaGuids as Guid[] ?? mediaGuids.ToArray();
            var session = _sessionManager.CurrentMediaSession;

            // Selects workspaces holding any medium whose guid is among the affected ones. The
            // result is copied to a list, so the loop runs over a fixed set while workspaces may
            // be removed from the session.
            var affectedWorkspaces = session.OpenMediaWorkspaces.Where(workspace => workspace.Media.Any(medium => mediaGuidsArray.Contains(medium.Guid))).ToList();

            foreach (var workspace in affectedWorkspaces)
            {
                var affectedFrames = new List<IMediaFrameModel>();
                // A local copy of the loop variable, captured by the lambda below.
                var innerWorkspace = workspace;
                foreach (var mediaGuid in mediaGuidsArray)
                {
                    // Frames are matched on the guid of their MediaRoot, not on the frame's own
                    // media.
                    affectedFrames.AddRange(innerWorkspace.MediaFrames.Where(frame => frame.MediaRoot.Guid == mediaGuid).ToList());
                }

                // A workspace whose media list contains an affected guid but which has no matching
                // frame is logged and skipped.
                if (!affectedFrames.Any())
                {
                    _logger.Warn("Media that was contained in the media list of a workspace (type " + workspace.LogicalTypeName + ") didn't have any frames in that workspace.");
                    continue;
                }

                var removeErrors = workspace.CanRemoveQuery(affectedFrames).ToList();

                // Only the affected frames are removed, and only when CanRemoveQuery raises no
                // objection. Otherwise the code tries to close the whole workspace. If
                // CanCloseQuery also objects, an error is logged and the workspace stays open with
                // the hidden media's frames.
                if (removeErrors.IsUnobjected())
                {
                    workspace.Remove(affectedFrames);
                }
                else
                {
                    _logger.Warn("Removal of frame which shows hidden media failed. Reason: " + string.Join(",", removeErrors) + ". Trying to close entire workspace instead.");
                    var errorStrings = workspace.CanCloseQuery().ToList();
                    if (errorStrings.IsUnobjected())
                    {
                        session.Remove(workspace);
                    }
                    else
                    {
                        _logger.Error($"Closing of Workspace {workspace} which contains hidden media failed. Reason: {string.Join(",", errorStrings)}");
                    }
                }
            }
        }
    }
}
