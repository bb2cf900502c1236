using System;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    /// <summary>
    /// Tracks which legacy (DirectDental) plugin is running right now. The plugin host sets the plugin's guid
    /// when it starts the plugin and clears it when the plugin has ended; views read it to know whether a
    /// plugin still owns the acquisition.
    /// </summary>
    public class RenbeDexPluginHandling
    {
        private readonly object _sync = new object();
        private Guid? _currentDDPluginGuid;

        /// <summary>
        /// The guid of the running plugin, or null while no plugin runs.
        /// </summary>
        public Guid? CurrentDDPluginGuid
        {
            get
            {
                lock (_sync)
                {
                    return _currentDDPluginGuid;
                }
            }
            set
            {
                lock (_sync)
                {
                    _currentDDPluginGuid = value;
                }
            }
        }
    }
}
