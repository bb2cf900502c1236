namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// The service clients of a process that reaches the services through their REST clients only
    /// (<see cref="RestRole.RestClient"/>).
    /// </summary>
    public sealed class BootstrapperRestClientConfiguration : DataMappingsBootstrapperConfiguration
    {
        public BootstrapperRestClientConfiguration()
            : base(RestRole.RestClient)
        {
        }
    }
}
