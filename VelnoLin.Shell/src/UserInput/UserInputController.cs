using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Shell.Contracts.Cursors.MouseCursor;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;

namespace VelnoLin.Shell.UserInput
{
    /// <summary>
    /// Counts the input locks and tells the shell through its events what to show: the modal view
    /// of a lock, the progress indication, the busy cursor. Each lock ends once, when its handle is
    /// disposed. Locks taken between EnterDisposableLock and ExitDisposableLock are also collected,
    /// so the widget that caused them can take them over.
    /// </summary>
    public class UserInputController : IUserInputController
    {
        private readonly object _sync = new object();
        private readonly IDialogService _dialogService;
        private readonly List<IDisposable> _collectedLocks = new List<IDisposable>();
        private int _lockCount;
        private int _progressCount;
        private int _viewboxLockCount;
        private int _busyCount;
        private int _disposableLockDepth;

        public UserInputController(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// Raised with the view to show over the locked input (and whether over the whole shell,
        /// and whether the shell stays usable).
        /// </summary>
        public event Action<object, bool, bool> ModalViewShown;

        /// <summary>
        /// Raised with the view of a lock that ended.
        /// </summary>
        public event Action<object> ModalViewClosed;

        /// <summary>
        /// Raised with whether the progress indication is to be shown.
        /// </summary>
        public event Action<bool> ProgressIndicationChanged;

        /// <summary>
        /// Raised with whether the view box input is locked.
        /// </summary>
        public event Action<bool> ViewboxLockChanged;

        /// <summary>
        /// Raised with the cursor to show, or null when the application is no longer busy.
        /// </summary>
        public event Action<MouseCursorType?> BusyIndicationChanged;

        public IDisposable LockWithProgress()
        {
            var inputLock = Lock();
            if (Interlocked.Increment(ref _progressCount) == 1)
            {
                ProgressIndicationChanged?.Invoke(true);
            }

            return new Handle(() =>
            {
                if (Interlocked.Decrement(ref _progressCount) == 0)
                {
                    ProgressIndicationChanged?.Invoke(false);
                }

                inputLock.Dispose();
            });
        }

        public IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool shell = false, bool keepShell = false)
        {
            object view = null;
            lock (_sync)
            {
                _lockCount++;
            }

            var handle = new Handle(() =>
            {
                lock (_sync)
                {
                    _lockCount--;
                    _collectedLocks.RemoveAll(collected => collected is Handle h && h.IsDisposed);
                }

                if (view != null)
                {
                    ModalViewClosed?.Invoke(view);
                }
            });

            lock (_sync)
            {
                if (_disposableLockDepth > 0)
                {
                    _collectedLocks.Add(handle);
                }
            }

            if (viewFactory != null)
            {
                view = viewFactory(handle);
                if (view != null && !handle.IsDisposed)
                {
                    ModalViewShown?.Invoke(view, shell, keepShell);
                }
            }

            return handle;
        }

        public bool IsUiLocked()
        {
            lock (_sync)
            {
                return _lockCount > 0;
            }
        }

        public void ShowMessage(string title, string message)
        {
            _dialogService?.ShowUserMessage(title, message);
        }

        public IDisposable PushViewboxUserInput()
        {
            if (Interlocked.Increment(ref _viewboxLockCount) == 1)
            {
                ViewboxLockChanged?.Invoke(true);
            }

            return new Handle(() =>
            {
                if (Interlocked.Decrement(ref _viewboxLockCount) == 0)
                {
                    ViewboxLockChanged?.Invoke(false);
                }
            });
        }

        public IDisposable BeginBusyIndication(MouseCursorType cursorType)
        {
            if (Interlocked.Increment(ref _busyCount) == 1)
            {
                BusyIndicationChanged?.Invoke(cursorType);
            }

            return new Handle(() =>
            {
                if (Interlocked.Decrement(ref _busyCount) == 0)
                {
                    BusyIndicationChanged?.Invoke(null);
                }
            });
        }

        public void EnterDisposableLock()
        {
            lock (_sync)
            {
                _disposableLockDepth++;
            }
        }

        /// <summary>
        /// Stops collecting; locks nobody took over stay as they are.
        /// </summary>
        public void ExitDisposableLock()
        {
            lock (_sync)
            {
                if (_disposableLockDepth == 0)
                {
                    throw new InvalidOperationException("ExitDisposableLock without EnterDisposableLock.");
                }

                _disposableLockDepth--;
                if (_disposableLockDepth == 0)
                {
                    _collectedLocks.Clear();
                }
            }
        }

        /// <summary>
        /// The locks collected since EnterDisposableLock that are still held, as one handle for the
        /// widget; null when there are none.
        /// </summary>
        public IDisposable TryPopDisposableForWidgetById(string widgetId)
        {
            List<IDisposable> locks;
            lock (_sync)
            {
                locks = _collectedLocks.Where(collected => !(collected is Handle h && h.IsDisposed)).ToList();
                _collectedLocks.Clear();
            }

            if (locks.Count == 0)
            {
                return null;
            }

            return new Handle(() => locks.ForEach(inputLock => inputLock.Dispose()));
        }

        /// <summary>
        /// Runs its release action on the first Dispose only.
        /// </summary>
        private sealed class Handle : IDisposable
        {
            private Action _release;

            public Handle(Action release)
            {
                _release = release;
            }

            public bool IsDisposed => _release == null;

            public void Dispose()
            {
                Interlocked.Exchange(ref _release, null)?.Invoke();
            }
        }
    }
}
