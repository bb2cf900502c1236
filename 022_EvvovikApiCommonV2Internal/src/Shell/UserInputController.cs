/*
 * Implements the API's user input controller on shell services, fetched from factories on every
 * call: input locks, messages, option dialogs and modal dialogs. When a lock view's type is listed
 * in SupportedTools.BackwardToolMapper, the lock handle is also stored by widget id, and
 * TryPopDisposableForWidgetById can later take it out. The dictionary is guarded by a lock object
 * that outside callers can hold through EnterDisposableLock and ExitDisposableLock.
 * TryPopDisposableForWidgetById does not take that lock itself, so holding it around the pop keeps
 * it from overlapping a store made in Lock.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evvovik.Api.Common.V2.Shell;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using System.Threading;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class UserInputController : Evvovik.Api.Common.V2.Shell.IUserInputController
    {
        /// <summary>
        /// Each factory is invoked per operation, so every call uses whatever instance the factory
        /// returns at that moment.
        /// </summary>
        private readonly Func<Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage.IConfirmMessageController> _owsConfirmMessageControllerFactory;
        private readonly Func<VelnoLin.Shell.Contracts.Dialog.IDialogService> _owsDialogServiceFactory;
        private readonly Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> _owsUserInputControllerFactory;

        /// <summary>
        /// Guards _disposablesByWidgetId inside Lock, and can also be held from outside through
        /// EnterDisposableLock.
        /// </summary>
        private readonly object _externalDisposableLock = new object();
        private readonly Dictionary<string, IDisposable> _disposablesByWidgetId = new Dictionary<string, IDisposable>();

        public UserInputController(
            Func<Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage.IConfirmMessageController> owsConfirmMessageControllerFactory,
            Func<VelnoLin.Shell.Contracts.Dialog.IDialogService> owsDialogServiceFactory,
            Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> owsUserInputControllerFactory)
        {
            _owsConfirmMessageControllerFactory = owsConfirmMessageControllerFactory;
            _owsDialogServiceFactory = owsDialogServiceFactory;
            _owsUserInputControllerFactory = owsUserInputControllerFactory;
        }

        public IDisposable Lock()
        {
            return _owsUserInputControllerFactory().Lock();
        }

        public IDisposable Lock(Func<IDisposable, UIElement> viewFactory)
        {
            // The factory is called here with a do-nothing disposable only to learn which view
            // type it builds. It is then passed on to the shell lock as well, so it can run more
            // than once.
            var tempView = viewFactory(new DisposableDummy());
            // A null FullName becomes an empty string, which matches no mapper entry.
            var tempTypeName = tempView.GetType().FullName ?? string.Empty;
            if (SupportedTools.BackwardToolMapper.TryGetValue(tempTypeName, out var widgetId))
            {
                var disposable = _owsUserInputControllerFactory().Lock(viewFactory);
                lock (_externalDisposableLock)
                {
                    // A later lock for the same widget id replaces the stored handle; the returned
                    // handle is the same object that is stored.
                    _disposablesByWidgetId[widgetId] = disposable;
                }
                return disposable;
            }
            else
            {
                return _owsUserInputControllerFactory().Lock(viewFactory);
            }
        }

        public void ShowMessage(string caption, string messageText)
        {
            _owsConfirmMessageControllerFactory().Show(new ConfirmMessage(messageText, caption));
        }

        public void ShowOptionsDialog(string caption, string question, Action cancelledCallback = null, params DialogOption[] options)
        {
            // Options keep their order, so position i in optionsList matches position i in
            // options.
            var optionsList = options.Select(dialogOption => new Option(dialogOption.Description)).ToList();
            var result = _owsDialogServiceFactory().ShowOptionsDialog(new OptionsDialogData(caption, question, optionsList));
            // A null result counts as cancellation, and the cancel callback is optional.
            if (result == null)
            {
                if (cancelledCallback != null)
                {
                    cancelledCallback();
                }
                return;
            }

            // The chosen option's position selects the callback to run. For example, with three
            // options and the second one chosen, optionIndex is 1 and options[1].Callback runs.
            var optionIndex = optionsList.IndexOf(result);
            options[optionIndex].Callback();
        }

        public Evvovik.Api.Common.V2.Shell.IDialog CreateModalDialog(UIElement dialogContent, string caption = null)
        {
            return new DialogWrapper(_owsDialogServiceFactory().CreateModalDialog(dialogContent, caption));
        }

        /// <summary>
        /// Monitor.Enter is reentrant, and each Enter needs a matching ExitDisposableLock on the
        /// same thread.
        /// </summary>
        public void EnterDisposableLock()
        {
            Monitor.Enter(_externalDisposableLock);
        }
        public void ExitDisposableLock()
        {
            Monitor.Exit(_externalDisposableLock);
        }

        /// <summary>
        /// Removes and returns the stored handle, or returns null when none is stored; the handle
        /// is not disposed here.
        /// </summary>
        public IDisposable TryPopDisposableForWidgetById(string widgetId)
        {
            if (_disposablesByWidgetId.TryGetValue(widgetId, out var disposable))
            {
                _disposablesByWidgetId.Remove(widgetId);
                return disposable;
            }

            return null;
        }
    }
}
