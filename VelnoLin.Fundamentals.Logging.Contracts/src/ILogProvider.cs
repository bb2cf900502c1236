using System;

namespace VelnoLin.Fundamentals.Logging.Contracts
{
    /// <summary>
    /// A source of <see cref="ILog"/> instances, registered through the provider model.
    /// </summary>
    public interface ILogProvider
    {
        ILog GetLogger(string name);

        ILog GetLogger(string name, int logLevel);

        ILog GetLogger(Type type);

        ILog GetLogger();
    }
}
