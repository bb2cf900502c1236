using System;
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

        void SaveOrder(IOrderModel orderModel);

        void SetOrderState(IOrderModel orderModel, OrderState orderState);

        /// <summary>
        /// Deletes the order if it may be deleted; true if it was.
        /// </summary>
        bool TryDeleteOrder(IOrderModel orderModel);
    }
}
