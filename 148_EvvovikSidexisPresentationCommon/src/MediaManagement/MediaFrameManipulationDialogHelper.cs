/*
 * Shows a modal mirroring confirmation dialog whose Apply and Cancel actions run the caller's
 * callbacks and then close the window. A single ModalWindowHelper instance opens the dialog and is
 * closed after either callback. If the first element of data is an IPreviewImageData, it supplies
 * the images; otherwise the view model gets null.
 */
using System;
using System.Linq;
using VelnoLin.Shell.Dialog;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement
{
	public class MediaFrameManipulationDialogHelper : IMediaFrameManipulationDialogHelper
	{
		public void ShowMirroringConfirmationDialog(Action onApply, Action onCancel, params object[] data)
		{
			var onApplyDialogHelper = new ModalWindowHelper();
			var onCancelDialogHelper = onApplyDialogHelper;

			Action applyAndClose = () => WrapAction(onApplyDialogHelper, onApply);
			Action cancelAndClose = () => WrapAction(onCancelDialogHelper, onCancel);

			IPreviewImageData previewImageData = null;
            if (data != null && data.Any())
                previewImageData = data[0] as IPreviewImageData;

			var dialog = new MirroringConfirmationDialogView { ViewModel = new MirroringConfirmationDialogViewModel(applyAndClose, cancelAndClose, previewImageData) };

			onApplyDialogHelper.ShowModalWindow(dialog, false);
		}
		/// <summary>
		/// Close runs in the finally block, so the window still closes if the callback throws. A
		/// null callback only closes the window.
		/// </summary>
		private static void WrapAction(ModalWindowHelper modalDialogHelper, Action action)
		{
			try
			{
				if (action != null)
					action();
			}
			finally
			{
				modalDialogHelper?.Close();
			}
		}
	}
}
