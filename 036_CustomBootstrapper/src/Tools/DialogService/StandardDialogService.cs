/*
 * Turns each kind of user dialog into an OptionsDialogData and passes it to one of the two
 * ShowOptionsDialog overloads. Those overloads run on the main window's dispatcher, build an
 * OptionsControl and show it through a new ModalWindowHelper, blocking until the user picks an
 * option. Callers detect the choice by comparing the returned option by reference with the
 * instances they created. The only shared state is the owner window, which supplies both the
 * dispatcher and the dialog's position and size.
 */
using CustomBootstrapper.Controls;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System;
using System.Windows;

namespace CustomBootstrapper.Tools.DialogService
{
    public class StandardDialogService : IDialogServiceModel
    {
        /// <summary>
        /// Owner of every dialog: its dispatcher runs them and its content area sets where the
        /// dialog appears and how large it is.
        /// </summary>
        private readonly Window _mainWindow;

        public StandardDialogService(Window window)
        {
            _mainWindow = window;
        }

        public void ShowUserMessage(string caption, string message)
        {
            ShowOptionsDialog(new OptionsDialogData(caption, message, new[]
            {
                new Option(Strings.Resources.DialogTxt_OK,
                    new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply_active.png"), true, false)
            }));
        }

        /// <summary>
        /// A single dismiss button, with the error icon shown next to the text.
        /// </summary>
        public void ShowErrorMessage(string caption, string message)
        {
            ShowOptionsDialog(new OptionsDialogData(caption, message, new[]
            {
                new Option(Strings.Resources.DialogTxt_Cancel,
                    new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply_active.png"), true, false)
            }, OptionsIcon.Error));
        }

        /// <summary>
        /// The header and question come from resources, while the message goes into the expandable
        /// hint area under an error heading.
        /// </summary>
        public void ShowErrorMessageWithLog(string caption, string message, string path)
        {
            var open = new Option(Strings.Resources.DialogTxt_OpenFolder,
                new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"), false, false);

            var result = ShowOptionsDialog(new OptionsDialogData(Strings.Resources.LabelText_ErrorDialogHeader, Strings.Resources.DialogTxt_ProvisioningError, new[]
            {
                open,
                new Option(Strings.Resources.DialogTxt_Cancel,
                    new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconCancel_active.png"), true,
                    true)
            }, OptionsIcon.Error), Strings.Resources.LaberTxt_Error, message);

            // Reference comparison, so only the exact open instance matches; Cancel, or a null
            // result from closing without a choice, does nothing.
            if (result == open)
            {
                System.Diagnostics.Process.Start(path);
            }
        }
        
        

        public bool ShowUserQuestion(string caption, string message)
        {
            var yesOption = new Option(Strings.Resources.DialogTxt_Yes, false, false);
            YesNoOptionsDialogData data = new YesNoOptionsDialogData(caption, message, 
                yesOption, 
                new Option(Strings.Resources.DialogTxt_No, true, false));
            // True only for the same yesOption instance; No or a null result gives false.
            return ShowOptionsDialog(data) == yesOption;
        }

        public Option ShowOptionsDialog(OptionsDialogData dialogData)
        {
            // Stays null if the window closes without a selection or is never shown.
            Option option = null;

            // Invoke blocks until the delegate finishes, so option is assigned before the return,
            // even when called from a background thread.
            _mainWindow.Dispatcher.Invoke((Action) delegate
            {
                var dialog = new ModalWindowHelper();
                var optionsBox = new OptionsControl()
                {
                    Icon = dialogData.Icon,
                    Caption = dialogData.Caption,
                    Question = dialogData.Question,
                    ItemsSource = dialogData.Options,
                    ItemSelectedAction = dialog.Close
                };

                // ShowDialog blocks until ItemSelectedAction closes the window, so SelectedItem
                // already holds the user's choice when it is read.
                dialog.ShowModalWindow(optionsBox, _mainWindow);
                option = optionsBox.SelectedItem as Option;
            });
            
            return option;
        }

        public Option ShowOptionsDialog(OptionsDialogData dialogData, string hintHeader, string hintText)
        {
            Option option = null;

            // Same flow as the first overload; the only difference is the two hint properties set
            // on the control.
            _mainWindow.Dispatcher.Invoke((Action) delegate
            {
                var dialog = new ModalWindowHelper();
                var optionsBox = new OptionsControl()
                {
                    Icon = dialogData.Icon,
                    Caption = dialogData.Caption,
                    Question = dialogData.Question,
                    ItemsSource = dialogData.Options,
                    ItemSelectedAction = dialog.Close,
                    HintText = hintText,
                    ExpanderHeader = hintHeader
                };

                dialog.ShowModalWindow(optionsBox, _mainWindow);
                option = optionsBox.SelectedItem as Option;
            });
            
            return option;
        }
    }
}
