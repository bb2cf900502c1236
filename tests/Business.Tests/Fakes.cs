using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Business.Tests
{
    /// <summary>Test double: a global configuration store that keeps the last stored <typeparamref name="TStored"/> and counts the stores.</summary>
    internal sealed class FakeConfiguration<TStored> : IOwsCategorizedConfiguration where TStored : class
    {
        /// <summary>
        /// Holds whatever the last global store passed in, or null when that value was not a
        /// TStored.
        /// </summary>
        public TStored Stored { get; set; }
        public int StoreCount { get; private set; }

        /// <summary>
        /// Returns null when nothing is stored yet or when the stored value is not a T.
        /// </summary>
        public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration => Stored as T;
        public void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration
        {
            StoreCount++;
            // A configuration that is not a TStored still counts as a store but replaces Stored
            // with null.
            Stored = configuration as TStored;
        }

        /// <summary>
        /// Only the synchronous global load and store are faked. Every other member throws
        /// NotSupportedException, so a test that reaches one fails at once.
        /// </summary>
        public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public void StoreGlobalConfigurationFor(Stream data, string key) => throw new NotSupportedException();
        public void StoreStationSpecificConfigurationFor(Stream data, string key) => throw new NotSupportedException();
        public Stream TryLoadGlobalConfigurationFor(string key) => throw new NotSupportedException();
        public Stream TryLoadStationSpecificConfigurationFor(string key) => throw new NotSupportedException();
        public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        public Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
    }

    /// <summary>Test double: a UI dispatcher context that runs every call on the calling thread.</summary>
    internal sealed class DirectDispatcherContext : IUIDispatcherContext
    {
        /// <summary>
        /// Always false, so callers that check it first run the action directly.
        /// </summary>
        public bool IsDispatchRequired => false;

        public void Invoke(Action action) => action();

        /// <summary>
        /// Runs synchronously like Invoke, so queued work has finished when the call returns.
        /// </summary>
        public void BeginInvoke(Action action) => action();
    }

    /// <summary>Test double: a notification sender that records the published requests.</summary>
    internal sealed class RecordingSendingManager : INotificationSendingManager
    {
        public List<PublishNotificationRequest> Requests { get; } = new List<PublishNotificationRequest>();

        public Guid ClientGuid => Guid.Empty;

        public string ServerAddressId => string.Empty;

        public void Initialize()
        {
        }

        public Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken = default)
        {
            // One entry per publish, from either the async or the synchronous method; entries are
            // never removed.
            Requests.Add(request);
            return Task.CompletedTask;
        }

        public void PublishNotification(PublishNotificationRequest request) => Requests.Add(request);

        public void Dispose()
        {
        }
    }
}
