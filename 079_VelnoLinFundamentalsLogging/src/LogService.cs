using System;
using System.Configuration.Provider;
using System.Threading;
using System.Web.Configuration;
using VelnoLin.Fundamentals.Logging.Properties;

namespace VelnoLin.Fundamentals.Logging
{
    /// <summary>
    /// Gives access to the configured log providers. All state is static, so every instance shares
    /// the same providers and the same default provider.
    /// </summary>
    public class LogService
    {
        private static readonly object Lock = new object();
        /// <summary>
        /// Volatile because the unlocked null check in LoadProviders reads this field outside the
        /// lock, and it must see a fully assigned value.
        /// </summary>
        private static volatile LogProvider _provider = null;
        private static LogProviderCollection _providers;

        /**
         * Provider [Get]
         *
         * [Access Modifiers: Public]
         * @returns [LogProvider]
         */


        public LogProvider Provider
        {
            get
            {
                LoadProviders();
                return _provider;
            }
        }

        /**
         * Providers [Get]
         *
         * Contains all log providers
         *
         * [Access Modifiers: Public]
         * @returns [LogProviderCollection]
         */


        public LogProviderCollection Providers
        {
            get
            {
                // This null check happens without the lock. LoadProviders does its own checks, so
                // calling it more than once does no harm.
                if (_providers == null)
                    LoadProviders();
                return _providers;
            }
        }

        public LogService()
        {
        }

        /**
         * GetProvider method
         *
         * Gets the provider registered under the given name.
         *
         * [Access Modifiers: Public]
         * @params [string name] (Provider identifyer/key)
         * @returns [LogProvider] (Returns the provider registered under the name)
         */

        public static LogProvider GetProvider(string name)
        {
            LoadProviders();
            // Indexing with a name that was not registered is resolved by LogProviderCollection.
            // No ProviderException is raised here.
            return _providers[name];
        }

        /**
         * GetDefaultProvider method
         *
         * Gets a reference to the currently configured default provider.
         *
         * [Access Modifiers: Public]
         * @returns [LogProvider] (Returns current configured default provider)
         */

        public static LogProvider GetDefaultProvider()
        {
            LoadProviders();
            return _provider;
        }

        /**
         * GetDefaultLogger
         *
         * Gets a new ILog instance formed by using the category string as the
         * name of the new ILog instance. If the current LogProvider does not
         * support ILog instances, then a Logger object (implements ILog) will be
         * returned.
         *
         * [Access Modifiers: Public]
         * @params [string category] (Represents name of source or process, experiment, test, etc.)
         * @returns [VelnoLin.Fundamentals.Logging.Contracts.ILog] (Returns a new ILog instance)
         */

        public static VelnoLin.Fundamentals.Logging.Contracts.ILog GetDefaultLogger(string category)
        {
            LoadProviders();
            // LoadProviders either leaves _provider non-null or throws, so dereferencing it here
            // never hits a null default provider.
            return _provider.GetLogger(category);
        }

        /**
         * GetDefaultLogger
         *
         * Gets a new ILog instance formed by using the category string as the
         * name of the new ILog instance. If the current LogProvider does not
         * support ILog instances, then a Logger object (implements ILog) will be
         * returned.
         *
         * Note: This overriden method allows the developer to specify the "floor" level
         * of logging the application and/or individual log instance(s) will
         * be set to. This is important to understand considering, in most cases,
         * the application is responsible for determining whether or not logging
         * occurs. The reason for this is to improve system performance. You can
         * elect not to use the line of logic but it's important to understand
         * when and where in your application lifecycle, a sound engineering
         * decision to use the floor level to potentially prevent
         * "over-handling" by your applicatoin...
         *
         * [Access Modifiers: Public]
         * @params [string category] (Represents name of source or process, experiment, test, etc.)
         * @params [int logLevel] (Represents numeric representaion of desired log level)
         * @returns [VelnoLin.Fundamentals.Logging.Contracts.ILog] (Returns a new ILog instance)
         */

        public static VelnoLin.Fundamentals.Logging.Contracts.ILog GetDefaultLogger(string category, int logLevel)
        {
            LoadProviders();
            return _provider.GetLogger(category, logLevel);
        }

        /**
         * GetDefaultLogger
         *
         * Gets a new ILog instance that is scoped to the passed in user type, enabling
         * rich logging capabilities and context. If the current LogProvider does not
         * support ILog instances, then a Logger object (implements ILog) will be
         * returned.
         *
         * [Access Modifiers: Public]
         * @params [Type type] (Represent system user type)
         * @returns [VelnoLin.Fundamentals.Logging.Contracts.ILog] (Returns a new ILog instance)
         */

        public static VelnoLin.Fundamentals.Logging.Contracts.ILog GetDefaultLogger(Type type)
        {
            LoadProviders();
            return _provider.GetLogger(type);
        }

        /**
         * GetDefaultLogger
         *
         * Gets a new ILog instance that is scoped to the current executing type, enabling
         * rich logging capabilities and context. If the current LogProvider does not
         * support ILog instances, then a Logger object (implements ILog) will be
         * returned.
         *
         * [Access Modifiers: Public]
         * @returns [VelnoLin.Fundamentals.Logging.Contracts.ILog] (Returns a new ILog instance)
         */

        public static VelnoLin.Fundamentals.Logging.Contracts.ILog GetDefaultLogger()
        {
            LoadProviders();
            return _provider.GetLogger();
        }

        /**
         * LoadProviders
         *
         * Loads all registered and configured logging providers.
         *
         * [Access Modifiers: Private]
         * @params [n/a]
         * @returns [n/a]
         */

        private static void LoadProviders()
        {
            // Thread A safety
            if (_provider == null)
            {
                lock (Lock)
                {
                    // This second check inside the lock stops a thread that waited on the lock
                    // from loading the providers a second time.
                    if (_provider == null)
                    {
                        LogServiceSection settings = ConfigurationManagerHelper.GetConfigSectionByType<LogServiceSection>();

                        // A missing section means the configuration file has no log service
                        // settings, so no provider can be built.
                        if (settings == null)
                            throw new ProviderException(ExceptionResources.LogService_ProviderSettingsMissingInConfigurationFile);

                        if (settings.Providers == null)
                            throw new ProviderException(ExceptionResources.LogService_InvalidProviderSettingsInConfigurationFile);

                        // The collection is assigned before instantiation finishes. If
                        // instantiation throws, _providers stays partially filled while _provider
                        // is still null, and the next call tries to load again.
                        _providers = new LogProviderCollection();

                        ProvidersHelper.InstantiateProviders(settings.Providers, _providers, typeof(LogProvider));

                        // The default name comes from configuration, or "Log4netProvider" when the
                        // name is omitted. It must match a registered provider name.
                        _provider = (LogProvider)_providers[settings.DefaultProvider];

                        // _provider is assigned before this check. A name that matches nothing
                        // leaves it null, so every later call tries the whole load again and
                        // throws again.
                        if (_provider == null)
                            throw new ProviderException(ExceptionResources.LogService_UnableToLoadDefaultProvider);
                    }
                }
            }
        }
    }
}
