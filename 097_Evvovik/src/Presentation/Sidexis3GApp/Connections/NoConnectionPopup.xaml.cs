/*
 * Shows a popup over the application layer while the connection is down and positions its
 * container next to a given view element. UpdateState stores the connection flag and queues Update
 * on the UI thread. Update registers a single reused LayoutableView wrapper with the layout
 * manager when disconnected and unregisters it when connected. PositionContainer runs on load and
 * on every size change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Connections
{
    /// <summary>
    /// Interaction logic for NoConnectionPopup.xaml
    /// </summary>
    public partial class NoConnectionPopup
    {
        #region Fields

        /// <summary>
        /// Written by UpdateState and read later by the queued Update, so every pending Update acts
        /// on the most recent value.
        /// </summary>
        private bool _serverAndRMQAreConnected;
        private IOwsEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private LayoutableView _layoutableView;
        private FrameworkElement _view;
        private readonly ConnectionStateViewModel _viewModel;
        #endregion Fields

        #region Ctor
        public NoConnectionPopup(IOwsEventAggregator eventAggregator, ILayoutManager layoutManager, FrameworkElement view, ConnectionStateViewModel viewModel)
        {
            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _view = view;
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }
        #endregion Ctor

        #region Methods
        internal void UpdateState(bool serverIsConnected)
        {
            _serverAndRMQAreConnected = serverIsConnected;
            // BeginInvoke queues Update on this control's UI thread without waiting for it to run.
            Dispatcher.BeginInvoke(new Action(Update));
        }

        private void Update()
        {
            // Created once and reused so that RegisterView and UnregisterView always receive the
            // same instance.
            if (_layoutableView == null)
            {
                _layoutableView = new LayoutableView(this, ContextCategory.ApplicationLayer);
            }

            try
            {
                if (_serverAndRMQAreConnected)
                {
                    _layoutManager.UnregisterView(_layoutableView);
                }
                else
                {
                    _viewModel.IsNotificationVisible = true;

                    _layoutManager.RegisterView(_layoutableView);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        private void PositionContainer()
        {
            if (Application.Current?.MainWindow == null)
            {
                return;
            }

            // Clearing the old translation and relaying out first makes the measured position
            // untransformed; otherwise each call would add onto the previous offset.
            PART_Container.RenderTransform = null;
            UpdateLayout();

            // Positionierung unter dem Button
            try
            {
                var elementInCoord = _view.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                var buttonInCoord = PART_Container.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                var translateX = elementInCoord.X - buttonInCoord.X;
                var translateY = elementInCoord.Y - buttonInCoord.Y;

                // Example: view at (500,40), 40 wide; container at (0,0), 200x100. Then Y = 40-100
                // = -60, so the container ends just above the view. X = 500-200+8+20 = 328, so the
                // right edge is 8 past the view's centre.
                translateY -= PART_Container.ActualHeight;
                translateX = translateX - PART_Container.ActualWidth + 8 + _view.ActualWidth / 2;

                PART_Container.RenderTransform = new TranslateTransform(translateX, translateY);
            }
            catch (Exception)
            {
            }
        }
        #endregion Methods

        #region Event handling
        private void NoConnectionPopup_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PositionContainer();
        }

        private void NoConnectionPopup_OnLoaded(object sender, RoutedEventArgs e)
        {
            PositionContainer();
        }

        private void NoConnectionPopup_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (PART_Container.IsMouseOver)
            {
                return;
            }

            // Returns when visibility is true or the view model is null, so the toggle runs only
            // while the notification is hidden.
            if (_viewModel?.IsNotificationVisible != false)
            {
                return;
            }

            _viewModel?.ToggleNotificationVisibilityCommand.Execute(null);
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys pass through while the notification is visible; otherwise they are marked
            // handled.
            if (_viewModel.IsNotificationVisible)
            {
                return;
            }

            e.Handled = true;
        }
        #endregion Event handling
    }
}
