/*
 * Builds or reuses domain models (patients, orders, findings, doctors and media descriptors) from
 * import info objects, handing lookups and persistence to the injected managers. Patients, doctors
 * and descriptors are looked up first and created only when missing. Orders are created through
 * the order manager, filled from the import info, then passed to ImportOrder. Findings come from
 * the factory and are returned without being stored here. Doctor resolution through
 * GetOrCreateDoctor is shared by patients, orders and findings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Business.Import
{
    public class ModelImportFactories : IModelImportFactories
    {
        private readonly IPatientManager _patientManager;
        private readonly IOrderManager _orderManager;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Invoked once per finding, so each call to CreateFindingModel gets the model this
        /// delegate returns.
        /// </summary>
        private readonly Func<IFindingModel> _findingFactory;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        public ModelImportFactories(IPatientManager patientManager, IUserManager userManager,
            Func<IFindingModel> findingFactory, IOrderManager orderManager,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _patientManager = patientManager;
            _userManager = userManager;
            _findingFactory = findingFactory;
            _orderManager = orderManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        public IPatientModel GetOrCreatePatient(PatientImportInfo importInfo)
        {
            IPatientModel patient = null;
            if (patient == null)
            {
                // The lookup result decides the outcome: two or more matches throw, one match is
                // reused, and zero matches fall through to CreatePatient at the return. For
                // example, one stored patient matching the info is returned as is, with nothing
                // saved.
                var existingPatients = _patientManager.GetPatients(importInfo).ToArray();
                var patientAmbiguous = existingPatients.Length > 1;
                var existingPatient = existingPatients.FirstOrDefault();
                if (patientAmbiguous)
                {
                    throw new Exception("Ambiguous patients are not allowed for import");
                }

                patient = existingPatient;
            }

            return patient ?? CreatePatient(importInfo);
        }

        public IOrderModel CreateOrderModel(OrderImportInfo currentOrder,
            IMediaBaseModel associatedMediaBaseModel)
        {
            IOrderModel order = default;

            // The patient comes from the media base's root node, not from the import info, so the
            // order always belongs to the patient already attached to that media.
            order =
                _orderManager.CreateOrderForImport(associatedMediaBaseModel.RootNode.Patient,
                    associatedMediaBaseModel.MediaDescriptor, currentOrder.IsPatientPregnant);

            if (currentOrder.IndicatingDoctor != null)
                order.IndicatingDoctor = GetOrCreateDoctor((UserImportInfo) currentOrder.IndicatingDoctor);

            order.Reason = currentOrder.Reason;

            // Called only after the doctor and reason are set, so ImportOrder receives the filled
            // order.
            _orderManager.ImportOrder(order);
            return order;
        }

        public IOrderModel CreateOrderModel(OrderImportInfoExtended currentOrder, Guid? parentGuid,
            IMediaBaseDescriptorModel descriptorDto, IMediaBaseModel associatedMediaBaseModel)
        {
            IOrderModel orderModel = _orderManager.CreateOrderForImportExtended(
                currentOrder.CreationTimeStamp,
                descriptorDto, associatedMediaBaseModel.RootNode.Patient, currentOrder.PatientLastName,
                currentOrder.IsPatientPregnant, currentOrder.WeekOfPregnancy);
            orderModel.Parent = parentGuid;

            if (currentOrder.IndicatingDoctor != null)
                orderModel.IndicatingDoctor =
                    GetOrCreateDoctor((UserImportInfo) currentOrder.IndicatingDoctor);

            if (currentOrder.RadiologyTech != null)
                ((IAccessRadiologyTech) orderModel).RadiologyTech =
                    GetOrCreateDoctor((UserImportInfo) currentOrder.RadiologyTech);

            // AddRange appends, so any regions the order manager already placed on the new order
            // are kept alongside the imported ones.
            orderModel.ClassicRegions.AddRange(currentOrder.AnatomicRegions);
            orderModel.Reason = currentOrder.Reason;

            _orderManager.ImportOrder(orderModel);

            return orderModel;
        }

        public IFindingModel CreateFindingModel(FindingImportInfo findingImportInfo,
            IMediaBaseModel associatedMediaBaseModel)
        {
            var findingModel = _findingFactory();
            findingModel.AssociatedMediaBaseModel = associatedMediaBaseModel;
            // The title is the first 250 characters of the description: a 300-character
            // description gives a 250-character title, and a 40-character one is copied whole.
            findingModel.Title = findingImportInfo.Description.Substring(0,
                Math.Min(250, findingImportInfo.Description.Length));
            findingModel.Description = findingImportInfo.Description;
            findingModel.CreationTimeStamp = findingImportInfo.CreationTimeStamp;
            findingModel.SetAnatomicRegion(findingImportInfo.AnatomicRegions);
            findingModel.ResponsibleDoctor = GetOrCreateDoctor(findingImportInfo.ResponsibleDoctor);
            return findingModel;
        }

        public IUserModel GetOrCreateDoctor(UserImportInfo userImportInfo)
        {
            // The user manager first maps the info to a model, then CreateOrUpdate stores it; the
            // model CreateOrUpdate returns is the one handed back.
            var doctorModel = _userManager.GetOrCreateFromImportInfo(userImportInfo);
            var updated = _userManager.CreateOrUpdate(doctorModel);
            return updated;
        }

        public IMediaBaseDescriptorModel GetOrCreateDesciptor(
            MediaDescriptorImportInfo descriptorInfo)
        {
            var exisitng = _mediaBaseDescriptorManager.TryGetByLogicalName(descriptorInfo.LogicalName);
            // An existing descriptor is returned unchanged, so the imported localizations, icon
            // and other settings are ignored for known logical names.
            if (exisitng != null)
            {
                return exisitng;
            }

            var descriptorLocalizations = descriptorInfo.DescriptorLocalizations
                .Select(ToMediaDescriptorLocalization).ToList();
            var descriptorDto = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                descriptorInfo.LogicalName,
                descriptorInfo.Category,
                descriptorInfo.Classification,
                descriptorInfo.IsXRay,
                descriptorInfo.IsDisplayable,
                descriptorLocalizations,
                descriptorInfo.ClassicTakeType,
                descriptorInfo.DefaultAnatomicRegions);
            // The descriptor is saved before its icon is set, and the icon update finds it by
            // logical name.
            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(descriptorDto);
            _mediaBaseDescriptorManager.UpdateIcon(descriptorInfo.LogicalName, descriptorInfo.Icon);
            return descriptorDto;
        }


        private static MediaDescriptorLocalization ToMediaDescriptorLocalization(
            MediaDescriptorLocalizationImportInfo importInfo)
        {
            // CultureInfo throws CultureNotFoundException for an unknown culture code, which
            // aborts the whole descriptor creation.
            return new MediaDescriptorLocalization(new CultureInfo(importInfo.CultureCode),
                importInfo.ShortName,
                importInfo.VerboseName);
        }

        private IPatientModel CreatePatient(PatientImportInfo patientInfo)
        {
            var patient = _patientManager.GetOrCreateFromImportInfo(patientInfo);
            if (patientInfo.AttendingDoctor != null)
            {
                // The attending doctor is resolved like other doctors, then converted to an edit
                // model, since that is what AttendingDoctor.Set takes.
                patient.AttendingDoctor.Set(_userManager.GetEditModel(GetOrCreateDoctor(patientInfo.AttendingDoctor.Value)));
            }

            // Saving happens after the doctor is attached, so the returned patient includes it.
            var changed = _patientManager.CreateOrUpdate(patient);
            return changed;
        }
    }
}
