using System;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Says that a configuration was changed; subscribers read it again.
    /// </summary>
    public class ConfigurationChangedArgs : EventArgs
    {
    }

    /// <summary>
    /// Published when the site configuration was changed.
    /// </summary>
    public class SiteConfigurationChangedEvent : OwsCompositePresentationEvent<ConfigurationChangedArgs>
    {
    }

    /// <summary>
    /// Carries the HIPAA privacy settings in force after a change.
    /// </summary>
    public class HipaaConfigurationChangedEventArgs : EventArgs
    {
        public HipaaConfigurationChangedEventArgs(HipaaConfiguration newConfiguration)
        {
            NewConfiguration = newConfiguration;
        }

        public HipaaConfiguration NewConfiguration { get; }

        /// <summary>
        /// The configuration in force (<see cref="NewConfiguration"/>).
        /// </summary>
        public HipaaConfiguration HipaaConfiguration => NewConfiguration;
    }
}
