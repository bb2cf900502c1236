using System.Globalization;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
  /// <summary>
  /// Container for gathering the code to populate the DoseAreaProduct column in Orth+ and UNI+ tables in a generic place.
  /// All tokens group the column in different ways but do have the same transfer layer.
  /// The DAP has to be populated after the whole Xray has been read to get a correct reference DAP or offset DAP, if set
  /// </summary>
  public static class XrayBookTokenExtensions
  {
    /// <summary>
    /// Does nothing when the token is null or no dose is given, so an existing DoseAreaProduct
    /// value stays unchanged.
    /// </summary>
    public static void PopulateDoseAreaProductIfTokenAndValueAreValid(this IXrayBookToken xrayBookToken, double? effectiveDap)
    {
      if (xrayBookToken == null)
      {
        return;
      }

      if (effectiveDap != null)
      {
        // Scales by 100 and writes two decimals with invariant culture, so the separator is always
        // a point, e.g. 1.2345 gives "123.45".
        xrayBookToken.DoseAreaProduct = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", effectiveDap.Value * 100);
      }
    }
  }
}
