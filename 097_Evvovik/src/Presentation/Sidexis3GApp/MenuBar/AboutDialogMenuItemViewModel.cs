/*
 * Holds the text and command for one about-dialog menu entry. The constructor stores the text and
 * wraps the supplied show action in a command, and both are exposed read-only for binding.
 */
namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    using System;
    using System.Windows.Input;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;

    public class AboutDialogMenuItemViewModel : ViewModelBase
    {
        private string _description;

        private ICommand _command;

        public AboutDialogMenuItemViewModel(string menuText, Action showDialogAction)
        {
            MenuText = menuText;
            // Invoking the command runs showDialogAction; the view model itself never shows a
            // dialog.
            ShowDialogCommand = new OwsUICommand(showDialogAction);
        }

        public string MenuText
        {
            get
            {
                return this._description;
            }

            private set
            {
                this._description = value;
            }
        }

        public ICommand ShowDialogCommand
        {
            get
            {
                return this._command;
            }

            private set
            {
                this._command = value;
            }
        }
    }
}
