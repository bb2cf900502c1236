using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// An order to acquire media of a kind for a patient.
    /// </summary>
    public interface IOrderModel : IIdentifyable
    {
        /// <summary>
        /// The order this one continues, or null.
        /// </summary>
        Guid? Parent { get; set; }

        DateTime CreationTimeStamp { get; }

        OrderState State { get; }

        OrderExecutionMode ExecutionMode { get; }

        /// <summary>
        /// The kind of media to acquire.
        /// </summary>
        IMediaBaseDescriptorModel OrderMediaType { get; set; }

        PatientSnapshot Patient { get; set; }

        string Reason { get; set; }

        string RequestingStation { get; set; }

        IUserModel IndicatingDoctor { get; set; }

        long ExternalOrderId { get; set; }

        string ExternalAccessionNumber { get; set; }

        ScanMode ScanMode { get; set; }

        /// <summary>
        /// The anatomic regions to acquire (logical names).
        /// </summary>
        IEnumerable<string> ClassicRegions { get; set; }
    }
}
