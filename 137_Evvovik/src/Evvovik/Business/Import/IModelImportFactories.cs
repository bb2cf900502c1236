/*
 * Declares the factories that turn import info records into patient, doctor (as a user model),
 * media descriptor, order and finding models. Patients, doctors and descriptors are fetched or
 * created; orders and findings are always created. Orders and findings are tied to an associated
 * media base model.
 */
using System;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Business.Import;

public interface IModelImportFactories
{
    IPatientModel GetOrCreatePatient(PatientImportInfo importInfo);
    IUserModel GetOrCreateDoctor(UserImportInfo userInfo);

    IMediaBaseDescriptorModel GetOrCreateDesciptor(MediaDescriptorImportInfo descriptorInfo);
    IOrderModel CreateOrderModel(OrderImportInfo orderInfo, IMediaBaseModel associatedMediaBaseModel);
    /// <summary>
    /// This overload adds an optional parent Guid and a descriptor model to the extended order
    /// info. The basic overload takes only the info and the media base model.
    /// </summary>
    IOrderModel CreateOrderModel(OrderImportInfoExtended orderInfo, Guid? parentGuid, IMediaBaseDescriptorModel descriptorDto, IMediaBaseModel associatedMediaBaseModel);
    IFindingModel CreateFindingModel(FindingImportInfo findingImportInfo, IMediaBaseModel associatedMediaBaseModel);
}
