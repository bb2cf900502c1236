/*
 * Code-behind for a WPF view that loads its XAML in the constructor. On each visibility change, it
 * calls ScrollToHome on the sclvwiPART element, so scrolled content goes back to its start.
 */
namespace Evvovik.PatientManagement.View
{
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Presentation.PatientManagement;
    using VelnoLin.Presentation.PatientManagement.Contracts;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools;
    using Evvovik.PatientManagement.Resources;
    using Evvovik.PatientManagement.ViewModel;
    using Evvovik.Sidexis.Common.Resources;
    using System.Windows;

    public partial class PatientCardView
    {
        public PatientCardView()
            => InitializeComponent();

        /// <summary>
        /// Runs when the view is shown and when it is hidden, so it reappears at the start rather
        /// than where it was left.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            sclvwiPART.ScrollToHome();
        }
    }
}
