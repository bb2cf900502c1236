namespace VelnoLin.Services.Notifications.Connector.RabbitMq;

using EasyNetQ;
using EasyNetQ.DI;
using EasyNetQ.Topology;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Connector.RabbitMq.Encryption;
using VelnoLin.Services.Notifications.Connector.RabbitMq.Logging;
using VelnoLin.Services.Notifications.Connector.RabbitMq.Serialization;
using VelnoLin.Services.Notifications.Contract;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using InternalContracts = VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;


/// <summary>
///     This class represents a connector for the RabbitMQ based notification system.
/// </summary>
public class RabbitMqConnector : InternalContracts.IConnector, IDisposable
{
    internal const string UseCaseSuffix = "UseCase";
    internal const string CrudSuffix = "CRUD";
    internal const string LocksSuffix = "Locks";
    internal const string InfosSuffix = "Infos";
    internal const string ReliableSuffix = "Reliable";

    private static string? _clientCertificateName;
    private static IEnumerable<string>? _pinnedCertificateNames;
    
    /// <summary>
    ///     This field holds the bus instance for performing operations with the RabbitMQ server for notifications.
    /// </summary>
    protected IAdvancedBus? _bus;

    /// <summary>
    ///     This field holds the reliable bus instance for performing operations with the RabbitMQ server for notifications.
    /// </summary>
    protected IAdvancedBus? _reliableBus;

    /// <summary>
    ///     This field holds the exchange for "usecase" notifications.
    /// </summary>
    protected IExchange? _useCaseExchange;

    /// <summary>
    ///     This field holds the exchange for "CRUD" notifications.
    /// </summary>
    protected IExchange? _crudExchange;

    /// <summary>
    ///     This field holds the exchange for "lock" notifications.
    /// </summary>
    protected IExchange? _locksExchange;

    /// <summary>
    ///     This field holds the exchange for "additional information" notifications.
    /// </summary>
    protected IExchange? _infosExchange;

    /// <summary>
    ///     This field holds the exchange for "reliable" notifications.
    /// </summary>
    protected IExchange? _reliableExchange;

    /// <summary>
    ///     This field indicates whether the exchanges should be deleted on deinit.
    /// </summary>
    private bool _deleteExchangesOnDispose;

    private ILogger? _logger;

    private string? _clientId;
    private string? _serverName;
    private string? _virtualHost;
    private ushort _port;
    private ushort _heartbeatTimeout;
    
    /// <summary>
    ///     This field contains the unique name of the notification system this connector will connect to.
    /// </summary>
    public string? _serverAddressId;

    private ConnectionState _connectionState;

    private string? _errorMessage;

    /// <summary>
    /// This constructor adjusts the connector caches and configuration instance to default values.
    /// </summary>
    /// <param name="loggerService"> The implementation of the <see cref="ILoggerService"/> to get <see cref="ILogger"/>s. </param>
    /// <exception cref="InvalidOperationException"> This exception is thrown on invalid configuration. </exception>
    public RabbitMqConnector(ILoggerService loggerService)
    {
        _logger = loggerService.GetLogger(GetType());

        ReadConfiguration();
    }

    /// <summary>
    ///     This property contains the unique name of the notification system this connector will connect to.
    /// </summary>
    public string? ServerAddressId => _serverAddressId;

    /// <summary>
    ///     This method supplies the RabbitMQ connector with the client certificate name and a
    ///     <see cref="IEnumerable{String}"/> instance containing pinned certificates.
    /// </summary>
    /// <param name="clientCertificateName"> The unique name of the client certificate. </param>
    /// <param name="pinnedCertificateNames">
    ///     The <see cref="IEnumerable{String}"/> instance containing pinned certificates.
    /// </param>
    /// <exception cref="InvalidOperationException"> Thrown on duplicate configuration requests. </exception>
    public static void Configure(string? clientCertificateName, IEnumerable<string>? pinnedCertificateNames)
    {
        if (_clientCertificateName is not null)
        {
            throw new InvalidOperationException("The RabbitMQ connector has already been configured.");
        }

        _clientCertificateName = clientCertificateName;
        _pinnedCertificateNames = pinnedCertificateNames;
    }

    /// <summary>
    ///     This method connects to the notification system - aka RabbitMQ server.
    /// </summary>
    /// <param name="cancellationToken"> A cancellation token received from the caller. </param>
    /// <returns> 
    ///     A <see cref="Task"/> instance representing the asynchronous execution of this method.
    /// </returns>
    /// <exception cref="InvalidOperationException"> This exception is thrown on invalid configuration. </exception>
    public virtual async Task ConnectAsync(CancellationToken cancellationToken)
    {
        ChangeConnectionState(ConnectionState.Connecting);

        try
        {
            EasyNetQ.Logging.LogProvider.SetCurrentLogProvider(RabbitMqLogProvider.Instance);

            if (_clientCertificateName is null)
            {
                throw new InvalidOperationException("The RabbitMQ connector has to be configured before usage.");
            }

            var clientCertificate = OwsCertificateStore.GetInstance().GetCertificate(_clientCertificateName, CertificateChainType.EmbeddedRootCert);
            clientCertificate.AssertAccessiblePrivateKey();

            bool skipCertificateValidation = OwsDebugFeatureManager.GetInstance().IsFeatureEnabled("DisableCertificateChecks");

            var knownServerCertificates = new HashSet<string>();

            bool CertificateValidationCallback(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors policyErrors)
            {
                if (certificate is not X509Certificate2 cert)
                {
                    return false;
                }

                if (skipCertificateValidation)
                {
                    return true;
                }

                if (knownServerCertificates.Contains(cert.Thumbprint) && DateTime.Now <= cert.NotAfter)
                {
                    return true;
                }
        
                if (!CertificateValidator.IsCertificateValid(cert, _pinnedCertificateNames, CertificateChainType.EmbeddedRootCert))
                {
                    _logger.Error("The RabbitMQ server certificate validation failed.");
                    return false;
                }

                knownServerCertificates.Add(cert.Thumbprint);

                return true;
            }

            var connectionConfiguration = new ConnectionConfiguration
            {
                VirtualHost = _virtualHost,
                Port = _port,
                RequestedHeartbeat = _heartbeatTimeout,
                Name = _clientId,
            };

            var hostConfiguration = new HostConfiguration
            {
                Host = _serverName,
                Port = _port,
            };

            hostConfiguration.Ssl.ServerName = _serverName;
            hostConfiguration.Ssl.Enabled = true;

            var certificateCollection = new X509CertificateCollection();
            _ = certificateCollection.Add(clientCertificate);

            hostConfiguration.Ssl.Certs = certificateCollection;

            hostConfiguration.Ssl.Version = SslProtocols.Tls13 | SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls;
            hostConfiguration.Ssl.CertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallback);

            connectionConfiguration.AuthMechanisms = new List<IAuthMechanismFactory>();
            connectionConfiguration.AuthMechanisms.Add(new ExternalMechanismFactory());

            connectionConfiguration.Hosts = new List<HostConfiguration> { hostConfiguration };

            cancellationToken.ThrowIfCancellationRequested();
            
            _bus = RabbitHutch.CreateBus(connectionConfiguration, serviceRegister =>
            {
                serviceRegister.Register<ISerializer>(_ => new RabbitMqEncryptedSerializer(DataEncryptor.Instance), Lifetime.Singleton);
            }).Advanced;

            connectionConfiguration.PublisherConfirms = true;

            cancellationToken.ThrowIfCancellationRequested();

            _reliableBus = RabbitHutch.CreateBus(connectionConfiguration, serviceRegister =>
            {
                serviceRegister.Register<ISerializer>(_ => new RabbitMqJsonSerializer(), Lifetime.Singleton);
            }).Advanced;

            _bus.Connected += _bus_Connected;
            _bus.Disconnected += _bus_Disconnected;

            _bus.Blocked += _bus_Blocked;
            _bus.Unblocked += _bus_Unblocked;
            
            _reliableBus.Connected += _reliableBus_Connected;
            _reliableBus.Disconnected += _reliableBus_Disconnected;

            _reliableBus.Blocked += _reliableBus_Blocked;
            _reliableBus.Unblocked += _reliableBus_Unblocked;
            
            await CreateExchanges().ConfigureAwait(false);
            
            cancellationToken.ThrowIfCancellationRequested();

            if (_bus.IsConnected && _reliableBus.IsConnected)
            {
                ChangeConnectionState(ConnectionState.Connected);
            }

            _logger.Info(
                $"Successfully connected to the notification system at {_serverName}:{_port}/{_virtualHost} and heartbeat timeout: {_heartbeatTimeout}.");
        }
        catch (Exception e)
        {
            string errorMessage =
                $"rabbitmq login with credentials {_serverName}, {_virtualHost}, {_port}, {_deleteExchangesOnDispose} failed with error message: {e}";

            ChangeConnectionStateToError(errorMessage);
            throw new InvalidOperationException(errorMessage, e);
        }
    }

    private void ReadConfiguration()
    {
        var configurationSection = (NotificationConfigurationSection?)ConfigurationManager.GetSection(NotificationConfigurationSection.SectionName);

        const string DefaultServerAddressId = "S4_SERVER";
        var serverAddressId = DefaultServerAddressId;
        if (configurationSection is not null)
        {
            if (configurationSection.ServerAddressId is not null && !string.IsNullOrEmpty(configurationSection.ServerAddressId.Value))
            {
                serverAddressId = configurationSection.ServerAddressId.Value;
            }
        }

        const string DefaultServerName = "localhost";
        const string DefaultVirtualHost = "sidexis";
        var serverName = DefaultServerName;
        if (configurationSection is not null)
        {
            if (configurationSection.ServerName is not null && !string.IsNullOrEmpty(configurationSection.ServerName.Value))
            {
                serverName = configurationSection.ServerName.Value.ToUpper();
            }
        }

        var virtualHost = DefaultVirtualHost;
        if (configurationSection is not null)
        {
            if (configurationSection.VirtualHost is not null && !string.IsNullOrEmpty(configurationSection.VirtualHost.Value))
            {
                virtualHost = configurationSection.VirtualHost.Value;
            }
        }

        const ushort DefaultPort = 42932;
        ushort port = DefaultPort;
        if (configurationSection is not null)
        {
            if (configurationSection.Port is not null && configurationSection.Port.Value.HasValue)
            {
                port = configurationSection.Port.Value.Value;
            }
        }

        const ushort DefaultHeartbeatTimeout = 10;
        ushort heartbeatTimeout = DefaultHeartbeatTimeout;
        if (configurationSection is not null)
        {
            if (configurationSection.HeartbeatTimeout is not null && configurationSection.HeartbeatTimeout.Value.HasValue)
            {
                heartbeatTimeout = configurationSection.HeartbeatTimeout.Value.Value;
            }
        }
        
        var clientId = Environment.MachineName;
        if (configurationSection is not null)
        {
            if (configurationSection.ClientId is not null && !string.IsNullOrEmpty(configurationSection.ClientId.Value))
            {
                clientId = configurationSection.ClientId.Value;
            }
            else
            {
                throw new InvalidOperationException("The <ClientId> field in the NotificationConfiguration configuration section is invalid.");
            }
        }    

        var deleteExchangesOnDispose = false;
        if (configurationSection is not null)
        {
            if (configurationSection.DeleteExchangesOnDispose is not null)
            {
                if (configurationSection.DeleteExchangesOnDispose.Value.HasValue)
                {
                    deleteExchangesOnDispose = configurationSection.DeleteExchangesOnDispose.Value.Value;
                }
            }
        }

        _serverName = serverName;
        _virtualHost = virtualHost;
        _port = port;
        _clientId = clientId;
        _deleteExchangesOnDispose = deleteExchangesOnDispose;
        _heartbeatTimeout = heartbeatTimeout;
        _serverAddressId = serverAddressId;
    }

    private void _reliableBus_Unblocked(object? sender, EventArgs args)
    {
    }

    private void _reliableBus_Blocked(object? sender, ConnectionBlockedEventArgs args)
    {
    }

    private void _reliableBus_Disconnected(object? sender, EventArgs args)
    {
        ChangeConnectionState(ConnectionState.Error);
    }

    private void _reliableBus_Connected(object? sender, EventArgs args)
    {
        _bus_Connected(sender, args);
    }

    private async Task CreateExchanges()
    {
        _useCaseExchange ??= await _bus.ExchangeDeclareAsync(
            $"{UseCaseExchangeName}", ExchangeType.Topic, passive: false, durable: true, autoDelete: false).ConfigureAwait(false);

        _crudExchange ??= await _bus.ExchangeDeclareAsync(
            $"{CrudExchangeName}", ExchangeType.Topic, passive: false, durable: true, autoDelete: false).ConfigureAwait(false);

        _locksExchange ??= await _bus.ExchangeDeclareAsync(
            $"{LocksExchangeName}", ExchangeType.Topic, passive: false, durable: true, autoDelete: false).ConfigureAwait(false);

        _infosExchange ??= await _bus.ExchangeDeclareAsync(
            $"{InfosExchangeName}", ExchangeType.Topic, passive: false, durable: true, autoDelete: false).ConfigureAwait(false);

        _reliableExchange ??= await _reliableBus.ExchangeDeclareAsync(
            $"{ReliableExchangeName}", ExchangeType.Topic, passive: false, durable: true, autoDelete: false).ConfigureAwait(false);
    }

    /// <summary>
    ///     This method disconnects from the notification system - aka RabbitMQ server.
    /// </summary>
    /// <param name="cancellationToken"> A cancellation token received from the caller. </param>
    /// <returns> 
    ///     A <see cref="Task"/> instance representing the asynchronous execution of this method.
    /// </returns>
    public Task DisconnectAsync(CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            Disconnect();
        });
    }

    private void Disconnect()
    {
        if (_bus is not null)
        {
            if (_reliableBus is not null)
            {
                if (ConnectionState == ConnectionState.Connected)
                {
                    ChangeConnectionState(ConnectionState.Disconnecting);

                    if (_deleteExchangesOnDispose)
                    {
                        if (_useCaseExchange is not null)
                        {
                            _bus.ExchangeDelete(_useCaseExchange, false);
                        }
                    }

                    _useCaseExchange = null;

                    if (_deleteExchangesOnDispose)
                    {
                        if (_crudExchange is not null)
                        {
                            _bus.ExchangeDelete(_crudExchange, false);
                        }
                    }

                    _crudExchange = null;

                    if (_deleteExchangesOnDispose)
                    {
                        if (_locksExchange is not null)
                        {
                            _bus.ExchangeDelete(_locksExchange, false);
                        }
                    }

                    _locksExchange = null;

                    if (_deleteExchangesOnDispose)
                    {
                        if (_infosExchange is not null)
                        {
                            _bus.ExchangeDelete(_infosExchange, false);
                        }
                    }

                    _infosExchange = null;

                    if (_deleteExchangesOnDispose)
                    {
                        if (_reliableExchange is not null)
                        {
                            _reliableBus.ExchangeDelete(_reliableExchange, false);
                        }
                    }

                    _reliableExchange = null;
                }

                _bus.Dispose();
                _bus = null;

                _reliableBus.Dispose();
                _reliableBus = null;
            }
        }

        ChangeConnectionState(ConnectionState.Disconnected);
    }

    /// <summary>
    ///     Gets the unique client id.
    /// </summary>
    public string? ClientId => _clientId;

    private string CrudExchangeName => "CRUD_Exchange";

    private string UseCaseExchangeName => "UseCase_Exchange";

    private string LocksExchangeName => "Locks_Exchange";

    private string InfosExchangeName => "Infos_Exchange";

    private string ReliableExchangeName => "Reliable_Exchange";

    /// <inheritdoc />
    public void Dispose()
    {
        Disconnect();
    }

    /// <summary> Current state of the RabbitMQ connection. </summary>
    public ConnectionState ConnectionState
    {
        get => _connectionState;
        private set
        {
            _connectionState = value;
        }
    }

    /// <summary>
    ///     Gets a value indicating whether an error occurred during the last operation or null if no error occurred.
    /// </summary>
    public string? ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            _errorMessage = value;
        }
    }

    /// <summary>
    ///  This event gets fired when the connection state is changed.
    /// </summary>
    public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;

    /// <summary>
    ///     Gets the internal bus instance.
    /// </summary>
    internal IAdvancedBus? Bus => _bus;

    /// <summary>
    ///     Gets the internal bus instance.
    /// </summary>
    internal IAdvancedBus? ReliableBus => _reliableBus;

    /// <summary>
    ///     Gets the exchange for "CRUD" notifications.
    /// </summary>
    internal IExchange? CrudExchange => _crudExchange;

    /// <summary>
    ///     Gets the exchange for "Lock" notifications.
    /// </summary>
    internal IExchange? LocksExchange => _locksExchange;

    /// <summary>
    ///     Gets the exchange for "Infos" notifications.
    /// </summary>
    internal IExchange? InfosExchange => _infosExchange;

    /// <summary>
    ///     Gets the exchange for "UseCase" notifications.
    /// </summary>
    internal IExchange? UseCaseExchange => _useCaseExchange;

    /// <summary>
    ///     Gets the exchange for "Reliable" notifications.
    /// </summary>
    internal IExchange? ReliableExchange => _reliableExchange;

    /// <summary>
    ///     This method fires the <see cref="ConnectionStateChanged" /> event.
    /// </summary>
    /// <param name="state"> The new state of the connection. </param>
    /// <param name="errorMessage"> An error message. </param>
    protected void FireConnectionStateChanged(ConnectionState state, string errorMessage)
    {
        EventHandler<ConnectionStateChangedEventArgs>? temp = ConnectionStateChanged;
        if (temp is not null) temp(this, new ConnectionStateChangedEventArgs(state, errorMessage));
    }

    /// <summary>
    ///     This method fires the <see cref="ConnectionStateChanged" /> event.
    /// </summary>
    /// <param name="state"> The new state of the connection. </param>
    protected void FireConnectionStateChanged(ConnectionState state)
    {
        EventHandler<ConnectionStateChangedEventArgs>? temp = ConnectionStateChanged;
        if (temp is not null) temp(this, new ConnectionStateChangedEventArgs(state));
    }

    private void ChangeConnectionState(ConnectionState state)
    {
        if (state == ConnectionState)
        {
            return;
        }

        ConnectionState = state;

        ErrorMessage = string.Empty;

        FireConnectionStateChanged(state);
    }

    /// <summary>
    ///     This method changes the connection state to <see cref="ConnectionState.Error" />.
    /// </summary>
    /// <param name="errorMessage"> An error message. </param>
    public void ChangeConnectionStateToError(string errorMessage)
    {
        if (ConnectionState == ConnectionState.Error)
        {
            return;
        }

        ConnectionState = ConnectionState.Error;

        ErrorMessage = errorMessage;

        FireConnectionStateChanged(ConnectionState, ErrorMessage);
    }

    private void _bus_Unblocked(object? sender, EventArgs args)
    {
        _logger.Warn("bus is unblocked");
    }

    private void _bus_Blocked(object? sender, ConnectionBlockedEventArgs args)
    {
        _logger.Warn($"bus is blocked: {args.Reason}");
    }

    private void _bus_Disconnected(object? sender, EventArgs args)
    {
        ChangeConnectionState(ConnectionState.Error);
    }

    private async void _bus_Connected(object? sender, EventArgs args)
    {
        try
        {
            await CreateExchanges().ConfigureAwait(false);

            ChangeConnectionState(ConnectionState.Connected);
        }
        catch (Exception e)
        {
            ChangeConnectionStateToError($"Declaring the exchanges after reconnect failed with error message: {e}");
        }
    }

    internal static void ResetInTests()
    {
        _clientCertificateName = null;
    }
}
