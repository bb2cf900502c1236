/*
 * Declares one dialog call that takes apply and cancel callbacks plus any extra data as params
 * objects.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    public interface IMediaFrameManipulationDialogHelper
    {
        void ShowMirroringConfirmationDialog(Action onApply, Action onCancel, params object[] data);
    }
}
