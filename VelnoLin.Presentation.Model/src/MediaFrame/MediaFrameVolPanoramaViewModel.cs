using System;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// The view model of a frame that shows the panorama of a volume along its panorama curve; its
    /// focus point lies in the curve's region.
    /// </summary>
    public class MediaFrameVolPanoramaViewModel : MediaFrameVolProjectionViewModelBase, IMediaFrameVolPanoramaViewModel
    {
        public MediaFrameVolPanoramaViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
        }

        /// <summary>The model's focus point; null without a model or when it is no spline ROI focus point.</summary>
        ISplineRoiFocusPoint IMediaFrameVolPanoramaViewModel.FocusPoint => FocusPoint as ISplineRoiFocusPoint;
    }
}
