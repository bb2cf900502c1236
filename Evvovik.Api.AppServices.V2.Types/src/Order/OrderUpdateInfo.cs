namespace Evvovik.Api.AppServices.V2.Types.Order
{
    /// <summary>
    /// The changes to an order; a member left null keeps the order's value.
    /// </summary>
    public class OrderUpdateInfo
    {
        /// <summary>The patient data the order is to carry.</summary>
        public OrderPatientInfo Patient { get; set; }

        public string DescriptorLogicalName { get; set; }

        public string Reason { get; set; }

        public string RequestingStation { get; set; }
    }
}
