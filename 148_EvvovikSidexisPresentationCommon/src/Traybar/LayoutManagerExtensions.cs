using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
  /// <summary>
  /// Extensionclass for <see cref="ILayoutManager"/>.
  /// </summary>
  public static class LayoutManagerExtensions
  {
    /// <summary>
    /// Creates a new <see cref="LayoutableView{TView,TViewModel,TModel}"/> for <see cref="IBalloonIndicatorView"/>
    /// </summary>
    /// <param name="layoutManager">The layoutmanager.</param>
    /// <param name="model">The model to use.</param>
    /// <returns>A new <see cref="LayoutableView"/>.</returns>
    public static LayoutableView CreateBalloonIndicator(this ILayoutManager layoutManager, IBalloonIndicatorModel model)
    {
      // The shell creates the view and view model for the interface types and gives them the
      // model, in the Kst context category. The final argument is left null.
      return layoutManager.CreateLayoutableView<IBalloonIndicatorView, IBalloonIndicatorViewModel, IBalloonIndicatorModel>(ContextCategory.Kst, model, null);
    }

    /// <summary>
    /// Creates a new <see cref="LayoutableView{TView,TViewModel,TModel}"/> for <see cref="IWindowIndicatorView"/>
    /// </summary>
    /// <param name="layoutManager">The layoutmanager.</param>
    /// <param name="model">The model to use.</param>
    /// <returns>A new <see cref="LayoutableView"/>.</returns>
    public static LayoutableView CreateWindowIndicator(this ILayoutManager layoutManager, IWindowIndicatorModel model)
    {
      // Same pattern as above, for the window indicator; the Kst category and null last argument
      // are the same.
      return layoutManager.CreateLayoutableView<IWindowIndicatorView, IWindowIndicatorViewModel, IWindowIndicatorModel>(ContextCategory.Kst, model, null);
    }

    /// <summary>
    /// Creates a new <see cref="LayoutableView{TView,TViewModel,TModel}"/> for <see cref="ICommandTraybarItemView"/>
    /// </summary>
    /// <param name="layoutManager">The layoutmanager.</param>
    /// <param name="model">The model to use.</param>
    /// <returns>A new <see cref="LayoutableView"/>.</returns>
    public static LayoutableView CreateCommandTraybarItem(this ILayoutManager layoutManager, ICommandTraybarItemModel model)
    {
      // Same pattern as above. The command item reads the model's Command, Icon and Content when
      // the model is assigned, so the model should be fully populated before this call.
      return layoutManager.CreateLayoutableView<ICommandTraybarItemView, ICommandTraybarItemViewModel, ICommandTraybarItemModel>(ContextCategory.Kst, model, null);
    }
  }
}
