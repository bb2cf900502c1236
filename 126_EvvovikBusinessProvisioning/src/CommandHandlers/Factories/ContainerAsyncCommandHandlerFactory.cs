using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.Factories
{
    /// <summary>
    /// Creates the handler of a command: the class of this assembly that implements
    /// IAsyncCommandHandler&lt;TCommand&gt;, built through its constructor; a parameter marked
    /// [InjectLogger] gets the provisioning's logger of its logger type (an ILogger parameter the
    /// default one), every other parameter comes from the container.
    /// </summary>
    public class ContainerAsyncCommandHandlerFactory : IAsyncCommandHandlerFactory
    {
        private readonly IOwsContainer _container;
        private readonly Func<LoggerType, ILogger> _logger;
        private readonly IReadOnlyDictionary<Type, Type> _handlerTypes;

        /// <param name="logger">The provisioning's logger of a logger type.</param>
        public ContainerAsyncCommandHandlerFactory(IOwsContainer container, Func<LoggerType, ILogger> logger)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _handlerTypes = typeof(ContainerAsyncCommandHandlerFactory).Assembly.GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract)
                .SelectMany(type => type.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IAsyncCommandHandler<>))
                    .Select(i => new { Command = i.GetGenericArguments()[0], Handler = type }))
                .ToDictionary(entry => entry.Command, entry => entry.Handler);
        }

        public IAsyncCommandHandler<TCommand> CreateCommandHandler<TCommand>() where TCommand : ICommand
        {
            if (!_handlerTypes.TryGetValue(typeof(TCommand), out var handlerType))
            {
                throw new InvalidOperationException($"No handler of the command '{typeof(TCommand).Name}' exists.");
            }

            var constructor = handlerType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(ResolveParameter).ToArray();
            return (IAsyncCommandHandler<TCommand>)constructor.Invoke(arguments);
        }

        private object ResolveParameter(ParameterInfo parameter)
        {
            var injectLogger = parameter.GetCustomAttribute<InjectLoggerAttribute>();
            if (injectLogger != null || parameter.ParameterType == typeof(ILogger))
            {
                return _logger(injectLogger?.LoggerType ?? LoggerType.Default);
            }

            return _container.Resolve(parameter.ParameterType);
        }
    }
}
