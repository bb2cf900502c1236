/*
 * Makes the panorama inspector a volume panorama view model in its own right, adding WPF
 * visibility, a bounding thickness, inverted text colour and a settable inspector model.
 */
namespace Evvovik.Imaging3D.Contracts
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using System.ComponentModel;
    using System.Windows;

    public interface IPanoramaInspectorViewModel :
        IMediaFrameVolPanoramaViewModel,
        IMediaFrameViewModelVolSplineProjection,
        IMediaFrameViewModelVolProjection,
        IMediaFrameViewModel,
        IViewModel<IMediaFrameModel>,
        IReadOnlyViewModel<IMediaFrameModel>,
        INotifyPropertyChanged,
        IAnnotationAdapterFactoryCreator
    {
        /// <summary>
        /// WPF Visibility: Hidden keeps the layout space, while Collapsed gives it up.
        /// </summary>
        Visibility Visibility { get; set; }

        double BoundingThickness { get; set; }

        bool IsTextColorInverted { get; set; }

        /// <summary>
        /// Settable, so an existing inspector can be given a different model.
        /// </summary>
        IMediaFramePanoramaInspectorModel Model { get; set; }
    }
}
