using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>
    /// The view model of one media frame (an image, a volume projection...) shown in a workspace.
    /// </summary>
    public interface IMediaFrameViewModel : IViewModel<IMediaFrameModel>, INotifyPropertyChanged, IAnnotationAdapterFactoryCreator
    {
        /// <summary>Caption of the frame; workspaces fill it when it is empty.</summary>
        string Title { get; set; }

        /// <summary>Size of the area the frame is shown in, set by the view.</summary>
        double Width { get; set; }

        double Height { get; set; }

        /// <summary>Where the frame's area stands in its workspace, set by the view.</summary>
        double X { get; set; }

        double Y { get; set; }

        double Zoom { get; }

        double Brightness { get; set; }

        double Contrast { get; set; }

        RangeWithDefault<double> BrightnessRange { get; }

        RangeWithDefault<double> ContrastRange { get; }

        /// <summary>The frame's context menu; workspaces add their items to it.</summary>
        ContextMenuConfig ContextMenuConfig { get; }

        /// <summary>The annotations (measurements, marks...) shown on the frame.</summary>
        IEnumerable<IAnnotationModel> Annotations { get; }

        /// <summary>Tells the frame that the anatomic regions of its medium changed, so it shows them anew.</summary>
        void OnAnatomicRegionsChanged();

        /// <summary>Adds an interactor (mouse/touch handling) made for this frame by <paramref name="interactorFactory"/>.</summary>
        void AddInteractor(Func<IMediaFrameViewModel, IInteractor> interactorFactory);
    }
}
