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
        SaveAs
    }
}
