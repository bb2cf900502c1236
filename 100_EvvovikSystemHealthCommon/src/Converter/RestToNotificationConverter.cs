/*
 * Converts a contract health state to the notification health state by matching member names, not
 * numeric values.
 */
using System;

namespace Evvovik.SystemHealth.Common.Converter
{
    public static class RestToNotificationConverter
    {
        public static VelnoLin.Data.Notifications.Dto.V1.SystemHealth.SystemHealthState ConvertToNotification(this Contracts.EnumSystemHealthState state)
        {
            // If the notification enum has no member with this name, Enum.Parse throws an
            // ArgumentException.
            return (VelnoLin.Data.Notifications.Dto.V1.SystemHealth.SystemHealthState) Enum.Parse(typeof(VelnoLin.Data.Notifications.Dto.V1.SystemHealth.SystemHealthState), state.ToString());
        }

    }
}
