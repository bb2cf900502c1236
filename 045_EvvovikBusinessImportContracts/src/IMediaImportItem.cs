using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// Contract for an item to import
    /// </summary>
    public interface IMediaImportItem
    {
    /// <summary>
    /// <see cref="MediaInfo"/>s <see cref="MediaDuplicationType"/>
    /// </summary>
    MediaDuplicationType MediaDuplicationType { get; set; }

    /// <summary>
    /// Information about the contained media
    /// </summary>
    MediaInfo MediaInfo { get; }

    /// <summary>
    /// The <see cref="IPatientModel"/> assigned to the <see cref="MediaInfo"/>
    /// </summary>
    IPatientModel AssignedPatient { get; set; }

    /// <summary>
    /// Flag indicating if the <see cref="IMediaImportItem"/> is self contained
    /// or part of a larger set of files that comprise the media
    /// i.e. as opposed to <strong>DICOMDIR</strong> files
    /// </summary>
    bool IsSelfContained { get; }
    }
}
