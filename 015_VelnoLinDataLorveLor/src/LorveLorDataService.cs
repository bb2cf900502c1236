/*
 * Exposes a WCF data service in which every operation passes its arguments unchanged to the
 * injected repository and returns that repository's result, adding no checks or conversion. The
 * repository is set once in the constructor and shared by all calls.
 */
using VelnoLin.Data.LorveLor.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.LorveLor
{
    /// <summary>
    /// One instance serves every client, and calls may run at the same time, so both fields are
    /// read concurrently after construction and the repository can be reached from several threads
    /// at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LorveLorDataService : IDSHubDataService
    {
        private ILogger _logger = null;
        private IDSHubDataRepository _lorveLorRepository = null;

        public LorveLorDataService(ILoggerService loggerSvc, IDSHubDataRepository cadcamRepository)
        {
            this._logger = loggerSvc.GetLogger(typeof(LorveLorDataService));
            this._lorveLorRepository = cadcamRepository;
        }

        public Stream LoadPreviewImage(List<Guid> assetIds)
        {
            return _lorveLorRepository.LoadPreviewImage(assetIds);
        }

        public MediaBaseDto TryGetCase(Guid caseId)
        {
            return _lorveLorRepository.TryGetCase(caseId);
        }

        public string LoadDefaultPatientAdapterLogicalName()
        {
            return _lorveLorRepository.LoadDefaultPatientAdapterLogicalName();
        }

        public string LoadActivePatientAdapterLogicalName()
        {
            return _lorveLorRepository.LoadActivePatientAdapterLogicalName();
        }

        public string GetHubIPAddress()
        {
            return _lorveLorRepository.GetHubIPAddress();
        }
    }
}
