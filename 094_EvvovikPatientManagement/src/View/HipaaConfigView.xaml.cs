using System.Windows.Controls;
using Evvovik.PatientManagement.ViewModel;

namespace Evvovik.PatientManagement.View {
    /// <summary>
    /// Configuration UI view for HIPAA-conform functions.
    /// </summary>
    public partial class HipaaConfigView : UserControl {
        /// <summary>
        /// Gets the <see cref="HipaaConfigViewModel"/> which is bound to this view.
        /// </summary>
        public HipaaConfigViewModel ViewModel => DataContext as HipaaConfigViewModel;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="hipaaConfigViewModel"><see cref="HipaaConfigViewModel"/> which should be bound to this
        /// view.</param>
        public HipaaConfigView(HipaaConfigViewModel hipaaConfigViewModel) {
            InitializeComponent();
            // Set only after InitializeComponent has built the named switches. The ViewModel
            // property casts DataContext with "as", so it returns null if the DataContext is later
            // replaced by another type.
            DataContext = hipaaConfigViewModel;
        }
    }
}
