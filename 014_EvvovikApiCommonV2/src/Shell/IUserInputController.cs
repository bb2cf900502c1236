using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Respresents a dialog which is shown to the user. The passed
    /// <see cref="UIElement"/> is the content of the dialog, not including the <see cref="Window"/>.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Shows the created dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Closes the dialog, discarding its content.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// This interface defines callback methods for GUI commands a module can use to interact with the user.
    /// </summary>
    public interface IUserInputController
    {
        /// <summary>
        /// Locks the user interface. The caller promises to dispose the returned IDisposable as soon as the current operation has been finished.
        /// </summary>
        IDisposable Lock();

        /// <summary>
        /// Lock the user interface. The overlay view uses the function to create different types of overlays.
        /// </summary>
        /// <param name="viewFactory">View factory function. It gets an IDisposable which can be used by the view to trigger the unlock operation</param>
        /// <returns>Returns a new IDisposable. Disposing this object will cause the overlay to be removed.</returns>
        IDisposable Lock(Func<IDisposable, UIElement> viewFactory);

        /// <summary>
        /// Shows a message box window displaying a message and title message to the user. The caller promises to return
        /// as soon as possible. (Showing a message box is a synchronous operation!)
        /// </summary>
        /// <param name="caption">a message box caption</param>
        /// <param name="messageText">the text to display</param>
        void ShowMessage(string caption, string messageText);

        /// <summary>
        /// Shows a message box window displaying a question to which the user can answer with the options presented.
        /// Messagebox will be displayed modal and show button Yes and No. Callback Method to decide Button one will be invoked in ApplicationThread subsequently.
        /// </summary>
        /// <param name="caption">a message box caption</param>
        /// <param name="question">the question to display</param>
        /// <param name="options">Available option buttons</param>
        /// <param name="cancelledCallback">Callback if the dialog was cancelled.</param>
        void ShowOptionsDialog(string caption, string question, Action cancelledCallback, params DialogOption[] options);

        /// <summary>
        /// Creates a modal dialog.
        /// </summary>
        /// <param name="dialogContent">The content of the created dialog.</param>
        /// <param name="caption">The title of the dialog.</param>
        /// <returns>An <see cref="IDialog"/> instance to control the dialog.</returns>
        IDialog CreateModalDialog(UIElement dialogContent, string caption = null);
    }
}
