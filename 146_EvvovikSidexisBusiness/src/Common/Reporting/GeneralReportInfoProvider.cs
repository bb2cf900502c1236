using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  /// <summary>
  /// Locates logo, name, address and header font sizes of the practice.
  /// </summary>
  public class GeneralReportInfoProvider
  {
    private readonly ISiteManager _siteManager;

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="GeneralReportInfoProvider"/> class.
    /// </summary>
    /// <param name="siteManager">The site manager.</param>
    public GeneralReportInfoProvider(ISiteManager siteManager)
    {
      _siteManager = siteManager;
    }

    #endregion Constructor

    #region Methods

    /// <inheritdoc />
    public PracticeInfo GetPracticeInfo()
    {
      // FormattedSiteInfo is read as the practice name followed by three address columns of three
      // lines each.
      var siteModel = _siteManager.LoadConfiguration();

      var practiceInfo = new PracticeInfo
      {
        Logo = siteModel.Logo,
        Name = siteModel.FormattedSiteInfo.ElementAtOrDefault(0),
        AddressColumn1 = ToAddressInfo(siteModel.FormattedSiteInfo, 0),
        AddressColumn2 = ToAddressInfo(siteModel.FormattedSiteInfo, 1),
        AddressColumn3 = ToAddressInfo(siteModel.FormattedSiteInfo, 2),
        FontSizeRow0 = siteModel.FontSizeHeaderRow0,
        FontSizeRow1 = siteModel.FontSizeHeaderRow1,
        FontSizeRow2 = siteModel.FontSizeHeaderRow2,
        FontSizeRow3 = siteModel.FontSizeHeaderRow3
      };

      return practiceInfo;
    }

    /// <summary>
    /// The column index picks three lines after the name: column 0 reads entries 1 to 3, column 1
    /// entries 4 to 6, column 2 entries 7 to 9.
    /// </summary>
    private AddressColumnInfo ToAddressInfo(System.Collections.Generic.IEnumerable<string> addressString, int columnIndex)
    {
      // The first line is the practice name, which is gathered with <see cref="PracticeInfo.Name"/>
      addressString = addressString.Skip(1 + columnIndex * 3).ToList();

      return new AddressColumnInfo
      {
        AddressLine1 = addressString.ElementAtOrDefault(0),
        AddressLine2 = addressString.ElementAtOrDefault(1),
        AddressLine3 = addressString.ElementAtOrDefault(2),
      };
    }

    #endregion Methods
  }
}
