/*
 * Collects generic import/export data from an array of root media base models into one DTO.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;

public interface IGenericExporter
{
    GenericImExportDto CollectGenericImExportData(IMediaBaseModelRoot[] rootMediaBaseModels);
}
