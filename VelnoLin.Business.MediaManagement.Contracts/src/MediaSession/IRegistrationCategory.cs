
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// A category widgets and commands are registered in.
    /// </summary>
    public interface IRegistrationCategory
    {
        string Name { get; }
    }
}
