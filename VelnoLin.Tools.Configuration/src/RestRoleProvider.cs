using VelnoLin.Tools.Configuration.Contracts;

namespace VelnoLin.Tools.Configuration
{
    /// <summary>
    /// The REST role of this process, from the serviceConsumer section of its configuration
    /// (<see cref="ServiceConsumerConfiguration"/>); <see cref="OwsRestRole.OwsRestRoles.Host"/> when the process has no such section.
    /// </summary>
    public static class RestRoleProvider
    {
        public static OwsRestRole.OwsRestRoles Role
        {
            get
            {
                var configuration = ServiceConsumerConfiguration.GetInstance();
                return configuration?.OwsRestRole ?? default(OwsRestRole.OwsRestRoles);
            }
        }
    }
}
