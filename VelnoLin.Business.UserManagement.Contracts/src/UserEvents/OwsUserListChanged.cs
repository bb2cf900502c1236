using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.UserManagement.Contracts.UserEvents
{
    /// <summary>
    /// Published after the user settings were saved; the payload is not used, subscribers read
    /// the users again.
    /// </summary>
    public class OwsUserListChanged : OwsCompositePresentationEvent<object>
    {
    }
}
