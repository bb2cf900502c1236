using System;

namespace Evvovik.Api.Common.V2.CoreServices
{
    /// <summary>
    /// Provides methods to work with persistent locks.
    /// </summary>
    public interface ILockManager
    {
        /// <summary>
        /// Registers a callback that is called if locks get deprived.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns>An IDisposable to unregister.</returns>
        IDisposable RegisterLocksDeprivedCallback(Action<IDeprivedLocksInfo> callback);
    }

    /// <summary>
    /// Provides method to query deprived locks.
    /// </summary>
    public interface IDeprivedLocksInfo
    {
        /// <summary>
        /// The media guids that have been deprived are only available if the client deprived the locks itself.
        /// Otherwise they contain <see cref="Guid.Empty"/>.
        /// </summary>
        Guid DeprivedMediaGuid { get; }

        /// <summary>
        /// Friendly name of the client that deprived the information. It is intended to be shown to the user.
        /// </summary>
        string ClientFriendlyName { get; }
    }
}
