using System;
using System.Windows;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Indication;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    ///   Interaction logic for WindowIndicatorView.xaml
    /// </summary>
    public partial class WindowIndicatorView : IWindowIndicatorView
    {
        /// <summary>
        /// Never assigned in the code shown, so CategorizedConfiguration returns null unless
        /// something else sets this field.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        /// <summary>
        /// Ctor.
        /// </summary>
        public WindowIndicatorView()
        {
            InitializeComponent();
        }

        #region Overrides of IndicatorControl

        /// <summary>
        /// Gets a value indicating whether this control always should be shown in fullscreen mode.
        /// </summary>
        public override bool RemainVisibleInFullscreenMode => true;

        /// <summary>
        ///   Title of the view
        /// </summary>
        public override string ViewTitle => GetType().ToString();

        /// <summary>
        /// Gets the uri of a preview image
        /// </summary>
        public override Uri PreviewUri => null;

        #endregion Overrides of IndicatorControl

        #region Implementation of IView<out IWindowIndicatorViewModel>

        /// <summary>
        /// The view model is stored as the DataContext, so bindings in the XAML resolve against it.
        /// </summary>
        public IWindowIndicatorViewModel ViewModel
        {
            // Returns null when the DataContext is null or is some other type, rather than
            // throwing.
            get { return DataContext as IWindowIndicatorViewModel; }
            // Setting null clears the DataContext; any object assigned directly to DataContext is
            // only reachable through this getter if it implements IWindowIndicatorViewModel.
            set { DataContext = value; }
        }

        #endregion Implementation of IView<out IWindowIndicatorViewModel>

        #region Overrides of IndicatorControl

        /// <summary>
        /// Gets the the categorized configuration.
        /// </summary>
        protected override IOwsCategorizedConfiguration CategorizedConfiguration
        {
            // Base class reads configuration through this override; it yields whatever the field
            // holds, possibly null.
            get { return _categorizedConfiguration; }
        }

        #endregion Overrides of IndicatorControl
    }
}
