/*
 * Declares an abstract provider-model base that joins ProviderBase with ILogProvider and leaves
 * every logger lookup overload for subclasses to implement.
 */
using System;
using System.Configuration.Provider;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Logging.Properties;

namespace VelnoLin.Fundamentals.Logging
{
    public abstract class LogProvider : ProviderBase, ILogProvider
    {
        public abstract ILog GetLogger(string name);
        public abstract ILog GetLogger(string name, int logLevel);
        public abstract ILog GetLogger(Type type);
        public abstract ILog GetLogger();
    }
}
