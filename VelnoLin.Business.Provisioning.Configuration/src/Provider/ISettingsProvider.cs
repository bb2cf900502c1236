namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    /// <summary>
    /// Supplies one kind of settings and describes where they come from for the log.
    /// </summary>
    public interface ISettingsProvider<out TSettings>
    {
        TSettings GetSettings();

        string ToLogMessage();
    }
}
