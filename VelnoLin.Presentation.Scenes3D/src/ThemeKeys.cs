using System.Windows;

namespace VelnoLin.Presentation.Scenes3D
{
    /// <summary>
    /// Resource keys of the scene views' theme. The media frame template selector picks the scene view of a media
    /// frame view model; views look it up in the application's resources.
    /// </summary>
    public static class ThemeKeys
    {
        public static readonly ComponentResourceKey MediaFrameTemplateSelectorKey =
            new ComponentResourceKey(typeof(ThemeKeys), "MediaFrameTemplateSelector");
    }
}
