using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.PatientManagement;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Resources.Properties;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// View model of patient editor
    /// </summary>
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        #region Methods

        /// <summary>
        /// Updates can save and can cancel command handlers if necessary.
        /// </summary>
        /// <param name="canSave">If a value is present, updates can save command flag.</param>
        /// <param name="canCancel">If a value is present, updates can cancel command flag.</param>
        private void UpdateCommandHandlers(bool? canSave = null, bool? canCancel = null)
        {
            // A null argument leaves that flag and its command untouched, so one command can be
            // updated alone.
            if (canSave.HasValue)
            {
                _canSave = canSave.Value;
                // CanExecuteChanged is raised after the flag is stored so the requery sees the new
                // value.
                SaveCommand.RaiseCanExecuteChangedEvent();
            }
            if (canCancel.HasValue)
            {
                _canCancel = canCancel.Value;
                CancelCommand.RaiseCanExecuteChangedEvent();
            }
        }

        /// <summary>
        /// Updates all ui-bindings.
        /// </summary>
        private void UpdateCommandHandlers()
        {
            // An empty property name tells WPF bindings that every property changed, so all
            // bindings are refreshed at once.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Called when save command is applied.
        /// </summary>
        /// <param name="param">Command parameter.</param>
        private async void OnSaveCommand(object param)
        {
            try
            {
                // Previous field and global errors are cleared first so that only the outcome of
                // this attempt is displayed.
                Error = null;
                GlobalErrorString = null;
                var impediments = await TaskHelper.RunViaTaskSchedulerAsync(() => _patientModel.TryUpdate(_patientEditModel, true), ShutdownCts.Token);
                // A null result is treated like an empty array, meaning no impediments and the
                // save goes ahead.
                switch (impediments?.Length ?? 0)
                {
                    case 0:
                        // EndEdit goes through the warning executor, so the user may be warned
                        // before the edit is committed; the editor closes right after with the
                        // saved patient (null if it was not saved).
                        IPatientModel savedPatient = null;
                        _uiInteractionService.TaskWithWarningExecutor(() => savedPatient = _patientModel.EndEdit(_patientEditModel), _patientModel);
                        Close(savedPatient);
                        break;

                    default:
                        // The null-forgiving operator is sound here because the default branch is
                        // reached only with a non-empty array.
                        foreach (var impediment in impediments!)
                        {
                            // Each impediment is handled in its own try so that one failure is
                            // logged and the rest are still reported.
                            try
                            {
                                if (Equals(impediment, BasicPatientManagementImpediments.InvalidBirthDate))
                                {
                                    RaiseError(nameof(BirthDate), Resources.Properties.Resources.InvalidDate);
                                }
                                else
                                {
                                    if (Equals(impediment, BasicPatientManagementImpediments.InvalidCardId))
                                    {
                                        RaiseError(nameof(CardId), Resources.Properties.Resources.InvalidCardIdWithoutSpecialCharacters);
                                    }
                                    else
                                    {
                                        // The logger is copied into a local before the null check
                                        // so the check and the call see the same instance.
                                        var logger = _logger;
                                        if (logger != null)
                                        {
                                            await logger.LogWarningAsync($"Impediment {impediment} has not been handled.", ShutdownCts.Token);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                var logger = _logger;
                                if (logger != null)
                                {
                                    await logger.LogWarningAsync("Impediment handling failed.", e, ShutdownCts.Token);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception) when (ShutdownCts.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                e.ResolveLogger(_logger)?.LogError(ShutdownCts.Token, new object[] { "Unable to save patient.", e });
                RaiseGlobalError(e.GetLocalizedErrorMessageFromResource("patientInformation", nameof(Resources.Properties.Resources.UnableToSavePatient)));
            }
        }

        /// <summary>
        /// Called when cancel command is applied.
        /// </summary>
        /// <param name="param">Command parameter.</param>
        private void OnCancelCommand(object param)
        {
            _uiInteractionService.TaskWithWarningExecutor(() => Close(null), _patientModel);
        }

        /// <summary>
        /// Called when change image command is applied.
        /// </summary>
        /// <param name="param">Command parameter.</param>
        private void OnChangeImageCommand(object param)
        {
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".*",
                Filter = $"{Resources.Properties.Resources.AllImages}| *.jpg; *.jpeg; *.jpe; *.jfif; *.png; *.tiff; *.tif; *.bmp; *.gif"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    var imageSource = File.ReadAllBytes(openFileDialog.FileName);
                    using var memoryStream = new MemoryStream(imageSource);

                    var preImage = ImageHelper.LoadFromRemoteStream(memoryStream, CancellationToken.None);
                    // The photo is limited to 96x130 pixels before it is stored.
                    var image = ResizeImage(preImage, 96, 130);

                    // convert to stream and save
                    var stream = ConvertImageToPngStream(image);

                    // The edit model gets the PNG stream while the view gets the bitmap, so both
                    // show the same resized image.
                    _patientEditModel.PatientImage.Set(stream);
                    PatientImage = image;
                }
                catch (Exception e)
                {
                    // Any failure while reading, decoding or converting is only logged; the
                    // current photo stays as it was.
                    if (_logger != null)
                    {
                        _logger.LogError("Could not load image.", e);
                    }
                }
            }
        }

        /// <summary>
        /// Called when delete image command is applied.
        /// </summary>
        /// <param name="param">Command parameter.</param>
        private void OnDeleteImageCommand(object param)
        {
            PatientImage = null;
            var imageSource = _patientEditModel;
            // Clears the stored image by setting a null stream; the null-conditional skips this
            // when there is no edit model.
            imageSource?.PatientImage.Set((MemoryStream)null);
        }

        /// <summary>
        /// Called when a user has been updated.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private async void OnUserListChangedAsync(UserListChangedEventArgs eventArgs)
        {
            await UpdateDoctorsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Clear errors.
        /// </summary>
        private void ClearErrors()
        {
            lock (_validationErrors)
            {
                // Keys are copied to an array because assigning entries while enumerating the live
                // key collection would throw.
                foreach (var propertyName in _validationErrors.Keys.ToArray())
                {
                    // Entries are set to null, not removed, so the keys stay and ErrorsChanged can
                    // still be raised for each of them.
                    _validationErrors[propertyName] = null;
                }
            }

            // Null makes RaiseErrorsChanged notify every known property one by one.
            RaiseErrorsChanged(null);
        }

        /// <summary>
        /// Raises a new global error.
        /// </summary>
        /// <param name="error">Error message.</param>
        private void RaiseGlobalError(string error)
        {
            GlobalErrorString = error;
        }

        /// <summary>
        /// Raises a new error.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="error">Error message.</param>
        private void RaiseError(string propertyName, string error)
        {
            lock (_validationErrors)
            {
                // Only one message per property is kept; a later error replaces the earlier one.
                _validationErrors[propertyName] = error;
            }
            // The event is raised outside the lock so handlers that read errors back do not run
            // while it is held.
            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Gets patient image including reference check of image.
        /// </summary>
        /// <param name="patientModel"></param>
        /// <returns></returns>
        private async Task<ImageSource> GetPatientImageAsync(IPatientModel patientModel)
        {
            byte[] data = null;
            if (patientModel is not null)
            {
                // load on thread scheduler to avoid cross threading
                data = (byte[])await TaskHelper.RunViaTaskSchedulerAsync(() => patientModel.PatientImage.Data, ShutdownCts.Token);
            }

            return await GetPatientImageAsync(data);
        }

        /// <summary>
        /// Gets the patient image.
        /// </summary>
        /// <param name="data">The image data.</param>
        private static Task<ImageSource> GetPatientImageAsync(byte[] data)
        {
            // The stream is disposed when this method returns, so the bitmap must be fully loaded
            // from it before then.
            using var stream = data is null ? null : new MemoryStream(data);
            var bitmapImage = stream is null ? null : (BitmapImage)ImageHelper.LoadFromRemoteStream(stream, CancellationToken.None);
            // Freezing makes the bitmap usable from threads other than the one that created it,
            // since the caller may resume on another thread.
            bitmapImage?.Freeze();

            return Task.FromResult<ImageSource>(bitmapImage);
        }
        #endregion Methods

        #region Helper Methods

        /// <summary>
        /// Raises error changed if necessary.
        /// </summary>
        /// <param name="propertyName">Optional: Property name.</param>
        private void RaiseErrorsChanged([CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                string[] propertyNames;
                lock (_validationErrors)
                {
                    // Names are copied under the lock, and the events are raised outside it for
                    // the same reason.
                    propertyNames = _validationErrors.Keys.ToArray();
                }
                foreach (var name in propertyNames)
                {
                    RaiseErrorsChanged(name);
                }
            }
            else
            {
                var errorsChangedEventHandler = ms;
                if (errorsChangedEventHandler != null)
                {
                    errorsChangedEventHandler.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Let view be informed about property change.
        /// </summary>
        /// <param name="propertyName">Optional: property name.</param>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so a concurrent unsubscribe between the check and
            // the call cannot cause a null invocation.
            var propertyChangedEventHandler = mt;
            if (propertyChangedEventHandler == null)
            {
                return;
            }

            var eventArgs = new PropertyChangedEventArgs(propertyName);

            propertyChangedEventHandler(this, eventArgs);
        }

        #region Event Handlers

        /// <summary>
        /// Update doctors.
        /// </summary>
        private async Task UpdateDoctorsAsync()
        {
        }

        /// <summary>
        /// Can the save command be applied?
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanSaveCommand(object param) => _canSave;

        /// <summary>
        /// Can the cancel command be applied?
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanCancelCommand(object param) => _canCancel;

        #endregion Event Handlers

        /// <summary>
        /// Resizes image and reduce its size if needed.
        /// </summary>
        /// <param name="image">the image to resize.</param>
        /// <param name="maxWidth">Maximum new width.</param>
        /// <param name="maxHeight">Maximum new height.</param>
        /// <returns>A resized version of the image that preserves the aspect ratio of the original.</returns>
        internal static TransformedBitmap ResizeImage(BitmapImage image, int maxWidth, int maxHeight)
        {
            // Casting to double avoids integer division, which would yield 0 for any image larger
            // than the limit.
            var scale = Math.Min((double)maxWidth / image.PixelWidth, (double)maxHeight / image.PixelHeight);

            // Never upscales: when both limits exceed the image (scale > 1) an identity transform
            // is used. Otherwise the smaller ratio keeps the aspect and fits both bounds, e.g.
            // 480x520 gives min(0.2, 0.25) = 0.2, so 96x104.
            return scale > 1
                ? new TransformedBitmap(image, new ScaleTransform(1, 1))
                : new TransformedBitmap(image, new ScaleTransform(scale, scale));
        }

        /// <summary>
        /// Converts source image to row of bytes (stream)
        /// </summary>
        /// <param name="image"></param>
        internal static MemoryStream ConvertImageToPngStream(TransformedBitmap image)
        {
            var stream = new MemoryStream();
            var encoder = new PngBitmapEncoder
            {
                Frames =
                {
                    BitmapFrame.Create(image)
                }
            };
            encoder.Save(stream);
            // Rewinds so the consumer reads the PNG from the start; after Save the position sits
            // at the end of the data.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        #endregion Helper Methods
    }
}
