namespace Evvovik.Business.Provisioning.Commands.Factories
{
    /// <summary>
    /// Marks a factory whose public methods with <see cref="Attributes.CommandFactoryMethodAttribute"/> create commands from
    /// the provisioning model; <see cref="CommandFactory"/> collects them.
    /// </summary>
    public interface IContextualCommandFactory
    {
    }
}
