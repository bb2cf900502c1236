using Evvovik.Api.Common.V2.Device;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using PrimaryAcquisitionType = Evvovik.Api.Common.V2.Device.PrimaryAcquisitionType;
using SecondaryAcquisitionType = Evvovik.Api.Common.V2.Device.SecondaryAcquisitionType;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    /// <summary>
    /// The type is either given as an explicit primary/secondary pair or derived from a classic
    /// take type string.
    /// </summary>
    internal class AcquisitionType : IAcquisitionType
    {
        public AcquisitionType(PrimaryAcquisitionType primaryAcquisitionType, SecondaryAcquisitionType secondaryAcquisitionType)
        {
            PrimaryAcquisitionType = primaryAcquisitionType;
            SecondaryAcquisitionType = secondaryAcquisitionType;
        }

        /// <summary>
        /// Both parts are derived independently from the same string, so one part can be Unknown
        /// while the other is known.
        /// </summary>
        public AcquisitionType(string classicTakeType)
        {
            PrimaryAcquisitionType = GetApiPrimaryAcquisitionType(classicTakeType);
            SecondaryAcquisitionType = GetApiSecondaryAcquisitionType(classicTakeType);
        }

        public PrimaryAcquisitionType PrimaryAcquisitionType { get; private set; }
        public SecondaryAcquisitionType SecondaryAcquisitionType { get; private set; }

        #region Helper

        PrimaryAcquisitionType GetApiPrimaryAcquisitionType(string classicTakeType)
        {
            var internalPrimaryType = ApiClassicTakeTypeHelper.GetPrimaryAcquisitionType(classicTakeType);
            // Primary types without a case become Unknown instead of throwing, unlike the order
            // state mapping.
            switch (internalPrimaryType)
            {
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.XRay:
                    return PrimaryAcquisitionType.XRay;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.Illumination:
                    return PrimaryAcquisitionType.Illumination;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.PrimaryAcquisitionType.Vid:
                    return PrimaryAcquisitionType.Video;
                default:
                    return PrimaryAcquisitionType.Unknown;
            }
        }

        SecondaryAcquisitionType GetApiSecondaryAcquisitionType(string classicTakeType)
        {
            var internalSecondaryType = ApiClassicTakeTypeHelper.GetSecondaryAcquisitionType(classicTakeType);
            // Members are mapped by case, not by name, so differently named members still line up.
            // For example, Hdr becomes HighDynamicRange, PanoramaGeneral becomes Panorama and Tomo
            // becomes Tomosyntheses. Any unmatched value becomes Unknown.
            switch (internalSecondaryType)
            {
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Single:
                    return SecondaryAcquisitionType.Single;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Burst:
                    return SecondaryAcquisitionType.Burst;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Hdr:
                    return SecondaryAcquisitionType.HighDynamicRange;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.PanoramaDental:
                    return SecondaryAcquisitionType.DentalPanorama;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.PanoramaGeneral:
                    return SecondaryAcquisitionType.Panorama;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Tomo:
                    return SecondaryAcquisitionType.Tomosyntheses;
                case Evvovik.Sidexis.Business.Common.Contracts.Media.SecondaryAcquisitionType.Ceph:
                    return SecondaryAcquisitionType.Cephalometric;
                default:
                    return SecondaryAcquisitionType.Unknown;
            }
        }
        #endregion

    }
}
