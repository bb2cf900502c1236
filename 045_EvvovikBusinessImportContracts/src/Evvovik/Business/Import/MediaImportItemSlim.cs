/*
 * Wraps one MediaInfo as an import item; the media stays fixed, while patient assignment,
 * duplication type and the self-contained flag can change afterwards.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import
{
    public class MediaImportItemSlim : NotifyPropertyChangedBase, IMediaImportItem
    {
        public MediaImportItemSlim(MediaInfo mediaInfo) {
            this.MediaInfo = mediaInfo;
        }

        public MediaInfo MediaInfo { get; }
        public MediaDuplicationType MediaDuplicationType { get; set; }
        /// <summary>
        /// When null, GetEffectivePatient falls back to the media's own patient info.
        /// </summary>
        public IPatientModel AssignedPatient { get; set; }
        public bool IsSelfContained { get; set; }
    }
}
