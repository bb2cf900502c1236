using System;

namespace Evvovik.Api.Common.V2.CoreServices
{
    /// <summary>
    /// Represents a notification client which is not bound to any message type.
    /// </summary>
    public interface INotificationClient : IDisposable
    {
        /// <summary>
        /// The guid used for registration on server side.
        /// </summary>
        Guid ClientGuid { get; }

        /// <summary>
        /// Event signaling a (re-)established communication.
        /// </summary>
        event Action CommunicationEstablished;

        /// <summary>
        /// Event signaling a lost communication.
        /// </summary>
        event Action CommunicationLost;

        /// <summary>
        /// Use this method to register for notification messages of the given type parameter.
        /// </summary>
        /// <param name="callback">
        /// A delegate to execute when a notification message of type T is pending.
        /// None that the execution context is forced to the GUI thread of the hosting process.
        /// </param>
        /// <typeparam name="T">The type of interest.</typeparam>
        /// <returns>An <see cref="IDisposable"/> instance to remove the registration at any time.</returns>
        IDisposable RegisterFor<T>(Action<T> callback);

        /// <summary>
        /// Use this method to publish a message of the given object type.
        /// </summary>
        /// <param name="notification">The message to publish.</param>
        void Inform(object notification);
    }
}
