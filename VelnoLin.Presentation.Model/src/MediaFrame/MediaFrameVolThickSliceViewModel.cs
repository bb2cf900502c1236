using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// The view model of a frame that shows a slab of a volume (e.g. a ceph view): a slice view model of a thick
    /// slice frame.
    /// </summary>
    public class MediaFrameVolThickSliceViewModel : MediaFrameVolSliceViewModel, IMediaFrameVolThickSliceViewModel
    {
        public MediaFrameVolThickSliceViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
        }
    }
}
