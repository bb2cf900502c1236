/*
 * Builds the context-menu entries that a media workspace view model attaches to its frames: a
 * change-view submenu for volume-projection frames and a rotation-and-mirroring submenu for
 * raster-image frames. Each submenu is a parent ContextMenuItem whose children are built first and
 * which is then appended to the frame's ContextMenuConfig.Children. View-change children come from
 * ChangeViewContextMenuHelper, and their actions go back to the abstract ExecuteChangeView and
 * CanExecuteChangeView, bound to the frame the menu is built for. Rotation and mirroring children
 * take their labels from resources, and their icons and step angles from the manipulation manager.
 * The CancelIcon properties carry the icon picked while the change-view children are built over to
 * the parent item created right after.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public abstract partial class DynamicMediaWorkspaceViewModelBase<TModel> : SidexisMediaWorkspaceViewModelBase<TModel>, IDynamicMediaWorkspaceViewModelBase
        where TModel : class, ISidexisMediaWorkspaceModel
    {
        #region Fields

        /// <summary>
        /// Backing field for CancelIconUri; CreateChangeFrameTypeItems writes it and
        /// CreateChangeFrameTypeMenu reads it, so it holds the value from the last change-view menu
        /// built by this instance, whichever frame that was.
        /// </summary>
        private string iconUri;
        private string iconBrushResourceKey;
        /// <summary>
        /// Supplies the individual view-type entries for the change-view submenu; derived classes
        /// reach it through the protected property.
        /// </summary>
        private readonly ChangeViewContextMenuHelper changeViewContextMenuHelper;
        /// <summary>
        /// Provides the rotation step angles and the icon keys for the rotation and mirroring
        /// entries.
        /// </summary>
        private readonly IMediaFrameManipulationManager manipulationManager;

        #endregion Fields


        #region Properties

        public abstract System.Windows.Input.ICommand ChangeMediaViewCommand { get; }

        /// <summary>
        /// If no change-view entry reports that it cannot execute, the setter is not called and the
        /// property keeps its previous value, which is null until it is first set.
        /// </summary>
        public string CancelIconUri
        {
            get { return iconUri; }
            set { iconUri = value; } 
        }

        public string CancelIconBrushResourceKey
        {
            get { return iconBrushResourceKey; }
            set { iconBrushResourceKey = value; } 
        }

        protected ChangeViewContextMenuHelper ChangeViewContextMenuHelper { get { return changeViewContextMenuHelper; } }

        protected IMediaFrameManipulationManager ManipulationManager { get { return manipulationManager; } }

        #endregion Properties


        #region Methods

        /// <summary>
        /// The frame is captured when the change-view items are created, and the view type comes
        /// from the helper, so each call targets the frame whose menu was opened.
        /// </summary>
        protected abstract void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType);

        /// <summary>
        /// The can-execute delegate handed to the helper calls this for the same frame, so it
        /// decides which change-view entries are enabled.
        /// </summary>
        protected abstract bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType);

        /// <summary>
        /// Creates a a context menu item for rotation.
        /// </summary>
        /// <param name="frame">The according frame</param>
        /// <param name="manipulationManager">The according manipulation manager</param>
        /// <param name="text">The text which will be displayed within the context menu.</param>
        /// <param name="toolTip">The tool tip which should be displayed for the context menu item.</param>
        /// <param name="disabledToolTip">The tool tip which should be displayed if the control is disabled.</param>
        /// <param name="iconResourceKey">The icon which should be displayed for the context menu item.</param>
        /// <param name="iconBrushResourceKey">The icon brush resource key.</param>
        /// <param name="degrees">The degrees to rotate the frame. It needs to be a multiple of 90 degrees. 
        /// If the degrees is negative, the frame will be rotated counterclockwise, otherwise clockwise.</param>
        /// <param name="name">The name of the frame</param>
        /// <returns>A context menu item which rotates the display frame.</returns>
        private static ContextMenuItem CreateContextMenuItemForRotation(IMediaFrameRasterImageViewModel frame, IMediaFrameManipulationManager manipulationManager,
            string text, string toolTip, string disabledToolTip, string iconResourceKey, string iconBrushResourceKey, double degrees, string name)
        {
            // Both delegates ignore the command parameter and act on the captured frame, manager
            // and angle, so the item behaves the same whatever parameter the menu passes.
            return new ContextMenuItem(name, o => RotateFrame(manipulationManager, frame, degrees), o => CanRotateFrame(manipulationManager, frame, degrees))
            {
                Text = text,
                Tooltip = toolTip,
                DisabledStateTooltip = disabledToolTip,
                IconResourceKey = iconResourceKey,
                IconBrushResourceKey = iconBrushResourceKey
            };
        }

        /// <summary>
        /// Mirroring counterpart of CreateContextMenuItemForRotation; the item is created with a
        /// null name, while the rotation items are named.
        /// </summary>
        private static ContextMenuItem CreateContextMenuItemForMirroring(IMediaFrameRasterImageViewModel frame,
            IMediaFrameManipulationManager manipulationManager, string text, string toolTip,
            string disabledToolTip, string iconResourceKey, string iconBrushResourceKey, AxisAligned2DMirroring mirroring)
        {
            // As with rotation, the command parameter is ignored and the captured frame and
            // mirroring axis are used.
            return new ContextMenuItem(null, o => MirrorFrame(manipulationManager, frame, mirroring), o => CanMirrorFrame(manipulationManager, frame, mirroring))
            {
                Text = text,
                Tooltip = toolTip,
                DisabledStateTooltip = disabledToolTip,
                IconResourceKey = iconResourceKey,
                IconBrushResourceKey = iconBrushResourceKey
            };
        }

        private void CreateChangeFrameTypeMenu(IMediaFrameViewModelVolProjection frame)
        {
            // The children are built first because building them sets CancelIconUri and
            // CancelIconBrushResourceKey, which the initializer below reads for the parent's icon.
            var subContextMenuItems = CreateChangeFrameTypeItems(frame).ToList();
            // The parent's action does nothing, and the parent is enabled only while at least one
            // child command can execute for this frame; with no children, Any returns false and
            // the entry is disabled.
            var item = new ContextMenuItem(null, o => { }, o => subContextMenuItems.Any(subItem => subItem.Command.CanExecute(frame)), null, null, null, subContextMenuItems)
            {
                Text = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_ChangeView,
                IconResourceKey = CancelIconUri,
                IconBrushResourceKey = CancelIconBrushResourceKey
            };
            // Appends rather than replaces, so calling this twice for one frame adds a second
            // change-view entry.
            frame.ContextMenuConfig.Children.Add(item);
        }

        private IEnumerable<ContextMenuItem> CreateChangeFrameTypeItems(IMediaFrameViewModelVolProjection frame)
        {
            // ToArray runs the helper once, so the search below and the returned items are the
            // same objects.
            var items = ChangeViewContextMenuHelper.CreateItems((frameType) => ExecuteChangeView(frame, frameType), (frameType) => CanExecuteChangeView(frame, frameType)).ToArray();
            // CanExecute is probed with null, and the first entry that reports it cannot run
            // supplies the parent's icon; if entries A, B and C report true, false and false, B's
            // icon keys are used.
            var currentItem = items.FirstOrDefault(item => !item.Command.CanExecute(null));
            if (currentItem != null)
            {
                CancelIconUri = currentItem.IconResourceKey;
                CancelIconBrushResourceKey = currentItem.IconBrushResourceKey;
            }
            return items;
        }

        /// <summary>
        /// Creates a context menu to rotate and mirror the frame.
        /// </summary>
        /// <param name="frame">The according frame</param>
        private void CreateRotationAndMirroringMenu(IMediaFrameRasterImageViewModel frame)
        {
            // This parent item takes only children; its icon keys are fixed strings, not values
            // from the manipulation manager.
            var item = new ContextMenuItem(null, CreateRotationAndMirroringItems(frame))
            {
                Text = BasicResources.FrameRotationAndMirroring,
                Tooltip = BasicResources.FrameRotationAndMirroringTooltip,
                DisabledStateTooltip = BasicResources.FrameRotationAndMirroringDisabledTooltip,
                IconResourceKey = "VelnoLin.Resources;component/Icons/IconRotationAndMirroring.png",
                IconBrushResourceKey = "UIControls_IconRotate_Free"
            };
            // Appended to the frame's menu in the same way as the change-view item.
            frame.ContextMenuConfig.Children.Add(item);
        }

        private IEnumerable<ContextMenuItem> CreateRotationAndMirroringItems(IMediaFrameRasterImageViewModel frame)
        {
            // Child order is fixed as clockwise, counterclockwise, horizontal mirror and vertical
            // mirror; every call creates new items, so frames never share them.
            return new List<ContextMenuItem>
            {
                CreateContextMenuItemForRotation(frame, ManipulationManager, BasicResources.FrameRotateCommandCW90,
                    BasicResources.FrameRotateCommandCW90Tooltip,
                    BasicResources.FrameRotateCommandCW90DisabledTooltip,
                    ManipulationManager.IconResourceKeyRotateClockwise,
                    ManipulationManager.IconBrushResourceKeyRotateClockwise,
                    ManipulationManager.SingleClockwiseRotationStep,
                    "Rotate_90_clockwise"),
                CreateContextMenuItemForRotation(frame, ManipulationManager, BasicResources.FrameRotateCommandCCW90,
                    BasicResources.FrameRotateCommandCCW90Tooltip,
                    BasicResources.FrameRotateCommandCCW90DisabledTooltip,
                    ManipulationManager.IconResourceKeyRotateCounterClockwise,
                    ManipulationManager.IconBrushResourceKeyRotateCounterClockwise,
                    ManipulationManager.SingleCounterClockwiseRotationStep,
                    "Rotate_90_counterclockwise"),
                CreateContextMenuItemForMirroring(frame, ManipulationManager, BasicResources.FrameMirroringCommandHorizontal,
                    BasicResources.FrameMirroringCommandHorizontalTooltip,
                    BasicResources.FrameMirroringCommandHorizontalDisabledTooltip,
                    ManipulationManager.IconResourceKeyMirrorHorizontal,
                    ManipulationManager.IconBrushResourceKeyMirrorHorizontal,
                    AxisAligned2DMirroring.Horizontal),
                CreateContextMenuItemForMirroring(frame, ManipulationManager, BasicResources.FrameMirroringCommandVertical,
                    BasicResources.FrameMirroringCommandVerticalTooltip,
                    BasicResources.FrameMirroringCommandVerticalDisabledTooltip,
                    ManipulationManager.IconResourceKeyMirrorVertical,
                    ManipulationManager.IconBrushResourceKeyMirrorVertical,
                    AxisAligned2DMirroring.Vertical)
            };
        }

        #endregion Methods
    }
}
