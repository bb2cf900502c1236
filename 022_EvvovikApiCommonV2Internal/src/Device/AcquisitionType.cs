/*
 * Describes an acquisition as a primary and a secondary kind in the API's enums. The values are
 * given directly to the first constructor. The second constructor derives them from a classic
 * take-type string: the business helper classifies the string into business enums, and the private
 * helpers translate those into the API enums.
 */
using Evvovik.Api.Common.V2.Device;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using PrimaryAcquisitionType = Evvovik.Api.Common.V2.Device.PrimaryAcquisitionType;
using SecondaryAcquisitionType = Evvovik.Api.Common.V2.Device.SecondaryAcquisitionType;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    internal class AcquisitionType : IAcquisitionType
    {
        public AcquisitionType(PrimaryAcquisitionType primaryAcquisitionType, SecondaryAcquisitionType secondaryAcquisitionType)
        {
            PrimaryAcquisitionType = primaryAcquisitionType;
            SecondaryAcquisitionType = secondaryAcquisitionType;
        }

        /// <summary>
        /// The string is classified twice, once for each part, and the two results are mapped
        /// independently of each other.
        /// </summary>
        public AcquisitionType(string classicTakeType)
        {
            // Example: for a string the helper classifies as XRay, PrimaryAcquisitionType becomes
            // XRay, while the secondary part is looked up on its own and may still end up as
            // Other.
            PrimaryAcquisitionType = GetApiPrimaryAcquisitionType(classicTakeType);
            SecondaryAcquisitionType = GetApiSecondaryAcquisitionType(classicTakeType);
        }

        /// <summary>
        /// Setters are private, so the pair cannot be changed from outside once the object is
        /// constructed.
        /// </summary>
        public PrimaryAcquisitionType PrimaryAcquisitionType { get; private set; }
        public SecondaryAcquisitionType SecondaryAcquisitionType { get; private set; }

        #region Helper

        /// <summary>
        /// Reads no fields, so it gives the same result no matter which property the constructor
        /// assigns first.
        /// </summary>
        PrimaryAcquisitionType GetApiPrimaryAcquisitionType(string classicTakeType)
        {
            var internalPrimaryType = ApiClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType);
            // The business and API enums hold the same members; each maps to its namesake, anything else to Other.
            switch (internalPrimaryType)
            {
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.Empty:
                    return PrimaryAcquisitionType.Empty;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.Anything:
                    return PrimaryAcquisitionType.Anything;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.XRay:
                    return PrimaryAcquisitionType.XRay;
                // Unlike the mappers in Extensions, an unmatched value does not throw here, so
                // callers must expect Other for take types this switch does not list.
                default:
                    return PrimaryAcquisitionType.Other;
            }
        }

        /// <summary>
        /// Follows the primary mapping's pattern, but over a wider set of members: the extraoral
        /// panorama, ceph and sagittal kinds, plus intraoral and volume.
        /// </summary>
        SecondaryAcquisitionType GetApiSecondaryAcquisitionType(string classicTakeType)
        {
            var internalSecondaryType = ApiClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType);
            // Members are mapped by case to their namesakes; any unmatched value becomes Other.
            switch (internalSecondaryType)
            {
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Empty:
                    return SecondaryAcquisitionType.Empty;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Anything:
                    return SecondaryAcquisitionType.Anything;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.ExtraoralPanorama:
                    return SecondaryAcquisitionType.ExtraoralPanorama;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.ExtraoralCeph:
                    return SecondaryAcquisitionType.ExtraoralCeph;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.ExtraoralSagital:
                    return SecondaryAcquisitionType.ExtraoralSagital;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Intraoral:
                    return SecondaryAcquisitionType.Intraoral;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Volume:
                    return SecondaryAcquisitionType.Volume;
                default:
                    return SecondaryAcquisitionType.Other;
            }
        }
        #endregion

    }
}
