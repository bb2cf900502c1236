/*
 * Fetches in the background whether a patient has displayable media and keeps the answer in
 * HasDisplayableMedia. StartFetchingHasDisplayableMedia stores the patient and callback, resets
 * the answer to null, and hands FetchHasDisplayableMediaAsync to an AsyncDelayedSingularExecutor
 * with the value 250. The fetch reads the stored fields when it runs, so the patient it uses is
 * whichever one was stored last by then. Dispose cancels and awaits pending work before disposing
 * the executor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Async;

namespace Evvovik.PatientManagement.Internal
{
    internal class PatientHasDisplayableMediaManager : IDisposable
    {
        private readonly AsyncDelayedSingularExecutor _hasDisplayableMediaOperation;
        private readonly ILogger _logger;

        private IPatientModel _patientModel;

        private Action _onHasDisplayableMediaFetchedAction;

        private bool _isDisposed;

        internal PatientHasDisplayableMediaManager(ILoggerService loggerService)
        {
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(GetType());

            _hasDisplayableMediaOperation = new AsyncDelayedSingularExecutor();
        }

        /// <summary>
        /// Null means not yet known: it is reset at each start and stays null if the fetch fails or
        /// no patient is set.
        /// </summary>
        public bool? HasDisplayableMedia { get; private set; }

        public async void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            await _hasDisplayableMediaOperation.CancelAndWaitAsync()
                .ConfigureAwait(false);

            _hasDisplayableMediaOperation.Dispose();

            _isDisposed = true;
        }

        public void StartFetchingHasDisplayableMedia(IPatientModel patientModel, Action onHasDisplayableMediaFetchedAction)
        {
            _patientModel = patientModel;

            _onHasDisplayableMediaFetchedAction = onHasDisplayableMediaFetchedAction;

            HasDisplayableMedia = null;

            Utilities.ExecuteProtectedAsync(() => _hasDisplayableMediaOperation.ExecuteAsync(FetchHasDisplayableMediaAsync, 250, CancellationToken.None), _logger, nameof(FetchHasDisplayableMediaAsync));
        }

        private async Task FetchHasDisplayableMediaAsync(CancellationToken cancellationToken)
        {
            if (_patientModel == null)
            {
                return;
            }

            try
            {
                // The callback runs only after a successful fetch; on failure the patient's Guid
                // is logged and the callback is skipped.
                HasDisplayableMedia = await _patientModel.GetHasDisplayableMediaAsync(true, cancellationToken).ConfigureAwait(false);

                _onHasDisplayableMediaFetchedAction?.Invoke();
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Could not determine whether the patient [guid={0}] has displayable media", _patientModel.Guid), ex);
            }
        }
    }
}
