using System;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    /// <summary>
    /// Access to the current system settings and to their changes.
    /// </summary>
    public interface ISettingsGateway
    {
        /// <summary>
        /// The system settings as they are now.
        /// </summary>
        ISystemSettings GetSystemSettings();

        /// <summary>
        /// Calls <paramref name="callback"/> with the new settings whenever they change, until the returned object is
        /// disposed.
        /// </summary>
        IDisposable RegisterForChange(Action<ISystemSettings> callback);
    }
}
