/*
 * Adapts a shell dialog to the API's dialog interface, passing Show and Close straight through.
 */
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Api.Common.V2.Shell;


namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class DialogWrapper : Evvovik.Api.Common.V2.Shell.IDialog
    {
        /// <summary>
        /// Created by UserInputController.CreateModalDialog from the dialog service's modal dialog.
        /// </summary>
        private readonly VelnoLin.Shell.Contracts.Dialog.IDialog _owsDialog;

        public DialogWrapper (VelnoLin.Shell.Contracts.Dialog.IDialog owsDialog)
        {
            _owsDialog = owsDialog;
        }

        public void Show()
        {
            _owsDialog.Show();
        }
        public void Close()
        {
            _owsDialog.Close();
        }
    }
}
