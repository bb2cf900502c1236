namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// The service clients of a process on the station that hosts the services (<see cref="RestRole.Host"/>).
    /// </summary>
    public sealed class BootstrapperStandaloneServerConfiguration : DataMappingsBootstrapperConfiguration
    {
        public BootstrapperStandaloneServerConfiguration()
            : base(RestRole.Host)
        {
        }
    }
}
