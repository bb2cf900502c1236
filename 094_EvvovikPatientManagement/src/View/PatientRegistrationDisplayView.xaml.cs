/*
 * Plays a glow storyboard on this control whenever the bound view model raises RequestFlash. The
 * ViewModel property stores the view model as the DataContext. The subscription to RequestFlash
 * goes through WeakEventHandlerFactory and is made only while the control is loaded. OnLoaded,
 * OnUnloaded and the setter keep that subscription tied to the current view model.
 */
using VelnoLin.Tools.Weak;
using Evvovik.PatientManagement.ViewModel;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// Interaction logic for PatientRegistrationDisplayView.xaml
    /// </summary>
    public partial class PatientRegistrationDisplayView : UserControl
    {
        #region c'tor

        public PatientRegistrationDisplayView()
        {
            InitializeComponent();

        }

        #endregion

        public PatientRegistrationDisplayViewModel ViewModel
        {
            get { return DataContext as PatientRegistrationDisplayViewModel; }
            set
            {
                // Unsubscribing has to come before DataContext changes, because afterwards the
                // ViewModel getter returns the new object and the old view model would keep its
                // registration.
                Unsubscribe();

                DataContext = value;

                // A control that is not loaded yet leaves subscribing to OnLoaded.
                if (IsLoaded)
                {
                    Subscribe();
                }
            }
        }

        #region helper


        private void Flash()
        {
            // If the resource is missing or is not a Storyboard, no flash plays and no error is
            // raised.
            if (grdHost.TryFindResource("Sidexis_GlowStoryboard") is Storyboard mouseOverTimeline)
                mouseOverTimeline.Begin();
        }

        private void OnUnloaded(object sender, RoutedEventArgs eventArgs)
        {
            Unsubscribe();
        }

        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            Subscribe();
        }

        private void Unsubscribe()
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.RequestFlash -= WeakEventHandlerFactory.RemoveHandler(new EventHandler(OnRequestFlashAsync));
            }
        }

        private void Subscribe()
        {
            var viewModel = ViewModel;
            if (viewModel != null)
            {
                // Removing before adding keeps repeated Subscribe calls from stacking handlers.
                viewModel.RequestFlash -= WeakEventHandlerFactory.RemoveHandler(new EventHandler(OnRequestFlashAsync));
                viewModel.RequestFlash += WeakEventHandlerFactory.AddHandler(new EventHandler(OnRequestFlashAsync));
            }
        }

        private async void OnRequestFlashAsync(object sender, EventArgs eventArgs)
        {
            if (Dispatcher != null)
            {
                // The event may be raised off the UI thread, so Flash is queued on this control's
                // Dispatcher.
                await Dispatcher.BeginInvoke(new Action(Flash));
            }
        }

        #endregion
    }
}
