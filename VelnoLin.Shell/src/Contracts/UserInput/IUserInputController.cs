using System;
using VelnoLin.Shell.Contracts.Cursors.MouseCursor;

namespace VelnoLin.Shell.Contracts.UserInput
{
    /// <summary>
    /// Blocks user input while work runs or a modal screen is open. Every lock lasts until the
    /// returned object is disposed.
    /// </summary>
    public interface IUserInputController
    {
        /// <summary>
        /// Locks the input and shows the progress indication.
        /// </summary>
        IDisposable LockWithProgress();

        /// <summary>
        /// Locks the input and shows the view the factory builds (none when it is null). The factory
        /// gets the lock handle, so the shown view can release the lock itself.
        /// </summary>
        /// <param name="viewFactory">Builds the modal view from the lock handle; may be null.</param>
        /// <param name="shell">Whether the view is shown over the whole shell.</param>
        /// <param name="keepShell">Whether the shell's own controls stay usable.</param>
        IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool shell = false, bool keepShell = false);

        bool IsUiLocked();

        /// <summary>
        /// Shows a message to the user over the locked input.
        /// </summary>
        void ShowMessage(string title, string message);

        /// <summary>
        /// Locks the input of the view box (the workspace area) only.
        /// </summary>
        IDisposable PushViewboxUserInput();

        /// <summary>
        /// Shows the busy cursor until the returned object is disposed.
        /// </summary>
        IDisposable BeginBusyIndication(MouseCursorType cursorType);

        /// <summary>
        /// Starts collecting the locks that widgets take while they run, so they can be handed back
        /// with <see cref="TryPopDisposableForWidgetById"/>.
        /// </summary>
        void EnterDisposableLock();

        void ExitDisposableLock();

        /// <summary>
        /// The lock collected for the widget since <see cref="EnterDisposableLock"/>, removed from
        /// the collection; null when there is none.
        /// </summary>
        IDisposable TryPopDisposableForWidgetById(string widgetId);
    }
}
