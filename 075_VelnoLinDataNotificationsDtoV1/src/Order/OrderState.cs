/*
 * Order states as single-bit flags for data contract serialization, combinable with bitwise OR.
 */
using System;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Notifications.Dto.V1.Order
{
  [DataContract]
  [Flags]
  public enum OrderState
  {
    /// <summary>
    /// No member is 0, so a default OrderState matches no named state.
    /// </summary>
    [EnumMember] Scheduled = 0x000004,
    [EnumMember] Accepted = 0x000008,
    [EnumMember] InProgress = 0x000010,

    [EnumMember] Completed = 0x000080,
    [EnumMember] RetakeResume = 0x000100,

    [EnumMember] CancelledByError = 0x000200,
  }
}
