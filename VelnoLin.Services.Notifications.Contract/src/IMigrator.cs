using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Converts a notification of <see cref="SourceType"/> into one of <see cref="TargetType"/>.
    /// </summary>
    public interface IMigrator
    {
        Type SourceType { get; }

        Type TargetType { get; }

        INotification Convert(INotification source);
    }
}
