using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Internal.Settings
{
    /// <summary>
    /// Hands out system settings and tracks change observers so that disposing the service disposes
    /// every observer still registered.
    /// </summary>
    internal class SettingsService : ISettingsService, ISettingsGateway, IDisposable
    {
        private readonly Func<ISystemSettings> _systemSettingsFactory;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly List<SystemSettingsObserver> _managedObservers;

        public SettingsService(Func<ISystemSettings> systemSettingsFactory,
                               IOwsEventAggregator eventAggregator)
        {
            _managedObservers = new List<SystemSettingsObserver>();
            _systemSettingsFactory = systemSettingsFactory;
            _eventAggregator = eventAggregator;
        }

        public ISystemSettings GetSystemSettings()
        {
            // Each call invokes the factory, so callers may get a new ISystemSettings instance
            // every time.
            return _systemSettingsFactory();
        }

        /// <summary>
        /// The returned observer removes itself from the managed list through RemoveObserver.
        /// </summary>
        public IDisposable RegisterForChange(Action<ISystemSettings> callback)
        {
            var observerToAdd = new SystemSettingsObserver(callback,
                                                           _systemSettingsFactory,
                                                           _eventAggregator,
                                                           RemoveObserver);
            _managedObservers.Add(observerToAdd);

            return observerToAdd;
        }

        public void Dispose()
        {
            // Iterates a copy because each observer's Dispose can remove it from the list through
            // RemoveObserver.
            foreach (SystemSettingsObserver systemSettingsObserver in _managedObservers.ToList())
                systemSettingsObserver.Dispose();
        }

        private void RemoveObserver(SystemSettingsObserver instance)
        {
            _managedObservers.Remove(instance);
        }
    }
}
