using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// The stored layout of the dockable views, one entry per view (found by its
    /// <see cref="DockableViewConfiguration.Id"/>); kept globally and per station by the
    /// categorized configuration.
    /// </summary>
    public class LayoutConfiguration : IVersionableConfiguration
    {
        private List<DockableViewConfiguration> _configurations = new List<DockableViewConfiguration>();

        /// <summary>Never null: after null is assigned the next read gives an empty list.</summary>
        public List<DockableViewConfiguration> Configurations
        {
            get => _configurations ?? (_configurations = new List<DockableViewConfiguration>());
            set => _configurations = value;
        }

        public string TypeIdentifier => nameof(LayoutConfiguration);
    }
}
