using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Sidexis.Business.ConfirmMessage
{
    /// <summary>
    /// Shows each confirm message in a locked-UI view, keeping at most one presented copy per
    /// caption and text sequence.
    /// </summary>
    public class ConfirmMessageController : IConfirmMessageController
    {
        private readonly IUserInputController _userInputController;

        private readonly ILogger _logger;

        private readonly List<VelnoLin.Business.Model.Contracts.Events.ConfirmMessage> _presentedMessages;

        public ConfirmMessageController(IUserInputController userInputController, ILoggerService loggerService)
        {
            _userInputController = userInputController;
            _logger = loggerService.GetLogger(GetType());
            _presentedMessages = new List<VelnoLin.Business.Model.Contracts.Events.ConfirmMessage>();
        }

        public void Show(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message)
        {
            // Checked before silent mode, so a message needing an unlocked UI is logged as
            // suppressed even when silent.
            if (message.NeedsUnlockedUi && _userInputController.IsUiLocked())
            {
                message.Messages.ForEach(msg =>
                {
                    _logger.Warn("A message was supressed, because UI is already locked: '" + msg + "'");
                });
                return;
            }

            if (ApplicationMode.IsSilent)
                return;

            bool added = false;
            // Contains and Add under one lock, so two threads showing an equal message cannot both
            // add it.
            lock (_presentedMessages)
            {
                // Equality is by caption and ordered message lines, not by reference; a later
                // equal message is dropped while the first is still shown.
                if (!_presentedMessages.Contains(message, new ConfirmMessageEqualityComparer()))
                {
                    _presentedMessages.Add(message);
                    added = true;
                }
            }

            if (!added)
                return;

            try
            {
                _userInputController.Lock(lockHandle =>
                {
                    // Aggregate throws on an empty Messages sequence; the catch below then removes
                    // the entry before rethrowing.
                    var view = new ConfirmInfoMessageView(new ConfirmInfoMessageViewModel(
                        message.Messages.Aggregate((cur, next) => cur + Environment.NewLine + next),
                        () => OnConfirm(lockHandle, message),
                        message.Caption));
                    view.HorizontalAlignment = HorizontalAlignment.Stretch;
                    view.VerticalAlignment = VerticalAlignment.Stretch;
                    return view;
                }, false, false);
            }
            catch
            {
                // Without this removal a failed show would block every later equal message.
                lock (_presentedMessages)
                    _presentedMessages.Remove(message);
                throw;
            }
        }

        private void OnConfirm(IDisposable lockHandle, VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message)
        {
            // Removed before the lock is released, so an equal message arriving afterwards can be
            // shown again.
            lock (_presentedMessages)
                _presentedMessages.Remove(message);
            lockHandle.Dispose();
        }

        private class ConfirmMessageEqualityComparer : IEqualityComparer<VelnoLin.Business.Model.Contracts.Events.ConfirmMessage>
        {
            public bool Equals(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message1, VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message2)
            {
                if (ReferenceEquals(message1, message2))
                    return true;
                if (null == message1 || null == message2)
                    return false;
                return message1.Caption == message2.Caption && message1.Messages.SequenceEqual(message2.Messages);
            }

            public int GetHashCode(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message)
            {
                // Equal messages share a caption, so hashing only the caption keeps equal items in
                // one bucket.
                return message.Caption.GetHashCode();
            }
        }
    }
}
