/*
 * One media item to import, with its media info. The assigned patient and duplication type have
 * setters, so later steps can change them.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;

    public interface IMediaImportItem
    {
        MediaInfo MediaInfo { get; }
        IPatientModel AssignedPatient { get; set; }
        bool IsSelfContained { get; }
        MediaDuplicationType MediaDuplicationType { get; set; }
    }
}
