/*
 * Runs initialization when the view model becomes active and teardown when it becomes inactive,
 * handing each to the same _singularExecutor without a cancellation token and ignoring any
 * cancellation that surfaces.
 */
namespace Evvovik.Presentation.Diagnosis
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Presentation.Common;
    using VelnoLin.Tools.Async;

    using Evvovik.Presentation.Diagnosis.Contracts;


    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        /// <summary>
        /// Being async void, this returns at the first await, and exceptions other than
        /// cancellation are not returned to the caller.
        /// </summary>
        public override async void UpdateAfterSwitchToActive()
        {
            try
            {
                Func<CancellationToken, Task> initializeAsync = this.InitializeAsync;
                // CancellationToken.None means any OperationCanceledException comes from the
                // executor or InitializeAsync itself.
                await this._singularExecutor.ExecuteAsync(initializeAsync, CancellationToken.None).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override async void UpdateAfterSwitchToInactive()
        {
            try
            {
                Func<CancellationToken, Task> teardownAsync = this.TeardownAsync;
                // Mirrors activation: TeardownAsync goes through the same executor, and
                // cancellation is swallowed below.
                await this._singularExecutor.ExecuteAsync(teardownAsync, CancellationToken.None).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
