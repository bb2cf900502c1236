/*
 * View model for the mirroring confirmation dialog. It exposes the current and preview images plus
 * Apply and Cancel commands. Availability and image properties read through to the supplied
 * IPreviewImageData, and a missing image is replaced by a shared cancel icon.
 * HandlePreviewImageDataPropertyChanged relays each change from that data under the same name. It
 * also raises IsDataValid whenever one of that property's inputs changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement;
public sealed partial class MirroringConfirmationDialogViewModel : NotifyPropertyChangedBase
{
    /// <summary>
    /// The static constructor loads this image once from a pack URI and freezes it, so every dialog
    /// instance can share it across threads.
    /// </summary>
    private static readonly BitmapSource DEFAULT_FAULT_IMAGE;

    static MirroringConfirmationDialogViewModel()
    {
		var result = new BitmapImage(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconCancel.png"));
		result.Freeze();
		DEFAULT_FAULT_IMAGE = result;
    }
    private readonly Action _onApply;
    private readonly Action _onCancel;
    private readonly IPreviewImageData _previewImageData;
    private readonly IOwsUICommand _applyCommand;
    private readonly IOwsUICommand _cancelCommand;

    public bool IsCurrentAvailable => _previewImageData.IsCurrentAvailable;

    public bool IsPreviewAvailable => _previewImageData.IsPreviewAvailable;

    public bool IsDataReady => _previewImageData.IsDataReady;

    /// <summary>
    /// True only when the data is ready and both images are available. For example, data that is
    /// ready with only Current available gives false.
    /// </summary>
    public bool IsDataValid
    {
	    get
	    {
		    if (!_previewImageData.IsDataReady)
			    return false;
		    return IsCurrentAvailable && IsPreviewAvailable;
	    }
    }

    /// <summary>
    /// Returns the shared fault image when no current image is available, so the view still has a
    /// source to bind to.
    /// </summary>
    public BitmapSource Current
    {
	    get
	    {
		    if (!_previewImageData.IsCurrentAvailable) 
			    return DEFAULT_FAULT_IMAGE;
		    return _previewImageData.Current;
	    }
    }

    public BitmapSource Preview
    {
	    get
	    {
		    if (!_previewImageData.IsPreviewAvailable)
			    return DEFAULT_FAULT_IMAGE;
		    return _previewImageData.Preview;
	    }
    }

    public IOwsUICommand Apply { get { return _applyCommand; } }

    public IOwsUICommand Cancel { get { return _cancelCommand; } }

    private void OnApply()
    {
	    _onApply();
    }

    private void OnCancel()
    {
	    _onCancel();
    }

    /// <summary>
    /// The same name can be forwarded because this class exposes IsCurrentAvailable,
    /// IsPreviewAvailable and IsDataReady under matching names. IsDataValid is raised in addition
    /// because it is derived from those three properties.
    /// </summary>
    private void HandlePreviewImageDataPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
	    RaisePropertyChanged(eventArgs.PropertyName);

	    if (eventArgs.PropertyName == nameof(IPreviewImageData.IsPreviewAvailable) ||
	        (eventArgs.PropertyName == nameof(IPreviewImageData.IsCurrentAvailable)) ||
	        (eventArgs.PropertyName == nameof(IPreviewImageData.IsDataReady)))
		    RaisePropertyChanged(nameof(IsDataValid));
    }
}
