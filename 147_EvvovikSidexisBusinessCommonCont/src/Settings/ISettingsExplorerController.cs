/*
 * Contract with one call, SaveIfModifiedAndClose, for a settings explorer controller.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Settings
{
    public interface ISettingsExplorerController
    {
        void SaveIfModifiedAndClose();
    }
}
