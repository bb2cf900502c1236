using System.Collections.Generic;

namespace Evvovik.Business.S4Migration.Configuration.Provider
{
    /// <summary>
    /// Gives settings that are told apart by their key (for example the external tools of the migration).
    /// </summary>
    public interface IKeyedSettingsProvider<out TSettings>
    {
        IEnumerable<TSettings> GetSettings();

        string ToLogMessage();
    }
}
