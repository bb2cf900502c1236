/*
 * Holds configured log providers in a ProviderCollection whose Add admits only LogProvider
 * instances, which lets the name indexer cast each stored entry back.
 */
using System;
using System.Configuration.Provider;
using VelnoLin.Fundamentals.Logging.Properties;

namespace VelnoLin.Fundamentals.Logging
{
    public class LogProviderCollection : ProviderCollection
    {
        public LogProvider this[string name] => (LogProvider)base[name];

        public override void Add(ProviderBase provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider", ExceptionResources.MissingProvider);
            
            // This check runs after the null check, so null input raises ArgumentNullException,
            // not ArgumentException.
            if (!(provider is LogProvider))
                throw new ArgumentException(ExceptionResources.InvalidProviderType, "provider");
            
            base.Add(provider);
        }
    }
}
