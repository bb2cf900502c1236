using rm = VelnoLin.Resources.Properties.BasicResources;
using System;
using System.Collections.ObjectModel;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Presentation.Common.Widget
{


    /// <summary>
    /// Represents a ViewModel for a rotate or mirror widget that allows users to rotate or flip frames horizontal or vertical.
    /// </summary>
    /// <typeparam name="TContext">The Type of the context.</typeparam>
    public sealed class RotateAndMirrorWidgetViewModel<TContext> : CommandWidgetViewModel<TContext>
    {

        private readonly ObservableCollection<ContextMenuItem> _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="RotateAndMirrorWidgetViewModel{TContext}"/> type.
        /// </summary>
        /// <param name="widgetModel">The widget model providing the context.</param>
        /// <param name="visualizationInfo">The visualization information.</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        public RotateAndMirrorWidgetViewModel(ICommandWidgetModel<TContext> widgetModel, CommandWidgetVisualizationInfo visualizationInfo,
            IMediaFrameManipulationManager manipulationManager) : base(widgetModel, visualizationInfo)
        {
            // The order here is the menu order. With more than one item the view opens a menu;
            // with exactly one it would run that item directly.
            this._items = new ObservableCollection<ContextMenuItem>
            {
                CreateContextMenuItemForRotation(this.Model, manipulationManager, new ContextMenuItemResources
                {
                    Name = "Rotate_90_counterclockwise",
                    Text = rm.FrameRotateCommandCW90,
                    ToolTip = rm.FrameRotateCommandCW90Tooltip,
                    DisabledToolTip = rm.FrameRotateCommandCW90DisabledTooltip,
                    IconResourceKey = manipulationManager.IconResourceKeyRotateClockwise,
                    IconBrushResourceKey = manipulationManager.IconBrushResourceKeyRotateClockwise
                }, manipulationManager.SingleClockwiseRotationStep),
                CreateContextMenuItemForRotation(this.Model, manipulationManager, new ContextMenuItemResources
                {
                    Name = "Rotate_90_clockwise",
                    Text = rm.FrameRotateCommandCCW90,
                    ToolTip = rm.FrameRotateCommandCCW90Tooltip,
                    DisabledToolTip = rm.FrameRotateCommandCCW90DisabledTooltip,
                    IconResourceKey = manipulationManager.IconResourceKeyRotateCounterClockwise,
                    IconBrushResourceKey = manipulationManager.IconBrushResourceKeyRotateCounterClockwise
                }, manipulationManager.SingleCounterClockwiseRotationStep),
                CreateContextMenuItemForMirroring(this.Model, manipulationManager, new ContextMenuItemResources
                {
                    Name = "mirrorHorizontal",
                    Text = rm.FrameMirroringCommandHorizontal,
                    ToolTip = rm.FrameMirroringCommandHorizontalTooltip,
                    DisabledToolTip = rm.FrameMirroringCommandHorizontalDisabledTooltip,
                    IconResourceKey = manipulationManager.IconResourceKeyMirrorHorizontal,
                    IconBrushResourceKey = manipulationManager.IconBrushResourceKeyMirrorHorizontal
                }, AxisAligned2DMirroring.Horizontal),
                CreateContextMenuItemForMirroring(this.Model, manipulationManager, new ContextMenuItemResources
                {
                    Name = "mirrorVertical",
                    Text = rm.FrameMirroringCommandVertical,
                    ToolTip = rm.FrameMirroringCommandVerticalTooltip,
                    DisabledToolTip = rm.FrameMirroringCommandVerticalDisabledTooltip,
                    IconResourceKey = manipulationManager.IconResourceKeyMirrorVertical,
                    IconBrushResourceKey = manipulationManager.IconBrushResourceKeyMirrorVertical
                }, AxisAligned2DMirroring.Vertical)
            };
        }

        /// <summary>
        /// Layout items as context menu items.
        /// </summary>
        public ObservableCollection<ContextMenuItem> Items => this._items;


        /// <summary>
        /// Checks basic capability prerequisites to rotate or mirror.
        /// </summary>
        /// <param name="model">Widget model</param>
        /// <param name="func">A function for more detailed state checks (e.g. mirroring availability)</param>
        private static bool CanExecute(IWidgetModel model, Func<TContext, bool> func)
        {
            // The model is checked on every call rather than cached, so an item reports disabled
            // while the model is not a command model of this context type.
            if (!(model is ICommandWidgetModel<TContext> widgetModel))
                return false;

            // A missing check counts as "not allowed" rather than "allowed".
            if (func == null)
                return false;

            // The context is read at call time, so the answer follows whichever frame the model
            // currently holds.
            return func(widgetModel.Context);

        }

        /// <summary>
        /// Rotates or mirrors frame.
        /// </summary>
        /// <param name="model">Widget model</param>
        /// <param name="action">A function that executes the respective frame manipulation.</param>
        private static void Execute(IWidgetModel model, Action<TContext> action)
        {
            if (!(model is ICommandWidgetModel<TContext> widgetModel))
                return;

            // The model is checked again here because Execute can be reached without a prior
            // CanExecute call.
            action?.Invoke(widgetModel.Context);
        }

        /// <summary>
        /// Rotates frame.
        /// </summary>
        /// <param name="context">shared widget(model) context</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        /// <param name="degrees">Number of degrees to rotate (positive for clockwise, negative for counterclockwise)</param>
        private static void Rotate(TContext context, IMediaFrameManipulationManager manipulationManager, double degrees)
        {
            // A context that is not a raster image frame gives null. The manager is still called,
            // with null delegates, so it decides how to handle a missing frame.
            var frame = context as IMediaFrameRasterImageModel;

            // Both the frame's own rotate action and its check are passed, so the manager can
            // apply, skip or combine the step with the frame's previous operation instead of
            // always adding the angle.
            manipulationManager?.RotateFrame(frame,
                frame != null ? new Action<double>(frame.RotateByAngle) : null,
                frame != null ? new Func<double, bool>(frame.CanRotateByAngle) : null,
                degrees); // Rotation angle will be added normally unless lastly applied frame operation already negates adding (e.g. same rotation step within time period).

        }

        /// <summary>
        /// Checks if rotation is feasible.
        /// </summary>
        /// <param name="context">shared widget(model) context</param>
        /// <param name="degrees">Number of degrees to rotate (positive for clockwise, negative for counterclockwise)</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        private static bool CanRotate(TContext context, IMediaFrameManipulationManager manipulationManager, double degrees)
        {
            var frame = context as IMediaFrameRasterImageModel;

            // A missing manager means rotation is never offered. Otherwise the manager, not the
            // frame alone, has the final say, so manager-side rules can disable an angle the frame
            // itself accepts.
            return manipulationManager != null && manipulationManager.CanRotateFrame(frame,
                frame != null ? new Func<double, bool>(frame.CanRotateByAngle) : null,
                degrees);
        }

        /// <summary>
        /// Mirrors frame.
        /// </summary>
        /// <param name="context">shared widget(model) context</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        /// <param name="mirroring">Specifies in which direction the mirroring is applied.</param>
        private static void Mirror(TContext context, IMediaFrameManipulationManager manipulationManager, AxisAligned2DMirroring mirroring)
        {
            // Mirroring follows the same pattern as Rotate: a non-frame context reaches the
            // manager as null with null delegates.
            var frame = context as IMediaFrameRasterImageModel;

            manipulationManager?.MirrorFrame(frame,
                frame != null ? new Action<AxisAligned2DMirroring>(frame.Mirror) : null,
                frame != null ? new Func<AxisAligned2DMirroring, bool>(frame.CanMirror) : null,
                mirroring);
        }

        /// <summary>
        /// Checks if mirroring is feasible.
        /// </summary>
        /// <param name="context">shared widget(model) context</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        /// <param name="mirroring">Specifies in which direction the mirroring is applied.</param>
        private static bool CanMirror(TContext context, IMediaFrameManipulationManager manipulationManager, AxisAligned2DMirroring mirroring)
        {
            var frame = context as IMediaFrameRasterImageModel;

            // A missing manager disables mirroring; otherwise the manager decides, consulting the
            // frame's own CanMirror when a frame exists.
            return manipulationManager != null && manipulationManager.CanMirrorFrame(frame,
                frame != null ? new Func<AxisAligned2DMirroring, bool>(frame.CanMirror) : null,
                mirroring);
        }

        /// <summary>
        /// Creates a context menu item for rotation.
        /// </summary>
        /// <param name="model">The widget model.</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        /// <param name="resources">The resources.</param>
        /// <param name="degrees">The degrees.</param>
        private static ContextMenuItem CreateContextMenuItemForRotation(
            IWidgetModel model, IMediaFrameManipulationManager manipulationManager, ContextMenuItemResources resources, double degrees)
        {
            // The lambdas capture model, manager and degrees, and nothing is evaluated at
            // creation. Enablement and the action are therefore computed anew on each query and
            // click. The command parameter p is ignored.
            return new ContextMenuItem(
                resources.Name,
                p => Execute(model, context => Rotate(context, manipulationManager, degrees)),
                p => CanExecute(model, context => CanRotate(context, manipulationManager, degrees)))
                {
                    Text = resources.Text,
                    Tooltip = resources.ToolTip,
                    DisabledStateTooltip = resources.DisabledToolTip,
                    IconResourceKey = resources.IconResourceKey,
                    IconBrushResourceKey = resources.IconBrushResourceKey,
                    CategoryKey = resources.CategoryKey
                };
        }

        /// <summary>
        /// Creates a context menu item for mirroring.
        /// </summary>
        /// <param name="model">The widget model.</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        /// <param name="resources">The resources.</param>
        /// <param name="mirroring">Specifies in which direction the mirroring is applied.</param>
        private static ContextMenuItem CreateContextMenuItemForMirroring(
            IWidgetModel model, IMediaFrameManipulationManager manipulationManager, ContextMenuItemResources resources, AxisAligned2DMirroring mirroring)
        {
            // This mirrors the rotation factory; the captured mirroring axis fixes which direction
            // this item always applies.
            return new ContextMenuItem(
                    resources.Name,
                    p => Execute(model, context => Mirror(context, manipulationManager, mirroring)),
                    p => CanExecute(model, context => CanMirror(context, manipulationManager, mirroring)))
            {
                Text = resources.Text,
                Tooltip = resources.ToolTip,
                DisabledStateTooltip = resources.DisabledToolTip,
                IconResourceKey = resources.IconResourceKey,
                IconBrushResourceKey = resources.IconBrushResourceKey,
                CategoryKey = resources.CategoryKey
            };
        }
    }

}
