/*
 * Code-behind for the patient selection step of moving media. It only loads its layout from XAML.
 */
using System.Windows.Controls;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// Interaction logic for MoveMediaPatientSelectionStepView.xaml
    /// </summary>
    public partial class MoveMediaPatientSelectionStepView : UserControl
    {
        public MoveMediaPatientSelectionStepView()
        {
            InitializeComponent();
        }
    }
}
