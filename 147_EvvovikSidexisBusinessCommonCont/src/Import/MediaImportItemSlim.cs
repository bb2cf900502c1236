/*
 * Minimal IMediaImportItem wrapping a fixed MediaInfo, with a settable duplication type, assigned
 * patient and self-contained flag. These auto-properties raise no change notifications of their
 * own.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Tools.Types;

    public class MediaImportItemSlim : NotifyPropertyChangedBase, IMediaImportItem
    {
        public MediaImportItemSlim(MediaInfo mediaInfo)
        {
            MediaInfo = mediaInfo;
        }

        public MediaInfo MediaInfo { get; }

        public MediaDuplicationType MediaDuplicationType { get; set; }

        public IPatientModel AssignedPatient { get; set; }

        public bool IsSelfContained { get; set; }
    }
}
