/*
 * Shows media frames side by side in a resizable grid and keeps the grid's children matched to the
 * view model's MediaFrames list. The constructor clears the children declared in XAML, binds the
 * focus-sync property and subscribes to MediaFramesChanged. RefreshViewModels then compares the
 * existing containers with the frames, removes stale ones, builds new ones with position-observer
 * behaviors, and shows a placeholder while fewer than two children remain. Drag and drop go
 * through the MediaDropHelper and the view model's Add/CanAdd. A shared property-changed listener
 * registers this view on the model and resizes raster frames when their rotation changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Behaviours;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaCompare;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.Presentation.MediaCompare
{
    public partial class MediaCompareView : IDataTarget<IMediaSummaryContainer>, IRegistrationAware,
        IViewSupportsDiagnosis, IView<MediaCompareViewModel>
    {
        /// <summary>
        /// Taken from the view model before InitializeComponent runs, and used only by OnDrop and
        /// OnDragOver.
        /// </summary>
        private readonly MediaDropHelper _mediaDropHelper;

        public MediaCompareViewModel ViewModel { get; set; }

        /// <summary>
        /// An attached, inherited property, so every element inside this view reads the same value;
        /// the constructor binds it to ViewModel.IsFocusSynchronized.
        /// </summary>
        public static readonly DependencyProperty IsFocusSynchronizedProperty =
            DependencyProperty.RegisterAttached(nameof(IsFocusSynchronized), typeof(bool), typeof(MediaCompareView),
                new FrameworkPropertyMetadata(false) { Inherits = true });

        /// <summary>
        /// Looked up once per view in the application resources; it is null when there is no
        /// current application or the key is missing, and containers then get no template selector.
        /// </summary>
        private readonly DataTemplateSelector? _templateSelector =
            System.Windows.Application.Current?.TryFindResource(
                VelnoLin.Presentation.Scenes3D.ThemeKeys.MediaFrameTemplateSelectorKey) as DataTemplateSelector;

        /// <summary>
        /// One listener carries both the view model's Model subscription and the per-frame rotation
        /// subscriptions; DeleteMediaFrames detaches a frame's model from it.
        /// </summary>
        private NotifyPropertyChangedListener _viewModelChangedListener =
            new NotifyPropertyChangedListener();

        /// <summary>
        /// Holds the placeholder while it sits in the grid; RemovePlaceHolder sets it back to null
        /// after taking it out, and BtnNewPlaceholder_OnClick reads null as no placeholder shown.
        /// </summary>
        private UIElement? _placeHolder;
               
        public MediaCompareView(MediaCompareViewModel viewModel)
        {
            _mediaDropHelper = viewModel.MediaDropHelper;
            InitializeComponent();
            // DataContext must be set before the binding below, because that binding has no Source
            // and resolves against DataContext.
            DataContext = ViewModel = viewModel;

            // OnModelChanged runs whenever the view model's Model property changes.
            _viewModelChangedListener.Attach(ViewModel, vm => vm.Model, OnModelChanged);
            
            // Walks backward and clears the behaviors of the XAML-declared children before the
            // grid is emptied, so RefreshViewModels starts from an empty grid.
            for (int i = resizableGridFramesContainer.Children.Count - 1; i >= 0;  i--)
            {
                UIElement view = resizableGridFramesContainer.Children.ElementAt(i);
                Interaction.GetBehaviors(view).Clear();
            }
            resizableGridFramesContainer.Children.Clear();

            this.SetBinding(IsFocusSynchronizedProperty,
                new Binding() {Path = new PropertyPath(nameof(ViewModel.IsFocusSynchronized))});
            
            // Subscribes first, then refreshes once to build the containers for frames that
            // already exist.
            ViewModel.MediaFramesChanged += OnViewModelsChanged;
            RefreshViewModels();
        }

        #region IRegistrationAware

        public void OnRegistered()
        {
            // Queued at Loaded priority on the calling thread's dispatcher, so focus is requested
            // after higher-priority work such as layout has run.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.Focus()), DispatcherPriority.Loaded);
        }

        public void OnUnregistered(bool saveConfiguration)
        {
        }

        #endregion

        #region IFocusSynchronized

        public void SetKeyboardFocus()
        {
            this.Focus();
        }

        public static void SetIsFocusSynchronized(UIElement element, bool value)
        {
            element.SetValue(IsFocusSynchronizedProperty, value);
        }

        public static bool GetIsFocusSynchronized(UIElement element)
        {
            return (bool) element.GetValue(IsFocusSynchronizedProperty);
        }

        #endregion

        #region IDataTarget

        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            ViewModel.Add(items);
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return ViewModel.CanAdd(items);
        }

        #endregion

        #region Events

        /// <summary>
        /// Returns without marking the event handled when the helper refuses the drop; otherwise
        /// the callback adds the dropped summaries.
        /// </summary>
        protected override void OnDrop(DragEventArgs args)
        {
            if (_mediaDropHelper.CanExecute(args, CanExecuteDropHandler) == false)
                return;

            _mediaDropHelper.Execute(args, dropDataList =>
            {
                ViewModel.Add(dropDataList);

                // With one frame the placeholder stays as the second slot; from two frames upward
                // it is removed.
                if (ViewModel.MediaFrames.Count > 1)
                    RemovePlaceHolder();
            });

            args.Handled = true;
        }

        /// <summary>
        /// Incompatible data is left unhandled so other handlers can act. Compatible data that the
        /// view model cannot add is handled but shown with effect None.
        /// </summary>
        protected override void OnDragOver(DragEventArgs args)
        {
            base.OnDragOver(args);

            if (_mediaDropHelper.ContainedDataIsCompatible(args) == false)
                return;

            args.Handled = true;

            if (_mediaDropHelper.CanExecute(args, CanExecuteDropHandler) == false)
                args.Effects = DragDropEffects.None;
        }

        private bool CanExecuteDropHandler(IEnumerable<IMediaSummaryContainer> summaries)
        {
            // Yields false when no view model is set.
            return ViewModel?.CanAdd(summaries) ?? false;
        }

        #endregion

        #region ViewModels

        /// <summary>
        /// Compares by reference: containers whose Content is still in MediaFrames are kept and the
        /// rest are deleted. Example: the grid holds containers for A and B and the frames are A
        /// and C, so B is deleted, A is kept and one container is created for C.
        /// </summary>
        private void RefreshViewModels()
        {
            List<IMediaFrameViewModel> mediaFrameViewModels = ViewModel.MediaFrames.ToList();
            
            List<CompareItemContainer> currentViewModels =
                resizableGridFramesContainer.Children.OfType<CompareItemContainer>().ToList();
            List<CompareItemContainer> viewsToPreserve =
                currentViewModels.Where(container => mediaFrameViewModels.Contains(container.Content)).ToList();
            List<CompareItemContainer> viewsToRemove = currentViewModels.Except(viewsToPreserve).ToList();
            DeleteMediaFrames(viewsToRemove);

            // Removing the placeholder here and adding it again at the end keeps it after all
            // frame containers.
            RemovePlaceHolder();

            IList<CompareItemContainer> viewsToAdd = CreateMediaFrames(mediaFrameViewModels, viewsToPreserve);

            if (viewsToAdd.Any())
            {
                resizableGridFramesContainer.Children.AddRange(viewsToAdd);

                // Deferred to Render priority so the new containers are already in the grid when
                // the model is told its visible elements changed.
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    ViewModel.Model.VisibleElementsChanged();
                }));
            }

            // The placeholder was removed above, so this counts only frame containers: zero frames
            // leave the placeholder alone, one frame gets the placeholder beside it.
            if (resizableGridFramesContainer.Children.Count < 2)
                AddPlaceHolder();
        }

        private void RemovePlaceHolder()
        {
            if (_placeHolder != null)
            {
                // If the placeholder is no longer in the grid, the field and the handler are left
                // as they are.
                if (resizableGridFramesContainer.Children.Contains(_placeHolder))
                {
                    _placeHolder.MouseLeftButtonDown -= PlaceHolder_OnMouseLeftButtonDown;

                    resizableGridFramesContainer.Children.Remove(_placeHolder);

                    ViewModel.IsPlaceHolderShown = false;

                    _placeHolder = null;
                }
            }
        }

        private void AddPlaceHolder()
        {
            // Prevents a second placeholder from being added while one is shown.
            RemovePlaceHolder();

            _placeHolder = new PlaceHolderControl();
            _placeHolder.MouseLeftButtonDown += PlaceHolder_OnMouseLeftButtonDown;

            resizableGridFramesContainer.Children.Add(_placeHolder);

            ViewModel.IsPlaceHolderShown = true;
        }

        private void PlaceHolder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.OnPlaceHolderClicked();
        }

        private void DeleteMediaFrames(IReadOnlyCollection<CompareItemContainer> viewsToRemove)
        {
            // Iterates backward so RemoveAt does not shift the indices still to be visited.
            for (int i = resizableGridFramesContainer.Children.Count - 1; i >= 0; i--)
            {
                UIElement view = resizableGridFramesContainer.Children.ElementAt(i);

                if (viewsToRemove.Contains(view))
                {
                    Interaction.GetBehaviors(view).Clear();

                    view.PreviewMouseDown -= ContentPresenterMouseDown;

                    resizableGridFramesContainer.Children.RemoveAt(i);

                    // Drops the listener subscriptions made for this frame's model, such as the
                    // rotation handler.
                    if (((CompareItemContainer)view).Content is IMediaFrameViewModel mediaFrameViewModel)
                        _viewModelChangedListener.Detach(mediaFrameViewModel.Model);
                }
            }
        }

        private IList<CompareItemContainer> CreateMediaFrames(IEnumerable<IMediaFrameViewModel> mediaFrameViewModels,
            List<CompareItemContainer> viewsToPreserve)
        {
            var viewsToAdd = new List<CompareItemContainer>();
            foreach (IMediaFrameViewModel mediaFrame in mediaFrameViewModels)
            {
                if (viewsToPreserve.Any(container => container.Content == mediaFrame))
                    continue;

                // The close command lambda below captures this copy of the frame.
                IMediaFrameViewModel frame1 = mediaFrame;
                CompareItemContainer contentPresenter = new()
                {
                    ContentTemplateSelector = _templateSelector,
                    Content = mediaFrame,
                    CloseCommand = new OwsUICommand(obj => ViewModel.Remove(new List<IMediaFrameModel> {frame1.Model}),
                        _ => true)
                };

                contentPresenter.PreviewMouseDown += ContentPresenterMouseDown;

                // Binds the container's position, measured relative to the grid, one way into the
                // frame view model's X and Y.
                var positionObserverBehavior =
                    new PositionObserverBehavior() {RelativeElement = resizableGridFramesContainer};
                var positionObserverBehaviorXBinding = new Binding("X")
                {
                    Source = mediaFrame,
                    Mode = BindingMode.OneWayToSource
                };
                var positionObserverBehaviorYBinding = new Binding("Y")
                {
                    Source = mediaFrame,
                    Mode = BindingMode.OneWayToSource
                };

                BindingOperations.SetBinding(positionObserverBehavior,
                    PositionObserverBehavior.ObservedXProperty, positionObserverBehaviorXBinding);
                BindingOperations.SetBinding(positionObserverBehavior,
                    PositionObserverBehavior.ObservedYProperty, positionObserverBehaviorYBinding);

                Interaction.GetBehaviors(contentPresenter).Add(positionObserverBehavior);

                // Only raster image models get the rotation handler. The handler copies the
                // container's current size into the model and then resets it with
                // FrameAdaptMode.Reset.
                if (mediaFrame.Model is IMediaFrameRasterImageModel rasterImageModel)
                {
                    _viewModelChangedListener.Attach(rasterImageModel,
                        mediaFrameModel => mediaFrameModel.AccomodatedRotation,
                        () =>
                        {
                            // To set visuals to correct size to be ready for regeneration
                            rasterImageModel.Width = contentPresenter.ActualWidth;
                            rasterImageModel.Height = contentPresenter.ActualHeight;
                            rasterImageModel.Adapt(FrameAdaptMode.Reset);
                        });
                }

                viewsToAdd.Add(contentPresenter);
            }

            return viewsToAdd;
        }

        #endregion

        #region Focus

        /// <summary>
        /// Makes the clicked container's frame model the model's CurrentMediaFrame. This is the
        /// preview event, so it runs before any handling inside the frame.
        /// </summary>
        private void ContentPresenterMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            sender.InvokeIfTypeIs<CompareItemContainer>(container =>
                container.Content.InvokeIfTypeIs<IMediaFrameViewModel>(vm =>
                    ViewModel.Model.CurrentMediaFrame = vm.Model));
        }

        #endregion
        
        #region Callbacks

        private void OnViewModelsChanged(object sender, EventArgs eventArgs)
        {
            RefreshViewModels();
        }

        private void MediaCompareView_OnPreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            this.Focus();
        }

        /// <summary>
        /// Called both by the listener and on DataContext changes. It stores this view as the
        /// model's AssociatedView and does nothing when the view model or its model is null.
        /// </summary>
        void OnModelChanged()
        {
            if (ViewModel is null)
                return;

            var mediaCompareModel = ViewModel.Model;
            
            if (mediaCompareModel is null)
                return;

            mediaCompareModel.Mixin().Set(new AssociatedView(this));
        }

        private void MediaCompareView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnModelChanged();
        }
        #endregion

        /// <summary>
        /// Adds a placeholder only when none is tracked, so repeated clicks show at most one.
        /// </summary>
        private void BtnNewPlaceholder_OnClick(object sender, RoutedEventArgs e)
        {
            if (_placeHolder == null)
            {
                AddPlaceHolder();
            }
        }
    }
}
