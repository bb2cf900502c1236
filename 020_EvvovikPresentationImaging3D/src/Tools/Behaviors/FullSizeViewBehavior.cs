/*
 * Maximizes one media frame view by moving its target control into a full-size host and hiding the
 * main grid, and puts it back on restore. A double-click on a border or a click on either button
 * does not change the view itself; it asks the workspace to maximize or demaximize. The layout
 * view model's MaximizeViewRequested and MaximizeViewResetRequested events then drive
 * MakeFullSizeView and ResetFullSizeView, but only in the behavior whose target shows the layout's
 * current frame. Layout subscriptions are made on Loaded and removed on Unloaded, detach or a
 * DataContext change. A shared controller groups the behaviors and holds the inspector visibility
 * saved during maximize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using IMediaFrameViewModel = VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel;

namespace Evvovik.Presentation.Imaging3D.Tools.Behaviors
{
    /// <summary>
    /// Behavior that makes it possible to show a <see cref="FrameworkElement"/> in full size.
    /// </summary>
    /// <seealso cref="System.Windows.Interactivity.Behavior{System.Windows.FrameworkElement}" />
    public class FullSizeViewBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Both border properties route through FullSizeBorderChanged, so a double-click on either
        /// border reaches OnBorderMouseClick; replacing a border moves the handler from the old
        /// instance to the new one.
        /// </summary>
        public static readonly DependencyProperty FullSizeBorderProperty =
            DependencyPropertyUtil.Register<Border, FullSizeViewBehavior>(
                behavior => behavior.FullSizeBorder, (behavior, borderOld, borderNew) =>
                {
                    FullSizeBorderChanged(behavior, borderOld, borderNew);
                });

        public static readonly DependencyProperty SecondaryFullSizeBorderProperty =
            DependencyPropertyUtil.Register<Border, FullSizeViewBehavior>(
                behavior => behavior.SecondaryFullSizeBorder, (behavior, borderOld, borderNew) =>
                {
                    FullSizeBorderChanged(behavior, borderOld, borderNew);

                });

        /// <summary>
        /// The restore button is also the state flag: OnBorderMouseClick reads its visibility to
        /// choose between maximize and demaximize.
        /// </summary>
        public static readonly DependencyProperty RestoreViewButtonProperty =
            DependencyPropertyUtil.Register<ButtonBase, FullSizeViewBehavior>(
                behavior => behavior.RestoreViewButton,
                (behavior, button, newButton) =>
                    RestoreViewButtonChangedCallback(behavior, button, newButton));

        /// <summary>
        /// A click on this button always requests maximize of the workspace's current frame,
        /// whatever the present state.
        /// </summary>
        public static readonly DependencyProperty FullSizeViewButtonProperty =
            DependencyPropertyUtil.Register<ButtonBase, FullSizeViewBehavior>(
                behavior => behavior.FullSizeViewButton,
                (behavior, button, newButton) =>
                    FullSizeViewButtonChangedCallback(behavior, button, newButton));

        /// <summary>
        /// Hidden while a view is maximized and shown again on reset; passed with the target and
        /// both hosts to MaximizedViewHelper.MaximizeView.
        /// </summary>
        public static readonly DependencyProperty MainGridProperty =
            DependencyPropertyUtil.Register<ResizableGrid, FullSizeViewBehavior>(behavior => behavior.MainGrid);

        /// <summary>
        /// Content host for the maximized view; ResetFullSizeView sets its Content to null before
        /// MaximizedViewHelper.RestoreView.
        /// </summary>
        public static readonly DependencyProperty FullSizeContentPresenterProperty =
            DependencyPropertyUtil.Register<ContentControl, FullSizeViewBehavior>(behavior =>
                behavior.FullSizeContentControl);

        /// <summary>
        /// Cleared of all children on reset, before the view is restored.
        /// </summary>
        public static readonly DependencyProperty FullSizeItemsGridProperty =
            DependencyPropertyUtil.Register<Panel, FullSizeViewBehavior>(behavior => behavior.FullSizeItemsGrid);

        /// <summary>
        /// The element that is moved. Its DataContext is compared with the layout's
        /// CurrentMediaFrame and is cast to IMediaFrameViewModel on load, so it must hold a media
        /// frame view model.
        /// </summary>
        public static readonly DependencyProperty TargetControlProperty =
            DependencyPropertyUtil.Register<FrameworkElement, FullSizeViewBehavior>(behavior =>
                behavior.TargetControl);

        /// <summary>
        /// Registered with a metadata callback so that changing the controller moves this behavior
        /// from the old group to the new one.
        /// </summary>
        public static readonly DependencyProperty GroupControllerProperty =
            DependencyProperty.Register(nameof(GroupController), typeof(FullSizeViewControllerBehavior),
                typeof(FullSizeViewBehavior),
                new PropertyMetadata(null, HandleControllerChanged));

        public FullSizeViewControllerBehavior GroupController
        {
            get { return (FullSizeViewControllerBehavior)GetValue(GroupControllerProperty); }
            set { SetValue(GroupControllerProperty, value); }
        }

        public ButtonBase RestoreViewButton
        {
            get { return (ButtonBase)GetValue(RestoreViewButtonProperty); }
            set { SetValue(RestoreViewButtonProperty, value); }
        }

        public Border FullSizeBorder
        {
            get { return (Border)GetValue(FullSizeBorderProperty); }
            set { SetValue(FullSizeBorderProperty, value); }
        }

        public Border SecondaryFullSizeBorder
        {
            get { return (Border)GetValue(SecondaryFullSizeBorderProperty); }
            set { SetValue(SecondaryFullSizeBorderProperty, value); }
        }

        public FrameworkElement TargetControl
        {
            get { return (FrameworkElement)GetValue(TargetControlProperty); }
            set { SetValue(TargetControlProperty, value); }
        }

        public Panel FullSizeItemsGrid
        {
            get { return (Panel)GetValue(FullSizeItemsGridProperty); }
            set { SetValue(FullSizeItemsGridProperty, value); }
        }

        public ResizableGrid MainGrid
        {
            get { return (ResizableGrid)GetValue(MainGridProperty); }
            set { SetValue(MainGridProperty, value); }
        }

        public ContentControl FullSizeContentControl
        {
            get { return (ContentControl)GetValue(FullSizeContentPresenterProperty); }
            set { SetValue(FullSizeContentPresenterProperty, value); }
        }

        public ButtonBase FullSizeViewButton
        {
            get { return (ButtonBase)GetValue(FullSizeViewButtonProperty); }
            set { SetValue(FullSizeViewButtonProperty, value); }
        }

        /// <summary>
        /// Called when the group controlling an instance of the <see cref="FullSizeViewBehavior"/> is changed.
        /// </summary>
        public void OnGroupStateChanged()
        {
            // Called by the controller's Notify on every other group member when one view
            // maximizes; hiding the button makes the next double-click on this view request
            // maximize rather than demaximize.
            RestoreViewButton.Visibility = Visibility.Hidden;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Layout-event subscription and group registration happen in AssociatedObjectLoaded
            // and are undone in CleanUp, so a view that loads again subscribes again.
            AssociatedObject.Loaded += AssociatedObjectLoaded;
            AssociatedObject.Unloaded += AssociatedObjectUnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // CleanUp can run twice, on Unloaded and then on detach; it only unsubscribes and
            // unregisters, and Unregister checks membership first, so a second run changes
            // nothing.
            CleanUp();
        }

        /// <summary>
        /// Resolved again on every access by walking up from the associated object to the enclosing
        /// Imaging3DWorkspaceView.
        /// </summary>
        private IImaging3DWorkspace Workspace =>
            AssociatedObject.FindParent<Imaging3DWorkspaceView>().ViewModel.Model;

        /// <summary>
        /// Forwards the old and new controller; a value that is not a
        /// FullSizeViewControllerBehavior arrives as null and is skipped by the null-conditional
        /// calls.
        /// </summary>
        private static void HandleControllerChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            (dependencyObject as FullSizeViewBehavior)?.OnControllerChanged(
                args.OldValue as FullSizeViewControllerBehavior,
                args.NewValue as FullSizeViewControllerBehavior);
        }

        private static void FullSizeBorderChanged(FullSizeViewBehavior fullSizeViewBehavior, Border borderOld,
            Border borderNew)
        {
            borderOld.InvokeOnInstanceIfNotNull(border =>
                border.MouseLeftButtonDown -= fullSizeViewBehavior.OnBorderMouseClick);
            borderNew.InvokeOnInstanceIfNotNull(border =>
                border.MouseLeftButtonDown += fullSizeViewBehavior.OnBorderMouseClick);
        }

        private static void RestoreViewButtonChangedCallback(FullSizeViewBehavior fullSizeViewBehavior,
            ButtonBase button, ButtonBase newButton)
        {
            button.InvokeOnInstanceIfNotNull(border => border.Click -= fullSizeViewBehavior.OnRestoreViewButtonClick);
            newButton.InvokeOnInstanceIfNotNull(border => border.Click += fullSizeViewBehavior.OnRestoreViewButtonClick);
        }

        private static void FullSizeViewButtonChangedCallback(FullSizeViewBehavior fullSizeViewBehavior,
            ButtonBase button, ButtonBase newButton)
        {
            button.InvokeOnInstanceIfNotNull(border => border.Click -= fullSizeViewBehavior.OnFullSizeButtonClick);
            newButton.InvokeOnInstanceIfNotNull(border => border.Click += fullSizeViewBehavior.OnFullSizeButtonClick);
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(layout =>
            {
                layout.MaximizeViewRequested += OnMaximizeViewRequested;
                layout.MaximizeViewResetRequested += OnMaximizeViewResetRequested;
                // If the workspace already has this target's frame maximized, the full-size view
                // is applied again when the view loads; the comparison uses the model behind the
                // target's frame view model.
                if (Workspace.MaximizedFrame == ((IMediaFrameViewModel)TargetControl.DataContext).Model)
                {
                    {
                        /*
                         * After opening a 3D image from a dicom set with MediaFrames, the image will be maximized
                         * only when waiting for the loading to be finished. Therefore, on this point the image
                         * must be maximized afterwards, with the dispatcher.
                         */
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                            new Action(MakeFullSizeView));
                    }
                }
            });
            // Removing before adding keeps a single DataContextChanged subscription even when
            // Loaded fires several times.
            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
            AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
            // OnControllerChanged also registers; Register skips duplicates, so the behavior
            // appears in the group once.
            GroupController?.Register(this);
        }

        private void AssociatedObjectUnLoaded(object sender, RoutedEventArgs e)
        {
            CleanUp();
        }

        private void CleanUp()
        {
            // Unregisters from the group and drops the layout and target subscriptions made on
            // load or during maximize and reset.
            GroupController?.Unregister(this);
            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(layout =>
            {
                layout.MaximizeViewRequested -= OnMaximizeViewRequested;
                layout.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
            });

            // TargetControl may be unset; its Loaded handler exists only after MakeFullSizeView or
            // ResetFullSizeView has run.
            if (TargetControl != null)
            {
                TargetControl.Loaded -= OnTargetControlLoaded;
            }
        }

        private void AssociatedObjectOnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only the old layout is unsubscribed here; the new DataContext gets its subscriptions
            // at the next AssociatedObjectLoaded.
            dependencyPropertyChangedEventArgs.OldValue.InvokeIfTypeIs<IImaging3DLayoutViewModel>(layout =>
            {
                layout.MaximizeViewRequested -= OnMaximizeViewRequested;
                layout.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
            });
        }

        private void OnMaximizeViewResetRequested(object sender, EventArgs eventArgs)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(vm =>
            {
                // Every behavior in the layout receives the reset event; only the one whose
                // target's DataContext is the layout's current frame, compared by reference,
                // restores its view.
                if (vm.CurrentMediaFrame == TargetControl.DataContext) ResetFullSizeView();
            });
        }

        private void OnBorderMouseClick(object sender, MouseButtonEventArgs eventArgs)
        {
            // Only a double-click acts; single clicks stay unhandled and pass on.
            if (eventArgs.ClickCount != 2) return;
            // A visible restore button means this view is maximized. For example, after
            // MakeFullSizeView it is Visible, so a double-click requests demaximize.
            if (!RestoreViewButton.IsVisible)
            {
                RaiseMaximizeRequest();
            }
            else
            {
                RaiseDemaximizeRequest();
            }

            // Marking the event handled stops the double-click from routing further.
            eventArgs.Handled = true;
        }

        private void OnMaximizeViewRequested(object sender, EventArgs eventArgs)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IImaging3DLayoutViewModel>(vm =>
            {
                // The maximize event also reaches every behavior; only the one showing the
                // layout's current frame maximizes.
                if (vm.CurrentMediaFrame == TargetControl.DataContext)
                {
                    (vm as IGalaxisLayoutViewModel).InvokeOnInstanceIfNotNull(galaxisLayout =>
                    {
                        // The inspector state is saved once per maximize cycle. While
                        // InspectorVisibleState is non-null, later requests keep the first saved
                        // value: inspector visible true is saved as true and hidden, and
                        // ResetFullSizeView writes true back and clears the state to null.
                        if (GroupController.InspectorVisibleState == null)
                        {
                            GroupController.InspectorVisibleState = galaxisLayout.InspectablePanoramaVolume.IsInspectorVisible;
                            galaxisLayout.InspectablePanoramaVolume.IsInspectorVisible = false;
                        }
                    });

                    // Notify runs before the view moves, so the other group members hide their
                    // restore buttons first.
                    GroupController?.Notify(this);
                    MakeFullSizeView();
                }
            });
        }

        private void OnTargetControlLoaded(object sender, EventArgs eventArgs)
        {
            // After fitting the frames the handler removes itself, but only when a layout view
            // model is found; otherwise it stays attached for the next Loaded.
            var frameworkElement = sender as FrameworkElement;
            var vm = AssociatedObject?.DataContext as IImaging3DLayoutViewModel;
            if (vm != null)
            {
                // Every frame of the layout is adapted, not only the target's frame.
                this.AdaptAllFramesToFitROI(vm.MediaFrames.ToList());
                if (frameworkElement != null) frameworkElement.Loaded -= OnTargetControlLoaded;
            }
        }

        /// <summary>
        /// 5.1.1 A requirement states that slices must be adapted to fit ROI. Since in 3d all frames are from the same volume, but are initially shown in order of the acquisition,
        /// we have to go through all frames and adapt them.
        /// </summary>
        /// <param name="mediaFrameViewModels">The list of mediaframes.</param>
        private void AdaptAllFramesToFitROI(IList<IMediaFrameViewModel> mediaFrameViewModels)
        {
            // Calls Adapt with FitRoi on each frame's model, one frame at a time, in list order.
            mediaFrameViewModels.ForEach(frame => frame.Model.Adapt(VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.FrameAdaptMode.FitRoi));
        }

        private void OnFullSizeButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            RaiseMaximizeRequest();
        }

        private void MakeFullSizeView()
        {
            //1. find the list that holds the selected item
            //2. replace the parent of the view content with the fullsize-host; this will remove the view from the parent
            //3. add the view content to the fullsize-host
            MaximizedViewHelper.MaximizeView(TargetControl, FullSizeContentControl, FullSizeItemsGrid, MainGrid);
            // Remove-then-add attaches the handler once even after repeated maximize and reset; it
            // fits all frames when the moved target raises Loaded in its new parent.
            TargetControl.Loaded -= OnTargetControlLoaded;
            TargetControl.Loaded += OnTargetControlLoaded;
            // Hiding the main grid and showing the restore button set the maximized state that
            // OnBorderMouseClick reads.
            MainGrid.Visibility = Visibility.Hidden;
            RestoreViewButton.Visibility = Visibility.Visible;
        }

        private void OnControllerChanged(FullSizeViewControllerBehavior oldController,
            FullSizeViewControllerBehavior newController)
        {
            // Moving a behavior between groups: it leaves the old controller's list before joining
            // the new one.
            oldController?.Unregister(this);
            newController?.Register(this);
        }

        private void OnRestoreViewButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            RaiseDemaximizeRequest();
        }

        private void RaiseMaximizeRequest()
        {
            // Maximizes the workspace's current frame, which may differ from this target's frame;
            // the visible change arrives later through MaximizeViewRequested.
            Workspace.MaximizeFrame(Workspace.CurrentMediaFrame);
        }

        private void RaiseDemaximizeRequest()
        {
            // Demaximizes at the workspace; the view itself is restored when
            // MaximizeViewResetRequested reaches the matching behavior.
            Workspace.DemaximizeFrame();
        }

        private void ResetFullSizeView()
        {
            var vm = AssociatedObject.DataContext as IGalaxisLayoutViewModel;
            // The saved inspector visibility is written back only for galaxis layouts with a saved
            // value; clearing it to null in every case lets the next maximize save afresh.
            if (GroupController.InspectorVisibleState != null && vm != null)
            {
                vm.InspectablePanoramaVolume.IsInspectorVisible = (bool)GroupController.InspectorVisibleState;
            }
            GroupController.InspectorVisibleState = null;
            // The full-size hosts are emptied before MaximizedViewHelper.RestoreView is called.
            FullSizeContentControl.Content = null;
            FullSizeItemsGrid.Children.Clear();
            MaximizedViewHelper.RestoreView(FullSizeContentControl);
            // The Loaded handler is attached again so all frames are fitted to the ROI once the
            // target loads back in its normal place.
            TargetControl.Loaded -= OnTargetControlLoaded;
            TargetControl.Loaded += OnTargetControlLoaded;
            // Showing the main grid and hiding the restore button return the state that
            // OnBorderMouseClick reads to not maximized.
            MainGrid.Visibility = Visibility.Visible;
            RestoreViewButton.Visibility = Visibility.Hidden;
        }
    }
}
