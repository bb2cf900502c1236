namespace Evvovik.Sidexis.Business.Common.Contracts.Settings
{
    /// <summary>
    /// Mark a class so that when IT changes, we have to clear the home cache of settings.
    /// (As if the class was a mediator)
    /// </summary>
    public interface ISettingsCacheHolder
    {
        /// <summary>
        /// The method of ISettingsCacheHolder which listen for clear cache request.
        /// </summary>
        void ClearCache();
    }
}
