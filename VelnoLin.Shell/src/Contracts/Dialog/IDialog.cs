namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// A modal dialog created by the dialog service; shown until it is closed.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Shows the dialog and returns when it is closed.
        /// </summary>
        void Show();

        void Close();
    }
}
