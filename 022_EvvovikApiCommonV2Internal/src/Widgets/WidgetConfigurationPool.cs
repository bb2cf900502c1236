/*
 * Keeps widget configurations in insertion order and allows duplicates; Configurations returns the
 * underlying list itself, so later additions are visible through it.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    class WidgetConfigurationPool
    {
        private readonly List<IWidgetConfiguration> _configurations = new List<IWidgetConfiguration>();

        public IEnumerable<IWidgetConfiguration> Configurations
        {
            get { return _configurations; }
        }

        public void Add(IWidgetConfiguration configuration)
        {
            _configurations.Add(configuration);
        }
    }
}
