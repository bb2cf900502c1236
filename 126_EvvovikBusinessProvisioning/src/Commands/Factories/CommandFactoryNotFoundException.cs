/*
 * Exception carrying only a caller-supplied message, which is passed unchanged to Exception.
 */
using System;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class CommandFactoryNotFoundException : Exception
    {
        public CommandFactoryNotFoundException(string message) : base(message)
        {
        }
    }
}
