namespace Evvovik.Api.AppServices.V4.Internal.ClientModule.WebView
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

    /// <summary>
    /// Shows a web page (such as a network device's settings page) inside the program: it owns
    /// the browser control that <see cref="View"/> returns and lets go of it on Dispose.
    /// </summary>
    public class WebBrowserController : IDisposable
    {
        private readonly ILogger _logger;
        private readonly WebBrowser _browser;
        private bool _isDisposed;

        public WebBrowserController(ILoggerService loggerService, IKeyboardCommandDispatcher keyboardCommandDispatcher, IOwsEventAggregator eventAggregator)
        {
            _logger = loggerService.GetLogger(GetType());

            _browser = new WebBrowser();
            _browser.Navigated += OnNavigated;
        }

        /// <summary>The control that shows the page.</summary>
        public FrameworkElement View => _browser;

        /// <summary>Loads the page at <paramref name="url"/>; an invalid URL is logged and ignored.</summary>
        public void NavigateTo(string url)
        {
            if (_isDisposed)
                throw new ObjectDisposedException(nameof(WebBrowserController));

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                _logger.Warn("Cannot show the web page, the address is not valid: " + url);
                return;
            }

            _browser.Navigate(uri);
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            _logger.Debug("Web page shown: " + e.Uri);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            _browser.Navigated -= OnNavigated;
            _browser.Dispose();
        }
    }
}
