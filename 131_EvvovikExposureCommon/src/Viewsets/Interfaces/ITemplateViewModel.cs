using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// A viewset template being edited: its name, description and icon, the media type its slots
    /// take, its slots and the editing aids (grid, quadrants, crosshairs, snapping).
    /// </summary>
    public interface ITemplateViewModel : IInstanceViewModel
    {
        string AssociatedMediaDescriptorName { get; set; }

        DateTime CreationTimeStamp { get; set; }

        DateTime LastUsageTimeStamp { get; set; }

        string Name { get; set; }

        string Description { get; set; }

        /// <summary>Whether the template comes with the system (and so cannot be deleted).</summary>
        bool IsSystemTemplate { get; }

        /// <summary>The slots of the template, in the order they were added.</summary>
        new ObservableCollection<ITemplateItemViewModel> ViewsetItems { get; }

        ImageSource Icon { get; set; }

        new ITemplateItemViewModel SelectedViewsetItem { get; set; }

        bool ShowQuadrants { get; set; }

        bool ShowGrid { get; set; }

        bool EnableCrosshairs { get; set; }

        /// <summary>Whether moved slots snap to the grid and to the other slots.</summary>
        bool Snapping { get; set; }

        /// <summary>Where the crosshairs cross, in template coordinates.</summary>
        Point CrosshairsIntersection { get; }
    }
}
