namespace Evvovik.Api.Common.V2.ViewFilter
{
    ///<Summary>
    ///  This class is used when implementing the IPluginBootstrapper and registering filters via the IFilterControlService.
    ///  If you fire a FiltersChanged MediaEvent then you can set the FilterPreset on a MediaFrameCreationParameters.
    ///</Summary>
    public class FilterRegistrationInfo
    {
        /// <summary>
        /// Neither argument is checked, so a null key or factory is stored as given.
        /// </summary>
        public FilterRegistrationInfo(string filterKey, FilterFactory filterFactoryWithParams)
        {
            FilterKey = filterKey;
            FilterFactoryWithParams = filterFactoryWithParams;
        }

        public string FilterKey { get; }

        public FilterFactory FilterFactoryWithParams { get; }
    }
}
