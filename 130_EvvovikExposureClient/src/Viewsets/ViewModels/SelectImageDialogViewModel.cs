/*
 * View model for a dialog that shows two raster images side by side, each titled with its creation
 * timestamp, and lets the user pick which one comes first. Apply passes the current item, the
 * chosen image and the other image to the update callback, then calls the close action. Cancel
 * only calls the close action. Both commands pass whatever Disposable holds at that moment, so the
 * opener sets it after construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    /// <summary>
    ///     Represents the Select Image Dialog's <see cref="IViewModel" />.
    /// </summary>
    public sealed class SelectImageDialogViewModel : ViewModelBase
    {
        private readonly Action<IDisposable> _closeDialog;
        private readonly Action<IInstanceItemViewModel, IRasterImageModel, IMediaBaseModel> _updateCallback;
        private readonly IInstanceItemViewModel _currentItem;
        private readonly IRasterImageModel _imageA;
        private readonly IRasterImageModel _imageB;
        /// <summary>
        /// Defaults to false, so Apply treats the new image (B) as the selection until the user
        /// picks the first image.
        /// </summary>
        private bool _isFirstImageSelected;

        public bool IsFirstImageSelected
        {
            get => _isFirstImageSelected;
            set => CompareSetRaiseProperty(ref _isFirstImageSelected, value, () => IsFirstImageSelected);
        }

        public string TitleA { get; }

        public ImageSource DisplayImageA { get; }

        public string TitleB { get; }

        public ImageSource DisplayImageB { get; }

        public IOwsUICommand Apply { get; }
        public IOwsUICommand Cancel { get; }

        /// <summary>
        /// The constructor never assigns this, so it stays null unless the opener sets it.
        /// </summary>
        public IDisposable Disposable { get; set; }

        public SelectImageDialogViewModel(Action<IDisposable> closeDialog, Action<IInstanceItemViewModel, IRasterImageModel, IMediaBaseModel> updateCallback, IInstanceItemViewModel currentItem, IRasterImageModel originalImage, IRasterImageModel newImage)
        {
            // Every argument is checked for null before any field is assigned.
            Assertion.NotNull(closeDialog, () => closeDialog);
            Assertion.NotNull(updateCallback, () => updateCallback);
            Assertion.NotNull(currentItem, () => currentItem);
            Assertion.NotNull(originalImage, () => originalImage);
            Assertion.NotNull(newImage, () => newImage);

            _closeDialog = closeDialog;
            _updateCallback = updateCallback;
            _currentItem = currentItem;
            _imageA = originalImage;
            _imageB = newImage;

            // The "G" specifier formats the timestamp with the current culture's general date and
            // long time pattern.
            TitleA = $"{_imageA.CreationTimeStamp:G}";
            // Both images are converted to bitmaps once, here in the constructor.
            DisplayImageA = _imageA.GetDefaultSourceInstance().RasterImage.ToBitmapSource();

            TitleB = $"{_imageB.CreationTimeStamp:G}";
            DisplayImageB = _imageB.GetDefaultSourceInstance().RasterImage.ToBitmapSource();

            Apply = new OwsUICommand(OnApply);
            Cancel = new OwsUICommand(OnCancel);
        }

        private void OnApply()
        {
            var firstImage = _imageA;
            var secondImage = _imageB;

            // Example: with the default false, the callback gets (item, newImage, originalImage);
            // with true, it gets (item, originalImage, newImage).
            if (!_isFirstImageSelected)
            {
                firstImage = _imageB;
                secondImage = _imageA;
            }

            // The update runs on the calling thread, so the dialog closes only after it has
            // finished, and any exception it throws reaches the caller.
            _updateCallback(_currentItem, firstImage, secondImage);

            // Runs only after the callback returns, so the dialog stays open if the callback
            // throws.
            _closeDialog(Disposable);
        }

        /// <summary>
        /// Cancel skips the update callback entirely.
        /// </summary>
        private void OnCancel()
        {
            _closeDialog(Disposable);
        }
    }
}
