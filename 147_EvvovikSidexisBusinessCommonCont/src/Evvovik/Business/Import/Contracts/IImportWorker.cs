/*
 * Contract for importing media into a patient's record. One call queues files for gathering and
 * storage and reports the outcome through a callback, and the other stores a single media item and
 * returns its result directly.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import.Contracts
{
    public interface IImportWorker
    {
        void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, System.Action<IImportResult> finishedCallback);
        StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel);
    }
}
