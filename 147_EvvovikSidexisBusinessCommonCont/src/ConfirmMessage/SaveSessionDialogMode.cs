namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public enum SaveSessionDialogMode
    {
        /// <summary>
        /// SaveCancel is explicitly 0, so it is the default value.
        /// </summary>
        SaveCancel = 0,
        SaveDiscard,
        Restore
    }
}
