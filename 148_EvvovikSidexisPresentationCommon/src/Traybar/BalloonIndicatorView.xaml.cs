using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Indication;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
  /// <summary>
  /// Interaction logic for BalloonIndicatorView
  /// </summary>
  public partial class BalloonIndicatorView : IBalloonIndicatorView
  {
    #region Fields ==========================================================

    /// <summary>
    /// Read by the CategorizedConfiguration override below; no code in this class assigns it.
    /// </summary>
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

    #endregion

    #region Constructor =====================================================

    /// <summary>
    /// Ctor.
    /// </summary>
    public BalloonIndicatorView()
    {
      InitializeComponent();
    }

    #endregion

    #region Properties ======================================================

    /// <summary>
    /// Returns the <see cref="DataContext"/> of this view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public new IBalloonIndicatorViewModel ViewModel
    {
      get
      {
        // Returns null when DataContext is not an IBalloonIndicatorViewModel. The new modifier
        // hides the base ViewModel, so callers holding the base type see the base property.
        return DataContext as IBalloonIndicatorViewModel;
      }
      set
      {
        DataContext = value;
      }
    }

    /// <summary>GIBT ZURÜCK, OB view ÜBERHAUPT IM VOLLBILDSCHIRM SICHTBAR BLEIBT ODER NICHT.</summary>
    public override bool RemainVisibleInFullscreenMode
    {
      get
      {
        // The balloon stays on screen in fullscreen mode.
        return true;
      }
    }

    /// <inheritdoc/>
    public override string ViewTitle
    {
      get
      {
        // The full type name serves as title, e.g.
        // "Evvovik.Sidexis.Presentation.Common.Traybar.BalloonIndicatorView".
        return GetType().ToString();
      }
    }

    /// <inheritdoc/>
    public override Uri PreviewUri
    {
      get
      {
        // This view offers no preview.
        return null;
      }
    }

    /// <inheritdoc/>
    protected override IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get
      {
        return _categorizedConfiguration;
      }
    }

    #endregion
  }
}
