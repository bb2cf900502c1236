/*
 * Extends the volume panorama view model contracts with inspection: a toggle command, a visibility
 * flag and a settable panorama inspector view model.
 */
namespace Evvovik.Imaging3D.Contracts
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using System.ComponentModel;

    public interface IInspectableMediaFrameVolPanoramaViewModel :
        IMediaFrameVolPanoramaViewModel,
        IMediaFrameViewModelVolSplineProjection,
        IMediaFrameViewModelVolProjection,
        IMediaFrameViewModel,
        IViewModel<IMediaFrameModel>,
        IReadOnlyViewModel<IMediaFrameModel>,
        INotifyPropertyChanged,
        IAnnotationAdapterFactoryCreator
    {
        IOwsUICommand ToggleInspectionWindowCommand { get; }

        /// <summary>
        /// The interface does not tie this flag or PanoramaInspector to the toggle command, so that
        /// link is up to implementers.
        /// </summary>
        bool IsInspectorVisible { get; set; }

        IPanoramaInspectorViewModel PanoramaInspector { get; set; }
    }
}
