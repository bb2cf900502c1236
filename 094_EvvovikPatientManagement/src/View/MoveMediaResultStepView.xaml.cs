/*
 * Code-behind for a WPF user control; the constructor only loads the control's XAML through
 * InitializeComponent.
 */
namespace Evvovik.PatientManagement.View {
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Evvovik.PatientManagement.Resources;
    using System.Windows.Controls;
    
    public partial class MoveMediaResultStepView : UserControl {
        public MoveMediaResultStepView() {
            this.InitializeComponent();
        }
    }
}
