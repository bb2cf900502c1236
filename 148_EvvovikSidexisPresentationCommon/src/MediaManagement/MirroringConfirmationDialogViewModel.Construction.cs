using System;
using VelnoLin.Presentation.Common.Commands;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement;

public sealed partial class MirroringConfirmationDialogViewModel
{
    /// <summary>
    /// The dialog's Apply and Cancel buttons run <paramref name="onApply"/> and
    /// <paramref name="onCancel"/>; the images and flags shown are read from
    /// <paramref name="previewImageData"/>, whose changes are passed on to the view.
    /// </summary>
    public MirroringConfirmationDialogViewModel(Action onApply, Action onCancel, IPreviewImageData previewImageData)
    {
        _onApply = onApply ?? throw new ArgumentNullException(nameof(onApply));
        _onCancel = onCancel ?? throw new ArgumentNullException(nameof(onCancel));
        _previewImageData = previewImageData ?? throw new ArgumentNullException(nameof(previewImageData));
        _applyCommand = new OwsUICommand(OnApply);
        _cancelCommand = new OwsUICommand(OnCancel);
        _previewImageData.PropertyChanged += HandlePreviewImageDataPropertyChanged;
    }
}
