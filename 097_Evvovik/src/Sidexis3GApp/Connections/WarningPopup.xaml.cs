using System;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Presentation.Sidexis3GApp.Connections;

namespace Evvovik.Sidexis3GApp.Connections
{
    /// <summary>
    /// Shows the system health warnings of the connection state view model above the connection
    /// state view in the tray, on the application layer, until the user closes it.
    /// </summary>
    public partial class WarningPopup
    {
        private readonly ILayoutManager _layoutManager;
        private readonly FrameworkElement _view;
        private readonly ConnectionStateViewModel _viewModel;
        private LayoutableView _layoutableView;
        private bool _showWarning;

        public WarningPopup(ILayoutManager layoutManager, FrameworkElement view, ConnectionStateViewModel viewModel)
        {
            _layoutManager = layoutManager;
            _view = view;
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Shows the popup (true) or removes it (false); the layout change runs on the UI thread.
        /// </summary>
        internal void UpdateState(bool showWarning)
        {
            _showWarning = showWarning;
            Dispatcher.BeginInvoke(new Action(Update));
        }

        private void Update()
        {
            if (_layoutableView == null)
            {
                _layoutableView = new LayoutableView(this, ContextCategory.ApplicationLayer);
            }

            try
            {
                if (_showWarning)
                {
                    _viewModel.IsWarningVisible = true;
                    _layoutManager.RegisterView(_layoutableView);
                }
                else
                {
                    _viewModel.IsWarningVisible = false;
                    _layoutManager.UnregisterView(_layoutableView);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Places the container directly above the connection state view, as the connection popup does.
        /// </summary>
        private void PositionContainer()
        {
            if (Application.Current?.MainWindow == null || _view == null)
            {
                return;
            }

            PART_Container.RenderTransform = null;
            UpdateLayout();

            try
            {
                var elementInCoord = _view.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                var containerInCoord = PART_Container.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                var translateX = elementInCoord.X - containerInCoord.X - PART_Container.ActualWidth + 8 + _view.ActualWidth / 2;
                var translateY = elementInCoord.Y - containerInCoord.Y - PART_Container.ActualHeight;

                PART_Container.RenderTransform = new TranslateTransform(translateX, translateY);
            }
            catch (Exception)
            {
            }
        }

        private void WarningPopup_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PositionContainer();
        }

        private void WarningPopup_OnLoaded(object sender, RoutedEventArgs e)
        {
            PositionContainer();
        }
    }
}
