using System.Windows.Markup;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.License;

/// <summary>
/// This class provides the view interface of the RegNoLicenseUserControl.
/// </summary>
public partial class RegNoLicenseView
{
    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    public IRegNoLicenseViewModel ViewModel
    {
        // Reads through DataContext, so a DataContext of any other type yields null instead of
        // throwing.
        get => DataContext as IRegNoLicenseViewModel;
        set => DataContext = value;
    }

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="RegNoLicenseView"/> class.
    /// </summary>
    public RegNoLicenseView(ILoggerService loggerService)
    {
        // The logger is obtained before InitializeComponent so that a XAML parse failure can still
        // be recorded.
        var logger = loggerService.GetLogger(GetType());

        try
        {
            InitializeComponent();
        }
        catch (XamlParseException ex)
        {
            logger.Error($"xaml parse error in file {ex.BaseUri}, line {ex.LineNumber} and column {ex.LinePosition}.");
            logger.Error(ex);
            // The exception is rethrown after logging, so a view whose XAML fails to parse is
            // never handed to the caller half-built.
            throw;
        }
    }

    #endregion Ctor
}
