/*
 * Adds one operation to the volume slice view model contracts, resetting the slice's rotation, so
 * implementers must be able to undo a rotation applied to the slice.
 */
namespace Evvovik.Imaging3D.Contracts
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using System.ComponentModel;

    public interface ISidexisMediaFrameSliceViewModel :
        IMediaFrameVolSliceViewModel,
        IMediaFrameViewModelVolSliceProjection,
        IMediaFrameViewModelVolProjection,
        IMediaFrameViewModel,
        IViewModel<IMediaFrameModel>,
        IReadOnlyViewModel<IMediaFrameModel>,
        INotifyPropertyChanged,
        IAnnotationAdapterFactoryCreator
    {
        void ResetSliceRotation();
    }
}
