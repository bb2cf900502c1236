using System;

namespace Evvovik.Business.Provisioning
{
    /// <summary>
    /// An exception that indicates that the description is not available for a command type.
    /// </summary>
    public class CommandDescriptionNotFoundException : Exception
    {
        /// <summary>
        /// Constructs an instance of type <see cref="CommandDescriptionNotFoundException"/>.
        /// </summary>
        /// <param name="message"></param>
        public CommandDescriptionNotFoundException(string message) : base(message)
        {
        }
    }
}
