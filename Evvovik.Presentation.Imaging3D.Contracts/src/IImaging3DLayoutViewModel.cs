using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// The view model of one layout of the 3D workspace: its frames (the axial slice and the 3D view
    /// first), the frame that has the focus, and requests to maximize a frame.
    /// </summary>
    public interface IImaging3DLayoutViewModel : INotifyPropertyChanged
    {
        /// <summary>Raised by <see cref="RequestMaximizeView"/> so the view can enlarge the current frame.</summary>
        event EventHandler MaximizeViewRequested;

        /// <summary>Raised by <see cref="RequestResetMaximizeView"/> so the view can show all frames again.</summary>
        event EventHandler MaximizeViewResetRequested;

        double MinWidth { get; }

        double MinHeight { get; }

        IMediaFrameViewModel CurrentMediaFrame { get; set; }

        IEnumerable<IMediaFrameViewModel> MediaFrames { get; }

        IMediaFrameViewModelVolSliceProjection AxialSliceVolume { get; }

        IMediaFrameViewModel Perspective3DVolume { get; }

        void RequestMaximizeView();

        void RequestResetMaximizeView();

        /// <summary>Called when the layout is replaced, before its view model is dropped.</summary>
        void Uninitialize();
    }

    /// <summary>The view model of a cephalometric (lateral or AP/PA) layout.</summary>
    public interface ICephLayoutViewModel : IImaging3DLayoutViewModel
    {
        IMediaFrameViewModel CephVolume { get; }

        IMediaFrameViewModel SliceVolume { get; }
    }

    /// <summary>The view model of the panorama (Galaxis) layout, whose panorama frame has an inspector.</summary>
    public interface IGalaxisLayoutViewModel : IImaging3DLayoutViewModel
    {
        IInspectableMediaFrameVolPanoramaViewModel InspectablePanoramaVolume { get; }
    }

    /// <summary>The view model of the multiplanar (MPR) layout.</summary>
    public interface IMprLayoutViewModel : IImaging3DLayoutViewModel
    {
    }
}
