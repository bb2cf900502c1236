namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
    /// <summary>
    /// The settings service the contexts hand to an extension; settings views reach the same service as their
    /// <see cref="ISettingsGateway"/>.
    /// </summary>
    public interface ISettingsService : ISettingsGateway
    {
    }
}
