/*
 * Code-behind for the compare view. It keeps one CompareItemContainer in FramesContainer for each
 * media frame view model and resyncs them whenever the view model raises MediaFramesChanged. Each
 * container gets a close command that removes its frame model, a mouse handler that makes its
 * frame current, and a behavior that writes its position back to the frame view model as X and Y.
 * A single property-changed listener is shared by two jobs: it tracks the view model's Model
 * property and the rotation of raster image frames. Drag and drop goes through MediaDropHelper and
 * is accepted only when the view model can add the dropped summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Common.Behaviours;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.Presentation.MediaCompare
{
    public partial class MediaCompareView : IMediaCompareView
    {
        /// <summary>
        /// Inherits down the element tree, so nested frame templates can read it without their own
        /// binding.
        /// </summary>
        public static readonly DependencyProperty IsFocusSynchronizedProperty =
            DependencyProperty.RegisterAttached("IsFocusSynchronized", typeof(bool), typeof(MediaCompareView),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));


        private readonly MediaDropHelper _mediaDropHelper;
        private readonly DataTemplateSelector _templateSelector;
        private IMediaCompareViewModel _viewModel;
        /// <summary>
        /// Listens both to the view model's Model property and to each raster frame's
        /// AccomodatedRotation. Detach is called with the same object that was attached.
        /// </summary>
        private NotifyPropertyChangedListener _viewModelChangedListener;

        public MediaCompareView(MediaDropHelper mediaDropHelper)
        {
            _mediaDropHelper = mediaDropHelper;
            InitializeComponent();
            _viewModelChangedListener = new NotifyPropertyChangedListener();
            // Without a running WPF Application, the selector stays null and containers are
            // created without one.
            if (Application.Current != null)
            {
                _templateSelector = Application.Current.TryFindResource(ThemeKeys.MediaFrameTemplateSelectorKey) as DataTemplateSelector;
            }

            // The binding has no Source, so it resolves against the DataContext, which the
            // ViewModel setter makes the view model itself.
            BindingOperations.SetBinding(this, IsFocusSynchronizedProperty,
                                         new Binding("IsFocusSynchronized") { Mode = BindingMode.OneWay });
        }


        public IMediaCompareViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // Setting the same instance again returns early, so existing containers are not
                // torn down and rebuilt.
                if (_viewModel == value)
                {
                    return;
                }

                if (_viewModel != null)
                {
                    _viewModel.MediaFramesChanged -= OnViewModelsChanged;
                    _viewModelChangedListener.Detach(_viewModel);
                }

                _viewModel = value;
                // Set before any container is built, so XAML bindings and the IsFocusSynchronized
                // binding point at the new view model.
                DataContext = value;

                // Runs in reverse so each RemoveAt does not shift the indices still to be visited.
                // Behaviors are cleared before each container is removed.
                for (int i = FramesContainer.Children.Count - 1; i >= 0; i--)
                {
                    Interaction.GetBehaviors(FramesContainer.Children.ElementAt(i)).Clear();
                    FramesContainer.Children.RemoveAt(i);
                }

                if (_viewModel == null)
                {
                    return;
                }

                _viewModelChangedListener.Attach(_viewModel, vm => vm.Model, OnModelChanged);
                _viewModel.MediaFramesChanged += OnViewModelsChanged;
                // If Model is still null, no containers are built now. They appear on a later
                // MediaFramesChanged.
                if (_viewModel.Model != null)
                {
                    RefreshViewModels();
                }
            }
        }

        public void OnRegistered()
        {
            // we need to ensure that a drag&drop operation can immediately begin after the view has been opened. Since the view is still not visible at this point,feeding the dispatcher queue with a Loaded priority job seems to fix the issue without any negative impact on the view loading process.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => Focus()), DispatcherPriority.Loaded);
        }

        public void OnUnregistered()
        {
        }

        public void SetKeyboardFocus()
        {
            Focus();
        }


        public static void SetIsFocusSynchronized(UIElement element, bool value)
        {
            element.SetValue(IsFocusSynchronizedProperty, value);
        }


        public static bool GetIsFocusSynchronized(UIElement element)
        {
            return (bool)element.GetValue(IsFocusSynchronizedProperty);
        }

        /// <summary>
        /// Add and CanAdd pass straight to ViewModel, so both need a view model to have been set.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> items)
        {
            ViewModel.Add(items);
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return ViewModel.CanAdd(items);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // When the helper refuses the drop, the event is left unhandled so other handlers can
            // still receive it.
            if (_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
            {
                _mediaDropHelper.Execute(e, dropDataList => ViewModel.Add(dropDataList));
                e.Handled = true;
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Incompatible data is left unhandled. Compatible data that the view model cannot add
            // is marked handled with no allowed effect, so the cursor shows the drop as refused.
            if (_mediaDropHelper.ContainedDataIsCompatible(e))
            {
                e.Handled = true;
                if (!_mediaDropHelper.CanExecute(e, CanExecuteDropHandler))
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        private bool CanExecuteDropHandler(IEnumerable<IMediaSummaryContainer> summaries)
        {
            // Returns false while no view model is set, so dragging over an empty view is refused
            // rather than throwing.
            return ViewModel != null && ViewModel.CanAdd(summaries);
        }

        /// <summary>
        /// Syncs the containers against the view model's frames. Example: containers hold A and B,
        /// the view model now lists A and C. B's container is deleted, A's is kept, and a container
        /// for C is added after it, giving A, C. Kept containers are not reordered.
        /// </summary>
        private void RefreshViewModels()
        {
            var mediaFrameViewModels = _viewModel.MediaFrames.ToList();
            var containers = FramesContainer.Children.OfType<CompareItemContainer>().ToList();
            // A container is kept when its Content is one of the current frame view models, using
            // their equality.
            var viewsToPreserve = containers.Where(container => mediaFrameViewModels.Contains(container.Content)).ToList();
            var viewsToRemove = containers.Except(viewsToPreserve).ToList();
            DeleteMediaFrames(viewsToRemove);

            IList<CompareItemContainer> newViews = CreateMediaFrames(mediaFrameViewModels, viewsToPreserve);

            if (newViews.Any())
            {
                FramesContainer.Children.AddRange(newViews);

                // VisibleElementsChanged is queued at Render priority, so it runs later on the
                // dispatcher instead of while the children are being added.
                Dispatcher.BeginInvoke(DispatcherPriority.Render,
                    new Action(() => ViewModel.Model.VisibleElementsChanged()));
            }
        }


        /// <summary>
        /// Undoes what CreateMediaFrames set up on each removed container: its behaviors, its mouse
        /// handler, and the rotation listener on its frame model.
        /// </summary>
        private void DeleteMediaFrames(IReadOnlyCollection<CompareItemContainer> viewsToRemove)
        {
            for (var i = FramesContainer.Children.Count - 1; i >= 0; i--)
            {
                var child = FramesContainer.Children.ElementAt(i);
                if (viewsToRemove.Contains(child))
                {
                    Interaction.GetBehaviors(child).Clear();
                    child.PreviewMouseDown -= ContentPresenterMouseDown;
                    FramesContainer.Children.RemoveAt(i);
                    // The child matched an element of viewsToRemove, so it is a
                    // CompareItemContainer.
                    var mediaFrameViewModel = ((CompareItemContainer)child).Content as IMediaFrameViewModel;
                    if (mediaFrameViewModel != null)
                    {
                        _viewModelChangedListener.Detach(mediaFrameViewModel.Model);
                    }
                }
            }
        }

        private IList<CompareItemContainer> CreateMediaFrames(IEnumerable<IMediaFrameViewModel> mediaFrameViewModels,
            List<CompareItemContainer> viewsToPreserve)
        {
            var newViews = new List<CompareItemContainer>();
            foreach (var mediaFrame in mediaFrameViewModels)
            {
                // Frames that already have a preserved container are skipped, so no frame gets two
                // containers.
                if (viewsToPreserve.Any(container => container.Content == mediaFrame))
                {
                    continue;
                }

                var contentPresenter = new CompareItemContainer
                {
                    ContentTemplateSelector = _templateSelector,
                    Content = mediaFrame,
                    CloseCommand = new OwsUICommand(
                        e =>
                        {
                            // The lambda captures this frame, so closing a container removes only
                            // its own model. The command's CanExecute always returns true.
                            _viewModel.Model.Remove(new List<IMediaFrameModel>() { mediaFrame.Model });
                        }, e => true)
                };

                contentPresenter.PreviewMouseDown += ContentPresenterMouseDown;

                // Watches the container's position relative to FramesContainer. The OneWayToSource
                // bindings only push that position into the frame view model's X and Y and never
                // read them back.
                var positionObserverBehavior = new PositionObserverBehavior
                {
                    RelativeElement = FramesContainer
                };

                var xBinding = new Binding("X") { Source = mediaFrame, Mode = BindingMode.OneWayToSource };
                var yBinding = new Binding("Y") { Source = mediaFrame, Mode = BindingMode.OneWayToSource };

                BindingOperations.SetBinding(positionObserverBehavior, PositionObserverBehavior.ObservedXProperty,
                    xBinding);
                BindingOperations.SetBinding(positionObserverBehavior, PositionObserverBehavior.ObservedYProperty,
                    yBinding);
                Interaction.GetBehaviors(contentPresenter).Add(positionObserverBehavior);

                // Only raster image frames get the rotation listener. On a rotation change, the
                // frame takes the container's current rendered size and then fits itself with
                // BestFit.
                var frame = mediaFrame.Model as IMediaFrameRasterImageModel;
                if (frame != null)
                {
                    _viewModelChangedListener.Attach(frame, r => r.AccomodatedRotation,
                        () =>
                        {
                            frame.Width = contentPresenter.ActualWidth;
                            frame.Height = contentPresenter.ActualHeight;
                            frame.Adapt(FrameAdaptMode.BestFit);
                        });
                }

                newViews.Add(contentPresenter);
            }

            return newViews;
        }

        private void ContentPresenterMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless the sender is a CompareItemContainer and its content is a media
            // frame view model.
            sender.InvokeIfTypeIs((CompareItemContainer container) =>
                container.Content.InvokeIfTypeIs(
                    (IMediaFrameViewModel vm)=>
                    {
                        _viewModel.Model.CurrentMediaFrame = vm.Model;
                    }));
        }

        private void OnViewModelsChanged(object sender, EventArgs eventArgs)
        {
            RefreshViewModels();
        }

        /// <summary>
        /// Takes keyboard focus on any mouse press inside the view, before child elements handle
        /// it.
        /// </summary>
        private void MediaCompareView_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
        }

        private void OnModelChanged()
        {
            // Guards against the Model change firing while the view model or its model is unset.
            if (ViewModel == null || ViewModel.Model == null)
            {
                return;
            }

            // Each time Model changes, the new model gets an AssociatedView that points back to
            // this view through its mixin.
            ViewModel.Model.Mixin().Set(new AssociatedView(this));
        }
    }
}
