using System.Windows;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// Shows modal dialogs and returns the user's answer.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows a message with a single OK choice.
        /// </summary>
        void ShowUserMessage(string caption, string message, OptionsIcon icon = OptionsIcon.None);

        /// <summary>
        /// Shows the choices and returns the one picked; null when the dialog was closed without a
        /// choice.
        /// </summary>
        VelnoLin.Fundamentals.UI.Controls.Dialog.Option ShowOptionsDialog(OptionsDialogData dialogData);

        /// <summary>
        /// Asks for the password. True when the confirm choice was taken with the right password,
        /// false when the cancel choice was taken, null when the dialog was closed otherwise.
        /// </summary>
        bool? ShowPasswordDialog(PasswordDialogData dialogData);

        /// <summary>
        /// A modal dialog showing the content, with the caption as title.
        /// </summary>
        IDialog CreateModalDialog(UIElement dialogContent, string caption = null);
    }
}
