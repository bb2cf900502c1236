using System;
using Evvovik.Api.AppServices.V2.Types.Media;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Types.Order
{
    /// <summary>
    /// An order (a requested acquisition) as the app services return it.
    /// </summary>
    public class OrderInfo
    {
        public Guid Id { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public string ExternalAccessionNumber { get; set; }

        public long ExternalOrderId { get; set; }

        /// <summary>The kind of media the order asks for.</summary>
        public DescriptorInfo OrderMediaType { get; set; }

        public PatientInfo Patient { get; set; }

        public string Reason { get; set; }

        public string RequestingStation { get; set; }

        public string[] ClassicRegions { get; set; } = new string[0];

        public OrderState State { get; set; }
    }
}
