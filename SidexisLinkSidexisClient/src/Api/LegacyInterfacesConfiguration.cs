using System.Collections.Generic;

namespace SidexisLinkSidexisClient.Api
{
    /// <summary>
    /// The app services' setting "LegacyInterfacesConfiguration" (XML): the legacy interfaces
    /// that are switched off, by name (e.g. "SidexisLink").
    /// </summary>
    public class LegacyInterfacesConfiguration
    {
        public List<string> DisabledInterfaces { get; set; } = new List<string>();
    }
}
