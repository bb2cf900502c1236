namespace Evvovik.Presentation.Sidexis3GApp.AboutDialog
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows.Input;
  using VelnoLin.Fundamentals.Logging.Contracts;
  using VelnoLin.Presentation.Common.Commands;
  using VelnoLin.Tools;
  using Evvovik.Business.Sidexis3GApp.Contracts.License;
  using Evvovik.Sidexis.Business.Common;
  using Evvovik.Sidexis3GApp.Resources.Properties;

  /// <summary>
  ///   Viewmodel for Sidexis About Dialog
  /// </summary>
  public class SidexisAboutViewModel
  {
    #region Private Fields

    private readonly ILogger _logger;
    private ICommand executeHyperlinkCommand;

    #endregion

    #region Constructor

    /// <summary>
    ///   Initializes a new instance of the <see cref="SidexisAboutViewModel" /> class.
    /// </summary>
    /// <param name="regNoLicenseModel">The regNo license model.</param>
    /// <param name="loggerService">The logger service.</param>
    public SidexisAboutViewModel(IRegNoLicenseModel regNoLicenseModel, ILoggerService loggerService)
    {
      // The logger is requested for the runtime type, so a derived view model logs under its own
      // name.
      _logger = loggerService.GetLogger(GetType());

      Version = ApplicationInfo.Version;
      Title = ApplicationInfo.Title;
      BuildDate = ApplicationInfo.BuildDate;
      Description = ApplicationInfo.Description;
      Copyright = Resources.CopyrightAboutDialog;
      Company = ApplicationInfo.Company;
      AdditionalSupportLink = Resources.AdditionalSupportLink;
      BuildVersion = Evvovik.Sidexis.Business.Common.AssemblyAttributes.ExtendedApplicationInfo.VersionForAboutDialog;
      Product = Evvovik.Sidexis.Business.Common.AssemblyAttributes.ExtendedApplicationInfo.ProductForAboutDialog;
      // Without a license model, LicenseInfo and ProductTypeName stay null; all other properties
      // are still filled.
      if (regNoLicenseModel != null)
      {
        var registrationNumber = regNoLicenseModel.TryGetRegistrationNumber();
        // A registration number is shown only when one exists and is positive; for null, zero or a
        // negative value LicenseInfo stays null. Invariant culture keeps the digits free of
        // culture group separators, so 123456 shows as "123456".
        if (registrationNumber != null && registrationNumber.Value > 0)
        {
          LicenseInfo = registrationNumber.Value.ToString(CultureInfo.InvariantCulture);
        }

        // The product type is resolved even when no registration number was found.
        ProductTypeName = GetFriendlyNameForProductType(regNoLicenseModel.DetermineProductType());
      }

      // The command is created once here and never replaced afterwards, because its setter is
      // private.
      ExecuteHyperlinkCommand = new OwsUICommand(HandleHyperlinkCommand);
    }

    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets the execute hyperlink command.
    /// </summary>
    /// <value>
    ///   The execute hyperlink command.
    /// </value>
    public ICommand ExecuteHyperlinkCommand
    {
      get { return executeHyperlinkCommand; }
      private set { executeHyperlinkCommand = value; }
    }

    /// <summary>
    ///   Gets the version.
    /// </summary>
    /// <value>
    ///   The version.
    /// </value>
    public Version Version { get; private set; }

    /// <summary>
    ///   Gets the build date.
    /// </summary>
    /// <value>
    ///   The build date.
    /// </value>
    public DateTime BuildDate { get; private set; }

    /// <summary>
    ///   Gets the title.
    /// </summary>
    /// <value>
    ///   The title.
    /// </value>
    public string Title { get; private set; }

    /// <summary>
    ///   Gets the product.
    /// </summary>
    /// <value>
    ///   The product.
    /// </value>
    public string Product { get; private set; }

    /// <summary>
    ///   Gets the description.
    /// </summary>
    /// <value>
    ///   The description.
    /// </value>
    public string Description { get; private set; }

    /// <summary>
    ///   Gets the copyright.
    /// </summary>
    /// <value>
    ///   The copyright.
    /// </value>
    public string Copyright { get; private set; }

    /// <summary>
    ///   Gets the company.
    /// </summary>
    /// <value>
    ///   The company.
    /// </value>
    public string Company { get; private set; }

    /// <summary>
    ///   Gets the license information.
    /// </summary>
    /// <value>
    ///   The license information.
    /// </value>
    public string LicenseInfo { get; private set; }

    /// <summary>
    ///   Gets the name of the product type.
    /// </summary>
    /// <value>
    ///   The name of the product type.
    /// </value>
    public string ProductTypeName { get; private set; }

    /// <summary>
    ///   Gets a link to additional support.
    /// </summary>
    /// <value>
    ///   The support link.
    /// </value>
    public string AdditionalSupportLink { get; private set; }

    /// <summary>
    ///   Gets the build version.
    /// </summary>
    /// <value>
    ///   The build version.
    /// </value>
    public string BuildVersion { get; private set; }
    #endregion

    #region Private Methods

    /// <summary>
    /// Maps a license product type to its localized display text. Any value not listed here yields
    /// an empty string rather than an exception, so new enum members show as blank until mapped.
    /// </summary>
    private string GetFriendlyNameForProductType(ProductType productType)
    {
      switch (productType)
      {
        case ProductType.Demo:
          return Resources.ProductTypeDemo;
        case ProductType.Viewer:
          return Resources.ProductTypeViewer;
        case ProductType.Update:
          return Resources.ProductTypeUpdate;
        case ProductType.Upgrade:
          return Resources.ProductTypeUpgrade;
        case ProductType.FullVersion:
          return Resources.ProductTypeFull;
        default:
          return string.Empty;
      }
    }

    private void HandleHyperlinkCommand(object hyperlink)
    {
      if (hyperlink != null)
      {
        // A parameter whose text form is empty is ignored, since there is nothing to start.
        if (String.IsNullOrEmpty(hyperlink.ToString()))
          return;

        try
        {
          // The parameter's text is handed to the shell as is, so the registered default program
          // for that link or file type opens it.
          Process.Start(hyperlink.ToString());
        }
        catch (Exception e)
        {
          // A failed start is only logged as a warning and swallowed, so a missing default program
          // never brings down the About dialog.
          _logger.Warn("SidexisAboutViewModel::HandleHyperlinkCommand; Catched Exception probably default browser is not set.", e);
        }
      }
    }
    #endregion
  }
}
