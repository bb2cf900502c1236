/*
 * Adapts the observer interface to a delegate. Each notification is unpacked into progress, type
 * and message and passed to the delegate in that order. Errors and completion are ignored. No null
 * check guards the delegate, so a null one fails with NullReferenceException on the first OnNext.
 */
using System;

namespace Evvovik.Business.Provisioning.Commands.Progress
{
    public class ProvisioningEngineProgressReporter : IObserver<ProvisioningEngineProgressInfo>
    {
        private readonly ProvisioningEngineProgressReportDelegate _provisioningEngineProgressReportDelegate;

        public ProvisioningEngineProgressReporter(
            ProvisioningEngineProgressReportDelegate provisioningEngineProgressReportDelegate)
        {
            _provisioningEngineProgressReportDelegate = provisioningEngineProgressReportDelegate;
        }

        public void OnNext(ProvisioningEngineProgressInfo provisioningEngineProgressInfo)
        {
            _provisioningEngineProgressReportDelegate.Invoke(provisioningEngineProgressInfo.Progress,
                provisioningEngineProgressInfo.Type, provisioningEngineProgressInfo.LocalizedProgressMessage);
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
