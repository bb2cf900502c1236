/*
 * Code-behind for the command traybar item view: it loads the XAML content and returns fixed
 * answers to what the base view asks for. The view model is the DataContext itself, so setting
 * ViewModel and setting DataContext are the same operation. The view stays visible in fullscreen
 * mode and supplies no preview URI and no categorized configuration.
 */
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
  /// Interaction logic for CommandTraybarItemView
  /// </summary>
  public partial class CommandTraybarItemView : ICommandTraybarItemView
  {
    #region Constructor =====================================================

    /// <summary>
    /// Ctor.
    /// </summary>
    public CommandTraybarItemView()
    {
      // Builds the element tree declared in the XAML; named elements exist only after this call.
      InitializeComponent();
    }

    #endregion

    #region Properties ======================================================

    /// <summary>
    /// Returns the <see cref="DataContext"/> of this view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public ICommandTraybarItemViewModel ViewModel
    {
      get
      {
        // Returns null when the DataContext is unset or does not implement
        // ICommandTraybarItemViewModel.
        return DataContext as ICommandTraybarItemViewModel;
      }
      set
      {
        DataContext = value;
      }
    }

    /// <inheritdoc/>
    public override bool RemainVisibleInFullscreenMode
    {
      get
      {
        return true;
      }
    }

    /// <inheritdoc/>
    public override string ViewTitle
    {
      get
      {
        // The full type name, e.g.
        // "Evvovik.Sidexis.Presentation.Common.Traybar.CommandTraybarItemView".
        return GetType().ToString();
      }
    }

    /// <inheritdoc/>
    public override Uri PreviewUri
    {
      get
      {
        return null;
      }
    }

    /// <inheritdoc/>
    protected override IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get
      {
        return null;
      }
    }

    #endregion
  }
}
