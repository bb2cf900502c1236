/*
 * Code-behind for a WPF user control that loads its XAML and exposes a MoveMediaViewModel through
 * the get-only ViewModel property.
 */
namespace Evvovik.PatientManagement.View {
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Evvovik.PatientManagement.Resources;
    using Evvovik.PatientManagement.ViewModel;
    using System.Windows.Controls;
    
    public sealed partial class MoveMediaView : UserControl {
        
        private readonly MoveMediaViewModel viewModel;
        
        public MoveMediaView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// There is no setter, and the readonly backing field can be assigned only in a constructor
        /// or field initializer.
        /// </summary>
        public MoveMediaViewModel ViewModel {
            get {
                return this.viewModel;
            }
        }
    }
}
