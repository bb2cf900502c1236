using VelnoLin.Business.SiteManagement.Contracts;

#nullable enable
namespace Evvovik.Api.Planning.V5.Runtime.Settings;

/// <summary>
/// Site Base settings related to dental charts
/// </summary>
public sealed class DentalInfo
{
    internal DentalInfo(ISiteManager siteManager)
    {
        var siteModel = siteManager.LoadConfiguration();
        IsDentalChartFdi = siteModel.IsFdi;
        IsDentalChartAda = siteModel.IsAda;
    }

    /// <summary>
    /// Is FDI dental chart configured.
    /// </summary>
    public bool IsDentalChartFdi { get; }

    /// <summary>
    /// Is ADA dental chart configured.
    /// </summary>
    public bool IsDentalChartAda { get; }
}
