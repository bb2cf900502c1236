/*
 * Decides whether the media gallery dockable view is visible, and keeps its open command
 * registered with the command manager under Guid.Empty only while the view exposes a view model.
 * The view is created through the layout manager the first time LayoutableView is read and is
 * cached after that. IsVisible finds the view's generic IView<> interface, gets its view model by
 * reflection and registers or unregisters the command to match. Running the command shows the
 * view, then moves keyboard focus to its first element from a background task.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Layout;
using Evvovik.MediaManagement.Resources.Properties;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Presentation.Common.Contracts;
using System.Linq;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Commands.Contracts;
using System.Threading.Tasks;
using VelnoLin.Presentation.Common.Converters;

namespace Evvovik.Business.MediaManagement
{
    public class MediaGalleryVisibilityController : DockableViewVisibiltyControllerBase, IMediaGalleryVisibilityController
    {
        private readonly IMediaGalleryModel _mediaGalleryModel;
        private readonly IOwsCommandManager _commandManager;
        private LayoutableView _mediaGalleryView;
        private IOwsCommand _openMediaGalleryCommand;

        #region Lifecycle

        public MediaGalleryVisibilityController(IMediaGalleryModel mediaGalleryModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager, IOwsCommandManager commandManager) :
            base(eventAggregator, layoutManager)
        {
            _mediaGalleryModel = mediaGalleryModel;
            _commandManager = commandManager;

            // The command can always execute, and its keyboard shortcuts are parsed from the
            // Shortcuts resource string.
            _openMediaGalleryCommand = _commandManager.CreateCommand("MediaGalleryVisibilityController_OpenMediaGalleryCommand", ContextCategory.OpenTabs, (x) => OnOpenCommand(), (x) => true);
            _openMediaGalleryCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.MediaGalery_Shortcut);
        }

        #endregion Lifecycle

        #region Properties

        /// <summary>
        /// Created once, in the QuickControl category, with the gallery model, and reused on every
        /// later read.
        /// </summary>
        protected override LayoutableView LayoutableView => _mediaGalleryView ?? (_mediaGalleryView = LayoutManager.CreateLayoutableView<IMediaGallery, IMediaGalleryViewModel, IMediaGalleryModel>(ContextCategory.QuickControl, _mediaGalleryModel));

        #endregion Properties

        #region Visibility Method Implementations

        protected override bool IsVisible(LayoutableView layoutableView)
        {
            // Looks for a constructed IView<T> among the view's interfaces; without one the view
            // counts as hidden and the open command is removed.
            var viewInterface = layoutableView.View.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IView<>));
            if (viewInterface == null)
            {
                var commands = _commandManager.GetRegisteredCommands(Guid.Empty);

                if (commands.Any(c => c == _openMediaGalleryCommand))
                {
                    _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);
                }

                return false;
            }

            // Calls GetViewModel<T> through reflection, with T taken from the IView<T> interface
            // found above; the view is visible only when that returns a non-null view model.
            var hasViewModel = GenericExtensions.CallGenericMethod<MediaGalleryVisibilityController, IDataTarget<IMediaSummaryContainer>>(
                this,
                GenericExtensions.GetMethodName<MediaGalleryVisibilityController>(this, i => GetViewModel<object>(null)),
                new object[] { layoutableView },
                viewInterface.GetGenericArguments()) != null;

            var registeredCommands = _commandManager.GetRegisteredCommands(Guid.Empty);

            if (hasViewModel)
            {
                // Registers only if the command is not already present, so repeated visibility
                // checks do not register it twice.
                if (registeredCommands.All(c => c != _openMediaGalleryCommand))
                {
                    _commandManager.RegisterCommand(_openMediaGalleryCommand, Guid.Empty);
                }
            }
            else
            {
                if (registeredCommands.Any(c => c == _openMediaGalleryCommand))
                {
                    _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);
                }
            }

            return hasViewModel;
        }

        /// <summary>
        /// Returns null when the view does not implement IView&lt;TViewModel&gt; or has no view
        /// model.
        /// </summary>
        private static TViewModel GetViewModel<TViewModel>(LayoutableView layoutableView) where TViewModel : class
        {
            IView<TViewModel> view = layoutableView.View as IView<TViewModel>;
            return view?.ViewModel;
        }

        #endregion Visibility Method Implementations

        #region Commands

        private void OnOpenCommand()
        {
            LayoutManager.ShowView(LayoutableView);

            // Runs on a pool task so the caller does not wait for the pause in SetFocus.
            Task.Factory.StartNew(SetFocus);
        }

        private void SetFocus()
        {
            // The short pause gives ShowView time to take effect; the focus request itself is
            // queued on the element's own dispatcher, because WPF elements may only be used on
            // their dispatcher thread.
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.1));
            System.Windows.UIElement uiItem = LayoutableView.View as System.Windows.UIElement;
            if (LayoutableView != null && uiItem != null)
                uiItem.Dispatcher.BeginInvoke(new Action(() => uiItem.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First))));
        }

        #endregion Commands
    }
}
