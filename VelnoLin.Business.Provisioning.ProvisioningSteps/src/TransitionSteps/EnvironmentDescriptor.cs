using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// The environment an installation found on the machine: the database it works with.
    /// </summary>
    public class EnvironmentDescriptor
    {
        public DatabaseDescriptor DatabaseDescriptor { get; set; }
    }
}
