using System;

namespace Evvovik.Api.AppServices.V2.Types.Order
{
    /// <summary>
    /// An order to create: the patient and the logical name of the kind of media to acquire.
    /// </summary>
    public class OrderCreateInfo
    {
        public Guid PatientId { get; set; }

        public string DescriptorLogicalName { get; set; }
    }
}
