using System;

namespace Evvovik.Api.Common.V2.RemoteControl
{
    /// <summary>
    /// Provides registration for <see cref="RemoteControlWindowMessage"/>s coming in from the related
    /// legacy remote configuration.
    /// </summary>
    public interface ILegacyRemoteEventSource
    {
        /// <summary>
        /// Called whenever a <see cref="RemoteControlWindowMessage"/> occurs.
        /// </summary>
        /// <param name="callback">Lambda expression that takes the message as parameter</param>
        /// <returns>An <see cref="IDisposable"/> instance to remove the registration at any time.</returns>
        IDisposable RegisterForChange(Action<RemoteControlWindowMessage> callback);
    }
}
