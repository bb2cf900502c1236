/*
 * Creates, loads and stores accordion configurations of the concrete type T, going through the
 * categorized configuration store with station-specific calls. T fixes both the type that is
 * created and the type that is stored, while callers only ever see the AccordionConfiguration base
 * type.
 */
namespace Evvovik.Sidexis.Presentation.Common
{
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.UserManagement.Contracts;

    public class AccordionStateKeeper<T> : IAccordionStateKeeper
        where T : AccordionConfiguration, new()
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IUserManager _userManager;

        public AccordionStateKeeper(IUserManager userManager, IOwsCategorizedConfiguration owsConfiguration)
        {
            _userManager = userManager;
            _owsConfiguration = owsConfiguration;
        }

        public AccordionConfiguration GetNewConfiguration()
        {
            // The new() constraint makes this possible; the result starts with the empty item list
            // from the base constructor.
            return new T();
        }

        public AccordionConfiguration LoadConfiguration()
        {
            return _owsConfiguration.LoadStationSpecificConfigurationFor<T>();
        }

        public void SaveConfiguration(AccordionConfiguration configuration)
        {
            // The cast throws InvalidCastException unless the argument is a T, for example a plain
            // AccordionConfiguration; a null argument passes through the cast as null.
            _owsConfiguration.StoreStationSpecificConfigurationFor((T)configuration);
        }
    }
}
