using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// The patient list control; its data context is the <see cref="IPatientListViewModel"/>
    /// that the hosting view hands on.
    /// </summary>
    public partial class PatientList : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(IPatientListViewModel), typeof(PatientList),
            new PropertyMetadata(null, (d, e) => ((PatientList)d).DataContext = e.NewValue));

        public PatientList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list's view model (also set as its data context).
        /// </summary>
        public IPatientListViewModel ViewModel
        {
            get => (IPatientListViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
