/*
 * Contract with one parameterless call that asks the implementer to clear its cache.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Settings
{
    public interface ISettingsCacheHolderView
    {
        void ClearCache();
    }
}
