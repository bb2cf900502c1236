/*
 * Implements the Sidexis 3D volume view model contract by passing the volume and mesh adapter
 * factories, the logger and both property-change listeners to the base 3D volume view model,
 * adding no behavior of its own.
 */
using System;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    public class SidexisMediaFrameVol3DViewModel : MediaFrameVol3DViewModel, ISidexisMediaFrameVol3DViewModel
    {
        public SidexisMediaFrameVol3DViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, Func<IMeshModelAdapter> meshModelAdapterFactory, ILoggerService loggerService, INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener, INotifyPropertyChangedListener mediaRootPropertyChangedListener) 
            : base(volumeModelAdapterFactory, meshModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
        }
    }
}
