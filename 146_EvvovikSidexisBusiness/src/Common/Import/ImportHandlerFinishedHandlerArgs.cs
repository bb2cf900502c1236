/*
 * Pairs an import-finished callback with its registration order; ImportNotificationHandler keeps
 * one per registration and sorts by Order before invoking each callback.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    public class ImportHandlerFinishedHandlerArgs
    {
        public RegistrationOrder Order { get; }

        public Action<ImportInfo> OnImportFinished { get; }

        public ImportHandlerFinishedHandlerArgs(Action<ImportInfo> onImportFinished, RegistrationOrder order)
        {
            OnImportFinished = onImportFinished;
            Order = order;
        }
    }
}
