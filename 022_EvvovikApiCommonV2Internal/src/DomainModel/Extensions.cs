using System;
using Order = VelnoLin.Tools.Order;
using ApiDomainModel = Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal static class Extensions
    {
        /// <summary>
        /// Any state without a case throws instead of falling back to a default.
        /// </summary>
        public static ApiDomainModel.OrderState ToApi(this Order.OrderState orderState)
        {
            switch (orderState)
            {
                case Order.OrderState.New: return ApiDomainModel.OrderState.New;
                case Order.OrderState.OnHold: return ApiDomainModel.OrderState.OnHold;
                case Order.OrderState.InProgress: return ApiDomainModel.OrderState.InProgress;
                case Order.OrderState.Completed: return ApiDomainModel.OrderState.Completed;
                default: throw new ArgumentOutOfRangeException(nameof(orderState));
            }
        }

        /// <summary>
        /// Any value other than Male, Female or Unknown throws.
        /// </summary>
        public static Evvovik.Api.Common.V2.DomainModel.Sex ToApi(this VelnoLin.Tools.Sex gender)
        {
            switch (gender)
            {
                case VelnoLin.Tools.Sex.Male: return Evvovik.Api.Common.V2.DomainModel.Sex.Male;
                case VelnoLin.Tools.Sex.Female: return Evvovik.Api.Common.V2.DomainModel.Sex.Female;
                case VelnoLin.Tools.Sex.Unknown: return Evvovik.Api.Common.V2.DomainModel.Sex.Unknown;
                default: throw new ArgumentOutOfRangeException(nameof(gender));
            }
        }

        public static ApiDomainModel.OrderExecutionMode ToApi(this Order.OrderExecutionMode? orderExecutionMode)
        {
            // A missing execution mode maps to Standby, the same result as an explicit Standby.
            if (!orderExecutionMode.HasValue)
            {
                return ApiDomainModel.OrderExecutionMode.Standby;
            }

            switch (orderExecutionMode)
            {
                case Order.OrderExecutionMode.ExposureRequired: return ApiDomainModel.OrderExecutionMode.ExposureRequired;
                case Order.OrderExecutionMode.Standby: return ApiDomainModel.OrderExecutionMode.Standby;
                default: throw new ArgumentOutOfRangeException(nameof(orderExecutionMode), orderExecutionMode, null);
            }
        }
    }
}
