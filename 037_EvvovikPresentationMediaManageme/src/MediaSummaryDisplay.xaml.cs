/*
 * Displays a media summary through its own MediaSummaryDisplayViewModel, which the constructor
 * creates and makes the DataContext. Two dependency properties push FeatureInfo and IsFdi into
 * that view model, and the overridden Display passes the summary container to it. If DataContext
 * is replaced with another type, ViewModel returns null and Display and the FeatureInfo callback
 * skip their updates.
 */
namespace Evvovik.Presentation.MediaManagement
{
    using VelnoLin.Fundamentals.UI.Controls;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

    public partial class MediaSummaryDisplay
    {
        #region DependencyProperties

        /// <summary>
        /// The change callback copies only non-null values, so setting FeatureInfo to null leaves
        /// the view model's earlier value in place.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FeatureInfoProperty = DependencyPropertyUtil.Register<IOwsFeatureInfo, MediaSummaryDisplay>(display => display.FeatureInfo, FeatureInfoPropertyChangedCallback);

        public IOwsFeatureInfo FeatureInfo
        {
            get { return (IOwsFeatureInfo)GetValue(FeatureInfoProperty); }
            set { SetValue(FeatureInfoProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IsFdiProperty = DependencyPropertyUtil.Register<bool, MediaSummaryDisplay>(display => display.IsFdi, IsFdiPropertyChangedCallback);

        public bool IsFdi
        {
            get { return (bool)GetValue(IsFdiProperty); }
            set
            {
                SetValue(IsFdiProperty, value);
                // Bindings and styles set the value through SetValue and bypass this setter, so
                // IsFdiPropertyChangedCallback calls the setter again to keep the view model in
                // step. That second SetValue stores an equal value, and WPF raises no new change
                // callback for an unchanged value, so the calls do not loop.
                this.ViewModel.IsFdi = value;
            }
        }

        #endregion

        #region CTor

        public MediaSummaryDisplay()
        {
            InitializeComponent();
            // Created right after InitializeComponent and stored as the DataContext, which is
            // where the ViewModel getter reads it from.
            this.ViewModel = new MediaSummaryDisplayViewModel();
        }
        #endregion

        public MediaSummaryDisplayViewModel ViewModel
        {
            get
            {
                return this.DataContext as MediaSummaryDisplayViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }

        #region Private methods


        private static void FeatureInfoPropertyChangedCallback(MediaSummaryDisplay mediaSummaryDisplay, IOwsFeatureInfo oldFeatureInfo, IOwsFeatureInfo newFeatureInfo)
        {
            if (newFeatureInfo != null && mediaSummaryDisplay.ViewModel != null)
            {
                mediaSummaryDisplay.ViewModel.FeatureInfo = newFeatureInfo;
            }
        }

        private static void IsFdiPropertyChangedCallback(MediaSummaryDisplay mediaSummaryDisplay, bool oldValue, bool newValue)
        {
            mediaSummaryDisplay.IsFdi = newValue;
        }

        /// <summary>
        /// Called with the summary to show; it is ignored when there is no view model to receive
        /// it.
        /// </summary>
        protected override void Display(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer info)
        {
            if (null != this.ViewModel)
            {
                this.ViewModel.MediaSummary = info;
            }
        }

        #endregion
    }
}
