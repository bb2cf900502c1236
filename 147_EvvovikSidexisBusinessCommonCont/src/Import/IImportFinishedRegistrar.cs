/*
 * Registers an import-finished callback under a RegistrationOrder; the returned IDisposable stands
 * for that registration.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public interface IImportFinishedRegistrar
    {
        IDisposable RegisterForImportFinished(Action<ImportInfo> onImportFinished, RegistrationOrder order);
    }
}
