// Stand-in for the scene view selection of the 3D renderer's theme: picks the plain scene view (see
// ViewportScenes) that stands for the renderer's view of a media frame view model.
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.ViewportScenes;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;

namespace VelnoLin.Presentation.Scenes3D
{
    /// <summary>
    /// Picks the scene view of a media frame view model: the panorama view for projection frames, the plain
    /// frame view for the others. The theme holds it under <see cref="ThemeKeys.MediaFrameTemplateSelectorKey"/>.
    /// </summary>
    public class MediaFrameTemplateSelector : DataTemplateSelector
    {
        private static readonly DataTemplate PanoramaTemplate = CreateTemplate(typeof(MediaFrameVolPanoramaView));
        private static readonly DataTemplate FrameTemplate = CreateTemplate(typeof(MediaFrameViewBase));

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MediaFrameVolProjectionViewModelBase)
                return PanoramaTemplate;
            return item is IMediaFrameViewModel ? FrameTemplate : base.SelectTemplate(item, container);
        }

        private static DataTemplate CreateTemplate(Type viewType)
        {
            var template = new DataTemplate { VisualTree = new FrameworkElementFactory(viewType) };
            template.Seal();
            return template;
        }
    }
}
