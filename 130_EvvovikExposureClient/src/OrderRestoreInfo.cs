/*
 * Holds the values describing an order (media type, indicating doctor, radiology tech, reason,
 * classic regions and patient snapshot) as settable properties, each nullable and null until
 * assigned.
 */
#nullable enable
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Exposure.Client
{
    internal class OrderRestoreInfo
    {
        internal IMediaBaseDescriptorModel? OrderMediaType { get; set; }

        internal IUserModel? IndicatingDoctor { get; set; }

        internal IUserModel? RadiologyTech { get; set; }

        /// <summary>
        /// Nothing here checks the text, so null and an empty string stay distinct.
        /// </summary>
        internal string? Reason { get; set; }

        internal ClassicRegionCollection? ClassicRegions { get; set; }

        internal PatientSnapshot? Patient { get; set; }
    }
}
