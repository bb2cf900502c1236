using System;

namespace Evvovik.Business.Provisioning
{
    /// <summary>
    /// Description attribute for a single server provisioning command type. It allows to get the description (just a short description of the command) by the
    /// command type using reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Constructs a new instance of type <see cref="CommandDescriptionAttribute"/>. 
        /// </summary>
        /// <param name="resourceType">The resource type.</param>
        /// <param name="resourceName">The resource name.</param>
        public CommandDescriptionAttribute(Type resourceType, string resourceName)
        {
            // This runs whenever the attribute is read through reflection, so a missing or
            // non-string resource makes that reflection call throw.
            string description = ResourceHelper.TryGetResourceValue<string>(resourceType, resourceName);
            Description = description ?? throw new CommandDescriptionNotFoundException("Unable to find command description " + resourceType.Name + "." + resourceName);
        }

        /// <summary>
        /// The description of the command.
        /// </summary>
        public string Description { get; protected set; }
    }
}
