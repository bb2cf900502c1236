using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Evvovik.Business.MediaCompare.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.MediaCompare.Contracts
{
    /// <summary>
    /// View model of the compare desk view: the frame view models of its model's frames.
    /// </summary>
    public interface IMediaCompareViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after <see cref="MediaFrames"/> was synchronized with the model's frames.
        /// </summary>
        event EventHandler MediaFramesChanged;

        IMediaCompareModel Model { get; }

        ReadOnlyObservableCollection<IMediaFrameViewModel> MediaFrames { get; }

        /// <summary>
        /// Whether the model takes the media (dropped or opened into the compare desk).
        /// </summary>
        bool CanAdd(IEnumerable<IMediaSummaryContainer> items);

        /// <summary>
        /// Adds the media to the model; failures are reported to the user, not thrown.
        /// </summary>
        void Add(IEnumerable<IMediaSummaryContainer> items);
    }
}
