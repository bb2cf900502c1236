/*
 * Thrown by CommandDescriptionFactory.Create when a command type has no registered description.
 */
using System;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class CommandGeneratorNotFoundException : Exception
    {
        public CommandGeneratorNotFoundException(string message) : base(message)
        {
        }
    }
}
