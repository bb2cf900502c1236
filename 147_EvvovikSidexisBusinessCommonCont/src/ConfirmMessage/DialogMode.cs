/*
 * Selects which pair of buttons a confirmation dialog offers.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public enum DialogMode
    {
        SaveCancel,

        SaveDiscard
    }
}
