namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// An external program a provisioning step starts: its key, display name and path.
    /// </summary>
    public class ExternalToolSettings : ISettings
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
