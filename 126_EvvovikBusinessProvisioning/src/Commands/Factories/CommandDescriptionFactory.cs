/*
 * Builds one description delegate per registered command type at construction and keeps them in a
 * read-only map keyed by type; Create looks up the delegate and invokes it on every call, so the
 * text is produced anew each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Provisioning.Extensions;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class CommandDescriptionFactory
    {
        private readonly IReadOnlyDictionary<Type, Func<string>> _commandDescriptions;

        public CommandDescriptionFactory(IEnumerable<Type> registeredInstallerCommandTypes)
        {
            // ToDictionary throws ArgumentException if the same type appears twice in the input.
            _commandDescriptions = registeredInstallerCommandTypes
                .Select(commandType => new { CommandType = commandType, Description = commandType.CreateCommandDescriptionFactory() })
                .ToDictionary(keySel => keySel.CommandType, valSel => valSel.Description);
        }

        public string Create(Type commandType)
        {
            if(!(_commandDescriptions.TryGetValue(commandType, out var description)))
            {
                throw new CommandGeneratorNotFoundException($"Unable to find description to command of type '{commandType.Name}'");
            }

            return description();
        }
    }
}
