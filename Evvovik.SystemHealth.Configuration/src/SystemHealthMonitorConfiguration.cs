using System.Configuration;

namespace Evvovik.SystemHealth.Configuration
{
    /// <summary>
    /// Cycles of the health monitors: how often the server polls, how often the client repeats a
    /// warning popup.
    /// </summary>
    public class SystemHealthMonitorConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("pollcycle")]
        public CycleConfiguration Pollcycle => (CycleConfiguration)base["pollcycle"];

        [ConfigurationProperty("popupcycle")]
        public CycleConfiguration Popupcycle => (CycleConfiguration)base["popupcycle"];
    }

    /// <summary>
    /// A cycle length in minutes.
    /// </summary>
    public class CycleConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("timeoutInMinutes", DefaultValue = 60)]
        [IntegerValidator(MinValue = 1)]
        public int TimeoutInMinutes
        {
            get => (int)base["timeoutInMinutes"];
            set => base["timeoutInMinutes"] = value;
        }
    }
}
