namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    using System;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Runtime.Settings;
    
    /// <summary>
    /// Forwards site and privacy configuration changes to a callback, building fresh system
    /// settings from the factory on every event. Stays subscribed until disposed.
    /// </summary>
    internal sealed class SystemSettingsObserver : IDisposable
    {
        private readonly global::System.Action<global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings> _callback;
        private readonly global::System.Func<global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings> _systemSettingsFactory;
        private readonly global::System.Action<SystemSettingsObserver> _onDisposed;
        private readonly global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator _eventAggregator;
        private readonly global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsSubscriptionToken _siteConfigSubscriptionToken;
        private readonly global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsSubscriptionToken _hipaaConfigSubscriptionToken;
        private bool _isDisposed;
        
        public SystemSettingsObserver(global::System.Action<global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings> callback, global::System.Func<global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings> systemSettingsFactory, global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator eventAggregator, global::System.Action<SystemSettingsObserver> onDisposed)
        {
            _callback = callback;
            _systemSettingsFactory = systemSettingsFactory;
            _onDisposed = onDisposed;
            _eventAggregator = eventAggregator;
            // Both subscriptions are made in the constructor, so a handler can run as soon as the
            // constructor returns. Their tokens are kept so that Dispose can remove exactly these
            // subscriptions.
            _siteConfigSubscriptionToken = ((global::VelnoLin.Tools.Extensions.Events.OwsCompositePresentationEvent<global::VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedArgs>)((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator)_eventAggregator).GetEvent<global::VelnoLin.Business.Model.Contracts.Events.SiteConfigurationChangedEvent>()).Subscribe(new global::System.Action<global::VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedArgs>(OnSiteConfigurationChanged), (global::VelnoLin.Tools.Extensions.Events.Contracts.OwsThreadOption)0);
            _hipaaConfigSubscriptionToken = ((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator)_eventAggregator).GetEvent<global::Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent>().Subscribe(configuration => OnHipaaConfigurationChanged(new global::VelnoLin.Business.Model.Contracts.Events.HipaaConfigurationChangedEventArgs(configuration)), (global::VelnoLin.Tools.Extensions.Events.Contracts.OwsThreadOption)0);
        }
        
        public void Dispose()
        {
            Dispose(true);
            global::System.GC.SuppressFinalize((object)this);
        }
        
        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here and never unsubscribe or notify twice.
            if (_isDisposed)
                return;
            ((global::VelnoLin.Tools.Extensions.Events.OwsEventBase)((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator)_eventAggregator).GetEvent<global::VelnoLin.Business.Model.Contracts.Events.SiteConfigurationChangedEvent>()).Unsubscribe((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsSubscriptionToken)_siteConfigSubscriptionToken);
            ((global::VelnoLin.Tools.Extensions.Events.OwsEventBase)((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator)_eventAggregator).GetEvent<global::Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent>()).Unsubscribe((global::VelnoLin.Tools.Extensions.Events.Contracts.IOwsSubscriptionToken)_hipaaConfigSubscriptionToken);
            // Exceptions from the disposal listener are swallowed, so disposal still completes and
            // the observer is marked disposed.
            try
            {
                _onDisposed?.Invoke(this);
            }
            catch
            {
            }
            // The flag is set only after unsubscribing and notifying. If an Unsubscribe call
            // throws, the flag stays unset, and a later Dispose repeats every step.
            _isDisposed = true;
        }
        
        /// <summary>
        /// The event arguments are ignored. Each change hands the callback a new settings object,
        /// not the one it had before.
        /// </summary>
        private void OnHipaaConfigurationChanged(global::VelnoLin.Business.Model.Contracts.Events.HipaaConfigurationChangedEventArgs obj)
        {
            _callback((global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings)_systemSettingsFactory());
        }
        
        /// <summary>
        /// Same as the privacy handler. A site change also rebuilds the whole settings object
        /// through the factory.
        /// </summary>
        private void OnSiteConfigurationChanged(global::VelnoLin.Business.Model.Contracts.Events.ConfigurationChangedArgs obj)
        {
            _callback((global::Evvovik.Api.Planning.V5.Runtime.Settings.ISystemSettings)_systemSettingsFactory());
        }
    }
}
