namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public enum SaveSessionDialogMode
    {
        /// <summary>
        /// SaveCancel is explicitly 0, so it is the default value.
        /// </summary>
        SaveCancel = 0,
        SaveDiscard,
        Restore,

        /// <summary>
        /// Asks for a title to save the session under (save as).
        /// </summary>
        SaveAs,

        /// <summary>
        /// Asked while the application closes: the session is saved or discarded.
        /// </summary>
        OnAppCloseDialog,

        /// <summary>
        /// Asked before the session is reverted: saved, discarded, or the restore is cancelled.
        /// </summary>
        OnRevertDialog,

        /// <summary>
        /// Renames the session: saved under the title given, or cancelled.
        /// </summary>
        NormalRenameDialog,

        /// <summary>
        /// Asked before the media of the session are finished with (the session is left): saved under
        /// the title given, or not.
        /// </summary>
        BeforeFinishMedia,

        /// <summary>
        /// Name of <see cref="OnRevertDialog"/> used by some callers (a session is being restored).
        /// </summary>
        Restoring = OnRevertDialog,

        /// <summary>
        /// Name of <see cref="OnAppCloseDialog"/> used by some callers (the session is being closed).
        /// </summary>
        Closing = OnAppCloseDialog
    }
}
