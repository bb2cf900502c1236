// Stand-in for the scene view selection of the 3D renderer's theme: picks the plain scene view (see
// ViewportScenes) that stands for the renderer's view of a media frame view model.
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.ViewportScenes;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace VelnoLin.Presentation.Scenes3D
{
    /// <summary>
    /// The template of a media frame view model: the panorama scene view for a volume panorama, the base scene view for
    /// the other frames. Found under <see cref="ThemeKeys.MediaFrameTemplateSelectorKey"/>.
    /// </summary>
    public class MediaFrameTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate PanoramaTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(MediaFrameVolPanoramaView)) };
        private static readonly DataTemplate FrameTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(MediaFrameViewBase)) };

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IMediaFrameVolPanoramaViewModel)
            {
                return PanoramaTemplate;
            }

            return item is IMediaFrameViewModel ? FrameTemplate : base.SelectTemplate(item, container);
        }
    }
}
