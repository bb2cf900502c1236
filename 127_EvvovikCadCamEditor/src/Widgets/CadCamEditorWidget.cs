/*
 * A toolbar command that opens the CAD/CAM editor for the current media frame. Enabling and
 * execution share one private check. A missing capability disables the command; otherwise the
 * capability decides whether it can handle the frame.
 */
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.CadCamEditor.Widgets
{
    /// <summary>
    /// Widget controller implementation for the CAD/CAM editor.
    /// </summary>
    /// <seealso cref="CommandWidgetModelBase{T}" />
    public sealed partial class CadCamEditorWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly ICadCamEditorCapability _cadCamEditorCapability;

        /// <inheritdoc />
        protected override void ExecuteCommand()
        {
            // The check is repeated here, so execution stops even if the enabled state is stale.
            if (!CanExecuteCommand(Context, _cadCamEditorCapability))
            {
                return;
            }

            // Import mode is cleared before start-up, so this launch runs with import mode off
            // whatever an earlier caller set.
            _cadCamEditorCapability.IsEditorInImportMode = false;
            _cadCamEditorCapability.TryStartUpEditorOnDefaultBehavior(Context);
        }

        /// <inheritdoc />
        protected override bool CanExecuteCommand()
        {
            return CanExecuteCommand(Context, _cadCamEditorCapability);
        }

        private bool CanExecuteCommand(IMediaFrameModel context, ICadCamEditorCapability cadCamEditorCapability)
        {
            if(cadCamEditorCapability == null)
            {
                return false;
            }

            return cadCamEditorCapability.CanEditorHandleInputMediaFrame(context);
        }
    }
}
