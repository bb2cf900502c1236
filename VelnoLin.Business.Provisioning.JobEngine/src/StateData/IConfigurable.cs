namespace VelnoLin.Business.Provisioning.StateData
{
    /// <summary>
    /// Wizard state data that takes its defaults from a settings object.
    /// </summary>
    public interface IConfigurable<in TSettings>
    {
        void Configure(TSettings settings);
    }
}
