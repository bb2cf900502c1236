using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.MediaManagement;
using System;

namespace Evvovik.Business.MediaManagement
{
  /// <summary>
  /// Creates all associated control items needed to display the Media Management View as a UserControl
  /// </summary>
  public sealed class MediaManagementLayoutManager
  {
    private readonly IUIDispatcherContext _dispatcherContext;
    private readonly IHelpManager _helpManager;
    private readonly Func<MediaManagementViewModel> _mediaManagementViewModelFactory;

    /// <summary>
    /// Layout Manager injected through IOC that is used to display the associated view in the layout and associate it with an Velnolin.Shell item
    /// </summary>
    public ILayoutManager LayoutManager { get; }

    /// <summary>
    /// Instantiates MediaManagementLayoutManager
    /// </summary>
    /// <param name="layoutManager"></param>
    /// <param name="dispatcherContext"></param>
    /// <param name="helpManager"></param>
    /// <param name="mediaManagementViewModelFactory"></param>
    public MediaManagementLayoutManager(ILayoutManager layoutManager, IUIDispatcherContext dispatcherContext, IHelpManager helpManager,
      Func<MediaManagementViewModel> mediaManagementViewModelFactory)
    {
      LayoutManager = layoutManager;
      _dispatcherContext = dispatcherContext;
      _helpManager = helpManager;
      _mediaManagementViewModelFactory = mediaManagementViewModelFactory;
    }

    /// <summary>
    /// Creates the specified view model.
    /// </summary>
    /// <param name="category">The category.</param>
    /// <param name="model">The model.</param>
    /// <param name="description">The description.</param>
    /// <returns></returns>
    public LayoutableView CreateViewModel(ContextCategory category, MediaManagementModel model, string description)
    {
      // Each call builds a new view model, so every view gets its own instance; GetReadyForUsage
      // runs only after the model has been assigned.
      var mediaManagementModel = _mediaManagementViewModelFactory.Invoke();
      mediaManagementModel.Model = model;
      mediaManagementModel.GetReadyForUsage();

      return new LayoutableView(new MediaManagementView(mediaManagementModel), category, _helpManager, description);
    }

    /// <summary>
    /// Creates the layoutable view.
    /// </summary>
    /// <param name="category">The category.</param>
    /// <param name="model">The model.</param>
    /// <param name="description">The description.</param>
    public LayoutableView CreateLayoutableView(ContextCategory category, MediaManagementModel model, string description)
    {
      LayoutableView layoutableView = null;

      // The view is a WPF control and has to be built on the user-interface thread, so callers on
      // other threads are marshalled there.
      if (_dispatcherContext.IsDispatchRequired)
      {
        // Invoke is expected to block until the view is built, so layoutableView is set before it
        // is returned below.
        _dispatcherContext.Invoke(() =>
        {
          layoutableView = CreateViewModel(category, model, description);
        });
      }
      else
      {
        // Already on the user-interface thread, so the view is built directly.
        return CreateViewModel(category, model, description);
      }

      return layoutableView;
    }
  }
}
