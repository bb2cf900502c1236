/*
 * Code-behind for a WPF user control whose layout and bindings come from its XAML. The constructor
 * does nothing but call InitializeComponent, which builds the element tree from the markup before
 * any named element can be used.
 */
namespace Evvovik.PatientManagement.View {
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Presentation.PatientManagement;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Presentation.PatientManagement.Contracts;
    using VelnoLin.Shell.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Evvovik.PatientManagement.Resources;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Common.Resources;
    using System.Windows.Controls;
    
    public partial class MoveMediaMediaSelectionStepView : UserControl {
        public MoveMediaMediaSelectionStepView() {
            this.InitializeComponent();
        }
    }
}
