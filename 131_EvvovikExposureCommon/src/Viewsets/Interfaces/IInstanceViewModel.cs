using System.Collections.Generic;

namespace Evvovik.Exposure.Common.Viewsets.Interfaces
{
    /// <summary>
    /// A viewset instance (an exposed viewset) with its image slots, one of which may be selected.
    /// </summary>
    public interface IInstanceViewModel : IRenderingViewModel
    {
        /// <summary>The image slots of the instance.</summary>
        new IReadOnlyList<IInstanceItemViewModel> ViewsetItems { get; }

        /// <summary>The selected slot; null when none is.</summary>
        IInstanceItemViewModel SelectedViewsetItem { get; set; }
    }
}
