/*
 * Declares the dialogs the bootstrapper can show: plain and error messages, an error with a folder
 * to open, a yes/no question, and option dialogs that return the chosen option.
 */
using VelnoLin.Fundamentals.UI.Controls.Dialog;

namespace CustomBootstrapper.Tools.DialogService
{
    public interface IDialogServiceModel
    {
        void ShowUserMessage(string caption, string message);
        void ShowErrorMessage(string caption, string message);
        void ShowErrorMessageWithLog(string caption, string message, string path);
        bool ShowUserQuestion(string caption, string message);
        Option ShowOptionsDialog(OptionsDialogData dialogData);

        /// <summary>
        /// Like the overload above, but also supplies a header and text for a collapsible hint
        /// section.
        /// </summary>
        Option ShowOptionsDialog(OptionsDialogData dialogData, string hintHeader, string hintText);
    }
}
