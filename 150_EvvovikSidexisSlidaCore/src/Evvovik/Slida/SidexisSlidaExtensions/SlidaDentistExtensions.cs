/*
 * Passes a dentist's full name to the TryLimitAndFillRight extension with the fixed arguments 12,
 * 3 and '.'.
 */
using Evvovik.Sidexis.SlidaCore.Extensions;

namespace Evvovik.Slida.SidexisSlidaExtensions
{
    public abstract class SlidaDentistExtensions
    {
        public static string TryGetSlidaCompliantDentistFullName(string dentistFullName)
        {
            return dentistFullName.TryLimitAndFillRight(12, 3, '.');
        }
    }
}
