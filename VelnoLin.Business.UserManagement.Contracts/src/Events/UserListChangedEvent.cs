using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.UserManagement.Contracts.Events
{
    /// <summary>
    /// Says that users were added, changed or removed; subscribers read the users again.
    /// </summary>
    public class UserListChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Published after users were added, changed or removed.
    /// </summary>
    public class UserListChangedEvent : OwsCompositePresentationEvent<UserListChangedEventArgs>
    {
    }
}
