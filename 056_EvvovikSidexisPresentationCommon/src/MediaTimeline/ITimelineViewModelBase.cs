using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Tools.Extensions.Mixins;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline
{
    /// <summary>
    /// Contract for the timeline: holds the items, groups them into coverflows and tracks
    /// selection.
    /// </summary>
    public interface ITimelineViewModelBase
    {
        /// <summary>
        /// Raised when the set or order of coverflows changes, for example after
        /// GenerateDataStructure, so views rebuild instead of updating single items.
        /// </summary>
        event Action CoverflowStructureChanged;

        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the selected timeline items.
        /// </summary>        
        ObservableCollection<ITimelineItemViewModelBase> SelectedItems { get; }

        /// <summary>
        /// Gets or sets the <see cref="OpenMediaViewModel"/> associated with the timeline control.
        /// </summary>
        OpenMediaViewModel OpenMediaViewModel { get; set; }

        /// <summary>
        /// the localized name of the open media open menu 
        /// </summary>
        string OpenButtonText { get; }

        /// <summary>
        /// the uri of the open media open menu icon
        /// </summary>
        Uri OpenButtonIcon { get; }

        /// <summary>
        /// Gets the workstation items.
        /// </summary>
        /// <value>The workstation items.</value>
        ObservableCollection<IWorkstationItemViewModel> WorkstationItems { get; }

        /// <summary>
        /// Gets the coverflows.
        /// </summary>
        /// <value>The coverflows.</value>
        IEnumerable<ICoverflowViewModel> Coverflows { get; }

        /// <summary>
        /// Gets the number of coverflows.
        /// </summary>
        /// <value>The number of coverflows.</value>
        int CoverflowsCount { get; }

        /// <summary>
        /// Gets the image repository.
        /// </summary>
        /// <value>The image repository.</value>
        IImageRepository ImageRepository { get; }

        /// <summary>
        /// All timeline items regardless of coverflow grouping.
        /// </summary>
        IEnumerable<ITimelineItemViewModelBase> Items { get; }

        /// <summary>
        /// Gets the coverflow at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ICoverflowViewModel GetCoverflowAt(int index);

        /// <inheritdoc />
        ICoverflowViewModel TryGetCoverflowRelativeTo(ICoverflowViewModel currentCoverflow,
            int multiplier);

        /// <summary>
        /// Rebuilds coverflows and workstation items from the current items; coverflow indices
        /// taken earlier are not valid afterwards.
        /// </summary>
        void GenerateDataStructure();

        /// <summary>
        /// Clears selection on every item, leaving SelectedItems empty.
        /// </summary>
        void DeselectAll();
    }
}
