/*
 * Splits a take-type string into a primary and a secondary acquisition category. Both methods
 * first pass the input through ClassicTakeTypeHelper.GetType, and a null or empty result gives
 * Empty. The primary category is then taken from the first character and the secondary one from
 * the last.
 */
using System.Linq;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    public static class ApiClassicTakeTypeHelper
    {
        public static PrimaryAcquisitionType GetPrimaryAcquisitionType(string classicTakeType)
        {
            var classic = ClassicTakeTypeHelper.GetType(classicTakeType);

            if (string.IsNullOrEmpty(classic))
            {
                return PrimaryAcquisitionType.Empty;
            }

            // Example: a value starting with 'X' gives XRay, a leading '?' gives Anything, and any
            // other first character gives Other.
            return classic[0] switch
            {
                '?' => PrimaryAcquisitionType.Anything,
                'X' => PrimaryAcquisitionType.XRay,
                _ => PrimaryAcquisitionType.Other
            };
        }

        public static SecondaryAcquisitionType GetSecondaryAcquisitionType(string classicTakeType)
        {
            var classic = ClassicTakeTypeHelper.GetType(classicTakeType);

            // A one-character value holds only the primary part, so its secondary category is
            // Empty; a normalized "XP" gives ExtraoralPanorama, while "X" gives Empty.
            if (string.IsNullOrEmpty(classic) || classic.Length == 1)
            {
                return SecondaryAcquisitionType.Empty;
            }

            return classic.Last() switch
            {
                '?' => SecondaryAcquisitionType.Anything,
                'C' => SecondaryAcquisitionType.ExtraoralCeph,
                'P' => SecondaryAcquisitionType.ExtraoralPanorama,
                'S' => SecondaryAcquisitionType.ExtraoralSagital,
                'I' => SecondaryAcquisitionType.Intraoral,
                'V' => SecondaryAcquisitionType.Volume,
                _ => SecondaryAcquisitionType.Other
            };
        }
    }
}
