/*
 * Immutable snapshot of an order for API consumers, built once from an order model and a
 * separately supplied patient model. Plain values are copied directly. State and execution mode go
 * through the Extensions mappers, which throw on unlisted values, so the constructor can fail for
 * such orders. Patient details come from the patient model; only the pregnancy flag is read from
 * the order's own patient.
 */
using System;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Order = VelnoLin.Tools.Order;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    public class OrderSummary : IOrderSummary
    {
        public OrderSummary(IOrderModel that, IPatientModel patientModel)
        {
            // The order model is cast to IIdentifyable to read its Guid, so a model without that
            // interface throws InvalidCastException.
            Guid = ((IIdentifyable) that).Guid;
            RequestingStation = that.RequestingStation;
            CreationTimeStamp = that.CreationTimeStamp;
            ExternalOrderId = that.ExternalOrderId;
            ExternalAccessionNumber = that.ExternalAccessionNumber;
            Parent = that.Parent;
            Reason = that.Reason;
            State = that.State.ToApi();
            Patient = new PatientSummary(patientModel, that.Patient.IsPatientPregnant);
            OrderMediaType = new Internal.Media.MediaDescriptorSummary(that.OrderMediaType);
            ExecutionMode = that.ExecutionMode.ToApi();
        }

        public Guid Guid { get; private set; }
        public string RequestingStation { get; private set; }
        public DateTime CreationTimeStamp { get; private set; }
        public IPatientForOrderSummary Patient { get; private set; }
        public IMediaDescriptorSummary OrderMediaType { get; private set; }
        public OrderExecutionMode ExecutionMode { get; private set; }
        public OrderState State { get; private set; }
        public long ExternalOrderId { get; private set; }
        public string ExternalAccessionNumber { get; private set; }
        public Guid? Parent { get; private set; }
        public string Reason { get; private set; }
    }
}
