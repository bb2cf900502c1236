/*
 * HTTP endpoints under "v2/order" that read, create, edit and change the state of orders through
 * the order manager, each returning the order converted by OrderConverter. Create resolves the
 * patient and the media base descriptor by logical name and creates the order in acquisition mode.
 * Update applies only the request fields that are non-null, then saves. A state change goes
 * through the manager, and the order is read again afterwards.
 */
using System;
using System.Web.Http;
using System.Web.Http.Description;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Api.AppServices.V2.Types.Order;

namespace Evvovik.Api.AppServices.V2.Order
{
    [RoutePrefix("v2/order")]
    public class V2OrderServiceFacade : ApiController
    {
        private readonly IOrderManager _orderManager;
        private readonly IPatientManager _patientManager;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly OrderConverter _orderConverter;

        public V2OrderServiceFacade(IOrderManager orderManager, IPatientManager patientManager, IMediaBaseDescriptorManager mediaBaseDescriptorManager, OrderConverter orderConverter)
        {
            _orderManager = orderManager;
            _patientManager = patientManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _orderConverter = orderConverter;
        }

        [HttpGet]
        [Route("{orderId}")]
        [ActionName("GetOrder")]
        public OrderInfo Get(Guid orderId)
        {
            // The model goes to the converter unchecked, so it must not be null there.
            var orderModel = _orderManager.GetOrderModel(orderId);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost]
        [Route("")]
        [ActionName("CreateOrder")]
        public OrderInfo Create(OrderCreateInfo orderCreateInfo)
        {
            // The order is first built in memory and then stored by the SaveOrder call below; the
            // response is built from the same model instance.
            var patientModel = _patientManager.GetPatientModel(orderCreateInfo.PatientId);
            var orderModel = _orderManager.CreateOrderModel(patientModel, _mediaBaseDescriptorManager.GetByLogicalName(orderCreateInfo.DescriptorLogicalName), OrderExecutionMode.Acquisition);

            _orderManager.SaveOrder(orderModel);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost]
        [Route("{orderId}")]
        [ActionName("UpdateOrder")]
        public OrderInfo Update(Guid orderId, OrderUpdateInfo orderUpdateInfo)
        {
            var orderModel = _orderManager.GetOrderModel(orderId);

            // A given patient replaces the order's snapshot. Key and GUID come from the stored
            // patient, but names, birth date, sex and pregnancy fields come from the request, so
            // the snapshot can differ from the stored record, while the response shows the stored
            // patient. Sex is carried across by member name: an API value with no name makes
            // GetName return null and Enum.Parse throw, as does a name missing from the tools
            // enum.
            if (orderUpdateInfo.Patient != null)
            {
                var patient = _patientManager.GetPatientModel(orderUpdateInfo.Patient.Id);
                orderModel.Patient = new PatientSnapshot(patient.Key, patient.Guid, orderUpdateInfo.Patient.FirstName, orderUpdateInfo.Patient.LastName,
                    orderUpdateInfo.Patient.BirthDate, (VelnoLin.Tools.Sex) Enum.Parse(typeof (VelnoLin.Tools.Sex), Enum.GetName(typeof (Types.Patient.Sex), orderUpdateInfo.Patient.Sex)))
                {
                    IsPatientPregnant = orderUpdateInfo.Patient.IsPatientPregnant,
                    WeekOfPregnancy = orderUpdateInfo.Patient.WeekOfPregnancy
                };
            }
            // Null here means leave unchanged; an empty string is not null and is applied, or for
            // the descriptor passed to GetByLogicalName.
            if (orderUpdateInfo.DescriptorLogicalName != null)
            {
                var descriptor = _mediaBaseDescriptorManager.GetByLogicalName(orderUpdateInfo.DescriptorLogicalName);
                orderModel.OrderMediaType = descriptor;
            }
            if (orderUpdateInfo.Reason != null)
            {
                orderModel.Reason = orderUpdateInfo.Reason;
            }
            if (orderUpdateInfo.RequestingStation != null)
            {
                orderModel.RequestingStation = orderUpdateInfo.RequestingStation;
            }

            // All edits are stored together by one SaveOrder call.
            _orderManager.SaveOrder(orderModel);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost]
        [Route("{orderId}/{state}")]
        [ActionName("SetOrderState")]
        public OrderInfo SetOrderState(Guid orderId, Types.Order.OrderState state)
        {
            var orderModel = _orderManager.GetOrderModel(orderId);

            // ToOws throws for an undefined state value before the manager is called.
            _orderManager.SetOrderState(orderModel, state.ToOws());

            // The order is loaded again so the response shows what the manager stored, not the
            // instance that was passed to it.
            var updateOrderModel = _orderManager.GetOrderModel(orderId);

            return _orderConverter.ToAppServiceDto(updateOrderModel, Request);
        }
    }
}
