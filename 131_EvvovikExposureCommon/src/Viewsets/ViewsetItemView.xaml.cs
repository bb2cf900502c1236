/*
 * Code-behind for a viewset item control whose DataContext is its view model. When the DataContext
 * changes to an instance item view model, the control asks that view model to build its context
 * menu on the UI thread. Its drag-and-drop and mouse handlers pass the event args to view model
 * methods of the same name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Common.Viewsets
{
    public partial class ViewsetItemView : UserControl
    {
        public IRenderingItemViewModel ViewModel
        {
            // The DataContext is read through a type test, so this is null when the DataContext is
            // of another type.
            get => DataContext as IRenderingItemViewModel;
            set => DataContext = value;
        }

        public ViewsetItemView()
        {
            InitializeComponent();
            DataContextChanged += HandleDataContextChanged;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Needed to generate a context menu for one of the properties shown in the itemview
            if (!(ViewModel is IInstanceItemViewModel viewModel)) return;
            
            // GenerateContextMenu runs on the dispatcher thread. It is called directly when
            // already on that thread, and otherwise through a synchronous Invoke that blocks the
            // caller until it finishes.
            if (Dispatcher.CheckAccess())
            {
                viewModel.GenerateContextMenu(null, false);
            }
            else
            {
                Dispatcher.Invoke(new Action<object, bool>(viewModel.GenerateContextMenu), DispatcherPriority.Normal, null, false);
            }
        }

        /// <summary>
        /// The view model method runs only when the event's sender is this very control, and it
        /// receives the control and the event args. Events from any other sender are dropped.
        /// </summary>
        private void Call(Action<ViewsetItemView, object> method, object caller, object data)
        {
            if (this == caller)
                method(this, data);
        }

        /// <summary>
        /// The delegate is bound to ViewModel before Call checks the sender, so these handlers need
        /// a DataContext that implements IRenderingItemViewModel.
        /// </summary>
        private void HandleDragEnter(object sender, DragEventArgs e)
        {
            Call(ViewModel.DragEnter, sender, e);
        }

        private void HandleDragLeave(object sender, DragEventArgs e)
        {
            Call(ViewModel.DragLeave, sender, e);
        }

        private void HandleDragOver(object sender, DragEventArgs e)
        {
            Call(ViewModel.DragOver, sender, e);
        }

        private void HandleDrop(object sender, DragEventArgs e)
        {
            Call(ViewModel.Drop, sender, e);
        }

        private void HandleGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Call(ViewModel.GiveFeedback, sender, e);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            Call(ViewModel.MouseMove, sender, e);
        }

        private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Call(ViewModel.PreviewMouseDown, sender, e);
        }

        private void HandleQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            Call(ViewModel.QueryContinueDrag, sender, e);
        }
    }
}
