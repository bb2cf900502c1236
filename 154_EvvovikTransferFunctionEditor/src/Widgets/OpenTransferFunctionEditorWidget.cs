/*
 * Toolbar command that opens the transfer function editor for the current media workspace.
 * Enabling and executing both use the private check below.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;

namespace Evvovik.TransferFunctionEditor.Widgets
{
	public sealed partial class OpenTransferFunctionEditorWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
	{
		private readonly ITransferFunctionAdjusterCapability _transferFunctionAdjusterCapability;

		protected override bool CanExecuteCommand()
		{
			return CanExecuteCommand(base.Context, _transferFunctionAdjusterCapability);
		}

		protected override void ExecuteCommand()
		{
			// Repeats the check so execution does nothing when the capability is absent or rejects
			// the workspace.
			if (!CanExecuteCommand(base.Context, _transferFunctionAdjusterCapability))
			{
				return;
			}
			_transferFunctionAdjusterCapability.TryStartUpEditorOnDefaultBehavior(base.Context);
		}

		private bool CanExecuteCommand(IMediaWorkspaceModel context, ITransferFunctionAdjusterCapability transferFunctionAdjusterCapability)
		{
			// A missing capability disables the command instead of throwing.
			if (transferFunctionAdjusterCapability == null)
			{
				return false;
			}
			return transferFunctionAdjusterCapability.CanEditorHandleInputWorkspace(context);
		}
	}
}
