/*
 * Maps each registered command type to a parameterless factory delegate, collected from the
 * contextual factories once when the instance is built. Commands are then created by looking up
 * their Type, so an unregistered type fails with CommandFactoryNotFoundException.
 */
namespace Evvovik.Business.Provisioning.Commands.Factories;

using Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

public class CommandFactory
{
    private readonly IReadOnlyDictionary<Type, Func<ICommand>> _commandFactoryDictionary;

    public CommandFactory(IEnumerable<IContextualCommandFactory> contextualCommandFactories)
    {
        _commandFactoryDictionary = CommandFactoryExtensions.BuildFactoryMethodDictionary(contextualCommandFactories);
    }

    /// <summary>
    /// Returns a new array, so callers get a snapshot and never reach the dictionary's own key
    /// collection.
    /// </summary>
    public IEnumerable<Type> RegisteredCommandTypes => _commandFactoryDictionary.Keys.ToArray();

    public IEnumerable<ICommand> Create(IEnumerable<Type> commandTypes)
    {
        // Select is lazy: nothing is created, and no missing type throws, until the result is
        // enumerated, and each enumeration builds fresh instances.
        return commandTypes.Select(InternalCreate);
    }

    public ICommand Create(Type commandType)
    {
        return InternalCreate(commandType);
    }

    private ICommand InternalCreate(Type commandType)
    {
        if (!_commandFactoryDictionary.TryGetValue(commandType, out var factoryMethod))
        {
            throw new CommandFactoryNotFoundException($"Unable to generate command of type '{commandType.Name}' cannot be generated");
        }

        return factoryMethod();
    }
}
