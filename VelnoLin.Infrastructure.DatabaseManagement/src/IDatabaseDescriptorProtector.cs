using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Turns a descriptor into one whose password is protected for storing in configuration files.
    /// </summary>
    public interface IDatabaseDescriptorProtector
    {
        DatabaseDescriptor Protect(DatabaseDescriptor databaseDescriptor);
    }
}
