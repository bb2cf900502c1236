/*
 * Manages a media gallery panel and the command that opens it. The gallery view is built lazily on
 * first access and cached. The open command is registered with the command manager under
 * Guid.Empty only while IsVisible finds a view model on the layoutable view it is given, and is
 * unregistered otherwise. Running the command shows the gallery. A background task then moves
 * keyboard focus into it.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement.Resources.Properties;
using Evvovik.Presentation.MediaManagement;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Business.MediaManagement
{
  public class MediaGalleryVisibilityController : DockableViewVisibiltyControllerBase
  {
    private readonly MediaGalleryModel _mediaGalleryModel;
    private readonly IOwsCommandManager _commandManager;
    private readonly Func<MediaGalleryViewModel> _mediaGalleryViewModelFactory;
    private readonly IOwsCommand _openMediaGalleryCommand;
    private LayoutableView _mediaGalleryView;

    public MediaGalleryVisibilityController(MediaGalleryModel mediaGalleryModel, IOwsEventAggregator eventAggregator,
      ILayoutManager layoutManager, IOwsCommandManager commandManager,
      Func<MediaGalleryViewModel> mediaGalleryViewModelFactory) : base(eventAggregator, layoutManager)
    {
      _mediaGalleryModel = mediaGalleryModel;
      _commandManager = commandManager;
      // The can-execute delegate always returns true, so whether the command is available depends
      // only on it being registered.
      _openMediaGalleryCommand = _commandManager.CreateCommand("MediaGalleryVisibilityController_OpenMediaGalleryCommand",
        ContextCategory.Media, _ => OnOpenCommand(), _ => true);

      // Parses the shortcut gestures from a resource string, so key bindings can change without
      // code edits.
      _openMediaGalleryCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.MediaGalery_Shortcut);
      _mediaGalleryViewModelFactory = mediaGalleryViewModelFactory;
    }

    protected override LayoutableView LayoutableView
    {
      get
      {
        // Caches the view so every later call returns the same view and view model instead of
        // building new ones.
        if (_mediaGalleryView != null)
          return _mediaGalleryView;

        MediaGallery mediaGallery = null;

        MediaGalleryViewModel mediaGalleryVm = _mediaGalleryViewModelFactory.Invoke(); // MediaGalleryVMFactioy is Justa method, Not a class
        mediaGalleryVm.Model = _mediaGalleryModel;
        mediaGallery = new MediaGallery(mediaGalleryVm);

        _mediaGalleryView = new LayoutableView(mediaGallery, ContextCategory.MediaGallery, null);

        return _mediaGalleryView;
      }
    }

    protected override bool IsVisible(LayoutableView layoutableView)
    {
      // Finds the first closed IView<> interface the view implements. A view without one is
      // treated as not visible.
      var layoutableViewInterface = layoutableView.View.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IView<>));

      if (layoutableViewInterface == null)
      {
        if (_commandManager.GetRegisteredCommands(Guid.Empty).Any(c => c == _openMediaGalleryCommand))
          _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);

        return false;
      }

      // Invokes GetViewModel, closed over the interface's generic argument, on the given view. The
      // view counts as visible only if that call returns a non-null view model.
      var isVisible = this.CallGenericMethod<MediaGalleryVisibilityController, IDataTarget<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer>>(
        this.GetMethodName(controller => GetViewModel<object>(null)), new object[] { layoutableView }, layoutableViewInterface.GetGenericArguments()) != null;

      // Checks registration state first, so the command is never registered twice or unregistered
      // when absent.
      if (_commandManager.GetRegisteredCommands(Guid.Empty).All(c => c != _openMediaGalleryCommand) && isVisible)
        _commandManager.RegisterCommand(_openMediaGalleryCommand, Guid.Empty);
      else if (_commandManager.GetRegisteredCommands(Guid.Empty).Any(c => c == _openMediaGalleryCommand) && !isVisible)
        _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);

      return isVisible;
    }

    private static TViewModel GetViewModel<TViewModel>(LayoutableView layoutableView) where TViewModel : class
    {
      // Returns null when the view does not implement IView<TViewModel>.
      if (!(layoutableView.View is IView<TViewModel> typedView))
        return null;

      return typedView.ViewModel;
    }

    private void OnOpenCommand()
    {
      LayoutManager.ShowView(LayoutableView);

      // Runs focus handling off the calling thread, so OnOpenCommand returns right after ShowView.
      Task.Factory.StartNew(SetFocus);
    }

    private void SetFocus()
    {
      // Waits 0.1 seconds on the worker thread before reading the view.
      Thread.Sleep(TimeSpan.FromSeconds(.1));

      var uiItem = LayoutableView.View as UIElement;

      if (LayoutableView != null && uiItem != null)
      {
        // MoveFocus must run on the element's dispatcher thread. BeginInvoke queues it there
        // without blocking the worker.
        uiItem.Dispatcher.BeginInvoke((Action)(() =>
       {
         uiItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
       }));
      }
    }
  }
}
