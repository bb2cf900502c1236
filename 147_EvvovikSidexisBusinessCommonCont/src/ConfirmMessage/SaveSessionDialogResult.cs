/*
 * Immutable result of a save-session dialog. It records whether saving or cancelling was
 * requested, the title, and whether to overwrite an existing session; that last value is false
 * when omitted.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public sealed class SaveSessionDialogResult
    {
        public SaveSessionDialogResult(bool saveRequest, bool cancelRequest, string title, bool overwriteExisting = false)
        {
            SaveRequest = saveRequest;
            CancelRequest = cancelRequest;
            Title = title;
            OverwriteExisting = overwriteExisting;
        }

        public bool SaveRequest { get; }

        public bool CancelRequest { get; }

        public string Title { get; }

        public bool OverwriteExisting { get; }
    }
}
