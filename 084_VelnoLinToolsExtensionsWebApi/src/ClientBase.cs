using System;
using System.Net.Http;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Defines the base structure for service clients.
    /// </summary>
    public abstract class ClientBase : IDisposable
    {
        /// <summary>
        /// Every field is set once in the constructor and never reassigned, so derived clients can
        /// rely on the protected accessors being non-null after construction.
        /// </summary>
        private readonly IClientConfiguration _configuration;
        private readonly HttpClient _httpClient;
        private readonly ILogger _log;
        private readonly ISerializer _serializer;

        /// <summary>
        /// Gets the display name of the service the client is tailored for.
        /// </summary>
        public abstract string ServiceName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientBase"/> class.
        /// </summary>
        /// <param name="configuration">The <see cref="IClientConfiguration"/> that provides preconfigured HTTP client and serializer.</param>
        /// <param name="loggerService">The <see cref="ILoggerService"/> that provides a logger instance.</param>
        /// <exception cref="ArgumentNullException"><paramref name="HttpClient"/> of <paramref name="configuration"/> is <see langword="null"/>.<br/>-or-<br/><paramref name="Serializer"/> of <paramref name="configuration"/> is <see langword="null"/>.<br/>-or-<br/><paramref name="loggerService"/> is <see langword="null"/>.</exception>
        protected ClientBase(IClientConfiguration configuration, ILoggerService loggerService)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            // The HTTP client comes from the configuration instead of being created here, so all
            // clients built from one configuration share its handler, client certificate and
            // pinning rules.
            _httpClient = configuration.HttpClient ?? throw new ArgumentNullException(nameof(HttpClient));
            _serializer = configuration.Serializer ?? throw new ArgumentNullException(nameof(Serializer));
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            // The logger is keyed on the runtime type, so entries are attributed to the concrete
            // derived client rather than to this base class.
            _log = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Gets the <see cref="IClientConfiguration"/> for the client to operate on.
        /// </summary>
        protected IClientConfiguration Configuration => _configuration;

        /// <summary>
        /// Gets the <see cref="HttpClient"/> instance for the client to communicate with services.
        /// </summary>
        protected HttpClient HttpClient => _httpClient;

        /// <summary>
        /// Gets the <see cref="ILogger"/> instance for logging the client's actions.
        /// </summary>
        protected ILogger Log => _log;

        /// <summary>
        /// Gets the <see cref="ISerializer"/> instance for handling serialized data.
        /// </summary>
        protected ISerializer Serializer => _serializer;

        #region IDisposable

        /// <summary>
        /// Releases all resources used by this <see cref="ClientBase"/> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps the standard dispose pattern intact for derived
            // classes that add a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="ClientBase"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The HTTP client is owned by the configuration and shared by every client built from
            // it, so it is left to the configuration and not disposed here.
        }

        #endregion
    }
}
