/*
 * Extension methods that translate three enums from the tools library into their API counterparts:
 * order state, sex and order execution mode. Each method maps the listed members one to one. Any
 * other value throws ArgumentOutOfRangeException, so a value with no counterpart fails at
 * conversion time instead of being mapped silently.
 */
using System;
using Order = VelnoLin.Tools.Order;
using ApiDomainModel = Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal static class Extensions
    {
        public static ApiDomainModel.OrderState ToApi(this Order.OrderState orderState)
        {
            switch (orderState)
            {
                case Order.OrderState.Scheduled: return ApiDomainModel.OrderState.Scheduled;
                case Order.OrderState.Accepted: return ApiDomainModel.OrderState.Accepted;
                case Order.OrderState.InProgress: return ApiDomainModel.OrderState.InProgress;
                case Order.OrderState.Completed: return ApiDomainModel.OrderState.Completed;
                // Any unlisted value is rejected, including a numeric value cast to the enum.
                // OrderSummary's constructor calls this method, so it throws in that case too.
                default: throw new ArgumentOutOfRangeException(nameof(orderState));
            }
        }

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

        public static ApiDomainModel.OrderExecutionMode ToApi(this Order.OrderExecutionMode orderExecutionMode)
        {
            switch (orderExecutionMode)
            {
                // This is the only mapping whose name changes: the business Automatic mode is
                // exposed as AutoAccept.
                case Order.OrderExecutionMode.Automatic: return ApiDomainModel.OrderExecutionMode.AutoAccept;
                case Order.OrderExecutionMode.Manual: return ApiDomainModel.OrderExecutionMode.Manual;
                default: throw new ArgumentOutOfRangeException(nameof(orderExecutionMode), orderExecutionMode, null);
            }
        }
    }
}
