using Evvovik.Api.Planning.V4.Runtime.Settings;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// What the program's settings dialog offers an extension's settings view: the settings, and the way to report
    /// that the view's values were changed or are (in)valid.
    /// </summary>
    public interface ISettingsHostStub
    {
        ISettingsGateway SettingsGateway { get; }

        void UpdateState(bool isModified, bool isValid);
    }
}
