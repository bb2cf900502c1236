using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// Creates, finds, saves and deletes orders.
    /// </summary>
    public interface IOrderManager
    {
        /// <summary>
        /// The order of the Guid; throws if there is none.
        /// </summary>
        IOrderModel GetOrderModel(Guid orderGuid);

        /// <summary>
        /// The open orders that the front end shows in its waiting queue.
        /// </summary>
        IEnumerable<IOrderModel> GetOrdersForFrontend();

        /// <summary>
        /// The order the medium was acquired for, or null.
        /// </summary>
        IOrderModel TryGetOrderModelFromMediaGuid(Guid mediaGuid);

        /// <summary>
        /// A new order (not yet saved) for the patient and kind of media.
        /// </summary>
        IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType);

        /// <summary>
        /// A new order (not yet saved) for the patient and kind of media, executed as given.
        /// </summary>
        IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode);

        /// <summary>
        /// A new order (not yet saved) for the patient an order was made for (e.g. a follow-up order), executed as given.
        /// </summary>
        IOrderModel CreateOrderModel(PatientSnapshot patient, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode);

        void SaveOrder(IOrderModel orderModel);

        /// <summary>
        /// A new order (not yet saved) for media imported for the patient.
        /// </summary>
        IOrderModel CreateOrderForImport(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, bool isPatientPregnant);

        /// <summary>
        /// A new order (not yet saved) restored from an export: created at <paramref name="creationTimeStamp"/>,
        /// with the patient data as they were when it was made.
        /// </summary>
        IOrderModel CreateOrderForImportExtended(DateTime creationTimeStamp, IMediaBaseDescriptorModel orderMediaType, IPatientModel patientModel,
            string patientLastName, bool isPatientPregnant, int weekOfPregnancy);

        /// <summary>
        /// Stores an order created for an import.
        /// </summary>
        void ImportOrder(IOrderModel orderModel);

        void SetOrderState(IOrderModel orderModel, OrderState orderState);

        /// <summary>
        /// Deletes the order if it may be deleted; true if it was.
        /// </summary>
        bool TryDeleteOrder(IOrderModel orderModel);
    }
}
