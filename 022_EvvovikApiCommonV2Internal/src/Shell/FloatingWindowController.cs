/*
 * Registers a view as a floating window with the layout manager and lets the caller open, close
 * and finally remove it. The view is wrapped in an IndicatorControlWrapper, which supplies the
 * title, an Id and a default configuration from DefaultFloatingWindowConfiguration. That wrapper
 * is in turn wrapped in a LayoutableView, which is registered in the constructor. IsOpen forwards
 * to the wrapper, and Dispose closes the window, unregisters it and makes every later call throw.
 */
using System;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Indication;
using VelnoLin.Tools.Context;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class FloatingWindowController : IFloatingWindowController
    {
        private readonly ILayoutManager _layoutManager;
        private readonly LayoutableView _layoutableView;
        private readonly IndicatorControlWrapper _indicatorControlWrapper;
        /// <summary>
        /// Set only by Dispose; once true, IsOpen and a second Dispose throw.
        /// </summary>
        private bool _isDisposed;

        public FloatingWindowController(ILayoutManager layoutManager, IOwsCategorizedConfiguration categorizedConfiguration, FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _layoutManager = layoutManager;
            _indicatorControlWrapper = new IndicatorControlWrapper(categorizedConfiguration, view, title, defaultFloatingWindowConfiguration);
            _layoutableView = new LayoutableView(_indicatorControlWrapper, ContextCategory.Selection);

            // Registration happens in the constructor, so the view is offered to the layout
            // manager as soon as the controller exists.
            _layoutManager.TryRegisterView(_layoutableView);
        }

        public void Dispose()
        {
            // A second Dispose throws instead of being ignored.
            AssertNotDisposed();
            _isDisposed = true;
            // The window is closed before its view is unregistered.
            _indicatorControlWrapper.IsOpen = false;
            _layoutManager.TryUnregisterView(_layoutableView);
        }

        private void AssertNotDisposed()
        {
            if (_isDisposed)
            {
                throw new Exception("FloatingWindowController is already disposed.");
            }
        }

        public bool IsOpen
        {
            get
            {
                AssertNotDisposed();
                return _indicatorControlWrapper.IsOpen;
            }
            set
            {
                AssertNotDisposed();
                _indicatorControlWrapper.IsOpen = value;
            }
        }
    }


    /// <summary>
    /// Indicator control that shows a given view in a floating, non-dockable window, with its size
    /// limits taken from a DefaultFloatingWindowConfiguration.
    /// </summary>
    internal class IndicatorControlWrapper : IndicatorControl
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly string _title;
        private readonly DefaultFloatingWindowConfiguration _defaultFloatingWindowConfiguration;

        public IndicatorControlWrapper(IOwsCategorizedConfiguration categorizedConfiguration, FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            IndicationMode = IndicationMode.NotificationMessage;
            OpenedView = view;
            _title = title;
            _defaultFloatingWindowConfiguration = defaultFloatingWindowConfiguration;
            OpenViewHeaderContent = title;
            // The Id is the view's full type name, so two windows whose views share a type also
            // share an Id.
            Id = view.GetType().FullName;
        }

        /// <summary>
        /// Stays visible in fullscreen mode and offers no preview URI.
        /// </summary>
        public override bool RemainVisibleInFullscreenMode => true;
        public override string ViewTitle => _title;
        public override Uri PreviewUri => null;

        protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        /// <summary>
        /// The initial layout is a collapsed window that can float but not dock and is not active.
        /// Height and width feed both the current and the floating size. FloatingWindowLeft and
        /// FloatingWindowTop are set to double.MaxValue, and window resizing follows
        /// IsWindowResizeable.
        /// </summary>
        protected override DockableViewConfiguration GetDefaultViewConfig()
        {
            return new DockableViewConfiguration
            {
                CurrentState = DockAbleViewState.WindowCollapse,
                CurrentHeight = _defaultFloatingWindowConfiguration.Height,
                CurrentWidth = _defaultFloatingWindowConfiguration.Width,
                IsDockAble = false,
                IsFloatAble = true,
                IsActive = false,
                IsPanelResizeAble = false,
                IsWindowResizeAble = _defaultFloatingWindowConfiguration.IsWindowResizeable,
                FloatingWindowLeft = double.MaxValue,
                FloatingWindowTop = double.MaxValue,
                FloatingWindowHeigth = _defaultFloatingWindowConfiguration.Height,
                FloatingWindowWidth = _defaultFloatingWindowConfiguration.Width,
                FloatingMaxHeight = _defaultFloatingWindowConfiguration.FloatingMaxHeight,
                FloatingMaxWidth = _defaultFloatingWindowConfiguration.FloatingMaxWidth,
                FloatingMinHeight = _defaultFloatingWindowConfiguration.FloatingMinHeight,
                FloatingMinWidth = _defaultFloatingWindowConfiguration.FloatingMinWidth,
            };
        }
    } 
}
