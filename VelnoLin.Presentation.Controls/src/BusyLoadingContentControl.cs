using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Shows its content with a value that may still be loading. <see cref="Value"/> takes either
    /// the value or a <see cref="Task"/> that delivers it: while the task runs
    /// <see cref="IsBusy"/> is true (the template shows a busy indicator instead of the content);
    /// when it completes, <see cref="Value"/> becomes its result (null for a failed or cancelled
    /// task) and <see cref="HasFailed"/> tells whether it failed. The result is set with
    /// SetCurrentValue, so a binding on <see cref="Value"/> stays in place.
    /// </summary>
    public class BusyLoadingContentControl : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(BusyLoadingContentControl), new PropertyMetadata(null, OnValueChanged));

        private static readonly DependencyPropertyKey IsBusyPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsBusy), typeof(bool), typeof(BusyLoadingContentControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBusyProperty = IsBusyPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey HasFailedPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasFailed), typeof(bool), typeof(BusyLoadingContentControl), new PropertyMetadata(false));

        public static readonly DependencyProperty HasFailedProperty = HasFailedPropertyKey.DependencyProperty;

        private Task _pendingTask;

        static BusyLoadingContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyLoadingContentControl), new FrameworkPropertyMetadata(typeof(BusyLoadingContentControl)));
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            private set { SetValue(IsBusyPropertyKey, value); }
        }

        public bool HasFailed
        {
            get { return (bool)GetValue(HasFailedProperty); }
            private set { SetValue(HasFailedPropertyKey, value); }
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((BusyLoadingContentControl)sender).OnValueChanged(args.NewValue);
        }

        private void OnValueChanged(object newValue)
        {
            if (newValue is Task task)
            {
                _pendingTask = task;
                HasFailed = false;
                IsBusy = true;
                var scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current;
                task.ContinueWith(OnTaskCompleted, CancellationToken.None, TaskContinuationOptions.None, scheduler);
                return;
            }

            // A plain value ends any pending load; a late result of the old task is then ignored.
            if (IsBusy)
            {
                _pendingTask = null;
                HasFailed = false;
                IsBusy = false;
            }
        }

        private void OnTaskCompleted(Task task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<Task>(OnTaskCompleted), task);
                return;
            }

            // A newer value replaced the task meanwhile: its result is stale.
            if (!ReferenceEquals(task, _pendingTask))
            {
                return;
            }

            _pendingTask = null;
            HasFailed = task.IsFaulted || task.IsCanceled;
            IsBusy = false;
            SetCurrentValue(ValueProperty, task.Status == TaskStatus.RanToCompletion ? ResultOf(task) : null);
        }

        private static object ResultOf(Task task)
        {
            var resultProperty = task.GetType().GetProperty("Result");
            return resultProperty == null || resultProperty.PropertyType.Name == "VoidTaskResult" ? null : resultProperty.GetValue(task);
        }
    }
}
