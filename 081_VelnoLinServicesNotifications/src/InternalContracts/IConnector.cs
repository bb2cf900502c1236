/*
 * Declares the contract for a disposable connection that is opened and closed asynchronously with
 * cancellation, reports its current ConnectionState and raises ConnectionStateChanged when that
 * state changes. It also exposes an error message and its client and server address identifiers,
 * and lets a caller force it into the error state.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.InternalContracts
{
    /// <summary>
    /// Because it extends IDisposable, holders of a connector are responsible for disposing it.
    /// </summary>
    public interface IConnector : IDisposable
    {
        /// <summary/>
        Task ConnectAsync(CancellationToken cancellationToken);

        /// <summary/>
        Task DisconnectAsync(CancellationToken cancellationToken);

        /// <summary/>
        ConnectionState ConnectionState { get; }

        /// <summary/>
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary/>
        string ErrorMessage { get; }

        /// <summary/>
        string ClientId { get; }

        /// <summary/>
        string ServerAddressId { get; }

        /// <summary>
        /// terminates the connection
        /// </summary>
        /// <param name="errorMessage">error message</param>
        void ChangeConnectionStateToError(string errorMessage);
    }
}
