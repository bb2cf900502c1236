using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;

namespace Services.Tests
{
    /// <summary>Test double: a logger that drops everything.</summary>
    internal class NullLogger : ILogger
    {
        /// <summary>
        /// All levels report disabled, so callers that check before formatting skip their messages.
        /// </summary>
        public bool IsDebugEnabled => false;
        public bool IsErrorEnabled => false;
        /// <summary>
        /// IsInfoEnabled and the two Info overloads are virtual, so a derived double can capture
        /// info output.
        /// </summary>
        public virtual bool IsInfoEnabled => false;
        public bool IsWarnEnabled => false;
        public void Debug(object message, Exception exception) { }
        public void Debug(object message) { }
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }
        public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
        public void DebugFormat(string format, object arg0, object arg1) { }
        public void DebugFormat(string format, object arg0) { }
        public void DebugFormat(string format, params object[] args) { }
        public void Error(object message, Exception exception) { }
        public void Error(object message) { }
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
        public void ErrorFormat(string format, object arg0, object arg1) { }
        public void ErrorFormat(string format, object arg0) { }
        public void ErrorFormat(string format, params object[] args) { }
        public virtual void Info(object message, Exception exception) { }
        public virtual void Info(object message) { }
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }
        public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
        public void InfoFormat(string format, object arg0, object arg1) { }
        public void InfoFormat(string format, object arg0) { }
        public void InfoFormat(string format, params object[] args) { }
        public void Warn(object message, Exception exception) { }
        public void Warn(object message) { }
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }
        public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
        public void WarnFormat(string format, object arg0, object arg1) { }
        public void WarnFormat(string format, object arg0) { }
        public void WarnFormat(string format, params object[] args) { }
    }

    /// <summary>Test double: hands out <see cref="NullLogger"/>s.</summary>
    internal sealed class NullLoggerService : ILoggerService
    {
        /// <summary>
        /// Each call returns a new logger; no state is shared between them.
        /// </summary>
        public ILogger GetLogger(string name) => new NullLogger();
        public ILogger GetLogger(Type type) => new NullLogger();
        public ILogger GetLogger(string name, string repositoryKey) => new NullLogger();
        public ILogger GetLogger(Type type, string repositoryKey) => new NullLogger();
        public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
        public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
        public string GetLoggerDefaultOutputDirectory() => string.Empty;
        /// <summary>
        /// Always reports that the directory was not set.
        /// </summary>
        public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
    }

    /// <summary>Test double: a notification manager without a broker; it records registered types.</summary>
    internal sealed class FakeNotificationManager : INotificationManager
    {
        /// <summary>
        /// Only registrations through the Type overload are recorded. A TypeRegistrationRequest
        /// registration is ignored and never counts as registered.
        /// </summary>
        private readonly List<Type> _types = new List<Type>();

        /// <summary>
        /// Never raised.
        /// </summary>
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public void RegisterNotificationType(TypeRegistrationRequest registrationRequest) { }
        public void RegisterNotificationType(Type type) => _types.Add(type);
        public bool CanRegisterNotificationType(NotificationContext context, Type notificationType) => true;
        public void RegisterMigrator(IMigrator migrator) { }
        /// <summary>
        /// List.Remove drops one occurrence, so a type registered twice stays registered after one
        /// unregister.
        /// </summary>
        public void UnregisterNotificationType(Type type) => _types.Remove(type);
        public void UnregisterMigrator(IMigrator migrator) { }
        public void ClearRegistrations() => _types.Clear();
        /// <summary>
        /// The context is ignored; the lookup is by type only.
        /// </summary>
        public bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType) => _types.Contains(notificationType);
        public bool IsNotificationTypeRegistered(Type notificationType) => _types.Contains(notificationType);
        public IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType) => new NotificationRegistryItem[0];
        /// <summary>
        /// Exposes the live list, so later registrations show up in a reference taken earlier.
        /// </summary>
        public IReadOnlyCollection<Type> NotificationTypes => _types;
        public ConnectionState ConnectionState => default(ConnectionState);
        public string ErrorMessage => null;
        /// <summary>
        /// Fixed per instance; ClientId is its string form.
        /// </summary>
        public Guid ClientGuid { get; } = Guid.NewGuid();
        public string ClientId => ClientGuid.ToString();
        public void ChangeConnectionStateToError(string errorMessage) { }
        public void Dispose() { }
    }

    /// <summary>Test double: a receiving manager without a broker.</summary>
    internal sealed class FakeNotificationReceivingManager : INotificationReceivingManager
    {
        /// <summary>
        /// Subscribing returns null instead of a response, and unsubscribing ignores what it is
        /// given.
        /// </summary>
        public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public string ClientId => "test";
        public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
            where TDto : class, INotification => null;
        public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
            where TDto : class, INotification => Task.FromResult<NotificationSubscriptionResponse>(null);
        public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription) { }
        public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public void Dispose() { }
    }
}
