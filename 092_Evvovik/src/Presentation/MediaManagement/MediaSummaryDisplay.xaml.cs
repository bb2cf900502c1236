using System.Windows;
using Evvovik.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaction logic for MediaSummaryDisplay.xaml
    /// </summary>
    public partial class MediaSummaryDisplay : SummaryDisplay<IMediaSummaryContainer>
    {
        #region Fields ___________________________________________________________________________________________________

        /// <summary>
        /// Dependency property behind the <see cref="IsFdi"/> property
        /// </summary>
        public static readonly DependencyProperty IsFdiProperty =
            DependencyPropertyUtil.Register<bool, MediaSummaryDisplay>(display => display.IsFdi,
                IsFdiPropertyChangedCallback);

        #endregion
        /// <summary>
        /// MediaSummaryDisplay constructor
        /// </summary>
        public MediaSummaryDisplay()
        {
            InitializeComponent();
            // The view model becomes the DataContext, so bindings in the XAML resolve against it
            // rather than an inherited context.
            ViewModel = new MediaSummaryDisplayViewModel();
        }

        #region Properties _______________________________________________________________________________________________

        /// <summary>
        /// Gets or sets the view model
        /// </summary>
        public MediaSummaryDisplayViewModel ViewModel
        {
            // Returns null whenever the DataContext is not a summary view model.
            get { return DataContext as MediaSummaryDisplayViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// If true the content of this instance is optimized to show FDI media information
        /// </summary>
        public bool IsFdi
        {
            get { return (bool) GetValue(IsFdiProperty); }
            set
            {
                SetValue(IsFdiProperty, value);

                // WPF bindings call SetValue directly and skip this line, which is why the change
                // callback also calls this setter.
                ViewModel.IsFdi = value;
            }
        }

        #endregion

        #region Public methods ___________________________________________________________________________________________

        /// <inheritdoc />
        /// <summary>
        /// Display the information of the passed object
        /// </summary>
        /// <param name="info"></param>
        protected override void Display(IMediaSummaryContainer info)
        {
            // The view model is the DataContext, so it is null once a non-summary DataContext is
            // inherited or assigned; the summary is then dropped.
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.MediaSummary = info;
        }

        #endregion

        /// <summary>
        /// Is called while binding <see cref="IsFdiProperty"/> changes
        /// </summary>
        /// <param name="mediaSummaryDisplay"> The mediaSummaryDisplay</param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"> The new value</param>
        private static void IsFdiPropertyChangedCallback(MediaSummaryDisplay mediaSummaryDisplay, bool oldValue,
            bool newValue)
        {
            // Routes binding and style changes through the setter so the view model is updated
            // too; setting the same value again raises no further change, so this does not loop.
            mediaSummaryDisplay.IsFdi = newValue;
        }
    }
}
