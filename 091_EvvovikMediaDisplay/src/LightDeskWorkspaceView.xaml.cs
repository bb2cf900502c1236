/*
 * Hosts a light desk workspace in WPF. A ListBox named MediaFrameList shows the workspace's
 * element view models, and mouse, drag, wheel and selection input on it is forwarded to
 * LightDeskWorkspaceViewModel. Media drops are checked and run through the injected
 * MediaDropHelper. Setting ViewModel assigns the DataContext, subscribes the RequestDispatcher to
 * the view model's ViewRequests, and listens for changes to Model and its Interaction. Veil
 * requests are handled as soon as they arrive. Queued arrange requests are processed from
 * ArrangeOverride after the base layout pass. A veil is a bitmap snapshot of the list shown in
 * PaintedVeil while IsVeiled is true.
 */
#region using

using System.Collections.Generic;
using Evvovik.Presentation.MediaDisplay.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Types;
using Evvovik.MediaDisplay.Base;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using Thumb = System.Windows.Controls.Primitives.Thumb;
using VelnoLin.Shell.Contracts.Layout;

#endregion

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceView : UserControl, IDataTarget<IMediaSummaryContainer>, IView<LightDeskWorkspaceViewModel>, IViewSupportsDiagnosis, ILightDeskWorkspaceView
    {
        #region fields

        /// <summary>
        /// Injected helper that OnDrop and OnDragOver both use to test the dragged data and to run
        /// the drop.
        /// </summary>
        private readonly MediaDropHelper _mediaDropHelper;
        /// <summary>
        /// Created with this control's Dispatcher and InvalidateArrange; its arrange-time requests
        /// are drained in ArrangeOverride.
        /// </summary>
        private readonly RequestDispatcher _requestDispatcher;
        /// <summary>
        /// Detached and re-attached on every ViewModel assignment, so handlers attached for an
        /// earlier view model are removed first.
        /// </summary>
        private readonly NotifyPropertyChangedListener _viewModelChangedListener;
        private LightDeskWorkspaceViewModel _viewModel;

        #endregion

        #region constructors

        public LightDeskWorkspaceView(MediaDropHelper mediaDropHelper)
        {
            InitializeComponent();

            _viewModelChangedListener = new NotifyPropertyChangedListener();

            _mediaDropHelper = mediaDropHelper;
            _requestDispatcher = new RequestDispatcher(Dispatcher, InvalidateArrange);
            // Veil requests bypass the arrange queue so the snapshot or reset takes effect right
            // away.
            _requestDispatcher.HandleImmediateRequest<SetVeilStateRequest>(HandleVeilStateRequest);

            // A click anywhere on the control gives it keyboard focus.
            MouseDown += OnMouseDown;
        }

        #endregion

        #region properties

        public static readonly DependencyProperty DimLayerVisibilityProperty;
        public static readonly DependencyProperty IsVeiledProperty;

        public LightDeskWorkspaceViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;

                // Detaching comes before the null check, so assigning null leaves no listeners
                // attached.
                _viewModelChangedListener.DetachAll();

                if (ViewModel == null)
                    return;

                _requestDispatcher.SubscribeTo(ViewModel.ViewRequests);

                // The Interaction listener is attached to the Model present at this moment.
                _viewModelChangedListener.Attach(ViewModel, viewModel => viewModel.Model, OnModelChanged);
                _viewModelChangedListener.Attach(ViewModel.Model, m => m.Interaction, OnInteractionChanged);
            }
        }

        public Visibility DimLayerVisibility
        {
            get { return (Visibility) GetValue(DimLayerVisibilityProperty); }
            set { SetValue(DimLayerVisibilityProperty, value); }
        }

        public bool IsVeiled
        {
            get { return (bool) GetValue(IsVeiledProperty); }
            private set { SetValue(IsVeiledProperty, value); }
        }

        #endregion

        #region methods

        #region static methods

        static LightDeskWorkspaceView()
        {
            // The dim layer starts Hidden until something sets it.
            DimLayerVisibilityProperty = DependencyProperty.Register("DimLayerVisibility",
                typeof(Visibility), typeof(LightDeskWorkspaceView),
                new UIPropertyMetadata(Visibility.Hidden));

            // The empty metadata gives the bool default, so the view starts unveiled.
            IsVeiledProperty =
                DependencyProperty.Register("IsVeiled", typeof(bool), typeof(LightDeskWorkspaceView),
                    new PropertyMetadata());
        }

        /// <summary>
        /// Walks up the visual tree recursively until a ListBoxItem is found, and returns null on
        /// reaching the root. The argument is cast to DependencyObject.
        /// </summary>
        private static ListBoxItem GetItem(object item)
        {
            var d = VisualTreeHelper.GetParent((DependencyObject) item);
            if (d == null)
                return null;
            var result = d as ListBoxItem;
            if (result == null)
                return GetItem(d);

            return result;
        }

        #endregion

        /// <summary>
        /// Drop predicate for MediaDropHelper; it is false while no view model is set.
        /// </summary>
        private bool CanExecuteDropHandler(IEnumerable<IMediaSummaryContainer> summaries)
        {
            return ViewModel != null && ViewModel.CanAdd(summaries);
        }

        /// <summary>
        /// true takes a fresh snapshot and false clears it.
        /// </summary>
        private void HandleVeilStateRequest(SetVeilStateRequest request)
        {
            if (request.VeilState)
            {
                GenerateVeil();
                return;
            }

            ResetVeil();
        }

        /// <summary>
        /// The image and the flag are cleared at once. The queued action runs later and redraws the
        /// list and each generated container; containers that are not generated come back null and
        /// are skipped.
        /// </summary>
        private void ResetVeil()
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                MediaFrameList.InvalidateVisual();
                InvalidateVisual();

                for (var i = 0; i < MediaFrameList.Items.Count; i++)
                {
                    var view = MediaFrameList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (view == null)
                        continue;

                    view.InvalidateVisual();
                }
            }));

            PaintedVeil.Source = null;
            IsVeiled = false;
        }

        /// <summary>
        /// RenderTargetBitmap needs positive sizes, so an unmeasured control gets no veil. Sizes
        /// are truncated, for example 800.6 x 600.4 becomes 800 x 600 pixels. At 96 dpi one pixel
        /// equals one device-independent unit. Only MediaFrameList is rendered, but the bitmap is
        /// sized to this whole control.
        /// </summary>
        private void GenerateVeil()
        {
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;

            var renderTargetBitmap = new RenderTargetBitmap((int) ActualWidth, (int) ActualHeight, 96, 96,
                PixelFormats.Pbgra32);
            renderTargetBitmap.Render(MediaFrameList);
            PaintedVeil.Source = renderTargetBitmap;
            IsVeiled = true;
        }

        private void MoveElementDragStarted(object sender, DragStartedEventArgs e)
        {
            // The container is found through the DataContext of the element that started the drag,
            // so dragging an item also selects it.
            var container = MediaFrameList.ItemContainerGenerator.ContainerFromItem(((FrameworkElement) e.OriginalSource).DataContext) as ListBoxItem;
            if (container == null)
                return;

            container.IsSelected = true;
        }

        /// <summary>
        /// Each delta moves the element relative to its current position. For example, X = 100 with
        /// HorizontalChange = 5 gives 105. Sources whose DataContext is not an element view model
        /// are ignored. Feedback uses the mouse position relative to this control.
        /// </summary>
        private void MoveElementDragDelta(object sender, DragDeltaEventArgs args)
        {
            var frameworkElement = args.OriginalSource as FrameworkElement;
            var elementDataContext = frameworkElement != null ? frameworkElement.DataContext : null;
            var elementViewModel = elementDataContext as ILightDeskElementViewModel;
            if (elementViewModel == null)
                return;

            ViewModel.ProvideDragVisualFeedback(elementViewModel, Mouse.GetPosition(this));
            ViewModel.MoveElement(elementViewModel, elementViewModel.X + args.HorizontalChange,
                elementViewModel.Y + args.VerticalChange);
        }

        /// <summary>
        /// When the wheel turns over a frame, that frame is selected and the list is focused, with
        /// no zoom. Otherwise the current frame is zoomed by wheel notches: Delta 120 gives 1.0 and
        /// -240 gives -2.0.
        /// </summary>
        private void MediaFrameListOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var isOverNoFrame = true;

            // The loop stops at the first container under the mouse.
            for (var index = 0; isOverNoFrame && index < MediaFrameList.Items.Count; ++index)
            {
                var frame = (ListBoxItem) MediaFrameList.ItemContainerGenerator.ContainerFromIndex(index);
                if (frame == null || !frame.IsMouseOver)
                    continue;

                if (MediaFrameList.SelectedItem != frame.DataContext)
                {
                    MediaFrameList.SelectedItem = frame.DataContext;
                    MediaFrameList.Focus();
                }

                isOverNoFrame = false;
            }

            if (!isOverNoFrame)
                return;

            if (!ViewModel.CurrentFrameZoomCommand.CanExecute(e.Delta / 120d))
                return;
            ViewModel.CurrentFrameZoomCommand.Execute(e.Delta / 120d);
        }

        /// <summary>
        /// Items that are not element view models set CurrentElement to null. Focus then goes back
        /// to this control rather than the list.
        /// </summary>
        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.CurrentElement = ((ListBox) sender).SelectedItem as ILightDeskElementViewModel;
            Focus();
        }

        /// <summary>
        /// Only placeholders run their command; any other sender or DataContext does nothing.
        /// </summary>
        private void PlaceholderOnMouseEnter(object sender, MouseEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as PlaceholderViewModel)?.SetCursorAndToolbarCommand.Execute(null);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs args)
        {
            Focus();
        }

        /// <summary>
        /// Registers this view as the model's AssociatedView mixin. The model must implement
        /// IMixinHost, or the explicit cast throws InvalidCastException.
        /// </summary>
        private void OnModelChanged()
        {
            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            var model = viewModel.Model;
            if (model == null)
                return;

            ((IMixinHost) model).Mixin().Set(new AssociatedView(this));
        }

        /// <summary>
        /// When the interaction is no longer multi-select, every frame's IsMultiSelected flag is
        /// cleared. Items of other types are skipped.
        /// </summary>
        private void OnInteractionChanged()
        {
            if (ViewModel.Model.Interaction is MultiSelectInteraction)
                return;

            for (var index = 0; index < MediaFrameList.Items.Count; ++index)
            {
                var viewModel = MediaFrameList.Items[index] as LightDeskMediaFrameViewModel;
                if (viewModel != null)
                    viewModel.IsMultiSelected = false;
            }
        }

        /// <summary>
        /// Finds the container under the click. In multi-select mode the frame's membership is
        /// toggled. The container is focusable only under NoSpecificInteraction. The chained call
        /// then passes the container's element view model on to become CurrentElement.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
                return;

            GetItem(e.OriginalSource as DependencyObject)
                .InvokeOnInstanceIfNotNull(view =>
                {
                    if (ViewModel.Model.Interaction is MultiSelectInteraction)
                    {
                        var frameViewModel = view.DataContext as ILightDeskMediaFrameViewModel;
                        if (frameViewModel != null)
                            ViewModel.ToggleMultiSelection(frameViewModel);
                    }

                    view.Focusable = ViewModel.Model.Interaction is NoSpecificInteraction;
                    return view.DataContext as ILightDeskElementViewModel;
                })
                .InvokeOnInstanceIfNotNull(viewmodel =>
                {
                    ViewModel.CurrentElement = viewmodel;
                    return viewmodel;
                });
        }

        /// <summary>
        /// Yields lazily in depth-first pre-order: each child comes before its own descendants. A
        /// null root yields nothing.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
                yield break;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var dependencyObject = VisualTreeHelper.GetChild(depObj, i);
                if (dependencyObject is T child)
                    yield return child;

                using (var enumerator = FindVisualChildren<T>(dependencyObject).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        yield return current;
                    }
                }
            }
        }

        private void OnElementEdited(object sender, RoutedEventArgs e)
        {
            // The event is marked handled before the type check, so even events of other argument
            // types stop here.
            e.Handled = true;

            if (!(e is ElementEditedEventArgs))
                return;

            ViewModel?.ElementEdited();
        }

        /// <summary>
        /// Declines silently when the helper rejects the data or the view model refuses it.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
                return;

            _mediaDropHelper.Execute(e, dropDataList =>
            {
                var positionToDrop = default(Point);
                // The drop point is read through Dispatcher.Invoke at DataBind priority, so the
                // callback gets it from this control's dispatcher.
                Dispatcher.Invoke(() => { positionToDrop = e.GetPosition(this); }, DispatcherPriority.DataBind);
                ViewModel.Add(dropDataList, positionToDrop, true);
            });
            e.Handled = true;
        }

        /// <summary>
        /// Incompatible data is left unhandled for other handlers. Compatible data that cannot be
        /// added is shown with DragDropEffects.None.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            if (!_mediaDropHelper.ContainedDataIsCompatible(e))
                return;

            e.Handled = true;

            if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Queued requests run after the base arrange, so they see the sizes from the current
        /// layout.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var result = base.ArrangeOverride(arrangeBounds);
            _requestDispatcher.HandleArrangeRequests();
            return result;
        }

        public void SetKeyboardFocus()
        {
            Focus();
        }

        /// <summary>
        /// Focus is deferred to Loaded priority on the calling thread's dispatcher, so it runs
        /// after the pending layout work.
        /// </summary>
        public void OnRegistered()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() => { Focus(); }), DispatcherPriority.Loaded, null);
        }

        public void OnUnregistered()
        {
        }

        /// <summary>
        /// Unlike CanExecuteDropHandler, this has no null check, so ViewModel must already be set.
        /// </summary>
        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return ViewModel.CanAdd(items);
        }

        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            ViewModel.Add(items);
        }

        /// <summary>
        /// Re-registers the view as the AssociatedView whenever the DataContext changes.
        /// </summary>
        private void LightDeskWorkspaceView_OnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            OnModelChanged();
        }

        private void LightDeskWorkspaceView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // ViewModel must be assigned before the control loads.
            ViewModel.OnViewLoaded();
        }

        /// <summary>
        /// Uses the first placeholder marked ready for drop; if there is none, nothing changes. The
        /// dragged frame's view model may be null when the source is not a frame, and it is passed
        /// on as it is.
        /// </summary>
        private void MediaFrameList_OnDragCompleted(object sender, DragCompletedEventArgs args)
        {
            var placeholderViewModel = ViewModel.MediaWorkspaceElementViewModels
                .OfType<PlaceholderViewModel>().FirstOrDefault(p => p.IsReadyForDrop);
            if (placeholderViewModel == null)
                return;

            var frameworkElement = args.OriginalSource as FrameworkElement;
            var elementDataContext =
                frameworkElement != null ? frameworkElement.DataContext : null;
            var dataContext = elementDataContext as ILightDeskMediaFrameViewModel;

            ViewModel.UpdateViewSet(dataContext, placeholderViewModel);
        }

        #endregion
    }
}
