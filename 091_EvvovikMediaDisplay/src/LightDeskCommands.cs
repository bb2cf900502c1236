/*
 * Holds a set of shared routed commands for frame actions (close, rotate, maximize, restore,
 * adjustment mode and adjustment reset) plus one for maximizing a raster image, all owned by
 * LightDeskCommands. Each field is static and readonly, so every binding refers to the same
 * instance.
 */
namespace Evvovik.MediaDisplay
{
    using System.Windows.Input;

    public class LightDeskCommands
    {
        /// <summary>
        /// A routed command has no logic of its own: executing it routes through the element tree
        /// until a CommandBinding for it handles it.
        /// </summary>
        public static readonly RoutedCommand FrameCloseCommand = new RoutedCommand("FrameCloseCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand FrameRotateCommand = new RoutedCommand("FrameRotateCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand FrameMaximizeCommand = new RoutedCommand("FrameMaximizeCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand RasterImageMaximizeCommand =
            new RoutedCommand("RasterImageMaximizeCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand FrameRestoreNormalCommand = new RoutedCommand("FrameRestoreNormalCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand ToggleAdjustmentModeCommand =
            new RoutedCommand("ToggleAdjustmentModeCommand", typeof(LightDeskCommands));

        public static readonly RoutedCommand FrameResetAdjustmentCommand =
            new RoutedCommand("FrameResetAdjustmentCommand", typeof(LightDeskCommands));
    }
}
