namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
    using VelnoLin.Tools.Extensions.Events;

    public partial class ConfigurationSaveEvents
    {
        /// <summary>
        /// Published when the HIPAA privacy configuration was changed; the payload is the
        /// configuration now in force.
        /// </summary>
        public class HipaaConfigurationChangedEvent : OwsCompositePresentationEvent<HipaaConfiguration>
        {
        }
    }
}
