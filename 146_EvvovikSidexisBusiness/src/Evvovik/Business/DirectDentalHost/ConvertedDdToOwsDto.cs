/*
 * Holds one converted media item: the exam guid and media base model fixed at construction, plus a
 * media frame model, converted frame data, order info and a related import/export DTO that callers
 * may set at any time. AddRelatedGenericImExportDto sets that DTO together with its accompanying
 * guid in one call, so the two values are assigned as a pair.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using System;

namespace Evvovik.Business.DirectDentalHost
{
    public class ConvertedDdToOwsDto : IConvertedDdToOwsDto
    {
        private readonly Guid _examGuid;
        private readonly IMediaBaseModel _mediaBaseModel;

        private IMediaFrameModel _mediaFrameModel;
        private GenericImExportDto _relatedGenericImExportDto;
        private Guid _oldMediaBaseModelGuidForGenericImExportDto;


        public Guid ExamGuid => _examGuid;

        public IMediaBaseModel MediaBaseModel => _mediaBaseModel;


        public IMediaFrameModel MediaFrameModel
        {
            get => _mediaFrameModel;
            set => _mediaFrameModel = value;
        }

        public GenericImExportDto RelatedGenericImExportDto
        {
            get => _relatedGenericImExportDto;
            set => _relatedGenericImExportDto = value;
        }

        public Guid OldMediaBaseModelGuidForGenericImExportDto
        {
            get => _oldMediaBaseModelGuidForGenericImExportDto;
            set => _oldMediaBaseModelGuidForGenericImExportDto = value;
        }

        public ConvertedMediaFrameData MediaFrameData { get; set; }


        public OrderImportInfo Order { get; set; }

        /// <summary>
        /// Only the media base model and exam guid are required; mediaFrameData defaults to null,
        /// and MediaFrameModel and Order stay unset until assigned.
        /// </summary>
        public ConvertedDdToOwsDto(IMediaBaseModel mediaBaseModel, Guid examGuid,
            ConvertedMediaFrameData mediaFrameData = null)
        {
            _mediaBaseModel = mediaBaseModel;
            _examGuid = examGuid;
            MediaFrameData = mediaFrameData;
        }

        /// <summary>
        /// Both values go through the public setters, so a later direct assignment to either
        /// property can replace one without the other.
        /// </summary>
        public void AddRelatedGenericImExportDto(GenericImExportDto s4MedicalData,
            Guid oldMediaBaseModelGuidForGenericImExportDto)
        {
            RelatedGenericImExportDto = s4MedicalData;
            OldMediaBaseModelGuidForGenericImExportDto = oldMediaBaseModelGuidForGenericImExportDto;
        }
    }
}
