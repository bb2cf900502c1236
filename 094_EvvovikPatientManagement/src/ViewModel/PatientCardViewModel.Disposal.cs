/*
 * Tears down the patient card after its initialization finishes: a locked flag lets teardown run
 * only once, then the handler, related media and subscriptions are released, and the four update
 * operations are cancelled, awaited and disposed.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// The "card" view of all the relevant patient information like pictures, patient id, name and medical data.
    /// </summary>
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Declared async void, so the caller gets control back at the first await and cannot await
        /// teardown or observe its exceptions.
        /// </summary>
        public async void Dispose()
        {
            // Wait for initialization to complete before releasing anything.
            var initializationTask = _initializationTask;
            await initializationTask.ConfigureAwait(false);

            lock (_locker)
            {
                // Any later or racing Dispose call returns here, so each release below runs once.
                if (_isDisposed) return;
                _isDisposed = true;
            }

            MediaFilter.ShowDeletedDataChanged -= OnShowDeletedDataChanged;
            TryDispose(RelatedMedia.Value);
            _eventSubscriptions.Dispose();

            // All operations are cancelled and awaited before any is disposed, so none is disposed
            // while still running.
            await _updateLastMediaSessionOperation.CancelAndWaitAsync().ConfigureAwait(false);
            await _updatePatientDetailsOperation.CancelAndWaitAsync().ConfigureAwait(false);
            await _updatePatientImageOperation.CancelAndWaitAsync().ConfigureAwait(false);
            await _updateRelatedMediaOperation.CancelAndWaitAsync().ConfigureAwait(false);

            _updateLastMediaSessionOperation.Dispose();
            _updatePatientDetailsOperation.Dispose();
            _updatePatientImageOperation.Dispose();
            _updateRelatedMediaOperation.Dispose();
        }
    }
}
