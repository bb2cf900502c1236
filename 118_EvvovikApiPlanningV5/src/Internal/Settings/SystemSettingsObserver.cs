/*
 * Watches the site and HIPAA configuration-changed events and, on either one, builds a fresh
 * ISystemSettings from the factory and passes it to the callback. The constructor subscribes with
 * the publisher-thread option, so the callback runs on whichever thread publishes the event.
 * Dispose unsubscribes both tokens and then tells the owner through onDisposed.
 */
namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    using System;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Events;
    using Runtime.Settings;
    
    internal sealed class SystemSettingsObserver : IDisposable
    {
        private readonly Action<ISystemSettings> _callback;
        private readonly Func<ISystemSettings> _systemSettingsFactory;
        /// <summary>
        /// Called with this observer during disposal so the owner can release it.
        /// </summary>
        private readonly Action<SystemSettingsObserver> _onDisposed;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IOwsSubscriptionToken _siteConfigSubscriptionToken;
        private readonly IOwsSubscriptionToken _hipaaConfigSubscriptionToken;
        /// <summary>
        /// Set only after unsubscribing and notifying the owner, so calls after the first completed
        /// Dispose return at once.
        /// </summary>
        private bool _isDisposed;
        
        public SystemSettingsObserver(Action<ISystemSettings> callback, Func<ISystemSettings> systemSettingsFactory, IOwsEventAggregator eventAggregator, Action<SystemSettingsObserver> onDisposed)
        {
            _callback = callback;
            _systemSettingsFactory = systemSettingsFactory;
            _onDisposed = onDisposed;
            _eventAggregator = eventAggregator;
            _siteConfigSubscriptionToken = _eventAggregator.GetEvent<SiteConfigurationChangedEvent>().Subscribe(new Action<ConfigurationChangedArgs>(OnSiteConfigurationChanged), OwsThreadOption.PublisherThread);
            // The HIPAA payload is wrapped in event args that the handler never reads.
            _hipaaConfigSubscriptionToken = _eventAggregator.GetEvent<ConfigurationSaveEvents.HipaaConfigurationChangedEvent>().Subscribe(configuration => OnHipaaConfigurationChanged(new HipaaConfigurationChangedEventArgs(configuration)), OwsThreadOption.PublisherThread);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            _eventAggregator.GetEvent<SiteConfigurationChangedEvent>().Unsubscribe(_siteConfigSubscriptionToken);
            _eventAggregator.GetEvent<ConfigurationSaveEvents.HipaaConfigurationChangedEvent>().Unsubscribe(_hipaaConfigSubscriptionToken);
            try
            {
                // Exceptions from the owner's handler are swallowed so that _isDisposed is still
                // set.
                _onDisposed?.Invoke(this);
            }
            catch
            {
            }
            _isDisposed = true;
        }
        
        private void OnHipaaConfigurationChanged(HipaaConfigurationChangedEventArgs eventArgs)
        {
            // The factory is called on each event, so the callback gets settings read at that
            // moment rather than a cached copy.
            _callback(_systemSettingsFactory());
        }
        
        private void OnSiteConfigurationChanged(ConfigurationChangedArgs eventArgs)
        {
            _callback(_systemSettingsFactory());
        }
    }
}
