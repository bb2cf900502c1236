/*
 * Declares what a 3D imaging layout view model offers: change notification, a minimum size, a
 * settable current frame among several volume projections, an axial slice, a 3D perspective
 * volume, events for maximizing and resetting a view with matching request methods, and teardown.
 */
namespace Evvovik.Imaging3D.Contracts
{
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IImaging3DLayoutViewModel : INotifyPropertyChanged
    {
        event EventHandler MaximizeViewRequested;

        event EventHandler MaximizeViewResetRequested;

        double MinWidth { get; }

        double MinHeight { get; }

        IMediaFrameViewModelVolProjection CurrentMediaFrame { get; set; }

        IEnumerable<IMediaFrameViewModelVolProjection> MediaFrames { get; }

        IMediaFrameViewModelVolSliceProjection AxialSliceVolume { get; }

        IMediaFrameVol3DViewModel Perspective3DVolume { get; }

        void RequestMaximizeView();

        void RequestResetMaximizeView();

        void Uninitialize();
    }
}
