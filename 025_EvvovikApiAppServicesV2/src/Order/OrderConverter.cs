/*
 * Converts between the API order types and the business order model. An extension maps the API
 * OrderState to the business OrderState, and OrderConverter builds the OrderInfo DTO from an
 * IOrderModel and maps the state in the reverse direction. The DTO's patient is reloaded by GUID
 * from the patient data service rather than taken from the order's own patient snapshot, then
 * converted with PatientConverter.
 */
using System;
using System.Linq;
using System.Net.Http;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Api.AppServices.V2.Media;
using Evvovik.Api.AppServices.V2.Patients;
using Evvovik.Api.AppServices.V2.Types.Media;
using Evvovik.Api.AppServices.V2.Types.Order;

namespace Evvovik.Api.AppServices.V2.Order
{
    internal static class Extensions
    {
        /// <summary>
        /// Maps the four states by name; any other value, such as an integer cast outside the enum,
        /// throws ArgumentOutOfRangeException. The private ToAppServiceDto below holds the reverse
        /// mapping, and the two must list the same states.
        /// </summary>
        public static VelnoLin.Tools.Order.OrderState ToOws(this Api.AppServices.V2.Types.Order.OrderState orderState)
        {
            switch (orderState)
            {
                case Api.AppServices.V2.Types.Order.OrderState.Acquired:
                    return VelnoLin.Tools.Order.OrderState.Acquired;
                case Api.AppServices.V2.Types.Order.OrderState.PartiallyAcquired:
                    return VelnoLin.Tools.Order.OrderState.PartiallyAcquired;
                case Api.AppServices.V2.Types.Order.OrderState.Open:
                    return VelnoLin.Tools.Order.OrderState.Open;
                case Api.AppServices.V2.Types.Order.OrderState.Closed:
                    return VelnoLin.Tools.Order.OrderState.Closed;
                default:
                    throw new ArgumentOutOfRangeException("orderState");
            }
        }
    }

    public class OrderConverter
    {
        private readonly PatientConverter _patientConverter;
        private readonly IPatientDataService _patientDataService;

        public OrderConverter(PatientConverter patientConverter, IPatientDataService patientDataService)
        {
            _patientConverter = patientConverter;
            _patientDataService = patientDataService;
        }

        /// <summary>
        /// Builds the DTO field by field, and the request is passed on only to the patient
        /// converter. orderModel.Patient must not be null because its Guid is read for the lookup,
        /// and ClassicRegions is copied into a new array.
        /// </summary>
        public OrderInfo ToAppServiceDto(IOrderModel orderModel, HttpRequestMessage request)
        {
            return new OrderInfo
            {
                Id = orderModel.Guid,
                CreationTimeStamp = orderModel.CreationTimeStamp,
                ExternalAccessionNumber = orderModel.ExternalAccessionNumber,
                ExternalOrderId = orderModel.ExternalOrderId,
                OrderMediaType = orderModel.OrderMediaType.ToAppServiceDto(),
                Patient = _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(orderModel.Patient.Guid), request),
                Reason = orderModel.Reason,
                RequestingStation = orderModel.RequestingStation,
                ClassicRegions = orderModel.ClassicRegions.ToArray(),
                State = ToAppServiceDto(orderModel.State) 
            };
        }

        /// <summary>
        /// Reverse of ToOws; an unmapped business state throws ArgumentOutOfRangeException and
        /// fails the whole conversion.
        /// </summary>
        private Api.AppServices.V2.Types.Order.OrderState ToAppServiceDto(VelnoLin.Tools.Order.OrderState orderState)
        {
            switch (orderState)
            {
                case VelnoLin.Tools.Order.OrderState.Open :
                    return Api.AppServices.V2.Types.Order.OrderState.Open;
                case VelnoLin.Tools.Order.OrderState.Acquired :
                    return Api.AppServices.V2.Types.Order.OrderState.Acquired;
                case VelnoLin.Tools.Order.OrderState.PartiallyAcquired :
                    return Api.AppServices.V2.Types.Order.OrderState.PartiallyAcquired;
                case VelnoLin.Tools.Order.OrderState.Closed :
                    return Api.AppServices.V2.Types.Order.OrderState.Closed;
                default:
                    throw new ArgumentOutOfRangeException("orderState");
            }
        }
    }
}
