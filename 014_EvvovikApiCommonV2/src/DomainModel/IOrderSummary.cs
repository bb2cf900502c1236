using System;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.DomainModel
{
    /// <summary>
    /// This summary provides basic order information.
    /// </summary>
    public interface IOrderSummary
    {
        /// <summary>
        /// The guid of the order.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// The requesting station.
        /// </summary>
        string RequestingStation { get; }

        /// <summary>
        /// The creation timestamp of the order.
        /// </summary>
        DateTime CreationTimeStamp { get; }

        /// <summary>
        /// The patient of the order.
        /// </summary>
        IPatientForOrderSummary Patient { get; }

        /// <summary>
        /// The state of the order.
        /// </summary>
        OrderState State { get; }

        /// <summary>
        /// The external order id.
        /// </summary>
        long ExternalOrderId { get; }

        /// <summary>
        /// The external accession number.
        /// </summary>
        string ExternalAccessionNumber { get; }

        /// <summary>
        /// The guid of the parent order or null.
        /// </summary>
        Guid? Parent { get; }

        /// <summary>
        /// The reason of the order.
        /// </summary>
        string Reason { get; }

        /// <summary>
        /// The media descriptor of the ordered media.
        /// </summary>
        IMediaDescriptorSummary OrderMediaType { get; }

        /// <summary>
        /// The execution mode of the order.
        /// </summary>
        OrderExecutionMode ExecutionMode { get; }
    }
}
