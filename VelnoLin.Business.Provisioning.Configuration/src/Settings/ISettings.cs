namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// Marks a settings object that an <see cref="Provider.ISettingsProvider{TSettings}"/> hands out.
    /// </summary>
    public interface ISettings
    {
    }
}
